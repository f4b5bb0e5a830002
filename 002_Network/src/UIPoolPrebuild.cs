using System;
using System.Collections.Generic;

/// <summary>
/// The node types UIPool keeps templates for: every UINode type marked [UIPool.PoolType].
/// </summary>
public static class UIPoolPrebuild
{
    private static List<Type> m_CachedTypes = null;

    public static List<Type> CachedTypes
    {
        get
        {
            if (m_CachedTypes == null)
            {
                m_CachedTypes = new List<Type>();
                foreach (Type type in typeof(UINode).Assembly.GetTypes())
                {
                    if (!type.IsAbstract && typeof(UINode).IsAssignableFrom(type) && UIPool.PoolType.Get(type) != null)
                        m_CachedTypes.Add(type);
                }
            }
            return m_CachedTypes;
        }
    }
}

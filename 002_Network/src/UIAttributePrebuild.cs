using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// The table of attribute types. Every UIAttribute subclass marked [UIAttribute.Register] gets a
/// type id, its index in name order, so ids are the same on every run.
/// </summary>
public static class UIAttributePrebuild
{
    private static Dictionary<int, Type> m_CachedTypes = null;
    private static Dictionary<Type, int> m_IDs = null;

    public static Dictionary<int, Type> CachedTypes
    {
        get
        {
            Init();
            return m_CachedTypes;
        }
    }

    public static int Quantity
    {
        get
        {
            Init();
            return m_CachedTypes.Count;
        }
    }

    /// <summary>
    /// Fills the table once; later calls do nothing.
    /// </summary>
    public static void Init()
    {
        if (m_CachedTypes != null)
            return;

        List<Type> types = new List<Type>();
        foreach (Type type in typeof(UIAttribute).Assembly.GetTypes())
        {
            if (!type.IsAbstract && typeof(UIAttribute).IsAssignableFrom(type) && type.GetCustomAttributes(typeof(UIAttribute.Register), false).Length > 0)
                types.Add(type);
        }
        types.Sort((_A, _B) => string.CompareOrdinal(_A.FullName, _B.FullName));

        m_CachedTypes = new Dictionary<int, Type>();
        m_IDs = new Dictionary<Type, int>();
        for (int index = 0; index < types.Count; ++index)
        {
            m_CachedTypes.Add(index, types[index]);
            m_IDs.Add(types[index], index);
        }
    }

    /// <summary>
    /// The id of a registered attribute type.
    /// </summary>
    public static int GetID(Type _Type)
    {
        Init();
        return m_IDs[_Type];
    }
}

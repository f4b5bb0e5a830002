using System;
using System.Linq;

/// <summary>
/// The types the history serializer must know: every concrete ServerEventArgs class and the table
/// and player kinds the events hold, looked up once.
/// </summary>
public static class EventManagerPrebuild
{
    private static Type[] m_CachedTypes;

    public static Type[] CachedTypes
    {
        get
        {
            if (m_CachedTypes == null)
            {
                m_CachedTypes = typeof(ServerEventArgs).Assembly.GetTypes()
                    .Where(_Type => !_Type.IsAbstract && (typeof(ServerEventArgs).IsAssignableFrom(_Type)
                        || typeof(TableInfo).IsAssignableFrom(_Type) || typeof(PlayerInfo).IsAssignableFrom(_Type)))
                    .ToArray();
            }
            return m_CachedTypes;
        }
    }
}

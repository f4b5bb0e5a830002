using System;
using System.Linq;

/// <summary>
/// The event types the history serializer must know: every concrete ServerEventArgs class, looked
/// up once.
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
                    .Where(_Type => !_Type.IsAbstract && typeof(ServerEventArgs).IsAssignableFrom(_Type))
                    .ToArray();
            }
            return m_CachedTypes;
        }
    }
}

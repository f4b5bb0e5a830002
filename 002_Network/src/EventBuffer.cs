using System.Collections.Generic;

/// <summary>
/// класс-буфер для ивентов с серверов в игровых комнатах. Каждому столу отвечает своя очередь
/// </summary>
public class EventBuffer
{
    /// <summary>
    /// доступные для анимации события
    /// </summary>
    private static Dictionary<ulong, Queue<GameEventArgs>> m_Buffer = new Dictionary<ulong, Queue<GameEventArgs>>();

    /// <summary>
    /// связать очередь ивентов с таблицей
    /// </summary>
    /// <param name="_TableID"></param>
    public static void BeginListenTable(ulong _TableID)
    {
        // Calling this again for the same table keeps its existing queue and pending events.
        if (!m_Buffer.ContainsKey(_TableID))
        {
            if (Print.Enabled)
            {
                Print.LogWarning(System.DateTime.Now.ToShortTimeString() + ": BEGIN LISTEN TABLE ID " + _TableID);
            }

            m_Buffer.Add(_TableID, new Queue<GameEventArgs>());
        }
    }

    /// <summary>
    /// освободить очередь ивентов связанную с таблицей
    /// </summary>
    /// <param name="_TableID"></param>
    public static void FinishListenTable(ulong _TableID)
    {
        if (m_Buffer.ContainsKey(_TableID))
        {
			if (Print.Enabled) 
			{
				Print.LogWarning(System.DateTime.Now.ToLongTimeString() + ": FINISH LISTEN TABLE ID " + _TableID);
			}
            m_Buffer.Remove(_TableID);
        }
    }

    /// <summary>
    /// очистить очередь ивентов, связанную с таблицей
    /// </summary>
    /// <param name="_TableID"></param>
    public static void CleanListenTable(ulong _TableID)
    {
		if (Print.Enabled)
		{
			Print.LogWarning(System.DateTime.Now.ToLongTimeString() + ": CLEAN LISTEN TABLE ID " + _TableID);
		}
        // Removing and re-adding the table throws away everything queued for it but keeps it
        // registered.
        FinishListenTable(_TableID);
        BeginListenTable(_TableID);
    }

    /// <summary>
    /// обновить состояние очереди
    /// </summary>
    /// <param name="_TableID"></param>
    public static bool Update(ulong _TableID)
    {
        Queue<GameEventArgs> queue = GetEventsByTable(_TableID);
        if (queue != null && queue.Count != 0)
        {           
            GameEventArgs ev = queue.Dequeue();

            if (ev != null)
            {
                if (Print.Enabled)
                {
                    Print.LogWarning(System.DateTime.Now.ToLongTimeString() + ": INVOKED " + ev.GetType());
                }
                ev.Invoke();
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// добавить ивент в очередь
    /// </summary>
    /// <param name="_Args">ивент с сервера</param>
    public static void Enqueue(GameEventArgs _Args)
    {     
        Queue<GameEventArgs> queue = GetEventsByTable(_Args.TableID);

        // Events that arrive before BeginListenTable or after FinishListenTable are silently
        // discarded.
        if (queue != null)
        {
            if (Print.Enabled)
            {
                Print.LogWarning(System.DateTime.Now.ToLongTimeString() + ": ENQUEUED " + _Args.GetType());
            }
            queue.Enqueue(_Args);
        }
    }

    /// <summary>
    /// получить очередь ивентов от таблицы
    /// </summary>
    /// <param name="_TableID"></param>
    /// <returns></returns>
    private static Queue<GameEventArgs> GetEventsByTable(ulong _TableID)
    {
        Queue<GameEventArgs> queue = null;
        m_Buffer.TryGetValue(_TableID, out queue);
        return queue;
    }
}

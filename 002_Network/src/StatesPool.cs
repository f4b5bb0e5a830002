/*
 * Runs a queue of timed IState objects in insertion order, where only the head is active. A state
 * starts once the given time reaches its StartTime, and is stopped and removed once StopTime has
 * passed. The next head is then checked in the same pass. Start and Update advance the queue to a
 * time, and Stop drains it. After every Start or Stop callback the loop re-reads the head and
 * restarts if the callback changed the list, so callbacks may add or remove states.
 */
using System.Collections.Generic;

public class StatesPool
{
	private List<IState>	m_States = new List<IState>();
	private float m_Time = 0;

	/// <summary>
	/// Returns current game state.
	/// </summary>
	/// <value>Current game state.</value>
	public IState Current
	{
		get
		{
			if(null == m_States || m_States.Count == 0)
				return null;

			// The head counts as current only after it has been started; First returns it either
			// way.
			return m_States[0].IsInited ? m_States[0] : null;
		}
	}

	public int Length
	{
		get
		{
			return m_States.Count;
		}
	}

	public IState First
    {
        get
        {
			if (m_States.Count == 0)
				return null;
            return m_States[0];
        }
    }

	public List<IState> StatesListCopy
	{
		get
		{
			// A new list is built on each call, so later changes to the pool don't affect it.
			return new List<IState>(m_States);
		}
	}

	public void Add(IState _State)
	{
		// No sorting by StartTime is done; states run in the order they were added.
		m_States.Add(_State);
	}

	/// <param name="_Time">First state start time.</param>
	public void Start(float _Time)
	{
		m_Time = _Time;

		if(m_States.Count == 0)
			return;

		while ( m_States.Count > 0 )
		{
			IState first = m_States[0];

			if ( first.StartTime <= _Time && false == first.IsInited )
			{
				first.IsInited = true;
				first.Start();
			}

			// If Start replaced or removed the head, the loop starts over with the new head
			// instead of stopping a state that is no longer first.
			if ( m_States.Count == 0 || m_States[0] != first )
				continue;

			if ( first.StopTime <= _Time )
			{
				first.Stop();

				if ( m_States.Count == 0 || m_States[0] != first )
					continue;

				m_States.RemoveAt( 0 );
			}
			else
				break;
		}
	}

	/// <summary>
	/// Stopping pool with calling stop method, including first state.
	/// </summary>
	public void Stop()
	{
		while ( m_States.Count > 0 )
		{
			IState first = m_States[0];

			// States that never reached their StartTime are still started here, so every remaining
			// state gets a Start before its Stop.
			if ( false == first.IsInited )
			{
				first.IsInited = true;
				first.Start();
			}

			if ( m_States.Count == 0 || m_States[0] != first )
				continue;

			first.Stop();

			if ( m_States.Count == 0 || m_States[0] != first )
				continue;

			m_States.RemoveAt( 0 );
		}
	}

	/// <summary>
	/// Updates pool status.
	/// </summary>
	/// <param name="_Time">Game time for check statuses.</param>
	public void Update(float _Time)
	{
		m_Time = _Time;

		// For example, with A (0–5) and B (5–10) queued, Update(7) starts and stops A, removes it,
		// starts B and then breaks because 10 > 7.
		while (null != m_States && m_States.Count > 0)
		{
			IState first = m_States[0];

			if (first.StartTime <= m_Time && false == first.IsInited)
			{
				first.IsInited = true;
				first.Start();
			}

			if (m_States.Count == 0 || m_States[0] != first)
				continue;

			if (first.StopTime <= m_Time)
			{
				first.Stop();

				if (m_States.Count == 0 || m_States[0] != first)
					continue;

				m_States.RemoveAt(0);
			}
			else
				break;
		}

		// Only the head receives Update, after the queue has been advanced to the new time.
		IState current = Current;
		if (null != current)
			current.Update(m_Time);
	}
}

/*
 * Tracks one table visit: the table, whether the player only spectates, a return callback and
 * whether it came from play-now. Setting GameInProcess to true also latches GameWasInProcess, and
 * setting Spectate always raises SpectateChanged with the new value.
 */
using System;
using UnityEngine;

public class Session
{
	private bool	  m_Spectate;
	private bool	  m_GameInProcess;
	private bool      m_GameWasInProcess;
	private bool	  m_IsPlayNow;
	private TableInfo m_Table;
	private Action    m_Return;

	public event System.Action<bool> SpectateChanged;

	public static Session CreateSingle()
	{
		// Starts in spectate mode with no table. Table must be set before IsSingle is read,
		// because IsSingle dereferences it; Tournament returns false for a null table.
		return new Session(null, true, null, false);
	}
	public Session(TableInfo _Table, bool _Spectate, Action _Return, bool _IsPlayNow = false)
	{
		m_Table   = _Table;
		m_Spectate= _Spectate;
		m_Return  = _Return;
		m_IsPlayNow = _IsPlayNow;
	}

	public TableInfo Table {
		get  { return m_Table; } 
		set  { m_Table = value; }
	}
	public Action    Return {
		get { return m_Return; }
	}

	public bool IsPlayNow { get { return m_IsPlayNow; } }
	
	public bool GameInProcess {
		get { return m_GameInProcess; }
		// GameWasInProcess is never cleared here, so it stays true after the game ends.
		set { m_GameInProcess = value; if (value) m_GameWasInProcess = true;}
	}
	
	public bool GameWasInProcess 
	{
		get { return m_GameWasInProcess; }
	}

	public bool IsSingle {
		get  { return Table.Places == 1; }
	}

	public bool Spectate
	{
		get { return m_Spectate; }
		set 
		{ 
			m_Spectate = value;
			OnSpectateChanged(); 
		}
	}

	public bool Tournament
	{
		get
		{
			PokerTableInfo pokerTableInfo = Table as PokerTableInfo;
			return pokerTableInfo != null && pokerTableInfo.IsTournament;
		}
	}
	
	private void OnSpectateChanged()
	{
		if (SpectateChanged != null)
			SpectateChanged(Spectate);
	}
}

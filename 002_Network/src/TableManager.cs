using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Network.Packets;

/// <summary>
/// Opens, observes and leaves blackjack tables: sends BLACKJACK_JOIN / OBSERVE / PLAYNOW /
/// STANDUP / LEAVE and, on an OK reply, loads the Table scene for the returned desk
/// (SceneTableLoader.LoadTable). Seats on the wire are 1-based. The playing tables are the Table
/// views attached to the MultiviewManager.
/// </summary>
public class TableManager : SceneTableLoader
{
	private static TableManager m_Instance;

	/// <summary>
	/// Created on first use on an object of its own that lives across scenes.
	/// </summary>
	public static TableManager instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = PluginUtility.CreateSinglton<TableManager>();
			}
			return m_Instance;
		}
	}

	public override GameID SupportGameID
	{
		get { return GameID.BLACKJACK; }
	}

	void Awake()
	{
		m_Instance = this;
	}

	void OnDestroy()
	{
		if (m_Instance == this)
			m_Instance = null;
	}

	/// <summary>
	/// Only blackjack tables are supported.
	/// </summary>
	public bool IsSupport(TableInfo _Table)
	{
		return _Table != null && _Table.GameID == SupportGameID;
	}

	/// <summary>
	/// Table views now attached, in slot order.
	/// </summary>
	public IEnumerable<Table> GetPlayingTables()
	{
		if (MultiviewManager.instance == null)
			return new Table[0];
		return MultiviewManager.instance.Views.OfType<Table>().ToArray();
	}

	public bool HasTableView()
	{
		return GetPlayingTables().Any();
	}

	public bool HasTableView(TableInfo _Table)
	{
		return _Table != null && GetPlayingTables().Any(t => t.Session != null && t.Session.Table != null && t.Session.Table.ID == _Table.ID);
	}

	/// <summary>
	/// Brings the first playing table into view; false when there is none.
	/// </summary>
	public bool SwitchViewToAnyPlayingTable()
	{
		Table table = GetPlayingTables().FirstOrDefault();
		if (table == null)
			return false;

		MultiviewSlot? slot = MultiviewManager.instance.GetSlotByView(table);
		if (slot == null)
			return false;

		MultiviewManager.instance.SwitchToView((MultiviewSlot)slot);
		return true;
	}

	/// <summary>
	/// Cancels a table scene load in progress.
	/// </summary>
	public void StopLoadingTable()
	{
		StopAllCoroutines();
	}

	public void Play(TableInfo _Join, Action _Return = null, ExternalApp.Location? external = null, bool activate = true)
	{
		Log("Play", _Join, external, activate);
		Play(_Join, FindPlace(_Join), _Return, false, false);
	}

	public override void Play(TableInfo _Join, Action _Return, bool _ChipsDialog = false, bool _IsPlayNow = false)
	{
		Play(_Join, FindPlace(_Join), _Return, _ChipsDialog, _IsPlayNow);
	}

	/// <summary>
	/// Sits at the 0-based place _Place with the desk's play-now amount, or else the player's
	/// balance capped by the maximum buy-in.
	/// </summary>
	public override void Play(TableInfo _Join, int _Place, Action _Return, bool _ChipsDialog = false, bool _IsPlayNow = false)
	{
		if (!CheckServerIDIsValid(_Join.ServerID))
			return;

		double amount = _Join.YourBuyIn;
		if (amount <= 0 && Account.instance != null && Account.instance.Info != null)
		{
			amount = Account.instance.Info.RealAmount;
			if (_Join.Buyin != null && _Join.Buyin.MaxBuyin > 0)
				amount = Math.Min(amount, _Join.Buyin.MaxBuyin);
		}

		GameClient.instance.Send(new JoinBlackjackTable(_Join.ID, _Place + 1, (long)amount,
			(_Table) => Open(new Session(_Table, false, _Return, _IsPlayNow)),
			ShowError, null));
	}

	public override void Create(TableInfo _Join, Action _Return)
	{
		Play(_Join, _Return);
	}

	public void Observe(TableInfo _Join, Action _Return = null, ExternalApp.Location? external = null, bool activate = true)
	{
		Log("Observe", _Join, external, activate);
		DoObserve(_Join, _Return);
	}

	public override void Observe(TableInfo _Join, Action _Return)
	{
		DoObserve(_Join, _Return);
	}

	private void DoObserve(TableInfo _Join, Action _Return)
	{
		if (!CheckServerIDIsValid(_Join.ServerID))
			return;

		GameClient.instance.Send(new ObserveBlackjackTable(_Join.ID,
			(_Table) => Open(new Session(_Table, true, _Return)),
			ShowError, null));
	}

	/// <summary>
	/// The server picks a desk (BLACKJACK_PLAYNOW) and the player joins it.
	/// </summary>
	public void PlayNow(Action _Return, bool activate)
	{
		Log("PlayNow", null, null, activate);
		DoPlayNow(_Return);
	}

	public override void PlayNow(Action _Return)
	{
		DoPlayNow(_Return);
	}

	private void DoPlayNow(Action _Return)
	{
		GameClient.instance.Send(new PlayNowBlackjack(
			(_Table) => Play(_Table, FindPlace(_Table), _Return, false, true),
			ShowError, null));
	}

	public override void RequestInfo(TableInfo _Table, Action<TableInfo> _Success, Action<string> _Failed)
	{
		GameClient.instance.Send(new ShowBlackjackTable(_Table.ID, _Success, _Failed));
	}

	/// <summary>
	/// A seated player stands up first (BLACKJACK_STANDUP), then leaves the desk
	/// (BLACKJACK_LEAVE); an observer only leaves.
	/// </summary>
	public override void Leave(TableInfo _Table, Action _Success)
	{
		if (Account.instance != null && _Table.HasPlayer(Account.instance.ID))
		{
			GameClient.instance.Send(new StandupBlackjack(_Table.ID,
				() => GameClient.instance.Send(new LeaveBlackjackDesk(_Table.ID, _Success)),
				Print.LogError, null));
		}
		else
		{
			GameClient.instance.Send(new LeaveBlackjackDesk(_Table.ID, _Success));
		}
	}

	/// <summary>
	/// The account's own seat when it already sits there, else the first free seat (0-based).
	/// </summary>
	public static int FindPlace(TableInfo _Table)
	{
		List<int> taken = new List<int>();
		if (_Table.Players != null)
		{
			foreach (PlayerInfo player in _Table.Players)
			{
				BlackjackPlayerInfo bjPlayer = player as BlackjackPlayerInfo;
				if (bjPlayer == null)
					continue;
				if (Account.instance != null && bjPlayer.ID == Account.instance.ID)
					return bjPlayer.Place;
				taken.Add(bjPlayer.Place);
			}
		}

		for (int place = 0; place < _Table.Places; place++)
		{
			if (!taken.Contains(place))
				return place;
		}
		return 0;
	}

	/// <summary>
	/// The desk's events are kept from the server's OK on, so none is lost while the Table scene
	/// loads; then the scene is loaded for the session.
	/// </summary>
	private void Open(Session _Session)
	{
		EventBuffer.BeginListenTable(_Session.Table.ID);
		LoadTable(_Session);
	}

	private void ShowError(string _Error)
	{
		UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"),
			string.IsNullOrEmpty(_Error) ? Language.Get("ERROR_PACKET_CREATE_TABLE") : _Error, true,
			UIDialog.BehaviourType.HideIfHidden);
	}

	private static void Log(string _Action, TableInfo _Table, ExternalApp.Location? _External, bool _Activate)
	{
		Print.Log(string.Format("[TableManager] {0} table {1} from {2}, activate {3}", _Action,
			_Table != null ? _Table.ID.ToString() : "-", _External.HasValue ? _External.Value.ToString() : "menu", _Activate));
	}
}

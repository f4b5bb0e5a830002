/*
 * Base controller for a lobby table list, feeding results to registered collections, displays and
 * friend filters. PushValues starts a refresh every 120 s; RefreshTables also shows loaders and
 * refreshes at once. Each refresh stamps the start time and waits 0.5 s. It drops out if a newer
 * refresh has started, so bursts collapse into the last one. In friends mode it asks the server
 * which tables the friends sit at, maps each friend to their tables, and shows the result;
 * otherwise a subclass loads tables. After 5 s of empty results, TryEaseFilters turns friends mode
 * off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class UILobbyController : MonoBehaviour
{
	public class UISettings
	{
		public bool ShowFriends;
	}

	public enum GameMode
	{
		MultiPlay = 0,
		SinglePlay = 1
	}

	private const float REFRESH_RATE = 0.5f;

	private const float UPDATE_TABLES_RATE = 120f;

	/// <summary>
	/// Start stamp of the latest refresh; older coroutines and server replies compare against it
	/// and give up.
	/// </summary>
	protected float m_StartRefreshTime;

	/// <summary>
	/// Each friend found in the last search, mapped to the tables they are seated at.
	/// </summary>
	protected Dictionary<PlayerInfo, TableInfo[]> m_TableCollection;

	private TableInfo m_CurrentTable;

	/// <summary>
	/// Time.time of the first empty result in a row; null while tables are present or after easing.
	/// </summary>
	private float? m_TablesEmptySince;

	private Comparison<TableInfo> m_TableSorter;

	private float m_LastUpdateTime;

	private UISettings m_Settings = new UISettings();

	public HashSet<IUITableCollection> TableCollections { get; private set; }

	public HashSet<IUITableDisplay> TableDisplays { get; private set; }

	public HashSet<IUIFriendsFilter> TableFilters { get; protected set; }

	public PlayerInfo SelectedPlayer { get; set; }

	protected TableInfo[] CurrentTables { get; set; }

	/// <summary>
	/// Never null; created with the controller.
	/// </summary>
	public UISettings Settings
	{
		get
		{
			return m_Settings;
		}
	}

	public Action Return { get; private set; }

	public bool ShowFriends { get; private set; }

	public TableInfo CurrentTable
	{
		get
		{
			return m_CurrentTable;
		}
		// A repeat assignment returns early, so displays are told only about real changes.
		private set
		{
			if (value == m_CurrentTable)
			{
				return;
			}
			m_CurrentTable = value;
			if (TableDisplays != null)
			{
				foreach (IUITableDisplay tableDisplay in TableDisplays)
				{
					if (tableDisplay != null)
					{
						tableDisplay.SelectTable(value);
					}
				}
			}
		}
	}

	public abstract bool ShowCreatePrivateTables { get; }

	public void Init(PlayerInfo _SelectedFriend, Action _Return)
	{
		SelectedPlayer = _SelectedFriend;
		// Friends mode starts on exactly when a friend was passed in.
		ShowFriends = _SelectedFriend != null;
		Return = _Return;
	}

	public abstract UIBasePrivateView CreatePrivateTableView(UIDraggable _TableList);

	public abstract void CreatePrivateTable();

	public virtual void PushValues()
	{
		InvokeRepeating("RefreshTableDelay", 0f, 120f);
	}

	public virtual void SelectFriend(PlayerInfo _Friend)
	{
		SelectedPlayer = _Friend;
		TableInfo tableInfo = null;
		// Picks the friend's first table, if any. Collections are told to select it before the
		// filters redraw with the friend highlighted.
		if (m_TableCollection.Count > 0 && m_TableCollection.ContainsKey(_Friend))
		{
			tableInfo = m_TableCollection[_Friend].ToArray().FirstOrDefault();
		}
		if (tableInfo != null && TableCollections != null)
		{
			foreach (IUITableCollection tableCollection in TableCollections)
			{
				if (tableCollection != null)
				{
					tableCollection.SelectTable(tableInfo);
				}
			}
		}
		if (TableFilters == null)
		{
			return;
		}
		foreach (IUIFriendsFilter tableFilter in TableFilters)
		{
			if (tableFilter != null)
			{
				tableFilter.DisplayFriends(m_TableCollection.Keys.ToArray(), _Friend);
			}
		}
	}

	public virtual void SelectTable(TableInfo _Table)
	{
		if (CurrentTable == _Table)
		{
			return;
		}
		CurrentTable = _Table;
		if (m_TableCollection == null || m_TableCollection.Count <= 0)
		{
			return;
		}
		// Finds which players sit at the table. break leaves only the inner loop, so each player
		// at the table triggers DisplayFriends, in dictionary order.
		foreach (KeyValuePair<PlayerInfo, TableInfo[]> item in m_TableCollection)
		{
			int i;
			for (i = 0; i < item.Value.Length; i++)
			{
				if (item.Value[i] != _Table)
				{
					continue;
				}
				PlayerInfo key = item.Key;
				{
					foreach (IUIFriendsFilter tableFilter in TableFilters)
					{
						if (tableFilter != null)
						{
							tableFilter.DisplayFriends(m_TableCollection.Keys.ToArray(), key);
						}
					}
					break;
				}
			}
		}
	}

	public virtual bool UpdateShowFriend(bool _Value, bool _UpdateCategory, bool _Refresh = true)
	{
		// Turning friends mode on with no player selected and no friends is refused and returns
		// false without changing anything.
		if (SelectedPlayer == null && _Value && !FriendManager.instance.CheckUserHasFriends())
		{
			return false;
		}
		if (!_Value)
		{
			// Leaving friends mode also clears the selected player.
			SelectedPlayer = null;
		}
		ShowFriends = _Value;
		if (TableFilters != null)
		{
			foreach (IUIFriendsFilter tableFilter in TableFilters)
			{
				if (tableFilter != null)
				{
					tableFilter.SwitchDisplayFriend(_Value, _UpdateCategory);
				}
			}
		}
		if (TableCollections != null)
		{
			foreach (IUITableCollection tableCollection in TableCollections)
			{
				if (tableCollection != null)
				{
					tableCollection.ShowFriends = _Value;
				}
			}
		}
		// Callers that are already handling fresh results pass false to avoid starting another
		// refresh.
		if (_Refresh)
		{
			RefreshTables();
		}
		return true;
	}

	public virtual void FindMaxPossibleBuyin()
	{
	}

	public abstract void UpdateValuesToDefault();

	public void SortTables(Comparison<TableInfo> _TableSorter)
	{
		m_TableSorter = _TableSorter;
		// Re-sorts and redisplays the tables already held, with no new request.
		ShowTables();
	}

	public void RefreshTables()
	{
		foreach (IUITableCollection tableCollection in TableCollections)
		{
			if (tableCollection != null)
			{
				tableCollection.CreateLoader();
			}
		}
		StartCoroutine(RefreshTableCoroutine());
	}

	private void OnDisable()
	{
		CancelInvoke("RefreshTableDelay");
		// If results were empty when the controller is disabled, easing happens now instead of
		// after the 5 s wait.
		if (m_TablesEmptySince.HasValue)
		{
			TryEaseFilters();
			m_TablesEmptySince = null;
		}
	}

	private void Update()
	{
		// Example: first empty result at 30 s, so easing is tried from 35 s; the timer is cleared
		// only if something was eased.
		if (m_TablesEmptySince.HasValue && Time.time - m_TablesEmptySince.Value >= 5f && TryEaseFilters())
		{
			m_TablesEmptySince = null;
		}
	}

	/// <summary>
	/// Returns true when a filter was relaxed; here the only one is friends mode, which also
	/// triggers a refresh.
	/// </summary>
	protected virtual bool TryEaseFilters()
	{
		if (ShowFriends)
		{
			UpdateShowFriend(false, true);
			return true;
		}
		return false;
	}

	protected virtual void Awake()
	{
		TableCollections = new HashSet<IUITableCollection>();
		TableDisplays = new HashSet<IUITableDisplay>();
		TableFilters = new HashSet<IUIFriendsFilter>();
	}

	protected bool IsFreshRefresh(float _InternalTimeStamp)
	{
		// Exact float match is enough, because the stamp is copied unchanged from
		// m_StartRefreshTime.
		return _InternalTimeStamp == m_StartRefreshTime;
	}

	protected abstract void RefreshTableNoFriends(float _InternalTimeStamp);

	private void RefreshTableDelay()
	{
		StartCoroutine(RefreshTableCoroutine());
	}

	private IEnumerator RefreshTableCoroutine()
	{
		// Example: refreshes started at 10.0 and 10.2; the first wakes at 10.5, finds stamp 10.2
		// and stops, so only the second runs.
		m_StartRefreshTime = Time.realtimeSinceStartup;
		float internalTimeStamp = m_StartRefreshTime;
		yield return new WaitForSeconds(0.5f);
		if (!(base.gameObject.activeInHierarchy && this != null) || !IsFreshRefresh(internalTimeStamp))
		{
			yield break;
		}
		if (ShowFriends)
		{
			PlayerInfo[] friends = FriendManager.instance.Friends.ToArray();
			// With no selection, or a selected friend, all friends are searched; a selected
			// non-friend is searched alone.
			if (SelectedPlayer == null || friends.Any((PlayerInfo _Friend) => _Friend.ID == SelectedPlayer.ID))
			{
				RequestFriendTables(internalTimeStamp, SelectedPlayer);
			}
			else
			{
				RequestFriendTables(internalTimeStamp, new PlayerInfo[1] { SelectedPlayer }, SelectedPlayer);
			}
		}
		else
		{
			RefreshTableNoFriends(internalTimeStamp);
		}
	}

	private void OnFriendsTablesRequested(IEnumerable<PlayerInfo> _Players, TableInfo[] _Tables, float _InternalTimeStamp, PlayerInfo _SelectedUser)
	{
		// Late replies from a superseded refresh, or for an inactive or destroyed controller, are
		// ignored.
		if (this == null || !IsFreshRefresh(_InternalTimeStamp) || !base.gameObject.activeInHierarchy)
		{
			return;
		}
		// Tables are deduplicated by ID. Players keep only those requested, found at these tables,
		// each once.
		List<TableInfo> tables = new List<TableInfo>(_Tables).DistinctBy((TableInfo _Table) => _Table.ID).ToList();
		List<PlayerInfo> players = tables.SelectMany((TableInfo _Table) => _Table.Players).Where((PlayerInfo _TablePlayer) => _Players.Any((PlayerInfo _Player) => _Player.ID == _TablePlayer.ID)).DistinctBy((PlayerInfo _Player) => _Player.ID)
			.ToList();
		// The selected user, if found, moves to the front, and so does the first table they sit
		// at.
		if (_SelectedUser != null)
		{
			PlayerInfo playerInfo = players.FirstOrDefault((PlayerInfo u) => u.ID == _SelectedUser.ID);
			if (playerInfo != null)
			{
				players.Remove(playerInfo);
				players.Insert(0, playerInfo);
				TableInfo tableInfo = tables.FirstOrDefault((TableInfo t) => t.Players.Any((PlayerInfo p) => p.ID == _SelectedUser.ID));
				if (tableInfo != null)
				{
					tables.Remove(tableInfo);
					tables.Insert(0, tableInfo);
				}
			}
		}
		m_TableCollection = new Dictionary<PlayerInfo, TableInfo[]>();
		PlayerInfo userOnline;
		foreach (PlayerInfo item in players)
		{
			userOnline = item;
			// ToArray runs the query at once, so the captured userOnline, declared outside the
			// loop, is read before the next iteration changes it.
			m_TableCollection.Add(userOnline, tables.Where((TableInfo _Table) => _Table.HasPlayer(userOnline.ID)).ToArray());
		}
		// Falls back to the first player found, or null when nobody was found.
		if (_SelectedUser == null || !players.Any((PlayerInfo _UserOnline) => _SelectedUser.ID == _UserOnline.ID))
		{
			_SelectedUser = players.FirstOrDefault();
		}
		// Refresh is false here, so applying results does not start another refresh.
		UpdateShowFriend(true, false, false);
		foreach (IUIFriendsFilter tableFilter in TableFilters)
		{
			tableFilter.DisplayFriends(players.ToArray(), _SelectedUser);
		}
		ShowTables(tables.ToArray());
	}

	private void RequestFriendTables(float _InternalTimeStamp, PlayerInfo[] _Players, PlayerInfo _SelectedUser)
	{
		GameClient.instance.Send(new Network.Packets.SearchUser(_Players, delegate(TableInfo[] _Tables)
		{
			OnFriendsTablesRequested(_Players, _Tables, _InternalTimeStamp, _SelectedUser);
		}, Print.LogError));
	}

	private void RequestFriendTables(float _InternalTimeStamp, PlayerInfo _SelectedUser)
	{
		GameClient.instance.Send(new Network.Packets.SearchUser(delegate(TableInfo[] _Tables)
		{
			OnFriendsTablesRequested(FriendManager.instance.Friends, _Tables, _InternalTimeStamp, _SelectedUser);
		}, Print.LogError));
	}

	/// <summary>
	/// The empty timer starts only at the first empty result in a row, and any non-empty result
	/// clears it.
	/// </summary>
	protected void ShowTables(TableInfo[] _Tables)
	{
		CurrentTables = _Tables;
		if (CurrentTables.Any())
		{
			m_TablesEmptySince = null;
		}
		else
		{
			float? tablesEmptySince = m_TablesEmptySince;
			if (!tablesEmptySince.HasValue)
			{
				m_TablesEmptySince = Time.time;
			}
		}
		ShowTables();
	}

	private void ShowTables()
	{
		if (CurrentTables == null)
		{
			return;
		}
		if (m_TableSorter != null)
		{
			// Sorts CurrentTables in place, so the stored order changes too.
			Array.Sort(CurrentTables, m_TableSorter);
		}
		foreach (IUITableCollection tableCollection in TableCollections)
		{
			if (tableCollection != null)
			{
				tableCollection.UpdateTableView(CurrentTables);
				MonoBehaviour monoBehaviour = tableCollection as MonoBehaviour;
				if (monoBehaviour != null)
				{
					Print.Log("Showing tables in " + monoBehaviour.gameObject.name);
				}
			}
			else
			{
				continue;
			}
		}
	}
}

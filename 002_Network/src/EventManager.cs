/*
 * Keeps a per-category history of server events and shows live events one at a time as modal
 * dialogs. Handlers subscribed in Start receive EventSink events; some filter them or translate
 * them into other EventSink events, and most end in EnqueueEvent. EnqueueEvent stores the event in
 * its category's EventsList and, for live events, adds it to a display queue. Update shows at most
 * one non-delayed queued event per PRESENT_TIME while no dialog is open, and saves dirty histories
 * every frame. Initialize must run before the history is used, because it builds the lists for the
 * current account.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;

[AddComponentMenu("Scripts/Managers/EventManager")]
class EventManager : MonoBehaviour {

	/// <summary>
	/// Holds the events of one ServerEventType and stores them as XML in a folder named after the
	/// current account ID. An empty FileName keeps the list in memory only.
	/// </summary>
	public class EventsList
	{
		/// <summary>
		/// The constructor loads the saved history at once, so Account.instance must already be the
		/// account whose files should be read.
		/// </summary>
		public EventsList(ServerEventType _Type, string _FileName, Type[] _Types) {
			Type = _Type;
			FileName = _FileName;
			Types = _Types;
			List = new List<ServerEventArgs>();
			Unread = 0;
			LoadHistory();
		}

		public List<ServerEventArgs> List { get; private set; }
		public string FileName { get; private set; }
		public int Unread { get; private set; }
		public ServerEventType Type { get; private set; }

		public bool Flush { get { return !string.IsNullOrEmpty(FileName); } }
		
		/// <summary>
		/// Extra types given to XmlSerializer so that derived ServerEventArgs subclasses in the
		/// list can be written and read.
		/// </summary>
		private Type[] Types { get; set; }
		private Type ListType { get { return typeof(List<ServerEventArgs>); } }
		private bool IsDirty {get; set;}

		/// <summary>
		/// Rejects an event whose ID is already in the list and returns false. Events with ID
		/// ulong.MaxValue skip this check, so several of them can coexist. Each accepted event
		/// trims the list, marks it dirty and notifies OnUpdateEvents.
		/// </summary>
		public bool PushEvent(ServerEventArgs _Args)
		{
			if (_Args.ID != ulong.MaxValue)
			{
				if (List.Find(obj => (obj.ID == _Args.ID)) != null)
				{
					return false;
				}
			}

			List.Add(_Args);
			CleanList();
			SetDirty();
			return true;
		}

		/// <summary>
		/// Recounts unread entries and raises the outer class's static OnUpdateEvents with this
		/// list's type. The file write waits for the next SaveHistory.
		/// </summary>
		public void SetDirty()
		{
			IsDirty = true;
			ComputeUnreadCount();
			if (OnUpdateEvents != null) {
				OnUpdateEvents(Type);
			}
		}

	   	/// <summary>
	   	/// Writes only entries whose ID is ulong.MaxValue, the same ones LoadHistory keeps. Errors
	   	/// are logged, and IsDirty is cleared in every case, including a failed write, so the next
	   	/// write waits for another change.
	   	/// </summary>
	   	public void SaveHistory()
		{
			if (Flush && IsDirty)
			{
				TextWriter writer = null;
				try
				{
					string _FileName = GetHistoryFileName();
					List<ServerEventArgs> list = new List<ServerEventArgs> ();
					foreach (ServerEventArgs _Tmp in List) {
						if (_Tmp.ID == ulong.MaxValue)
							list.Add(_Tmp);
					}
					CreateDirectory();
					writer = new StreamWriter(_FileName);
					XmlSerializer serializer = new XmlSerializer(ListType, Types);
					serializer.Serialize(writer, list);
					Print.Log("History saved to file: " + _FileName);
				}
				catch (Exception _Exception)
				{
					Print.LogError(_Exception.ToString());
				}
				finally
				{
					if (writer != null)
						writer.Dispose();
				}
			}
			IsDirty = false;
		}
		
		/// <summary>
		/// Replaces List with the file contents, keeping only entries with ID ulong.MaxValue; a
		/// missing file gives an empty list. XmlSerializer raises InvalidOperationException on
		/// malformed XML, and that is logged as a warning. Other errors are logged as plain lines.
		/// In both cases the list stays empty.
		/// </summary>
		public void LoadHistory()
		{
			if (Flush) {

				try {
					string _FileName = GetHistoryFileName();
					List<ServerEventArgs> xmlList = new List<ServerEventArgs>();
					List = new List<ServerEventArgs>();
					if (File.Exists(_FileName))
					{
						using (TextReader reader = new StreamReader(_FileName))
						{
							XmlSerializer deserializer = new XmlSerializer(ListType, Types);

							xmlList = (List<ServerEventArgs>)deserializer.Deserialize(reader);
						}
						Print.Log("History loaded from: " + _FileName);
					}

					foreach(ServerEventArgs _Args in xmlList)
					{
						if(_Args.ID == ulong.MaxValue)
						{
							List.Add(_Args);
						}
					}
				}
				catch (InvalidOperationException _Exception)
				{
					Print.LogWarning("Unable to load the history file: " + GetHistoryFileName() + ", with exception: " + _Exception.ToString());
				}
				catch (Exception _Exception)
				{
					Print.Log("Unable to load the history file: " + GetHistoryFileName() + ", with exception: " + _Exception.ToString());
				}
			}
			
			IsDirty = false;
			ComputeUnreadCount();
		}

		public void ComputeUnreadCount()
		{
 			Unread = 0;
			foreach (ServerEventArgs _Args in List)
			{
				if (_Args.IsUnread)
					++Unread;
			}
		}
		
		/// <summary>
		/// The path is persistent data path, then the account ID, then FileName, e.g.
		/// &lt;persistent&gt;/&lt;account id&gt;/event_gifts.xml.
		/// </summary>
		string GetHistoryFileName() { return HWPath.Combine(HWPath.Combine(HWPath.PersistentDataPath, Account.instance.ID.ToString()), FileName); }

		void CreateDirectory() {
			string _Tmp = HWPath.Combine(HWPath.PersistentDataPath, Account.instance.ID.ToString());
			if (!Directory.Exists(_Tmp))
				Directory.CreateDirectory(_Tmp);
		}
		
		/// <summary>
		/// While the list is longer than MAX_HISTORY_ELEMENTS, removes the earliest entry whose ID
		/// is ulong.MaxValue. Entries with other IDs are never trimmed, so when only those remain
		/// the loop stops and the list can stay above the limit. Example: 101 entries whose first
		/// is at MaxValue lose that one and stop at 100.
		/// </summary>
		void CleanList()
		{
			while (List.Count > MAX_HISTORY_ELEMENTS)
			{
				bool _needToClean = false;
				for (int i = 0; i < List.Count; ++i)
				{
					if (List[i].ID == ulong.MaxValue)
					{
						List.RemoveAt(i);
						_needToClean = true;
						break;
					}
				}
				
				if (!_needToClean)
					break;
			}
		}
	}

	const string LAST_ACCOUNTS_KEY = "LAST_LOGGED_ACCOUNTS";
	const int MAX_HISTORY_ELEMENTS = 100;
	const float PRESENT_TIME = 1.0f;

	public static event System.Action<ServerEventType> OnUpdateEvents;

	/// <summary>
	/// Sets which categories get an EventsList in Initialize and the file each one uses. Message
	/// has an empty name, so its list is never saved or loaded.
	/// </summary>
	static readonly Dictionary<ServerEventType, string> m_FileNames = new Dictionary<ServerEventType, string> 
	{
		{ServerEventType.Achievements, "event_achievements.xml"},
		{ServerEventType.Chips, "event_chips.xml" },
		{ServerEventType.Friends, "event_friends.xml"},
		{ServerEventType.Gifts, "event_gifts.xml"},
		{ServerEventType.Message, string.Empty},
		{ServerEventType.Other, "event_other.xml"},
	};

	public Dictionary<ServerEventType, EventsList> History { get { return m_History; } }

	Dictionary<ServerEventType, EventsList> m_History = new Dictionary<ServerEventType, EventsList>();
	List<ServerEventArgs> m_EventQueue = new List<ServerEventArgs>();

	/// <summary>
	/// Starts at PRESENT_TIME so the first queued event is shown on the first eligible frame
	/// without waiting.
	/// </summary>
	float m_PresentTimer = PRESENT_TIME;

	/// <summary>
	/// Event types held back from display. They stay in the queue while later events of other types
	/// pass them.
	/// </summary>
	HashSet<Type> m_EventDelayedTypes = new HashSet<Type>();

	/// <summary>
	/// True while a shown dialog has not yet called its Return callback. It blocks both the queue
	/// and the timer.
	/// </summary>
	bool m_DialogOpened;

	public static EventManager instance;

	public static Type[] GameEventTypes {
		get {
			return new Type[]
			{
				typeof(AchievementGotEventArgs),
				typeof(LevelEarnedEventArgs),
				typeof(QuestUpdatedEventArgs)
			};
		}
	}

	/// <summary>
	/// Stored in player prefs as one comma-joined string; an absent or empty value gives an empty
	/// array.
	/// </summary>
	string[] LastAccounts {
		get {
			string _Tmp = PlayerPrefsController.GetString(LAST_ACCOUNTS_KEY, null);
			if (string.IsNullOrEmpty(_Tmp))
				return new string[0];
			return _Tmp.Split(',');
		}
		set {
			PlayerPrefsController.SetString(LAST_ACCOUNTS_KEY, string.Join(",", value));
		}
	}

	public EventManager()
	{
	}

	void Awake() {
		instance = this;
	}

	/// <summary>
	/// Saves dirty histories before the instance is cleared.
	/// </summary>
	void OnDestroy () {
		SaveHistory();
		instance = null;
	}

	/// <summary>
	/// Several handlers only turn one event into another EventSink event, and the handler for that
	/// second event here then enqueues it.
	/// </summary>
	void Start() {
		EventSink.Crosslogin += EventSink_Crosslogin;
		EventSink.Broadcast += EventSink_ServerEvent;
		EventSink.ServerMessage += EventSink_ServerEvent;
		EventSink.LevelEarned += EventSink_ServerEvent;
		EventSink.GiftReceived += EventSink_ServerEvent;
		EventSink.GiftOffer += EventSink_ServerEvent;
		EventSink.AchievementGot += EventSink_ServerEvent;
		EventSink.GameInvite += EventSink_ServerEvent;
		EventSink.MessageReceive += EventSink_MessageReceive;
		EventSink.BalanceUpdate += EventSink_BalanceUpdated;
		EventSink.PlayerHelp += EventSink_ServerEvent;
		EventSink.Lossbonus += EventSink_ServerEvent;
		EventSink.BoughtGold += EventSink_ServerEvent;
		EventSink.BoughtLotteryTickets += EventSink_ServerEvent;
		EventSink.EarnedChips += EventSink_ServerEvent;
		EventSink.InviteBonus += EventSink_ServerEvent;
		EventSink.EverydayLottery += EventSink_EverydayLottery;
		EventSink.ChipsGifted += EventSink_ServerEvent;
		EventSink.BoughtChips += EventSink_ServerEvent;
		EventSink.BoughtVip += EventSink_ServerEvent;
		EventSink.AcceptedAsBuddy += EventSink_AcceptedAsBuddy;
		EventSink.FriendshipRequest += EventSink_ServerEvent;

		DailyQuestManager.OnUpdateQuest += EventSink_QuestUpdated;
		EventSink.FriendStatusChanged += EventSink_FriendStatusChanged;
		EventSink.FriendOnline += EventSink_FriendOnline;
		EventSink.NewTableCategoryAvaialbe += EventSink_NewTableCategoryAvaialbe;
		EventSink.BuddyStartedPlaying += EventSink_BuddyStartedPlaying;
		EventSink.FriendStartedPlaying += EventSink_FriendStartedPlaying;
		EventSink.BuddiesPlayingGame += EventSink_BuddiesPlayingGame;
		EventSink.FriendsPlayingGame += EventSink_FriendsPlayingGame;
	}
	
	// Cleans the script up when not in use.
	void OnDisable () {
		EventSink.Crosslogin -= EventSink_Crosslogin;
		EventSink.Broadcast -= EventSink_ServerEvent;
		EventSink.ServerMessage -= EventSink_ServerEvent;
		EventSink.LevelEarned -= EventSink_ServerEvent;
		EventSink.GiftReceived -= EventSink_ServerEvent;
		EventSink.GiftOffer -= EventSink_ServerEvent;
		EventSink.AchievementGot -= EventSink_ServerEvent;
		EventSink.GameInvite -= EventSink_ServerEvent;
		EventSink.MessageReceive -= EventSink_MessageReceive;
		EventSink.BalanceUpdate -= EventSink_BalanceUpdated;
		EventSink.PlayerHelp -= EventSink_ServerEvent;
		EventSink.Lossbonus -= EventSink_ServerEvent;
		EventSink.BoughtGold -= EventSink_ServerEvent;
		EventSink.BoughtLotteryTickets -= EventSink_ServerEvent;
		EventSink.EarnedChips -= EventSink_ServerEvent;
		EventSink.InviteBonus -= EventSink_ServerEvent;
		EventSink.EverydayLottery -= EventSink_EverydayLottery;
		EventSink.ChipsGifted -= EventSink_ServerEvent;		
		EventSink.BoughtChips -= EventSink_ServerEvent;
		EventSink.BoughtVip -= EventSink_ServerEvent;
		EventSink.AcceptedAsBuddy -= EventSink_AcceptedAsBuddy;
		EventSink.FriendshipRequest -= EventSink_ServerEvent;
		EventSink.BuddiesPlayingGame -= EventSink_BuddiesPlayingGame;
		EventSink.FriendsPlayingGame -= EventSink_FriendsPlayingGame;
		DailyQuestManager.OnUpdateQuest -= EventSink_QuestUpdated;
		EventSink.FriendStatusChanged -= EventSink_FriendStatusChanged;
		EventSink.FriendOnline -= EventSink_FriendOnline;
		EventSink.NewTableCategoryAvaialbe -= EventSink_NewTableCategoryAvaialbe;
		EventSink.BuddyStartedPlaying -= EventSink_BuddyStartedPlaying;
		EventSink.FriendStartedPlaying -= EventSink_FriendStartedPlaying;
	}

	/// <summary>
	/// The timer advances only while events wait and no dialog is open. Example: after a dialog
	/// returns, the timer is 0, so the next event is shown about one second later. Each firing
	/// shows at most one event: the first one whose type is not delayed.
	/// </summary>
	void Update()
	{
		if (m_EventQueue.Count > 0 && !m_DialogOpened)
		{
			m_PresentTimer += Time.deltaTime;
			if (m_PresentTimer >= PRESENT_TIME)
			{
				m_PresentTimer = 0;				
				for (int i = 0; i < m_EventQueue.Count; ++i) {
					ServerEventArgs _Args = m_EventQueue[i];
					if (!m_EventDelayedTypes.Contains(_Args.GetType())) {
						m_EventQueue.RemoveAt(i);
						PresentServerEvent(_Args);
						break;
					}
				}
			}
		}
		SaveHistory();
	}

	public void ClearEventQueue()
	{
		m_EventQueue.Clear();
	}

	public void StopDelayEvents(params Type[] _Types)
	{
		foreach (Type type in _Types) {
			m_EventDelayedTypes.Remove(type);
		}
	}

	public void StartDelayEvents(params Type[] _Types)
	{
		foreach (Type type in _Types) {
			if (!m_EventDelayedTypes.Contains(type))
			{
				m_EventDelayedTypes.Add(type);
			}
		}
	}
		
	/// <summary>
	/// Builds a modal view from the event. If the view is an IServerEventView, the queue stays
	/// blocked until its Return callback resets the flag and the timer. Otherwise CleanUp runs at
	/// once, so the queue continues.
	/// </summary>
	private void PresentServerEvent(ServerEventArgs _Args)
	{
		if (_Args == null)
			return;
		
		IServerEventView _Tmp = null;
		
		_Tmp = _Args.CreateView(null, new Rect(), UIContentStyle.Modal) as IServerEventView;

		System.Action CleanUp = () =>
		{
			m_DialogOpened = false;
			m_PresentTimer = 0;

			if (_Tmp != null) {
				_Tmp.Remove(false);
			}
		};

		if (_Tmp != null) {
			Print.Log("EventManager: showing " + _Args.GetType().Name);
			m_DialogOpened = true;
			_Tmp.Return = () =>
			{
				m_DialogOpened = false;
				m_PresentTimer = 0;
			};
		}
		
		if (!m_DialogOpened)
			CleanUp();
	}
	
	public void ComputeUnreadCount(ServerEventType _Type)
	{
		EventsList _List = null;
		if (History.TryGetValue(_Type, out _List)) {
			_List.ComputeUnreadCount();
		}
	}

	public void SetDirty(ServerEventType _Type) {
		EventsList _List = null;
		if (History.TryGetValue(_Type, out _List)) {
			_List.SetDirty();
		}
	}

	/// <summary>
	/// Saves the old lists before dropping them, since their file paths use the account ID current
	/// at save time. Then it builds one list per m_FileNames entry, each loading its own file, and
	/// asks the server for user events.
	/// </summary>
	public void Initialize(bool _Offline = true)
	{
		m_EventQueue.Clear();
		m_EventDelayedTypes.Clear();
		m_DialogOpened = false;
		SaveHistory();
		Type[] _Types = EventManagerPrebuild.CachedTypes;

		m_History = new Dictionary<ServerEventType, EventsList>();
		foreach(KeyValuePair<ServerEventType, string> _Tmp in m_FileNames) {
			m_History.Add(_Tmp.Key, new EventsList(_Tmp.Key, _Tmp.Value, _Types));
		}

		GetUserEvents(_Offline);
	}
	
	public void GetUserEvents(bool _Offline = true) {
		GameClient.instance.Send(new Network.Packets.GetUserEvents(_Offline));
	}

	/// <summary>
	/// Matches are gathered first and removed in a second pass, because removing from List while
	/// enumerating it would throw. DeleteEvent is called on each match and its result is removed
	/// from the list. The list is marked dirty only if something matched.
	/// </summary>
	public void RemoveMessages(Predicate<MessageReceiveEventArgs> _Predicate) {
		EventsList _Tmp = null;
		if (m_History.TryGetValue(ServerEventType.Message, out _Tmp) && (_Tmp != null)) {
			List<MessageReceiveEventArgs> _RemovedMessages = new List<MessageReceiveEventArgs>();
			foreach (ServerEventArgs _Tmp2 in _Tmp.List) {
				MessageReceiveEventArgs _Tmp3 = _Tmp2 as MessageReceiveEventArgs;
				if ((_Tmp3 != null) && _Predicate(_Tmp3)) {
					_RemovedMessages.Add(_Tmp3);
				}
			}
			foreach (MessageReceiveEventArgs _Tmp2 in _RemovedMessages) {
				_Tmp.List.Remove(_Tmp2.DeleteEvent());
			}
			if (_RemovedMessages.Count > 0) {
				_Tmp.SetDirty();
			}
		}
	}

	/// <summary>
	/// Stores the event in its category list unless it is NotLoggable or its type has no list.
	/// Offline events are never queued for display, and DeleteEvent is called on them when no list
	/// exists. Live events are queued only if PushEvent did not reject them as duplicates. Returns
	/// false only for such a duplicate.
	/// </summary>
	public bool EnqueueEvent(ServerEventArgs _Args)
	{
		EventsList _Tmp = null;
		bool ok = true;
		if (m_History.TryGetValue(_Args.Type, out _Tmp) && _Tmp != null && _Args.Type != ServerEventType.NotLoggable) {
			ok = _Tmp.PushEvent(_Args);
		}

		if (_Args.Offline) {
			if (_Tmp == null) {
				_Args.DeleteEvent();
			}
		}
		else if(ok) {
			m_EventQueue.Add(_Args);
		}

		return ok;
	}

	void EventSink_EverydayLottery(EverydayLotteryEventArgs _Args)
	{
		if (_Args != null)
		{
			EventSink_ServerEvent (_Args);
		}
	}

	void EventSink_AcceptedAsBuddy(ServerEventArgs _Args) {
		FriendManager.instance.RefreshFriends(true);
		EventSink_ServerEvent(_Args);
	}

	void EventSink_Crosslogin()	{
		MenuLogin.Relogin("MESSAGES_EVENT_CROSSLOGIN_TEXT");
	}
	
	void EventSink_FriendOnline(FriendOnlineEventArgs _Args) {
		if (_Args != null && Account.instance.EnableFriendsOnlineStatuses)
		{
			EventSink_ServerEvent(_Args);
		}
	}
	
	/// <summary>
	/// Turns an online status change of a known friend into a FriendOnline event. That event comes
	/// back through EventSink_FriendOnline and is shown only if the account enables online
	/// statuses.
	/// </summary>
	void EventSink_FriendStatusChanged(FriendStatusChangedEventArgs _Args) {
		if (_Args != null && FriendManager.instance != null) {
			PlayerInfo _Friend = FriendManager.instance.GetFriend(_Args.ID);
			if (_Args.Online && (_Friend != null)) {
				EventSink.InvokeFriendOnline(new FriendOnlineEventArgs(_Friend, _Args.GameID));
			}
		}
	}
	
	void EventSink_NewTableCategoryAvaialbe(NewTableCategoryAvailableEventArgs _Args) {
		if (_Args != null) {
			EventSink_ServerEvent(_Args);
		}
	}
	
	/// <summary>
	/// Handles only completed quests. An entry with the same quest ID is updated in place instead
	/// of adding another. If there is none, the new args are enqueued first and then get the same
	/// updates. SetDirty causes the change to be saved and reported to OnUpdateEvents.
	/// </summary>
	void EventSink_QuestUpdated(QuestUpdatedEventArgs _Args) {
		if ((_Args == null) || !_Args.Quest.Done) {
			return;
		}
		QuestUpdatedEventArgs _ExistedEventArgs = null;
		EventsList _EventList = null;
		if (History.TryGetValue(_Args.Type, out _EventList)) {
			foreach (ServerEventArgs _Tmp in _EventList.List) {
				if (_Tmp is QuestUpdatedEventArgs) {
					QuestUpdatedEventArgs _Tmp1 = _Tmp as QuestUpdatedEventArgs;
					if ((_Tmp1 != null) && (_Tmp1.Quest != null) && (_Args.Quest != null) && (_Tmp1.Quest.ID == _Args.Quest.ID)) {
						_ExistedEventArgs = _Tmp1;
						break;
					}
				}
			}
		}
		if (_ExistedEventArgs == null) {
			EventSink_ServerEvent(_ExistedEventArgs = _Args);
		}
		_ExistedEventArgs.DateOfLastChange = DateTime.Now;
		_ExistedEventArgs.Quest = _Args.Quest;
		_ExistedEventArgs.Claimed = _Args.Claimed;
		SetDirty(_Args.Type);
	}
	
	/// <summary>
	/// Converts the event only for players found among friends. The resulting FriendStartedPlaying
	/// event is enqueued by EventSink_FriendStartedPlaying.
	/// </summary>
	void EventSink_BuddyStartedPlaying(BuddyStartedPlayingEventArgs _Args) {
		if (_Args != null && FriendManager.instance != null) {
			PlayerInfo _Player = FriendManager.instance.GetFriend(_Args.PlayerID);
			if (_Player != null) {
				EventSink.InvokeFriendStartedPlaying(new FriendStartedPlayingEventArgs(_Player, _Args.GameID));
			}
		}
	}
	
	void EventSink_FriendStartedPlaying(FriendStartedPlayingEventArgs _Args) {
		if (_Args != null) {
			EventSink_ServerEvent(_Args);
		}
	}
		
	/// <summary>
	/// Resolves the IDs to known friends and raises FriendsPlayingGame only when at least three are
	/// found. Example: five IDs of which two are friends raise nothing.
	/// </summary>
	void EventSink_BuddiesPlayingGame(BuddiesPlayingGameEventArgs _Args) {
		if ((_Args == null) || (FriendManager.instance == null) || (_Args.PlayerIDs == null))
			return;
		List<PlayerInfo> _Friends = new List<PlayerInfo>();
		foreach (ulong _FriendID in _Args.PlayerIDs) {
			PlayerInfo _Friend = FriendManager.instance.GetFriend(_FriendID);
			if (_Friend != null)
				_Friends.Add(_Friend);
		}
		if (_Friends.Count < 3) {
			return;
		}
		EventSink.InvokeFriendsPlayingGame(new FriendsPlayingGameEventArgs(_Friends, _Args.TotalPlayerCount, _Args.GameID));
	}

	void EventSink_FriendsPlayingGame(FriendsPlayingGameEventArgs _Args) {
		if (_Args != null) {
			EventSink_ServerEvent(_Args);
		}
	}

	void EventSink_ServerEvent(ServerEventArgs _Args) {
		EnqueueEvent(_Args);
	}
	
	/// <summary>
	/// Announces a newly reachable table category once per category. Nothing happens at a
	/// tournament table or with more than one playing table. Example: the amount unlocks category 3
	/// and the highest played is 2, so 3 is stored and NewTableCategoryAvailable is raised and then
	/// enqueued. A later update that still reaches only 3 does nothing, and a result of 0 is
	/// ignored.
	/// </summary>
	void EventSink_BalanceUpdated(BalanceUpdateEventsArgs _Args) {
		if ((Account.instance != null) && hater.ExtensionUINode.IsNotNULL(MultiviewManager.instance)) {
			Table _CurrentTable = MultiviewManager.instance.CurrentView as Table;
			if (hater.ExtensionUINode.IsNotNULL(_CurrentTable) && _CurrentTable.Session.Tournament) {
				Print.Log("It is Tournament Table, don't show notification");
				return;
			}
			IEnumerable<Table> _PlayingTables = TableManager.instance.GetPlayingTables();
			if (_PlayingTables.Count() > 1) {
				Print.Log("Count of Playing Tables > 1, don't show notificaiton");
				return;
			}
			int _MaxAvailableCategoryID = Account.instance.GetMaxAvailableDeskCategoryID(AppConfig.GAME_ID, _Args.Amount);
			int _MaxPlayedCategoryID = Account.instance.GetMaxPlayedDeskCategoryID(AppConfig.GAME_ID);
			Print.Log(String.Format("Balance Changed, MaxCategory={0}, CurrentCategory={1}, Amount={2}", _MaxAvailableCategoryID, _MaxPlayedCategoryID, _Args.Amount));
			if ((_MaxAvailableCategoryID <= _MaxPlayedCategoryID) || (_MaxAvailableCategoryID == 0)) {
				return;
			}
			Account.instance.SetMaxPlayedDeskCategoryID(AppConfig.GAME_ID, _MaxAvailableCategoryID);
			EventSink.InvokeNewTableCategoryAvailabe(new NewTableCategoryAvailableEventArgs(_MaxAvailableCategoryID));
		}
	}

	/// <summary>
	/// A message whose PlayerID equals the account ID has DeleteEvent called and is then enqueued
	/// like any other. MessageEnqueue is raised only when EnqueueEvent accepted the message.
	/// </summary>
	void EventSink_MessageReceive(MessageReceiveEventArgs _Args) {
		if (_Args.Message.PlayerID == Account.instance.ID)
			_Args.DeleteEvent();
		if (EnqueueEvent(_Args))
			EventSink.InvokeMessageEnqueue(_Args);
	}

	void SaveHistory()
	{
		if (m_History != null)
		{
			foreach (var _Tmp in m_History)
			{
				_Tmp.Value.SaveHistory();
			}
		}
	}
}

/*
 * Abstract base for a game-table view in the multiview UI. It keeps the seated players, raises
 * events when they join or leave and posts dealer chat lines about it. Incoming chat is filtered
 * by mute and complaint state, and texts flagged for notification are queued. Camera view changes
 * are tracked so that LoadMessage is skipped while the GUICamera moves. Quitting goes through
 * CloseTable, which detaches the view from its slot and runs the session's return action or opens
 * the main menu. A static count of non-tutorial tables keeps the screen awake while it is above
 * zero.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public abstract class Table : MultiviewNode
{
    public event Action<ChatEntity> ChatHistoryUpdated;
    public event Action<ChatAction> ChatActionAdded;

	public event Action<PlayerBase> PlayerAdded;
    public event Action<PlayerBase> PlayerRemoved;

	/// <summary>
	/// Shared by all tables; only non-tutorial tables change it, in DoAwake and DoDestroy.
	/// </summary>
	private static int m_TablesQty = 0;

	private GUICamera m_GUICamera;
	public GUICamera GUICamera
	{
		get { return m_GUICamera; }
		set
		{
			// Handlers are removed from the old camera before it is replaced, so a camera that was
			// swapped out no longer updates this table.
			UnsubscribeGUICameraEvents();

			m_GUICamera = value;

			if (null != m_GUICamera)
			{
				// The camera may already be moving before the subscription, so its current state
				// is copied in.
				m_CameraIsMoving = GUICamera.IsStartedMove;

				SubscribeForCameraMovingEvent();
			}
		}
	}

	public UINode UIRootForPlayerChat { get; protected set; }
	public UIFastActionsPanel FastActionsPanel { get; protected set; }
	public UINode UIRootForMessage { get; protected set; }
	public GUIGiftAnimator GUIGiftAnim { get; protected set; }

	public bool DealerMuted { get; set; }
	public bool ObserversMuted { get; set; }

	public bool AllMuted { get; set; }

	public SoundStore SoundStore { get; protected set; }

	public UIWinnerFrame WinnerFrame { get; private set; }

	public bool DidBuyInThisRound { get; set; }
	protected bool m_CameraIsMoving;

	private List<PlayerBase> m_Players = new List<PlayerBase>();
	public PlayerBase[] Players
	{
		get
		{
			// Each call allocates a new array, so loops over it are not affected by players added
			// or removed meanwhile.
			return m_Players.ToArray();
		}
	}

	protected bool RateMeRequest { get; private set; }

	/// <summary>
	/// Set by CloseTable and never cleared here; it makes QuitToMenu and QuitWithError refuse a
	/// second quit.
	/// </summary>
	private bool m_Leaved;

    private Session m_Session;
	public Session Session
	{
		get
		{
			return m_Session;
		}
		protected set
		{
			// The SpectateChanged handler moves from the old session to the new one. OnSpectate
			// fires only when the reference actually changes, so assigning the same session again
			// doesn't fire it.
			if(m_Session != null)
			{
				m_Session.SpectateChanged -= OnSpectate;
			}

			bool sessionChanged = ( m_Session != value );

			m_Session = value;

			if(m_Session != null)
			{
				m_Session.SpectateChanged += OnSpectate;
			}

			if(null != m_Session && sessionChanged)
				OnSpectate(m_Session.Spectate);
		}
	}

    public GUIChatView GUIFreeChatMsg { get; protected set; }

	public override UIEventType SupportEvents {
		get {
			return base.SupportEvents | UIEventType.Input;
		}
	}

	#region Properties

	/// <summary>
	/// Filled by AddChatText when notification is requested, and drained by DequeueChatMessage.
	/// </summary>
	private List<ChatText> m_Notifications = new List<ChatText>();

	/// <summary>
	/// Removes and returns the oldest queued text that passes the filter; a null filter matches the
	/// first one. It returns null when nothing matches.
	/// </summary>
	public ChatText DequeueChatMessage( Func<ChatText, bool> _ConditionFunc = null )
	{
		for ( int i = 0; i < m_Notifications.Count; i++ )
		{
			if ( null == _ConditionFunc || _ConditionFunc( m_Notifications[i] ) )
			{
				ChatText result = m_Notifications[i];
				m_Notifications.RemoveAt( i );
				return result;
			}
		}

		return null;
	}

	public virtual bool Replay
	{
		get { return false; }
	}

	public bool IsRegularTable
	{
		get { return false == IsTutorial && Session != null && false == Session.Tournament; }
	}

	public virtual bool IsTutorial
	{
		get { return false; }
	}

	public virtual ITimeProvider TimeProvider
	{
		get { return DefaultTimeProvider.Instance; }
	}

	#endregion

	#region Methods

	public abstract Rect ChatButtonRect
	{
		get;
	}

	public abstract bool GetRectForPlayer(PlayerBase _Player, ref Rect _Rect);
	public abstract UINode GetGiftView(ulong _PlayerID);

	public void AddPlayer( PlayerBase _PlayerToAdd )
	{
		if ( null == _PlayerToAdd )
			return;

		// Duplicates are detected with ==; a duplicate only logs a warning and raises no event.
		PlayerBase player = m_Players.FirstOrDefault( _PlayerInList => { return _PlayerInList == _PlayerToAdd; } );
        if ( null == player )
        {
            m_Players.Add( _PlayerToAdd );

            OnPlayerAdded( _PlayerToAdd );
        }
        else
        {
            LogWarning( "An attempt to add a player with ID : " + _PlayerToAdd.Info.ID + " to the table but the table already contains him." );
        }
	}

	public void RemovePlayer(PlayerBase _PlayerToRemove)
	{
        if ( null == _PlayerToRemove )
            return;

        PlayerBase player = m_Players.FirstOrDefault( _PlayerInList => { return _PlayerInList == _PlayerToRemove; } );
		if( null != player )
		{
			m_Players.Remove( _PlayerToRemove );

            OnPlayerRemoved( _PlayerToRemove );
		}
        else
        {
            LogWarning( "An attempt to remove a player with ID : " + _PlayerToRemove.Info.ID + " from the table but the table does not contain him." );
        }
	}

	public void RemoveAllPlayers()
	{
		// The list is copied and cleared before the callbacks run, so handlers already see the
		// table without players.
		List<PlayerBase> playersList = new List<PlayerBase>( m_Players );
		m_Players.Clear();

		foreach( PlayerBase actualPlayer in playersList )
		{
			OnPlayerRemoved( actualPlayer );
		}
	}

	/// <summary>
	/// Only players already at the table are refreshed; unknown IDs are ignored and never added.
	/// </summary>
	public void UpdateAllPlayers(IEnumerable<PlayerInfo> _Players)
	{
		foreach(PlayerInfo playerInfo in _Players)
		{
			PlayerBase actualPlayer = GetPlayerByID(playerInfo.ID);
			if(null != actualPlayer)
				actualPlayer.Info.CopyFrom(playerInfo);
		}
	}

    public PlayerBase GetPlayerByID( ulong _PlayerID )
    {
        foreach ( PlayerBase player in Players )
        {
            if ( null != player && player.Info.ID == _PlayerID )
                return player;
        }

        return null;
    }

    public T GetPlayerByID<T>( ulong _PlayerID ) where T : PlayerBase
    {
        foreach ( PlayerBase player in Players )
        {
            if ( null != player && player.Info.ID == _PlayerID && player is T )
                return player as T;
        }

        return null;
    }

    public T GetPlayerByPlace<T>( int _PlayerPlaceIndex ) where T : PlayerBase
    {
        foreach ( PlayerBase player in Players )
        {
            if ( null != player && player.PlaceIndex == _PlayerPlaceIndex && player is T )
                return player as T;
        }

        return null;
    }

    public void GiftDialogForPlayer( PlayerBase _FirstPlayer )
    {
        // Session must be set, since it is read before any null check. Observers get an
        // explanatory dialog instead of the shop.
        if ( false == Session.Spectate )
        {
            if ( ExtensionUINode.IsNULL( this ) )
            {
                Print.LogError( "this is null!" );
                return;
            }

            if ( null == _FirstPlayer )
            {
                Print.LogError( "_FirstPlayer is null!" );
                return;
            }

            // The chosen player goes first in the list, followed by the other players who are not
            // leaving.
            List<PlayerInfo> playerInfos = new List<PlayerInfo>();
            playerInfos.Add( _FirstPlayer.Info );

            foreach ( PlayerBase player in Players )
            {
                if ( null != player && false == player.Leave && _FirstPlayer != player )
                {
                    playerInfos.Add( player.Info );
                }
            }

            UIDialogShop.Instantiate( this, playerInfos.ToArray(), ShopClassType.Gift );
        }
        else
        {
            UIDialogText.Instantiate( UIDialogModal.DEFAULT_ID, Language.Get( "CANT_SEND_GIFT_FROM_OBSERVE_TITLE" ), 
                Language.Get( "CANT_SEND_GIFT_FROM_OBSERVE_MESSAGE" ), true, 
                UIDialog.BehaviourType.HideIfHidden );

            StatisticManager.LogErrorMessage( "CANT_SEND_GIFT_FROM_OBSERVE_MESSAGE" );
        }
    }

    public void AddChatText( ChatText _ChatText, bool _Notificate )
    {
        // Empty text is dropped with a warning, while muted senders are dropped silently. Every
        // accepted text raises the history event, and it is queued for notification only when
        // _Notificate is set.
        if ( String.IsNullOrEmpty( _ChatText.Text ) )
        {
            LogWarning( "Got null or empty text to add to the chat!" );
            return;
        }

        if ( false == NeedAddChatText( _ChatText.PlayerID ) )
        {
            return;
        }

        if(_Notificate)
            m_Notifications.Add( _ChatText );

        OnChatHistoryUpdated( _ChatText );
    }

	public void AddChatAction( ChatAction _Action )
	{
        OnChatHistoryUpdated( _Action );
    }

	public virtual void OpenChat(string _Text)
	{
	}

	public void ShowDialogChipsBuyInGame()
	{
		// Seated, non-tournament players with an account get the in-game buy-in dialog; everyone
		// else is sent to the chips page of the store.
		if(false == Session.Spectate && false == Session.Tournament && Account.instance != null)
		{
			PlayerBase currentPlayer = GetPlayerByID(Account.instance.ID);

			UIDialogChipsBuyInGame.Instantiate(this, Session.Table,
											   (currentPlayer != null) ? currentPlayer : Account.instance.DialogHolder
											   , new Action<long>(
												(_Amount) =>
												{
													// Only blackjack sends a pay-in packet here. On
													// success it leaves spectate mode and sets
													// DidBuyInThisRound, and on failure it closes the
													// processing indicator and shows an error.
													switch(Session.Table.GameID)
													{
													case GameID.ROULETTE:
														break;

													case GameID.BLACKJACK:
														GameClient.instance.Send(new Network.Packets.BlackjackPayInTable(Session.Table.ID, _Amount, delegate
															{
																Session.Spectate = false;
																DidBuyInThisRound = true;

																															   }
																				 ,delegate
																{
																	UIProcessing.DestroyInstance();
																	UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"),
														         					 Language.Get("ERROR_PACKET_GET_TRANSFER_LIMIT"), true,
																					 UIDialog.BehaviourType.HideIfHidden);
																})
														);
														break;

													case GameID.POKER:
														break;
													}

													// The info dialog follows the switch for every game
													// ID, before any blackjack packet reply arrives.
													UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("GENERAL_INFO"),
													                 Language.Get("DIALOG_CHIPS_ADDINGAME_INFO"), true,
													                 UIDialog.BehaviourType.HideIfHidden,true);
												})
											   , new Action(() => {})
											   );
		}
		else
		{
			MenuStore.Instantiate(UIStore.PageType.Chips);
		}
	}

    public void QuitToMenu( bool _RateMeRequest, bool _Confirmation, string _DialogTitle = "DIALOG_LEAVE_TABLE_TITLE", 
        string _DialogText = "DIALOG_LEAVE_TABLE_TEXT", Action _Success = null )
    {
		Log("Try quit from table to menu");
		if(ExtensionUINode.IsNULL(this))
		{
			LogWarning("Can't quit: this is already null!");
			return;
		}
		if(m_Leaved)
		{
			LogWarning("Can't leave: already leaving!");
			return;
		}
		if(_Confirmation)
		{
			// Switching to this table's slot first puts the confirmation dialog over this table;
			// CloseTable runs only from the Yes button, which Return also triggers.
			MultiviewManager.instance.SwitchToView(Slot);
			Action ok = new Action( () =>
			{
				CloseTable(_RateMeRequest);

                if ( null != _Success )
                {
                    _Success();
                }
			} );
			
			UIDialogText.Instantiate("LEAVE_TABLE_DIALOG", Language.Get(_DialogTitle),
			                         Language.Get(_DialogText),
			                         new UIContentButton[]
			                         {
				new UIContentButton() { Text = Language.Get("DIALOG_QUIT_NO") },
				new UIContentButton() { Text = Language.Get("DIALOG_QUIT_YES"), Type = UIContentButton.ButtonType.Positive, Delegate = ok, HotKey = KeyCode.Return },
			}, true, UIPriority.Dialog, UIDialog.BehaviourType.HideIfHidden);
		}
		else
        {
            CloseTable(_RateMeRequest);
            if ( null != _Success )
            {
                _Success();
            }
        }        
	}

    public void QuitWithError(string _Error)
    {
        Log("Try quit from table with error");
        if (ExtensionUINode.IsNULL(this))
        {
            LogWarning("Can't quit: this is already null!");
            return;
        }
        if (m_Leaved)
        {
            LogWarning("Can't leave: already leaving!");
            return;
        }

        // An error quit never requests a rating, and the error dialog appears only for non-empty
        // text.
        CloseTable(false);
        if (!string.IsNullOrEmpty(_Error))
        {
            UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), _Error, true,
                                     UIDialog.BehaviourType.Nothing);
            StatisticManager.LogErrorMessage("QUIT_WITH_ERROR");
        }
    }

    public override void OnDetachView()
    {
        base.OnDetachView();
        // Event buffering for this table's ID is stopped before the node is removed.
        if (ExtensionUINode.IsNotNULL(this) && Session != null && Session.Table != null)
        {
            EventBuffer.FinishListenTable(Session.Table.ID);
        }

        if (ExtensionUINode.IsNotNULL(this))
        {
            Remove(0);
        }
    }

	#endregion

	#region UINode
    protected override void DoAwake()
    {
        base.DoAwake();
        if (!IsTutorial)
        {
            m_TablesQty++;
        }
        // The counter is checked after the increment, so even a tutorial table keeps the screen
        // awake while other tables exist.
        if (m_TablesQty > 0)
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }
        EventSink.ChatMessage += EventSink_ChatMessage;

		if(null != UIRender.instance)
		{
			// The winner frame is created only when a UIRender instance exists; DoDestroy removes
			// it if present.
			WinnerFrame = UIWinnerFrame.Create(this, "winner_effect", new Rect(0, 0, GUIPlayerViewPortrait.DEFAULT_WIDTH, GUIPlayerViewPortrait.DEFAULT_HEIGHT), false);
		}
	}
    protected override void DoDestroy()
    {
        base.DoDestroy();
        if (!IsTutorial)
        {
            m_TablesQty--;
        }
        if (m_TablesQty == 0)
        {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        }
        // Everything DoAwake subscribed is released here, together with the session and camera
        // handlers.
        EventSink.ChatMessage -= EventSink_ChatMessage;

		UnsubscribeGUICameraEvents();

		if(DialogManager.instance != null)
			DialogManager.instance.Show();
		if(EventManager.instance != null)
			EventManager.instance.StopDelayEvents(EventManager.GameEventTypes);
		if(SoundManager.instance != null)
			SoundManager.instance.StopAllVoicesAndCleanQueue();

		if(ExtensionUINode.IsNotNULL(WinnerFrame))
			WinnerFrame.Remove(-1);

		if(m_Session != null)
			m_Session.SpectateChanged -= OnSpectate;
    }

	public override void OnProcessEvent(UIEvent _Event)
	{
		base.OnProcessEvent(_Event);

		if(_Event.Type == UIEventType.Input)
		{
			if(_Event.KeyCode == KeyCode.Escape)
			{
				// Escape asks for confirmation and requests a rating, then consumes the event.
				QuitToMenu(true, true);
				UseEvent(_Event);
			}
		}
	}

    #endregion

    #region Logging

	public void Log(string _Log)
	{
		Print.Log(PrefixLog(_Log));
	}
	public void LogWarning(string _Log)
	{
		Print.LogWarning(PrefixLog(_Log));
	}
	public void LogError(string _Log)
	{
		Print.LogError(PrefixLog(_Log));
	}

    #endregion

	protected void OnStartChangeView(Enum _View)
	{
		m_CameraIsMoving = true;
	}

	protected void OnFinishChangeView(Enum _View)
	{
		m_CameraIsMoving = false;
	}

    void EventSink_ChatMessage( ChatMessageEventArgs _Args )
    {
        if ( false == CheckEvent( _Args ) )
            return;

        Log( _Args.Timestamp + " [CHAT] : " + _Args.Text );
        AddChatText( _Args.Text, true );
    }

	public virtual bool CheckEvent(GameEventArgs _Args)
	{
		// An event belongs to this table only if the table IDs match and its replay flag matches
		// Replay.
		return ExtensionUINode.IsNotNULL(this) &&
			Session != null && Session.Table != null &&
			Session.Table.ID == _Args.TableID &&
			Replay == _Args.Replay;
	}



	protected virtual void OnPlayerAdded( PlayerBase _Obj )
    {
        if ( null != PlayerAdded )
            PlayerAdded( _Obj );

        // Join and leave lines are sent as dealer chat with the local short time and the player's
        // nick, and are never queued as notifications.
        AddChatText( new ChatText() { Text = Utility.StringFormat( Language.Get( "POKER_CHAT_PLAYER_ENTERED_GAME" ), System.DateTime.Now.ToShortTimeString(), _Obj.Info.Nick.ToString() ), Nick = Language.Get( "DEALER" ) }, false );
    }

	protected virtual void OnPlayerRemoved(PlayerBase _Obj)
    {
        if ( null != PlayerRemoved )
            PlayerRemoved( _Obj );

        AddChatText( new ChatText() { Text = Utility.StringFormat( Language.Get( "POKER_CHAT_PLAYER_LEAVED_GAME" ), DateTime.Now.ToShortTimeString(), _Obj.Info.Nick.ToString() ), Nick = Language.Get( "DEALER" ) }, false );
    }

    void Update()
    {
        DoUpdate();
    }

    /// <summary>
    /// Unity calls Update every frame; subclasses extend DoUpdate rather than Update.
    /// </summary>
    protected virtual void DoUpdate()
    {
        CheckMessage();
    }

	private void UnsubscribeGUICameraEvents()
	{
		if(null != m_GUICamera)
		{
			UnSubscribeForCameraMovingEvent();
		}
	}

	private void CloseTable(bool _RateMeRequest)
    {
		// m_Leaved is set before any UI work, so a quit started from a callback further down is
		// rejected.
		m_Leaved = true;
		RateMeRequest = _RateMeRequest;

        MultiviewSlot? slot = MultiviewManager.instance.GetSlotByView(this);
        if (slot != null)
        {
            MultiviewManager.instance.DetachViewFromSlot( (MultiviewSlot)slot );
        }

        ReturnFromTable();
		if(Account.instance != null && Account.instance.MarathonDailyBonus.CanShow)
		{
			UIDialogMarathonBonus.Instantiate(true);
		}
		ChartBoostManager.Show(ChartBoostManager.GameplayAd);
    }

    #region Callbacks

    private void OnChatHistoryUpdated( ChatEntity _Entity )
    {
        if ( null != ChatHistoryUpdated )
            ChatHistoryUpdated( _Entity );
    }

	
	/// <summary>
	/// Player ID 0 is treated as the dealer and is blocked only by AllMuted or DealerMuted. For
	/// example, a seated player is blocked by AllMuted, by their own Muted flag, or by a Behave or
	/// Trading complaint on their info. Any other ID is checked against the ComplaintManager and
	/// then against ObserversMuted.
	/// </summary>
	private bool NeedAddChatText( ulong _PlayerId )
	{
        if ( 0 == _PlayerId )
        {
            return false == AllMuted && false == DealerMuted;
        }

		foreach ( PlayerBase p in Players )
		{
			if ( p.Info.ID == _PlayerId )
			{
				return false == ( AllMuted || p.Muted || ( null != p.Info && ( p.Info.HasComplaint( ComplaintManager.ComplaintType.Behave ) || p.Info.HasComplaint( ComplaintManager.ComplaintType.Trading ) ) ) );
			}
		}

		if ( ComplaintManager.instance.HasComplaint( _PlayerId, ComplaintManager.ComplaintType.Behave ) || ComplaintManager.instance.HasComplaint( _PlayerId, ComplaintManager.ComplaintType.Trading ) )
			return false;

		return false == ObserversMuted;
	}

	protected virtual string PrefixLog(string _Log)
	{
		return _Log;
	}

	protected virtual void ReturnFromTable()
	{
		// A return action set on the session takes priority; otherwise DefaultReturn opens the
		// main menu.
		if(null != Session.Return)
			Session.Return();
		else
			DefaultReturn();
	}

	protected virtual void DefaultReturn()
	{
		MenuMain.Instantiate();
	}


	protected virtual void OnSpectate(bool _Spectate)
	{
		// When the player is seated at a non-tournament table, the account records the desk
		// category for this game and buy-in.
		if(false == _Spectate &&
		   false == Session.Tournament &&
		   Account.instance != null)
		{
			Account.instance.SetMaxPlayedDeskCategoryID(Session.Table.GameID, Session.Table.Buyin);
		}
	}

	#endregion

	protected abstract void LoadMessage();
	private void CheckMessage()
	{
		// Messages are not loaded while the GUICamera is changing views; loading resumes on the
		// first frame after FinishChangeView.
		if(m_CameraIsMoving)
			return;

		LoadMessage();
	}

	protected virtual void SubscribeForCameraMovingEvent()
	{
		GUICamera.StartChangeView += OnStartChangeView;
		GUICamera.FinishChangeView += OnFinishChangeView;
	}

	protected virtual void UnSubscribeForCameraMovingEvent()
	{
		GUICamera.StartChangeView -= OnStartChangeView;
		GUICamera.FinishChangeView -= OnFinishChangeView;
	}
}

/*
 * Event argument types for table events and friend notifications. GameEventArgs is the base for
 * table-bound events: it stamps the creation time and carries a table ID, a replay flag and an ID.
 * Such events can be ordered by timestamp, and by default they neither dispatch nor clone. The
 * three friend classes derive from ServerEventArgs and build a notification view. That view is a
 * modal popup through UINotification.Show, or, for two of them, an inline event box in a given
 * group. Its button either invites the friend to the player's table or opens the related game.
 * Connection state and purchase args only carry values.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using UnityEngine;
using System.Linq;

public abstract class GameEventArgs : EventArgs, IComparable< GameEventArgs > {

	public GameEventArgs() {
		// Stamped with local time on construction; CompareTo orders events by this value.
		Timestamp = DateTime.Now;
	}
	
	public GameEventArgs( ulong _TableID ) : this() {
		TableID = _TableID;
	}
	
	public GameEventArgs( XContainer _Node ) : this() {
		// Reads the DESKID attribute of the element at path /R/R under the given node.
		TableID = _Node.SelectSingleElement( "/R/R" ).GetULongAttr( "DESKID" );
	}
	
	/// <summary>
	/// Does not chain to this(), so the copy keeps the original Timestamp rather than the time of
	/// copying, and its ordering is unchanged.
	/// </summary>
	public GameEventArgs( GameEventArgs _Original ) {
		TableID = _Original.TableID;
		Timestamp = _Original.Timestamp;
		Replay = _Original.Replay;
		Id = _Original.Id;
	}

	public DateTime Timestamp {
		get;
		protected set;
	}

	public ulong TableID {
		get;
		protected set;
	}

	public bool Replay {
		get;
		set;
	}

	public ulong Id {
		get;
		protected set;
	}

	public virtual void Invoke() {

	}

	/// <summary>
	/// Subclasses that do not override this, such as GameGiftReceivedEventArgs and
	/// PlayNowEventArgs, log an error and return null from Clone.
	/// </summary>
	public virtual GameEventArgs Clone() {
		Print.LogError( "Cannot clone " + GetType().ToString() );
		return null;
	}

	public int CompareTo( GameEventArgs _Args ) {
		// A null argument counts as earlier, so any event compares greater than null.
		if( _Args == null ) {
			return 1;
		}
		return Timestamp.CompareTo( _Args.Timestamp );
	}
}

public class ConnectionStateEventArgs : EventArgs {
	
	/// <summary>
	/// Tables is optional and stays null when the caller passes none.
	/// </summary>
	public ConnectionStateEventArgs( bool _State, TableInfo[] _Tables = null ) {
		State = _State;
		Tables = _Tables;
	}
	
	public bool State {
		get;
		private set;
	}
	
	public TableInfo[] Tables {
		get;
		private set;
	}
};

public class FriendOnlineEventArgs : ServerEventArgs {
	public FriendOnlineEventArgs() {
		
	}
	
	public FriendOnlineEventArgs( PlayerInfo _Player, GameID _GameID ) : base( false ) {
		Player = _Player;
		GameID = _GameID;
	}

	public PlayerInfo Player {
		get;
		set;
	}

	public GameID GameID {
		get;
		set;
	}

	/// <summary>
	/// XmlIgnore keeps this computed property out of XML serialization; the fixed NotLoggable value
	/// marks the kind of event.
	/// </summary>
	[System.Xml.Serialization.XmlIgnore]
	public override ServerEventType Type {
		get {
			return ServerEventType.NotLoggable;
		}
	}

	/// <summary>
	/// Only the modal style has a view; CreateView returns null for any other style.
	/// </summary>
	public override bool HasValidView( UIContentStyle _Style ) {
		return _Style == UIContentStyle.Modal;
	}

	public override UINode CreateView( UINode _Group, Rect _Rect, UIContentStyle _Style ) {
		// DeleteEvent runs first, for every style, even when no view is created.
		DeleteEvent();
		
		if( _Style == UIContentStyle.Modal ) {
			StatisticManager.LogFriendsOnlineNotification( Player.ID, GameID );
			UINotification notification = null;
			// The lambda reads the captured notification variable when it is called, not when it
			// is built, so it closes the popup assigned on the next line and does nothing while
			// that is still null.
			Action close = () => { if( notification.IsNotNULL() ) { notification.Remove( false ); } };
			notification = UINotification.Show( ( _Frame, _FrameRect ) => UINotificationView.Create( _Frame, "content", _FrameRect, _Style, null, GetTitle(), null, UIRender.GetStyle( "dialog_game_notification_center_title" ), UIRender.GetStyle( "dialog_game_notification_center_text" ), Player, GetButtons(), false, close ) ) as UINotification;
			return notification;
		}
		
		return null;
		
	}

	string GetTitle() {
		// For the player's own game the text names only the friend; for another game it also names
		// that game's title.
		if( GameID == AppConfig.GAME_ID ) {
			return Utility.StringFormat( Language.Get( "NOTIFICATION_MESSAGE_ONLINE" ), Player.Nick );
		} else {
			return Utility.StringFormat( Language.Get( "NOTIFICATION_MESSAGE_ONLINE_IN_GAME" ), Player.Nick, Account.instance.GetTitleByGameID( GameID ) );
		}
		
	}
	
	/// <summary>
	/// Invites the friend to the first table the player sits at without spectating; does nothing
	/// when there is no friend or no such table.
	/// </summary>
	void OnInvite() {
		if( Player == null ) {
			return;
		}

		var t = GetInviteTable();
		if( t.IsNULL() ) {
			return;
		}

		GameClient.instance.Send( new Network.Packets.InviteBuddy( Player.ID, t.Session.Table.ID, null, Print.LogError ) );
	}

	/// <summary>
	/// Returns null, which means no button, when the game is not enabled. For the own game, an
	/// invite button appears only while GetInviteTable finds a table. For another game, a jump
	/// button opens that game.
	/// </summary>
	UINotificationView.UIButtonConfig[] GetButtons() {
		if( !Account.instance.IsGameEnabled( GameID ) ) {
			return null;
		}
		if( GameID == AppConfig.GAME_ID ) {
			Table table = GetInviteTable();
			if( table.IsNotNULL() ) {
				return new UINotificationView.UIButtonConfig[] { new UINotificationView.UIButtonConfig() { ButtonContent = new UIContentButton() { Text = Language.Get( "NOTIFICATION_MESSAGE_INVITE_PLAYER_PLAY" ).ToUpperInvariant(), Delegate = OnInvite }, Style = UIRender.GetStyle( "dialog_game_notification_accept_button" ) } };
			}
			return null;
		} else {
			return new UINotificationView.UIButtonConfig[] { new UINotificationView.UIButtonConfig() { ButtonContent = new UIContentButton() { Text = Language.Get( "DAILY_QUESTS_DIALOG_BUTTON_JUMP" ).ToUpperInvariant(), Type = UIContentButton.ButtonType.Positive, Delegate = OpenGame }, Style = UIRender.GetStyle( "dialog_game_notification_accept_button" ) } };
		}
	}
	
	void OpenGame() {
		StatisticManager.LogUIButtonClick( "friends_online_open_game", Player.ID, GameID );
		// The location passed depends on whether the friend is in the player's own game or another
		// one.
		ExternalApp.Open( GameID, GameID == AppConfig.GAME_ID ? ExternalApp.Location.FRIENDS : ExternalApp.Location.FRIEND_ONLINE, null, INVALID_ID );
	}

	Table GetInviteTable() {
		if( TableManager.instance == null ) {
			return null;
		}
		// Skips tables with no session and tables the player only spectates; FirstOrDefault gives
		// null when none remain.
		return TableManager.instance.GetPlayingTables().FirstOrDefault( r => r.Session != null && !r.Session.Spectate );
	}
}

public class FriendStartedPlayingEventArgs : ServerEventArgs {
	public FriendStartedPlayingEventArgs() : base( false ) {
	}

	public FriendStartedPlayingEventArgs( PlayerInfo _PlayerInfo, GameID _GameID ) : base( false ) {
		PlayerInfo = _PlayerInfo;
		GameID = _GameID;
	}

	public PlayerInfo PlayerInfo {
		get;
		set;
	}

	public GameID GameID {
		get;
		set;
	}

	[System.Xml.Serialization.XmlIgnore]
	public override ServerEventType Type {
		get {
			return ServerEventType.Friends;
		}
	}

	/// <summary>
	/// A modal style shows a popup and logs a statistic. Any other style builds an inline box
	/// inside _Group, stamped with the event's Date.
	/// </summary>
	public override UINode CreateView( UINode _Group, Rect _Rect, UIContentStyle _Style ) {
		
		if( _Style == UIContentStyle.Modal ) {
			StatisticManager.LogFriendStartedPlayingNotification( PlayerInfo.ID, GameID );
			UINotification notification = null;
			Action close = () => { if( notification.IsNotNULL() ) { notification.Remove( false ); } };
			notification = UINotification.Show( ( _Frame, _FrameRect ) => UINotificationView.Create( _Frame, "content", _FrameRect, _Style, null, GetTitle(), null, UIRender.GetStyle( "dialog_game_notification_center_title" ), UIRender.GetStyle( "dialog_game_notification_center_text" ), PlayerInfo, GetButtons( _Style ), false, close ) ) as UINotification;
			return notification;
		}
		// The inline box keeps the given x, y and width but has a fixed height of 135.
		return UINotificationView.Create( _Group, "content", new Rect( _Rect.x, _Rect.y, _Rect.width, 135f ), _Style, null, GetTitle(), null, UIRender.GetStyle( "events_box_title" ), UIRender.GetStyle( "events_box_text" ), PlayerInfo, GetButtons( _Style ), _Time: Date );
	}

	string GetTitle() {
		return Utility.StringFormat( Language.Get( "NOTIFICATION_PLAYER_BEGIN_PLAY_IN_GAME" ), PlayerInfo.Nick, Account.instance.GetTitleByGameID( GameID ) );
	}

	UINotificationView.UIButtonConfig[] GetButtons( UIContentStyle _Style ) {
		if( !Account.instance.IsGameEnabled( GameID ) ) {
			return null;
		}
		// One jump button; its style depends on whether it sits in the modal popup or in the
		// events box.
		return new UINotificationView.UIButtonConfig[] { new UINotificationView.UIButtonConfig() { ButtonContent = new UIContentButton() { Text = Language.Get( "DAILY_QUESTS_DIALOG_BUTTON_JUMP" ).ToUpperInvariant(), Type = UIContentButton.ButtonType.Positive, Delegate = OpenGame }, Style = _Style == UIContentStyle.Modal ? UIRender.GetStyle( "dialog_game_notification_accept_button" ) : UIRender.GetStyle( "events_box_accept_button" ) } };
	}

	void OpenGame() {
		StatisticManager.LogUIButtonClick( "friend_started_playing_open_game", PlayerInfo.ID, GameID );
		ExternalApp.Open( GameID, ExternalApp.Location.FRIEND_STARTS_PLAY, null, INVALID_ID );
	}
}

public class FriendsPlayingGameEventArgs : ServerEventArgs {
	public const int FRIENDS_COUNT = 3;
	
	public FriendsPlayingGameEventArgs() : base( false ) {
	}

	public FriendsPlayingGameEventArgs( List< PlayerInfo > _Friends, int _TotalFriendsCount, GameID _GameID ) : base( false ) {
		Friends = _Friends;
		TotalFriendsCount = _TotalFriendsCount;
		GameID = _GameID;
	}

	public List< PlayerInfo > Friends {
		get;
		set;
	}

	public int TotalFriendsCount {
		get;
		set;
	}

	public GameID GameID {
		get;
		set;
	}

	[System.Xml.Serialization.XmlIgnore]
	public override ServerEventType Type {
		get {
			return ServerEventType.Friends;
		}
	}

	public override UINode CreateView( UINode _Group, Rect _Rect, UIContentStyle _Style ) {
		
		if( _Style == UIContentStyle.Modal ) {
			UINotification notification = null;
			Action close = () => { if( notification.IsNotNULL() ) { notification.Remove( false ); } };
			// Same popup pattern as the other friend events, but CreatePlayers gets the whole
			// Friends list rather than one player.
			notification = UINotification.Show( ( _Frame, _FrameRect ) => UINotificationView.CreatePlayers( _Frame, "content", _FrameRect, _Style, null, GetTitle(), null, UIRender.GetStyle( "dialog_game_notification_center_title" ), UIRender.GetStyle( "dialog_game_notification_center_text" ), Friends, GetButtons( _Style ), false, close ) ) as UINotification;
			return notification;
		}
		return UINotificationView.CreatePlayers( _Group, "content", new Rect( _Rect.x, _Rect.y, _Rect.width, 135f ), _Style, null, GetTitle(), null, UIRender.GetStyle( "events_box_title" ), UIRender.GetStyle( "events_box_text" ), Friends, GetButtons( _Style ), _Time: Date );
	}

	string GetTitle() {
		// The text gets the first three nicks and TotalFriendsCount minus 3 as the rest. For
		// example, 5 friends in total with three in the list gives three nicks and 2. A missing
		// nick becomes an empty string.
		return Utility.StringFormat( Language.Get( "NOTIFICATION_FRIENDS_PLAYING_IN_GAME" ), GetNick( Friends, 0 ), GetNick( Friends, 1 ), GetNick( Friends, 2 ), TotalFriendsCount - 3, Account.instance.GetTitleByGameID( GameID ) );
	}

	string GetNick( List< PlayerInfo > _Friends, int _Index ) {
		// A null list or an index outside the list gives an empty string instead of throwing.
		if( _Friends == null || _Index >= _Friends.Count || _Index < 0 ) {
			return string.Empty;
		}
		return _Friends[ _Index ].Nick;
	}

	UINotificationView.UIButtonConfig[] GetButtons( UIContentStyle _Style ) {
		if( !Account.instance.IsGameEnabled( GameID ) ) {
			return null;
		}
		return new UINotificationView.UIButtonConfig[] { new UINotificationView.UIButtonConfig() { ButtonContent = new UIContentButton() { Text = Language.Get( "DAILY_QUESTS_DIALOG_BUTTON_JUMP" ).ToUpperInvariant(), Type = UIContentButton.ButtonType.Positive, Delegate = OpenGame }, Style = _Style == UIContentStyle.Modal ? UIRender.GetStyle( "dialog_game_notification_accept_button" ) : UIRender.GetStyle( "events_box_accept_button" ) } };
	}

	void OpenGame() {
		ExternalApp.Open( GameID, ExternalApp.Location.FRIEND_STARTS_PLAY, null, INVALID_ID );
	}
}

public class PurchaseEventArgs : EventArgs {
	
	public PurchaseEventArgs ( string _ProductID ) {
		ProductID = _ProductID;
	}
	
	public string ProductID {
		get;
		private set;
	} 
};

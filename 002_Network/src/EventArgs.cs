/*
 * Event argument classes. A parameterless base type. A chat message event that can copy itself and
 * dispatches to EventSink.InvokeChatMessage. A gift event that carries gift, sender and player IDs
 * and dispatches to EventSink.InvokeGameGiftReceived. A play-now event that takes its table ID
 * from the table info it wraps.
 */
using System;

using UnityEngine;

using System.Linq;

public class EventArgs {

	public EventArgs() {
	}
}

public class ChatMessageEventArgs : GameEventArgs {
	
	public ChatMessageEventArgs( ulong _TableID, ChatText _Text ) : base( _TableID ) {
		Text = _Text;
	}
	/// <summary>
	/// The copy goes through the base copy constructor, so the clone keeps the original timestamp,
	/// replay flag and ID along with the text.
	/// </summary>
	public ChatMessageEventArgs( ChatMessageEventArgs _Original ) : base( _Original ) {
		Text = _Original.Text;
	}
	
	public ChatText Text {
		get;
		private set;
	}
	
	public override GameEventArgs Clone() {
		return new ChatMessageEventArgs( this );
	}

	public override void Invoke() {
		EventSink.InvokeChatMessage( this );
	}
}

public class GameGiftReceivedEventArgs : GameEventArgs {
	
	public GameGiftReceivedEventArgs( ulong _TableID, string _GiftID, ulong _FromID, ulong _PlayerID ) : base( _TableID ) {
		GiftID = _GiftID;
		FromID = _FromID;
		PlayerID = _PlayerID;
	}
	
	public string GiftID {
		get;
		private set;
	}
	
	public ulong FromID {
		get;
		private set;
	}
	
	public ulong PlayerID {
		get;
		private set;
	}
	
	public override void Invoke() {
		EventSink.InvokeGameGiftReceived( this );
	}
}

public class PlayNowEventArgs : GameEventArgs {
	
	/// <summary>
	/// _TableInfo must not be null: its ID is read for the base constructor before the body runs.
	/// </summary>
	public PlayNowEventArgs( TableInfo _TableInfo ) : base( _TableInfo.ID ) {
		TableInfo = _TableInfo;
	}
	
	public TableInfo TableInfo {
		get;
		private set;
	}
}

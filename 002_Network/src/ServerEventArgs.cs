/*
 * Base class for events shown to the player, holding a server ID and date. It tracks whether a
 * delete is pending and defines the default unread rule and view hooks that subclasses override.
 * DeleteEvent sends a delete packet for the ID, and OnSended then clears the ID on both success
 * and failure before updating EventManager.
 */
using System;

public class ServerEventArgs : EventArgs 
{
	public ServerEventArgs() { DateOfLastChange = DateTime.Now; }
	/// <summary>
	/// Events built without a server ID get INVALID_ID, which makes IsUnread false and DeleteEvent
	/// return at once.
	/// </summary>
	public ServerEventArgs(bool _Offline) : this(_Offline, DateTime.Now, INVALID_ID) { }
	public ServerEventArgs(bool _Offline, System.DateTime _Date) : this(_Offline, _Date, INVALID_ID) { }
	public ServerEventArgs(bool _Offline, System.DateTime _Date, ulong _ID) 
	{ 
		DateOfLastChange = Date = _Date;
		ID = _ID;
		Offline = _Offline;
	}

	/* CONSTANTS **************************************************************/
	public const ulong INVALID_ID = System.UInt64.MaxValue;

	/* PROPERTIES *************************************************************/
	public System.DateTime Date { get; set; }
	public ulong ID { get; set; }
	[System.Xml.Serialization.XmlIgnore]
	public System.DateTime DateOfLastChange{ get; set; }
	[System.Xml.Serialization.XmlIgnore]
	public bool Submit { get; set; }
	[System.Xml.Serialization.XmlIgnore]
	public bool Offline { get; private set; }
	[System.Xml.Serialization.XmlIgnore]
	public virtual ServerEventType Type { get { return ServerEventType.None; } }
	[System.Xml.Serialization.XmlIgnore]
	public virtual bool IsUnread { get { return ID != INVALID_ID && !Submit; } }

	/* METHODS ****************************************************************/
	public virtual bool HasValidView(UIContentStyle _Style) {return true;}
	public virtual UINode CreateView(UINode _Group, UnityEngine.Rect _Rect, UIContentStyle _Style) { return null; }
	public ServerEventArgs DeleteEvent(System.Action _Sended = null)
	{
		if (ID == INVALID_ID)
		{
			return this;
		}
		if (Submit)
		{
			return this;
		}
		// Submit is set before the unread count is recomputed, so the count already excludes this
		// event, and any repeat calls return early.
		Submit = true;
		EventManager.instance.ComputeUnreadCount(Type);
		GameClient.instance.Send(new Network.Packets.DeleteUserEvent(ID,
			() =>
			{
				OnSended(_Sended, true);
			},
			(string _Error) =>
			{
				OnSended(_Sended, false);
			}));
		return this;
	}

	/// <summary>
	/// This runs from both packet callbacks and clears the ID either way, so a later DeleteEvent
	/// for this event returns without resending. On success the type is marked dirty; on failure
	/// only the unread count is recomputed.
	/// </summary>
	private void OnSended(System.Action _Sended, bool _Success)
	{
		Submit = false;
		ID = INVALID_ID;
		if (_Sended != null) {_Sended();}
		if (_Success)
		{
			EventManager.instance.SetDirty(Type);
		}
		else
		{
			EventManager.instance.ComputeUnreadCount(Type);
		}
	}
}

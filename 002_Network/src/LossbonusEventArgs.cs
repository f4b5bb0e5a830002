using System;
using System.Xml.Serialization;

/// <summary>
/// Chips the server paid back to the player after losses (a "lostbonus" transaction).
/// </summary>
public class LossbonusEventArgs : ServerEventArgs
{
	/// <summary>
	/// For the XML history, which recreates stored events.
	/// </summary>
	public LossbonusEventArgs()
	{ }

	public LossbonusEventArgs(bool _Offline, DateTime _Date, ulong _EventID, long _Amount, string _Comment)
		: base(_Offline, _Date, _EventID)
	{
		Amount = _Amount;
		Comment = _Comment;
	}

	public long Amount { get; set; }
	public string Comment { get; set; }

	[XmlIgnore] public override ServerEventType Type { get { return ServerEventType.Chips; } }
}

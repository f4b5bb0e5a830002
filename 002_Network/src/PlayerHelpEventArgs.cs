using System;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Chips the server gave a player who ran out (an "h2p" transaction). Count of MaxCount tells how
/// many of the allowed helps the player has had.
/// </summary>
public class PlayerHelpEventArgs : ServerEventArgs
{
	/// <summary>
	/// For the XML history, which recreates stored events.
	/// </summary>
	public PlayerHelpEventArgs()
	{ }

	public PlayerHelpEventArgs(bool _Offline, DateTime _Date, ulong _EventID, int _Count, int _MaxCount, string _Comment, double _Amount)
		: base(_Offline, _Date, _EventID)
	{
		Count = _Count;
		MaxCount = _MaxCount;
		Comment = _Comment;
		Amount = _Amount;
	}

	public int Count { get; set; }
	public int MaxCount { get; set; }
	public string Comment { get; set; }
	public double Amount { get; set; }

	[XmlIgnore] public override ServerEventType Type { get { return ServerEventType.Chips; } }

	public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style)
	{
		return LossbonusEventArgs.CreateChipsView(this, Amount, Comment, _Group, _Rect, _Style);
	}
}

/*
 * Server event reporting a tournament finishing place and amount. It reports itself as a chips
 * event and has no valid view. It deletes itself when asked to create one.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

public class TournamentWinEventArgs : ServerEventArgs
{
	public TournamentWinEventArgs()
	{
	}

	public TournamentWinEventArgs(bool _Offline, DateTime _Date, ulong _EventID, int _Place, int _DeskType, ulong _DeskID, long _Amount, string _Comment) : base(_Offline, _Date, _EventID)
	{
	    Place = _Place;
	    Amount = _Amount;
	    Comment = _Comment;
		DeskID = _DeskID;
		DeskType = _DeskType;
	}

	public int Place
	{
		get;
		set;
	}

	public ulong DeskID
	{
		get;
		set;
	}

	public long Amount
	{
		get;
		set;
	}

	public string Comment
	{
	    get;
	    set;
	}

	public int DeskType
	{
		get;
		set;
	}

	bool IsWinner
	{
		get
		{
            // DeskType 2 wins with places 1 to 3. Otherwise Round is DeskType - 2, so DeskType 5
            // (round 3) wins up to place 5, and any other desk type wins up to place 3.
            if (DeskType == 2)
                return Place <= 3;
		    return Place <= ((Round == 3) ? 5 : 3);
		}
	}

	string TournamentName
	{
		get
		{
			return IsSitAndGo ? "Sit'n'Go" : "Shootout";
		}
	}

	bool IsSitAndGo
	{
		get
		{
			return DeskType == 2;
		}
	}

	int Round
	{
		get
		{
			return DeskType - 2;
		}
	}

    [XmlIgnore]
	public override ServerEventType Type
	{
		get
		{
			return ServerEventType.Chips;
		}
	}

	public override bool HasValidView(UIContentStyle _Style)
	{
		return false;
	}

    public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style)
    {
        DeleteEvent(null);
		return null;
    }
}

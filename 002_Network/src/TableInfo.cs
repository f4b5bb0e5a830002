/*
 * Describes a table received from the server. Parse reads the GID attribute of an XML element and
 * builds the matching game-specific subclass. ID stays at INVALID_TABLE_ID until it is assigned.
 * Helpers look up players, check whether the current account can join, and format a localized
 * summary.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Linq;
using System;

public class TableInfo
{
	public const ulong INVALID_TABLE_ID = ulong.MaxValue;

	public ulong ID = INVALID_TABLE_ID;
	public string ServerID = string.Empty;

	public PlayerInfo[] Players;
	public GameID GameID;
	public int Places;
    public double YourBuyIn;
	public bool IsVip;
    public bool Private;
	public Buyin Buyin;

	public bool IsSingle
	{
		get{ return 1 == Places; }
	}

	/// <summary>
	/// Place for this player will be available on this table?
	/// </summary>
	public bool Available
	{
		get
		{
			// Players must be non-null here. For example, Places 6 with 5 players, and a
			// RealAmount of 100 against a MinBuyin of 50, gives true.
			return Places > Players.Length && 
				null != Account.instance.Info && Account.instance.Info.RealAmount >= Buyin.MinBuyin;
		}
	}

	public static TableInfo Parse(XElement _Table, GameID _DefaultGID)
	{
		if (null == _Table)
			throw new ArgumentNullException(string.Format("Error in XML-response format: Node '{0}' not found", _Table));

		// A missing GID attribute falls back to the caller's default game ID.
		GameID gid = (GameID)_Table.GetULongAttr("GID", (uint)_DefaultGID);
		switch (gid)
		{
			case GameID.ROULETTE: return new RouletteTableInfo(_Table);
			case GameID.POKER:
				{
					int deskType = _Table.GetIntAttr("DESKTYPE", 0);
					// A missing DESKTYPE counts as 0. Types 0, 1 and 9 are cash tables, while for
					// example 3 gives a tournament table.
					if ( deskType > 1 && deskType != 9 )
						return new PokerTournamentTableInfo(_Table);
					return new PokerTableInfo(_Table);
				}
			case GameID.BLACKJACK: return new BlackjackTableInfo(_Table);
		}

		// Any other GID yields null after a warning, so callers must handle a null result.
		Print.LogWarning(string.Format("Invalid GID: {0}", gid));
		return null;
	}

	public bool HasPlayer(ulong _PlayerID)
	{
		if (null == Players)
			return false;

		return System.Array.Exists<PlayerInfo>( Players, ( PlayerInfo _Player ) => { return _PlayerID == _Player.ID; } );
	}

	public override string ToString()
	{
		// A null Buyin formats as an empty string and null Players as a count of 0.
		return Utility.StringFormat (Language.Get ("TABLE_INFO"),
			(Buyin != null) ? Buyin.ToString() : string.Empty, (null != Players) ? Players.Length : 0, Places);
	}

    public virtual string BlindsToString()
    {
        return string.Empty;
    }

    public virtual Dictionary<string, string> GetDescription()
    {
        Dictionary<string, string> result = new Dictionary<string, string>();
        return result;
    }

	
	public T GetPlayerByID<T>(ulong _ID) where T: PlayerInfo
	{
		if (null != Players)
		{
			// Returns the first player whose ID matches and who is of type T, or null when there
			// is none or Players is null.
			foreach(PlayerInfo p in Players)
				if(p.ID == _ID && p is T)
					return p as T;
		}
		
		return null;
	}
}

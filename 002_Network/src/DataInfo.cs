/*
 * Data classes for the roulette table: a player info that also reads a CONFIRMED attribute from
 * XML, the table state with stats and bets, and result counters.
 */
using UnityEngine;
using System.Xml.Linq;

public class RoulettePlayerInfo : PlayerInfo
{
	public bool Confirmed;
	
	public RoulettePlayerInfo(){}
	
	public RoulettePlayerInfo(XElement _Player) : base(_Player)
	{
		// A missing CONFIRMED attribute leaves the player unconfirmed.
		Confirmed = _Player.GetBoolAttr("CONFIRMED", false);
	}
}

public class RouletteTableState
{
	public StatInfo 			Stat;
	public PlayerBetInfo[]		Bets;
}

public class StatInfo
{
	public CellType[] LastTypes;

	public int BlacksQty;
	public int RedsQty;
	public int EvensQty;
	public int OddsQty;
	
	public int LowQty;
	public int HighQty;
	public int ZerosQty;
	
	public int DZerosQty;
}

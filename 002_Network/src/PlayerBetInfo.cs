using System.Xml.Linq;

/// <summary>
/// One bet from a bet list: <c>&lt;BET PID="2002" PLACE="0" HAND="1" AMOUNT="50" CELL="17"/&gt;</c>; an
/// element named CANCELED is a withdrawn bet (NetUtils.ParseAllBets).
/// </summary>
public class PlayerBetInfo
{
	public ulong PlayerID;
	public int Place;
	public int Hand;
	public double Amount;
	public CellType CellType = CellType.Unknown;
	public bool Canceled;

	public static PlayerBetInfo Parse(XElement _Bet, GameID _GID, bool _Canceled)
	{
		PlayerBetInfo bet = new PlayerBetInfo();
		bet.PlayerID = _Bet.GetULongAttr("PID", 0);
		bet.Amount = _Bet.GetDoubleAttr("AMOUNT", 0);
		bet.Canceled = _Canceled;
		if (_GID == GameID.ROULETTE)
		{
			bet.CellType = Cell.StringToType(_Bet.GetStrAttr("CELL", string.Empty));
		}
		else
		{
			bet.Place = _Bet.GetIntAttr("PLACE", 0);
			bet.Hand = _Bet.GetIntAttr("HAND", 1);
		}
		return bet;
	}
}

/*
 * Describes a poker table parsed from a TABLE element: stakes, buy-in, speed, seat count,
 * statistics, active seats and tournament desk type. The parsing constructor throws on a null node
 * or on a PLACES value outside 0 to 9. The remaining members turn the parsed values into a
 * tournament check, localized description rows and display strings.
 */
using System.Collections.Generic;
using System.Xml.Linq;

public class PokerTableInfo : TableInfo
{
	public double MinBet;
	public double MaxBet;
	public double HandsPerHour;
	public double AveragePot;
	public int FlopPercent;
	public PokerSpeedType Speed;
	public int[] ActivePlaces;
	public PokerTournamentDeskType TournamentDeskType;

	public PokerTableInfo()
	{
	}
	
    public PokerTableInfo(XElement _Node)
       { 
       if (_Node == null)
         throw new System.Exception("Error in XML-response format: Node TABLE not found");
		ID = _Node.GetULongAttr("ID");
	    Players = Network.NetUtils.ParseAllPlayers(_Node.SelectElements("PLAYERS/PLAYER"), GameID.POKER);
		GameID = GameID.POKER;
		ServerID = _Node.GetStrAttr("SERVERID", string.Empty);
		MinBet = _Node.GetDoubleAttr("MINBET", 0);
		MaxBet = _Node.GetDoubleAttr("MAXBET", 0);
		Buyin = new Buyin(
			_Node.GetDoubleAttr("MINAMOUNT", 0),
			_Node.GetDoubleAttr("MAXAMOUNT", 0)
		);
		Speed = (PokerSpeedType)_Node.GetIntAttr("SPEED", 0);
        // PLACES defaults to 9 when absent; any value below 0 or above 9 aborts parsing with an
        // exception.
        Places = _Node.GetIntAttr("PLACES", 9);
        if ((Places < 0) || (Places > 9))
             throw new System.Exception("Error in XML-response format: Incorrect PLACES");
		FlopPercent = _Node.GetIntAttr("FLOP_PERCENT", 0);
		Private = _Node.GetBoolAttr("PRIVATE");
		HandsPerHour= _Node.GetDoubleAttr("HANDS_PER_HOUR", 0);
		AveragePot= _Node.GetDoubleAttr("AVG_POT", 0);
		ActivePlaces = GetActivePlaces(_Node.GetStrAttr("ACTIVE_PLACES", string.Empty));
		YourBuyIn = _Node.GetDoubleAttr("PLAYNOWAMOUNT", 0);
		TournamentDeskType = (PokerTournamentDeskType)_Node.GetIntAttr("DESKTYPE", 0);
		// VIP is read only when the build supports it and is false otherwise.
		IsVip = AppConfig.SUPPORT_VIP ? _Node.GetBoolAttr("VIP", false) : false;
	}

	/// <summary>
	/// Parses a comma list such as "0,3,5" into {0, 3, 5}; null or empty gives an empty array, and
	/// a non-numeric entry, such as the empty one in "1,,2", makes int.Parse throw.
	/// </summary>
	private int[] GetActivePlaces(string activePlacesString)
	{
		if (string.IsNullOrEmpty(activePlacesString))
			return new int[0];
		string[] splitActivePlaces = activePlacesString.Split(',');
		int[] intActivePlaces = new int[splitActivePlaces.Length];
		for (int idx = 0; idx < splitActivePlaces.Length; idx++)
		{
			intActivePlaces[idx] = int.Parse(splitActivePlaces[idx]);
		}
		return intActivePlaces;
	}

	public bool IsTournament
	{
		get
		{
			return TournamentDeskType == PokerTournamentDeskType.Sitngo ||
				   TournamentDeskType == PokerTournamentDeskType.ShootoutRound1 ||
				   TournamentDeskType == PokerTournamentDeskType.ShootoutRound2 ||
				   TournamentDeskType == PokerTournamentDeskType.ShootoutRound3;
		}
	}

	public override Dictionary<string, string> GetDescription()
	{
		Dictionary<string, string> output = base.GetDescription();
	
		if (AppConfig.SUPPORT_VIP)
		{
			output[Language.Get("CREATE_POKER_TABLE_VIP")] = IsVip ? Language.Get("LOBBY_POKER_TABLE_VIP") : Language.Get("LOBBY_POKER_TABLE_REGULAR");
		}

		// Any seat count other than 5 gets the nine-seat label, and any speed other than 0 gets
		// the fast label.
		output[Language.Get("LOBBY_POKER_TABLE_SEATS_COUNT") + ":"] = Places == 5 ? Language.Get("LOBBY_POKER_TABLE_FIVE_SEATS") : Language.Get("LOBBY_POKER_TABLE_NINE_SEATS");
		output[Language.Get("LOBBY_POKER_TABLE_SPEED")+":"] = (int)Speed == 0 ? Language.Get("LOBBY_POKER_TABLE_NORMAL") : Language.Get("LOBBY_POKER_TABLE_FAST");

		return output;
	}
	
	public override string BlindsToString()
	{
		string _MinBet = Utility.CashToCompactString(MinBet);
		// Max bets of 999999999999 or more print as ∞, giving "$" plus the compact min bet plus
		// "/∞".
		string _MaxBet = MaxBet < 999999999999 ? Utility.CashToCompactString(MaxBet) : "∞";
		return string.Format("${0}/{1}", _MinBet, _MaxBet);
	}

	public string SpeedToString()
	{
		return (int)Speed == 0 ? Language.Get("LOBBY_POKER_TABLE_NORMAL") : Language.Get("LOBBY_POKER_TABLE_FAST");
	}
}

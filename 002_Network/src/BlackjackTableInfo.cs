/*
 * Holds one blackjack desk's state in public, mutable fields. It is built either empty for a new
 * desk or from a DESK XML node. Parsing falls back to a default for each absent attribute, takes
 * the buy-in from the CATEGORY child when there is one, and leaves every array field non-null.
 */
using System.Xml.Linq;

/// <summary>
/// A blackjack desk: <c>&lt;DESK ID SERVERID PLACES="3" ROUND="BETS" DEAL="7" COUNTDOWN="15" TIMEOUT="20"&gt;</c>
/// with CATEGORY (BlackjackCategory), PLAYERS/PLAYER (BlackjackPlayerInfo), DEALER/CARD and
/// RESERVED/PLAYER children. Round, deal, countdown and dealer cards change as desk events arrive.
/// </summary>
public class BlackjackTableInfo : TableInfo
{
	public enum RoundType
	{
		None,
		Bets,
		Insurance,
		Decisions,
		Result
	}

	public const int DEFAULT_PLACES = 3;

	public BlackjackCategory Category;
	public RoundType Round;
	public long DealID;
	public float Countdown;
	public float Timeout;
	/// <summary>
	/// These start as empty arrays rather than null, so code can loop over them before any desk
	/// data arrives.
	/// </summary>
	public CardInfo[] DealerCards = new CardInfo[0];
	public ReservedPlace[] Reserved = new ReservedPlace[0];

	public BlackjackTableInfo()
	{
		GameID = GameID.BLACKJACK;
		Places = DEFAULT_PLACES;
		Players = new PlayerInfo[0];
	}

	/// <summary>
	/// A null node throws.
	/// </summary>
	public BlackjackTableInfo(XElement _Node)
	{
		if (_Node == null)
			throw new System.Exception("Error in XML-response format: Node DESK not found");
		ID = _Node.GetULongAttr("ID");
		GameID = GameID.BLACKJACK;
		ServerID = _Node.GetStrAttr("SERVERID", string.Empty);
		Places = _Node.GetIntAttr("PLACES", DEFAULT_PLACES);
		Private = _Node.GetBoolAttr("PRIVATE", false);
		IsVip = _Node.GetBoolAttr("VIP", false);
		YourBuyIn = _Node.GetDoubleAttr("PLAYNOWAMOUNT", 0);
		Players = Network.NetUtils.ParseAllPlayers(_Node.SelectElements("PLAYERS/PLAYER"), GameID.BLACKJACK);
		XElement category = _Node.Element("CATEGORY");
		// With no CATEGORY, Category stays null and the buy-in comes from MINAMOUNT and MAXAMOUNT,
		// each 0 when missing.
		if (category != null)
		{
			Category = new BlackjackCategory(category);
			Buyin = Category.Buyin;
		}
		else
		{
			Buyin = new Buyin(_Node.GetDoubleAttr("MINAMOUNT", 0), _Node.GetDoubleAttr("MAXAMOUNT", 0));
		}
		Round = BlackjackNetUtils.ParseRound(_Node.GetStrAttr("ROUND", string.Empty));
		DealID = _Node.GetLongAttr("DEAL", 0);
		Countdown = (float)_Node.GetDoubleAttr("COUNTDOWN", 0);
		Timeout = (float)_Node.GetDoubleAttr("TIMEOUT", 0);
		DealerCards = Network.NetUtils.ParseAllCards(_Node.SelectElements("DEALER/CARD"));
		ReservedPlace[] reserved = Network.NetUtils.ParseReceivedPlaces(_Node.SelectElements("RESERVED/PLAYER"));
		// A null result leaves the empty array from the field initializer in place.
		if (reserved != null)
			Reserved = reserved;
	}
}

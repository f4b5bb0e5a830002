/*
 * Builds a roulette table's description from one DESK element of a server response. Every field is
 * read from the element's attributes, with defaults for those that are absent, and the seated
 * players come from its PLAYERS/PLAYER children.
 */
using System.Xml.Linq;

/// <summary>
/// A roulette desk: <c>&lt;DESK ID SERVERID PLACES TYPE="European" MINAMOUNT MAXAMOUNT&gt;</c> with
/// PLAYERS/PLAYER.
/// </summary>
public class RouletteTableInfo : TableInfo
{
	public RouletteType Type;

	public RouletteTableInfo()
	{
	}

	public RouletteTableInfo(XElement _Node)
	{
		// A missing element is a malformed response, so construction fails instead of producing a
		// table with no ID.
		if (_Node == null)
			throw new System.Exception("Error in XML-response format: Node DESK not found");
		ID = _Node.GetULongAttr("ID");
		GameID = GameID.ROULETTE;
		ServerID = _Node.GetStrAttr("SERVERID", string.Empty);
		// Missing attributes fall back to one place, a public table, an empty server ID and a 0 to
		// 0 buy-in.
		Places = _Node.GetIntAttr("PLACES", 1);
		Private = _Node.GetBoolAttr("PRIVATE", false);
		Type = Network.NetUtils.ParseRouletteType(_Node.GetStrAttr("TYPE", string.Empty));
		Buyin = new Buyin(_Node.GetDoubleAttr("MINAMOUNT", 0), _Node.GetDoubleAttr("MAXAMOUNT", 0));
		Players = Network.NetUtils.ParseAllPlayers(_Node.SelectElements("PLAYERS/PLAYER"), GameID.ROULETTE);
	}
}

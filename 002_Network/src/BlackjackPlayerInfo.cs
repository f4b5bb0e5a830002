using System.Xml.Linq;

/// <summary>
/// A seated blackjack player: PlayerInfo plus the seat (D_PLACE, 0-based) and the hands
/// (HANDS/HAND, sorted by number). DAmount (D_AMOUNT) is the money on the table.
/// </summary>
public class BlackjackPlayerInfo : PlayerInfo
{
	public int Place;
	public BlackjackHandInfo[] Hands = new BlackjackHandInfo[] { new BlackjackHandInfo() { Number = 1 } };

	public BlackjackPlayerInfo() : base()
	{
	}

	public BlackjackPlayerInfo(XElement _Player) : base(_Player)
	{
		Place = _Player.GetIntAttr("D_PLACE", 0);
		BlackjackHandInfo[] hands = Network.NetUtils.ParseHands(_Player.SelectElements("HANDS/HAND"));
		if (hands != null && hands.Length > 0)
			Hands = hands;
	}

	/// <summary>
	/// The hand with the given number, or null.
	/// </summary>
	public BlackjackHandInfo GetHand(int _Number)
	{
		foreach (BlackjackHandInfo hand in Hands)
			if (hand.Number == _Number)
				return hand;
		return null;
	}
}

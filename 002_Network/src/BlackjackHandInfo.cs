using System.Collections.Generic;
using System.Xml.Linq;

/// <summary>
/// One hand of a seat: <c>&lt;HAND NUMBER="1" AMOUNT="50" INSURANCE="0" STATE="PLAYING"&gt;&lt;CARD SUITE VALUE/&gt;...&lt;/HAND&gt;</c>.
/// A seat starts with hand 1; a split adds the next number.
/// </summary>
public class BlackjackHandInfo
{
	public int Number;
	public double Amount;
	public double Insurance;
	public BlackjackHandState State = BlackjackHandState.NONE;
	public List<CardInfo> Cards = new List<CardInfo>();

	public BlackjackHandInfo()
	{
	}

	public BlackjackHandInfo(XElement _Hand)
	{
		Number = _Hand.GetIntAttr("NUMBER", 1);
		Amount = _Hand.GetDoubleAttr("AMOUNT", 0);
		Insurance = _Hand.GetDoubleAttr("INSURANCE", 0);
		CardInfo[] cards = Network.NetUtils.ParseAllCards(_Hand.Elements("CARD"));
		Cards.AddRange(cards);
		State = cards.Length == 0 ? BlackjackHandState.NONE : Network.NetUtils.ParseHandState(_Hand);
	}

	/// <summary>
	/// Numbers of the given hands in their order; null gives an empty array.
	/// </summary>
	public static int[] GetIds(BlackjackHandInfo[] _Hands)
	{
		if (_Hands == null)
			return new int[0];

		int[] ids = new int[_Hands.Length];
		for (int i = 0; i < _Hands.Length; i++)
			ids[i] = _Hands[i].Number;
		return ids;
	}
}

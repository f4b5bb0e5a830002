using System.Xml.Linq;

/// <summary>
/// Blackjack desk category: chips and buy-in as in Category, plus the bet limits from
/// <c>&lt;BETS MIN="10" TOTAL="500"/&gt;</c>. MinBet is the smallest bet per hand and Total the
/// largest (PlayerManualBlackjack.MaxBetValue).
/// </summary>
public class BlackjackCategory : Category
{
	public double MinBet;

	public BlackjackCategory()
	{
	}

	/// <summary>
	/// Throws like Category when chips or buy-in are missing; a missing BETS node also throws.
	/// </summary>
	public BlackjackCategory(XElement _Category) : base(_Category)
	{
		XElement bets = _Category.SelectSingleElement("BETS");
		MinBet = bets.GetDoubleAttr("MIN");
		Total = bets.GetDoubleAttr("TOTAL");
	}

	/// <summary>
	/// "$min/max", e.g. "$10/500".
	/// </summary>
	public string BetsString()
	{
		return string.Format("${0}/{1}", Utility.CashToCompactString(MinBet), Utility.CashToCompactString(Total));
	}
}

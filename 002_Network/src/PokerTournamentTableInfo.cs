/*
 * Extends a poker table with a tournament buy-in, a fee and top-three award rates read from TN_
 * attributes, plus a pot figure and a localized summary.
 */
using System.Xml.Linq;

public class PokerTournamentTableInfo : PokerTableInfo
{
		public long TournamentBuyIn;
		public long TournamentFee;
		public float FirstPlaceAwardRate;
		public float SecondPlaceAwardRate;
		public float ThirdPlaceAwardRate;
	
		public PokerTournamentTableInfo () : base ()
		{
				
		}
	
		public PokerTournamentTableInfo (XElement _Node) : base (_Node)
		{
				TournamentBuyIn = _Node.GetLongAttr ("TN_BUYIN");
				TournamentFee = _Node.GetLongAttr ("TN_FEE");
				FirstPlaceAwardRate = _Node.GetFloatAttr ("TN_FIRST");
				SecondPlaceAwardRate = _Node.GetFloatAttr ("TN_SECOND");
				ThirdPlaceAwardRate = _Node.GetFloatAttr ("TN_THIRD");
		}

		public float Pot {
			get {
				// Pot is buy-in times seat count, e.g. 100 * 9 = 900, widened to float.
				return TournamentBuyIn * Places;
			}
		}
	
		public override string ToString ()
		{
				// Player count shows 0 when no players were parsed.
				return string.Format (Language.Get ("TABLE_INFO_TOURNAMENT"), string.Format ("${0} + ${1}", Utility.CashToCompactString (TournamentBuyIn), Utility.CashToCompactString (TournamentFee)), Players != null ? Players.Length : 0, Places);
		}
}

/*
 * Adds a sit-and-go tournament buy-in, a fee and top-three award rates to a desk type, and turns
 * each rate into an award amount.
 */
using System.Xml.Linq;
using UnityEngine;


public class SitNGoTournamentDeskType : DeskType
{
		public long TournamentBuyIn;
		public long TournamentFee;
		public float FirstPlaceAwardRate;
		public float SecondPlaceAwardRate;
		public float ThirdPlaceAwardRate;
	
		public SitNGoTournamentDeskType (XElement _DeskType) : base (_DeskType)
		{
				TournamentBuyIn = _DeskType.GetLongAttr ("TN_BUYIN");
				TournamentFee = _DeskType.GetLongAttr ("TN_FEE");
				FirstPlaceAwardRate = _DeskType.GetFloatAttr ("TN_FIRST");
				SecondPlaceAwardRate = _DeskType.GetFloatAttr ("TN_SECOND");
				ThirdPlaceAwardRate = _DeskType.GetFloatAttr ("TN_THIRD");
		}

		public float FirstPlaceAward {
				get {
						// Award is buy-in times places times rate, e.g. 100 * 9 * 0.5 = 450,
						// computed in float.
						return TournamentBuyIn * Places * FirstPlaceAwardRate;		
				}
		}

		public float SecondPlaceAward {
				get {
						return TournamentBuyIn * Places * SecondPlaceAwardRate;		
				}
		}
	
		public float ThirdPlaceAward {
				get {
						return TournamentBuyIn * Places * ThirdPlaceAwardRate;		
				}
		}
}

/*
 * Holds a shootout desk type read from XML: round, type code, buy-ins and five place awards. The
 * float attributes default to 0. Each award can be rendered as currency text.
 */
using System.Xml.Linq;
using UnityEngine;

public class ShootoutTournamentDeskType
{
        public long TournamentRound;
        public long TournamentDeskType;
        public float TournamentBuyIn;
        public float FirstPlaceAward;
        public float SecondPlaceAward;
        public float ThirdPlaceAward;
        public float FourthPlaceAward;
        public float FifthPlaceAward;
		public float GoldByuin;
	
		public ShootoutTournamentDeskType(XElement _DeskType)
		{
				// Level and type are read without a default, unlike the float attributes below.
				TournamentRound = _DeskType.GetLongAttr("TN_LEVEL");
				TournamentDeskType = _DeskType.GetLongAttr("TN_TYPE");
				TournamentBuyIn = _DeskType.GetFloatAttr("TN_BUYIN", 0);
				FirstPlaceAward = _DeskType.GetFloatAttr("TN_FIRST", 0);
				SecondPlaceAward = _DeskType.GetFloatAttr("TN_SECOND", 0);
				ThirdPlaceAward = _DeskType.GetFloatAttr("TN_THIRD", 0);
				FourthPlaceAward = _DeskType.GetFloatAttr("TN_FOURTH", 0);
				FifthPlaceAward = _DeskType.GetFloatAttr("TN_FIFTH", 0);
				GoldByuin = _DeskType.GetFloatAttr("TN_GOLD_BUYIN", 0);
		}
	
		/// <summary>
		/// Each award text is empty when the award is 0 or negative; otherwise it uses the "C"
		/// currency format with Utility.CurrencyFormatInfo. For example, a FourthPlaceAward of 0
		/// gives an empty string.
		/// </summary>
		public string FirstPlaceAwardText {
			get {
				return FirstPlaceAward <= 0 ? string.Empty : FirstPlaceAward.ToString ("C", Utility.CurrencyFormatInfo);
			}
		}
	
		public string SecondPlaceAwardText {
			get {
				return SecondPlaceAward <= 0 ? string.Empty : SecondPlaceAward.ToString ("C", Utility.CurrencyFormatInfo);
			}
		}
	
		public string ThirdPlaceAwardText {
			get {
				return ThirdPlaceAward <= 0 ? string.Empty : ThirdPlaceAward.ToString ("C", Utility.CurrencyFormatInfo);
			}
		}
	
		public string FourthPlaceAwardText {
			get {
				return FourthPlaceAward <= 0 ? string.Empty : FourthPlaceAward.ToString ("C", Utility.CurrencyFormatInfo);
			}
		}
	
		public string FifthPlaceAwardText {
			get {
				return FifthPlaceAward <= 0 ? string.Empty : FifthPlaceAward.ToString ("C", Utility.CurrencyFormatInfo);
			}
		}
}

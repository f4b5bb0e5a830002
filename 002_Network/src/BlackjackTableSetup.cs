using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Layout of the blackjack table model: per seat its chip tray, insurance spots and the card
/// and chip places of its hands (a single hand, or the two hands after a split), and the dealer's
/// hand, trays, shoe and deck box. The Table scene fills it; the dealer animator and dealer read
/// it through Blackjack.TableSetup.
/// </summary>
public class BlackjackTableSetup : MonoBehaviour
{
	/// <summary>
	/// Where one hand's cards, score badge and chip stacks (bet, double, win) go.
	/// </summary>
	[Serializable]
	public class HandPlace
	{
		public Transform CardPlace;
		public Transform ScoresPlace;
		public Transform[] StackPlaces;
	}

	/// <summary>
	/// One seat. Hands[0] holds the single-hand place, Hands[1] the two places after a split.
	/// </summary>
	[Serializable]
	public class PlayerPlace
	{
		public ChipTrayBlackjack TrayPlace;
		public Transform Insurance;
		public Transform InsurancePay;
		public HandPlace[][] Hands;

		/// <summary>
		/// The place of hand _HandId among the seat's hands _Hands (hand numbers).
		/// </summary>
		public HandPlace GetHand(int _HandId, int[] _Hands)
		{
			if (_Hands == null || _Hands.Length <= 1)
				return Hands[0][0];

			int index = Array.IndexOf(_Hands, _HandId);
			return Hands[1][Mathf.Clamp(index, 0, Hands[1].Length - 1)];
		}

		public HandPlace GetHand(int _HandId, BlackjackHandInfo[] _Hands)
		{
			return GetHand(_HandId, BlackjackHandInfo.GetIds(_Hands));
		}
	}

	public PlayerPlace[] PlayerPlaces;
	public TrayPositions TrayMaster;
	public List<BlackjackDealerTray> DealerTrays = new List<BlackjackDealerTray>();
	public Transform DealersHand;
	public Transform DealerCardUpPoint;
	public Transform UpPlayerPoint;
	public Transform DealerScoresPlace;
	public Transform Shoose;
	public Transform DeckBox;

	/// <summary>Height of the table cloth in world units.</summary>
	public float PlaneY;
}

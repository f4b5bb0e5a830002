/*
 * Deals one card into a hand. It takes a card for the given info from the dealer animator, parents
 * it under the hand's card root, adds it to the hand and places it at the shoe, hidden from the
 * hand view. It then asks the dealer to deal or hit and pops when the dealer's completion callback
 * fires, marking the card as shown in the hand. Stop runs the finish callback and Abort resets the
 * dealer.
 */
using System;
using UnityEngine;

public class BlackjackHumanDealerDealAction : BlackjackAction
{
	private const float ANIMATION_LENGTH = 0.2f;
	public const float CARD_MOVE_ANIMATION_LENGTH = 0.15f;
	private Card m_Card;
	private CardInfo m_CardInfo;
	private Blackjack m_BJ;
	private float m_StartTime;
	private bool m_TakeAfterHit;
	private BlackjackBaseDealerAnimator.Hand m_Hand;
	private bool m_Instant;
	private Action m_OnStart;
	private Action m_OnFinish;

	public BlackjackHumanDealerDealAction(Blackjack _BJ, CardInfo _CardInfo, Action _OnStart, Action _OnFinish, Boolean _Instant, BlackjackBaseDealerAnimator.Hand _Hand, bool _TakeAfterHit = false)
	{
		m_Instant = _Instant;
		m_BJ = _BJ;
		m_CardInfo = _CardInfo;
		m_Hand = _Hand;
		m_OnStart = _OnStart;
		m_OnFinish = _OnFinish;
		m_TakeAfterHit = _TakeAfterHit;
	}

	public override void Start()
	{
		if (m_OnStart != null)
			m_OnStart();

		m_Card = m_BJ.DealerAnimator.FetchCard(m_CardInfo);
		m_Card.transform.position = m_Hand.CardRoot.position;
		m_Card.transform.parent = m_Hand.CardRoot;

		m_Hand.Cards.Add(m_Card);
		// The card is moved to the shoe after parenting, so the dealer animation starts from the
		// shoe with the card already under its hand root.
		m_Card.transform.position = m_BJ.TableSetup.Shoose.position;
		m_Card.ViewInHand = false;

		int indexInHand = m_Hand.Cards.Count - 1;
		Card oldCard = null;
		// For place index 3, the second card is passed along with the hand's first card; in every
		// other case oldCard stays null.
		if (m_Hand.HandDesc.PlaceIndex == 3 && indexInHand == 1)
			oldCard = m_Hand.Cards[0];
		// Deal handles the first two cards of a hand whose Hands is null or has at most one entry;
		// later cards and other hands go through Hit, which also gets the take-after-hit flag.
		if (indexInHand <= 1 && (m_Hand.HandDesc.Hands == null || m_Hand.HandDesc.Hands.Length <= 1))
			m_BJ.Dealer.Deal
				( m_Card
					, oldCard
					, m_Hand.HandDesc
					, indexInHand
					, m_Instant
					,
					() =>
						{
							m_Card.ViewInHand = true;
							this.Pop();
						}
				);
		else
			m_BJ.Dealer.Hit
				( m_Hand.HandDesc
					, indexInHand
					, m_Card
					, m_TakeAfterHit
					, m_Instant
					,
					() =>
						{
							m_Card.ViewInHand = true;
							this.Pop();
						}
				);
	}

	public override void Stop()
	{
		if (m_OnFinish != null)
			m_OnFinish();
	}

	public override void Update()
	{
	}

	public override void Abort()
	{
		m_BJ.Dealer.Reset();
	}
}

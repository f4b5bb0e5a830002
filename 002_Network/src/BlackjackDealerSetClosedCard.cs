/*
 * Instant action that writes the given card info into the dealer's closed card, when there is one,
 * and then pops within the same Start call.
 */
using UnityEngine;

public class BlackjackDealerSetClosedCard : BlackjackAction
{
	private Blackjack m_BJ;
	private CardInfo m_CardInfo;

	public BlackjackDealerSetClosedCard(Blackjack _BJ, CardInfo _CardInfo)
	{
		m_BJ = _BJ;
		m_CardInfo = _CardInfo;
	}

	public override void Start()
	{
		Card closedCard = m_BJ.DealerAnimator.GetClosedDealerCard();
		if (closedCard != null)
		{
			closedCard.Info = m_CardInfo;
		}

		this.Pop();
	}

	public override void Stop()
	{
	}

	public override void Update()
	{
	}

	public override void Abort()
	{
	}
}

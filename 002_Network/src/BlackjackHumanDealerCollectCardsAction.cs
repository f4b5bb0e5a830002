/*
 * Action that gets cards through a delegate, runs the start callback and asks the dealer to reset
 * those cards. It pops when the dealer's completion callback fires, or at once when the delegate
 * returns null or an empty list. Stop runs the finish callback and Abort resets the dealer.
 */
using System;
using System.Collections.Generic;

public class BlackjackHumanDealerCollectCardsAction : BlackjackAction
{
	public delegate List<Card> GetCardDelegate();

	private const float RESET_DELAY = 0.14f;
	private const float ANIMATION_MOVE_LENGTH = 0.28f;
	private const float ANIMATION_ROTATE_LENGTH = 0.16f;

	private const float DIV = 1.08f;
	private const float CARD_WIDTH = 0.002f;
	private Blackjack m_BJ;
	private float m_StartTime;
	private Action m_OnStart;
	private Action m_OnFinish;
	private GetCardDelegate m_GetCards;

	public BlackjackHumanDealerCollectCardsAction(Blackjack _BJ, GetCardDelegate _GetCards, System.Action _OnStart, System.Action _OnFinish)
	{
		m_BJ = _BJ;
		m_OnStart = _OnStart;
		m_OnFinish = _OnFinish;
		m_GetCards = _GetCards;
	}

	public override void Start()
	{
		// Cards are fetched before the start callback runs, so the delegate sees the state from
		// before that callback.
		var cardsToHit = m_GetCards();

		if (m_OnStart != null)
			m_OnStart();

		if (cardsToHit == null || cardsToHit.Count == 0)
		{
			this.Pop();
			return;
		}

		m_BJ.Dealer.ResetCards(cardsToHit, () => { this.Pop(); });
	}

	public override void Stop()
	{
		if(m_OnFinish != null)
			m_OnFinish();
	}

	public override void Update() {}

	public override void Abort()
	{
		m_BJ.Dealer.Reset();
	}
}

/*
 * Asks the dealer to show the dealer's card, either instantly or animated, and calls Pop from the
 * dealer's completion callback; Stop runs the finish callback, while Abort only resets the dealer.
 */
using System;

public class BlackjackHumanDealerViewCardAction : BlackjackAction
{
	private Dealer m_Dealer;

	private Card m_Card;

	private Card m_OpenedCard;

	private bool m_Instant;

	private Action m_OnFinish;

	public BlackjackHumanDealerViewCardAction(Dealer _Dealer, bool _Instant, Action _OnFinish)
	{
		m_Dealer = _Dealer;
		m_Instant = _Instant;
		m_OnFinish = _OnFinish;
	}

	public override void Start()
	{
		m_Dealer.ViewDealerCard(m_Instant, delegate
		{
			Pop();
		});
	}

	public override void Stop()
	{
		if (m_OnFinish != null)
		{
			m_OnFinish();
		}
	}

	public override void Update()
	{
	}

	public override void Abort()
	{
		m_Dealer.Reset();
	}
}

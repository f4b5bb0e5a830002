/*
 * Action that pops once the dealer animator reports all chip animations done; it checks already in
 * Start, so a finished state pops at once.
 */
using UnityEngine;

public class BlackjackDealerWaitForChips : BlackjackAction
{
	private Blackjack m_BJ;

	public BlackjackDealerWaitForChips(Blackjack _BJ)
	{
		m_BJ = _BJ;
	}

	public override void Start()
	{
		Update();
	}

	public override void Stop()
	{
	}

	public override void Update()
	{
		if (m_BJ.DealerAnimator.ChipAnimationsAreDone())
		{
			this.Pop();
		}
	}

	public override void Abort()
	{
	}
}

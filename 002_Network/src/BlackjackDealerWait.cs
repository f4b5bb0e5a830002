/*
 * Action that runs an optional start callback, then stays queued until the dealer animator reports
 * no card animation and pops. With the instant flag it pops from Start. Stop runs the finish
 * callback.
 */
using System;
using UnityEngine;

public class BlackjackDealerWait : BlackjackAction
{
	private Blackjack m_BJ;
	private bool m_Instant;
	private Action m_OnStart;
	private Action m_OnFinish;

	public BlackjackDealerWait(Blackjack _BJ, Action _OnStart = null, Action _OnFinish = null, Boolean _Instant = false)
	{
		m_Instant = _Instant;
		m_BJ = _BJ;
		m_OnStart = _OnStart;
		m_OnFinish = _OnFinish;
	}

	public override void Start()
	{
        if (m_OnStart != null)
            m_OnStart();

        if (m_Instant)
            this.Pop();
    }

	public override void Stop()
	{
        if (m_OnFinish != null)
            m_OnFinish();
    }

	public override void Update()
	{
		if (!m_BJ.DealerAnimator.CardsIsAnimating())
		{
			this.Pop();
		}
	}

	public override void Abort()
	{
	}
}

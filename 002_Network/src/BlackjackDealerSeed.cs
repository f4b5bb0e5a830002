/*
 * Action that, on its first start, gives an exit handler a pop callback and the instant flag. It
 * stays queued until the handler invokes that callback; aborting resets the dealer.
 */
using System;

public class BlackjackDealerSeed : BlackjackAction
{
	public delegate void ReadyToExitDelegate(Action _OnFinish, bool _Instant);

	private Blackjack m_BJ;
	private bool m_Instant;
	private bool m_Inited;
	private ReadyToExitDelegate m_ExitHandler;

	public BlackjackDealerSeed(Blackjack _BJ, ReadyToExitDelegate _ExitHandler, Boolean _Instant)
	{
		m_Instant = _Instant;
		m_BJ = _BJ;
		m_ExitHandler = _ExitHandler;
	}

	public override void Start()
	{
		Init();
	}

	public override void Stop()
	{
	}

	public override void Update()
	{
	}

	public override void Abort()
	{
		m_BJ.Dealer.Reset();
	}

	void Init()
	{
		// The guard keeps a repeated Start from handing the handler a second pop callback.
		if (m_Inited)
			return;

		m_Inited = true;

		if (m_ExitHandler != null)
		{
			m_ExitHandler( () => { this.Pop(); }, m_Instant);
		}
	}
}

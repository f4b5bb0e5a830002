/*
 * Queue action that runs an optional callback when started and pops itself at once, so its update
 * does nothing.
 */
using System;
using UnityEngine;

public class BlackjackDealerCallback : BlackjackAction 
{
	private Action m_OnStart;

	public BlackjackDealerCallback(Action _OnStart)
	{
		m_OnStart = _OnStart;
	}

	public override void Start()
	{
		if (m_OnStart != null)
			m_OnStart();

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

using UnityEngine;
using System;

/// <summary>
/// Defines a delay between some animations
/// We need to support the delay between the bet animation intervals some time + bet - win replay
/// </summary>
public class BlackjackCardDelay : BlackjackAction
{
    private float m_StartTime = 0f;
    private float m_Delay = 0f;
    private bool m_Instant = false;
    private Action m_OnFinish;

    public BlackjackCardDelay(float _Delay, bool _Instant, Action _OnFinish = null)
    {
        m_Delay = _Delay;
        m_Instant = _Instant;
        m_OnFinish = _OnFinish;
    }

    public override void Start()
    {
        m_StartTime = Time.time;
        if (m_Instant)
            Pop();
    }

    public override void Stop()
    {
        if (m_OnFinish != null)
            m_OnFinish();
    }

    public override void Update()
    {
        // The delay counts from Start. An instant delay pops at once, with no wait.
        if (m_StartTime + m_Delay <= Time.time)
        {
            Pop();
        }
    }

    public override void Abort()
    {
    }
}

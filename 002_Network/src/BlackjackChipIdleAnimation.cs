/*
 * Holds the action queue for a fixed wait. Start records the time and fires the start callback,
 * and Update calls Pop once more than m_WaitTime seconds have passed. Stop and Abort fire the
 * finish callback, and the instant flag makes Start call Pop at once.
 */
using UnityEngine;

public class BlackjackChipIdleAnimation : BlackjackAction
{
    private float m_WaitTime;
    private float m_StartTime;

    private bool m_Instant;
    private System.Action m_OnStart;
    private System.Action m_OnFinish;

    public BlackjackChipIdleAnimation(float _WaitTime, System.Action _OnStart, System.Action _OnFinish, bool _Instant)
    {
        m_Instant = _Instant;
        m_OnStart = _OnStart;
        m_OnFinish = _OnFinish;
        m_WaitTime = _WaitTime;
    }

    public override void Start()
    {
        m_StartTime = Time.time;
        if (m_OnStart != null)
        {
            m_OnStart();
        }
        if (m_Instant)
        {
            Pop();
        }
    }

    public override void Update()
    {
        if (Finished())
        {
            Pop();
        }
    }

    public override void Stop()
    {
        if (m_OnFinish != null)
        {
            m_OnFinish();
        }
    }

    public override void Abort()
    {
        Stop();
    }

    public bool Finished()
    {
        // The test is strictly greater than, so even a zero wait needs time to move past the
        // moment Start ran.
        return (Time.time - m_StartTime) > m_WaitTime;
    }
}

/*
 * Plays one timed interpolation as a queued action. Start records the time and fires the start
 * callback. Each Update passes the delegate a phase from 0 to 1 and calls Pop once the length has
 * elapsed. Stop snaps the delegate to phase 1 and then fires the finish callback. With the instant
 * flag, Start calls Pop straight away.
 */
using UnityEngine;

public class BlackjackCardMoveAnimationAction : BlackjackAction
{
    /// <summary>
    /// Receives the animation phase: clamped to 0..1 when called from Update, and exactly 1 when
    /// called from Stop.
    /// </summary>
    public delegate void InterpolateMethod(float _Time);

    private bool m_Instant;
    private float m_StartTime;
    private float m_AnimationLength;
    private InterpolateMethod m_Interpolate;
    private System.Action m_OnStart;
    private System.Action m_OnFinish;

    public BlackjackCardMoveAnimationAction(float _AnimationLength, InterpolateMethod _Interpolation, System.Action _OnStart, System.Action _OnFinish, bool _Instant)
    {
        m_Instant = _Instant;
        m_AnimationLength = _AnimationLength;
        m_Interpolate = _Interpolation;
        m_OnStart = _OnStart;
        m_OnFinish = _OnFinish;
    }

    /// <summary>
    /// Builds an interpolator that blends position, rotation and scale read from two matrices.
    /// _Local chooses between world and local position and rotation, but scale is written to
    /// localScale in both cases. At phase 0.5 the transform sits halfway between source and target.
    /// </summary>
    public static InterpolateMethod DefaultInterpolateMethod(Matrix4x4 _Source, Matrix4x4 _Target, Transform _Transform, bool _Local)
    {
        return (_Phase) =>
            {
                if (!_Local)
                {
                    _Transform.position = Vector3.Lerp(_Source.GetPosition(), _Target.GetPosition(), _Phase);
                    _Transform.rotation = Quaternion.Lerp(_Source.GetRotation(), _Target.GetRotation(), _Phase);
                    _Transform.localScale = Vector3.Lerp(_Source.GetScale(), _Target.GetScale(), _Phase);
                }
                else
                {
                    _Transform.localPosition = Vector3.Lerp(_Source.GetPosition(), _Target.GetPosition(), _Phase);
                    _Transform.localRotation = Quaternion.Lerp(_Source.GetRotation(), _Target.GetRotation(), _Phase);
                    _Transform.localScale = Vector3.Lerp(_Source.GetScale(), _Target.GetScale(), _Phase);
                }
            };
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

    public override void Stop()
    {
        if (m_Interpolate != null)
        {
            m_Interpolate(1f);
        }
        if (m_OnFinish != null)
        {
            m_OnFinish();
        }
    }

    public override void Update()
    {
        if (m_Interpolate != null)
        {
            // Example: with a 0.5 s length and 0.2 s elapsed, the phase is 0.4; once past the end
            // it clamps to 1.
            m_Interpolate(Mathf.Clamp01((Time.time - m_StartTime) / m_AnimationLength));
        }

        if (m_StartTime + m_AnimationLength <= Time.time)
        {
            Pop();
        }
    }

    /// <summary>
    /// Unlike Stop, this leaves the transform at its current phase and fires no finish callback.
    /// </summary>
    public override void Abort()
    {
        // Empty
    }
}

/*
 * Slides a stack of chips horizontally to a target transform over a fixed time. When the chips'
 * total differs from the requested amount, Start first passes them to the chip store's
 * CrtBjChipStack. Start then gives each chip a target at the target's x and z but at its own
 * height, so the stack keeps its vertical layout. Update lerps every chip by elapsed time over
 * m_Time, and Stop snaps each chip to its target.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlackjackChipMoveStackAnimation : BlackjackAction
{
    private List<Chip> m_Chips;
    private Transform m_Target;
    private float m_StartTime;
    private float m_Time;
    private IChipInfoProvider m_ChipInfo;
    private double m_FinalAmount;
    private ChipStoreBlackjack m_ChipStore;

    private bool m_Instant;
    private System.Action m_OnStart;
    private System.Action m_OnFinish;

    public BlackjackChipMoveStackAnimation(IChipInfoProvider _ChipInfo, ChipStoreBlackjack _ChipStore, List<Chip> _Chips, Transform _Target, float _Time, double _Amount, System.Action _OnStart, System.Action _OnFinish, bool _Instant)
    {
        m_Instant = _Instant;
        m_OnStart = _OnStart;
        m_OnFinish = _OnFinish;
        m_Chips = _Chips;
        m_Target = _Target;
        m_Time = _Time;
        m_ChipInfo = _ChipInfo;
        m_FinalAmount = _Amount;
        m_ChipStore = _ChipStore;
    }

    public override void Start()
    {
        m_StartTime = Time.time;
        // A matching total moves the chips as they are; only a mismatch involves the chip store.
        if (ChipMath.GetChipsAmount(m_ChipInfo, m_Chips) != m_FinalAmount)
        {
            m_ChipStore.CrtBjChipStack(m_Chips, m_ChipInfo, m_FinalAmount, m_Target.position, false, int.MaxValue);
        }
        foreach (var chip in m_Chips)
        {
            chip.Source = chip.transform.position;
            chip.Target = new Vector3(m_Target.position.x, chip.transform.position.y, m_Target.position.z);
        }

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
        InternalUpdate(false);
        if (Finished())
        {
            Pop();
        }
    }
    
    private void InternalUpdate(bool _Stop)
    {
        var t = Time.time - m_StartTime;
        // Example: with m_Time 0.5 and 0.25 s elapsed, each chip sits halfway. Vector3.Lerp
        // clamps, so a frame past m_Time still leaves the chips at their targets.
        var ratio = _Stop ? 1f : t/m_Time;

        foreach (var chip in m_Chips)
        {
            chip.transform.position = Vector3.Lerp(chip.Source, chip.Target, ratio);
            if (_Stop)
            {
                // Source is moved to Target only on Stop, so any later Lerp from Source keeps the
                // chip where it is.
                chip.Source = chip.Target;
            }
        }
    }

    public override void Stop()
    {
        InternalUpdate(true);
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
        // The test is greater than or equal, so a zero m_Time finishes on the first Update.
        return Time.time - m_StartTime >= m_Time;
    }

}

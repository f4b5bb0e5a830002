/*
 * Flies a batch of chips along arcs into dealer trays, launching them one after another. Start
 * fetches the chips through the delegate and reverses their order. It then reserves a predicted
 * slot in a tray of matching cost for each chip and records its start rotation and a random arc
 * height. Update moves every chip along its arc with staggered start times; a chip that reaches
 * phase 1 is utilized and counted into a real tray. Stop and Abort land all remaining chips at
 * once.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class BlackjackChipDealerTrayCollectAnimation : BlackjackAction
{
    /// <summary>
    /// Cap in seconds on the whole staggered sequence; Start shrinks the timings to fit under it.
    /// </summary>
    private const float MAX_ANIMATION_LEN = 2f;

    private List<Chip> m_Chips;
    private IChipInfoProvider m_ChipInfo;
    
    private float ShootTime
    {
        get;
        set;
    }

    private float OffsetTime
    {
        get;
        set;
    }

    private float m_StartTime;
    private PlayerBase m_Player;
    private List<BlackjackDealerTray> m_Trays;
    /// <summary>
    /// Each chip's rotation at Start, lerped toward the tray's input rotation as the chip flies.
    /// </summary>
    private Dictionary<Chip, Quaternion> m_SourceRotations;
    /// <summary>
    /// Each chip's arc peak above its starting height, drawn between 0.15 and 1.
    /// </summary>
    private Dictionary<Chip, float> m_Heights;
    private BlackjackBaseDealerAnimator.GetChipsDelegate m_GetChipList;

    private bool m_Instant;
    private System.Action m_OnStart;
    private System.Action m_OnFinish;

    public BlackjackChipDealerTrayCollectAnimation(PlayerBase _Player, IChipInfoProvider _ChipInfo, BlackjackBaseDealerAnimator.GetChipsDelegate _GetChipList, List<BlackjackDealerTray> _Trays, IBjDj _BjDj, System.Action _OnStart, System.Action _OnFinish, bool _Instant)
    {
        m_Instant = _Instant;
        m_OnStart = _OnStart;
        m_OnFinish = _OnFinish;
        m_ChipInfo = _ChipInfo;
        m_Player = _Player;
        m_GetChipList = _GetChipList;
        m_Trays = _Trays;
    }

    public override void Start()
    {
        m_Chips = m_GetChipList();
        // ShootTime is one chip's flight time; OffsetTime is the delay between consecutive
        // launches.
        ShootTime = .3f;
        OffsetTime = .175f;

        m_StartTime = Time.time;

        // Reverse chip order
        m_Chips.Reverse();

        // Because the list was reversed just before, the chip that came last from the delegate now
        // has index 0 and launches first.
        m_SourceRotations = new Dictionary<Chip, Quaternion>();
        m_Heights = new Dictionary<Chip, float>();
        foreach (var chip in m_Chips)
        {
            var tray = GetPredictedTray(chip.Type);
            chip.Source = chip.transform.position;
            // Targets are fixed here from the predicted fill. Incrementing the predicted height
            // right after this gives the next chip of the same cost the next slot.
            chip.Target = tray.GetPredictedNextPos();
            AddPredictedChip(tray);

            if (!m_SourceRotations.ContainsKey(chip))
            {
                m_SourceRotations.Add(chip, chip.transform.rotation);
            }

            if (!m_Heights.ContainsKey(chip))
            {
                m_Heights.Add(chip, Random.Range(.15f, 1f));
            }
            chip.UpdateLabelPos();
            chip.SetText((double)chip.Cost);
            chip.LabelDisabled = false;
        }

        var totalTime = TotalTime();
        // Both times are scaled by the same ratio, so their proportion is kept and the total
        // becomes exactly the cap. Example: 12 chips give 11*0.175+0.3 = 2.225 s; the ratio 0.899
        // yields ShootTime 0.270 and OffsetTime 0.157, for a total of 2.0 s.
        if (totalTime > MAX_ANIMATION_LEN)
        {
            var tmp = OffsetTime / ShootTime;
            var ratio = MAX_ANIMATION_LEN / totalTime;
            ShootTime *= ratio;
            OffsetTime = tmp * ShootTime;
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

    /// <summary>
    /// The last chip starts at (n-1)*OffsetTime and then flies for ShootTime. With no chips this
    /// still gives 0.125 s at the default timings.
    /// </summary>
    private float TotalTime()
    {
        return m_Chips.Count() * OffsetTime + ShootTime - OffsetTime;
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
        for (int i = 0; i < m_Chips.Count; ++i)
        {
            var chip = m_Chips[i];
            if (chip == null || chip.InStore)
            {
                continue;
            }
            // Chip i launches i*OffsetTime after Start. Until then t stays 0, so the chip holds at
            // its source position and keeps its shadow.
            var offset = i * OffsetTime;
            var t = Mathf.Max(0, Time.time - (m_StartTime + offset));
            if (t > 0 || _Stop)
            {
                chip.EnableShadow(false);
            }
            var phase = _Stop ? 1f : Mathf.Clamp01(t / ShootTime);

            var source = chip.Source;
            source.Set(source.x, 0, source.z);
            var target = chip.Target;
            target.Set(target.x, 0, target.z);
            var center = (target + source) / 2f;

            var lerp = Vector3.Lerp(source, target, phase);
            var height = m_Heights[chip];
            // This is a parabola over the ground-plane midpoint. At phase 0 and 1 the squared
            // distance to the center equals that of the source, so y returns to the chip's start
            // height. At phase 0.5 the chip peaks at height above that start height.
            var a = height / (source - center).sqrMagnitude;
            var y = -a * (lerp - center).sqrMagnitude + height + chip.Source.y;

            var pos = new Vector3(lerp.x, y, lerp.z);

            chip.transform.position = pos;
            chip.transform.rotation = Quaternion.Lerp(m_SourceRotations[chip], GetInputRot(chip.Type), phase);

            // On landing the chip is utilized and counted into the first tray of its cost that is
            // not actually full.
            if (_Stop || Mathf.Approximately(1f, phase))
            {
                chip.Source = chip.transform.position;
                chip.Target = chip.Source;
                chip.Utilize();
                var tray = GetTray(chip.Type);
                AddChip(tray, chip.Type);
            }
        }
    }

    public override void Stop()
    {
        // Forces phase 1 for every chip still in the list so each one lands and is counted, then
        // clears the list.
        InternalUpdate(true);
        m_Chips.Clear();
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
        // Based on time alone: it compares elapsed time with TotalTime and does not check whether
        // each chip has landed.
        return (Time.time - m_StartTime) / TotalTime() >= 1f;
    }

    /// <summary>
    /// When a tray becomes predicted full, the first other predicted-full tray of the same cost is
    /// set predicted free. Trays of other costs are untouched.
    /// </summary>
    private void SetAnotherPredictedFree(BlackjackDealerTray _Tray)
    {
        var suitableTray = new List<BlackjackDealerTray>();
        foreach (var tray in m_Trays)
        {
            if (tray != _Tray && tray.Cost == _Tray.Cost && tray.IsPredictedFull())
            {
                suitableTray.Add(tray);
            }
        }

        if (suitableTray.Any())
        {
            suitableTray.First().SetPredictedFree();
        }
    }

    /// <summary>
    /// Same as SetAnotherPredictedFree but using real fill; AddChip calls it after a chip lands.
    /// </summary>
    private void SetAnotherFree(BlackjackDealerTray _Tray)
    {
        var suitableTray = new List<BlackjackDealerTray>();
        foreach (var tray in m_Trays)
        {
            if (tray != _Tray && tray.Cost == _Tray.Cost && tray.IsFull())
            {
                suitableTray.Add(tray);
            }
        }

        if (suitableTray.Any())
        {
            suitableTray.First().SetFree();
        }
    }

    /// <summary>
    /// Returns null when no tray has the chip's cost. Otherwise it returns the first tray of that
    /// cost that is not predicted full, or the first tray of that cost if all of them are.
    /// </summary>
    private BlackjackDealerTray GetPredictedTray(ChipType _Type)
    {
        var cost = m_ChipInfo.GetChipCostByType(_Type);
        var suitableTray = new List<BlackjackDealerTray>();
        foreach (var tray in m_Trays)
        {
            if (cost == tray.Cost)
            {
                suitableTray.Add(tray);
            }
        }

        if (!suitableTray.Any())
        {
            return null;
        }

        var freeTray = suitableTray.FirstOrDefault(t => !t.IsPredictedFull());
        if (freeTray != null)
        {
            return freeTray;
        }

        return suitableTray.First();
    }

    /// <summary>
    /// Same choice as GetPredictedTray but by actual fill; used when a chip lands and to get its
    /// target rotation.
    /// </summary>
    private BlackjackDealerTray GetTray(ChipType _Type)
    {
        var cost = m_ChipInfo.GetChipCostByType(_Type);
        var suitableTray = new List<BlackjackDealerTray>();
        foreach (var tray in m_Trays)
        {
            if (cost == tray.Cost)
            {
                suitableTray.Add(tray);
            }
        }

        if (!suitableTray.Any())
        {
            return null;
        }

        var freeTray = suitableTray.FirstOrDefault(t => !t.IsFull());
        if (freeTray != null)
        {
            return freeTray;
        }

        return suitableTray.First();
    }

    private void AddPredictedChip(BlackjackDealerTray _Tray)
    {
        _Tray.IncrementPredictedHeight();
        if (_Tray.IsPredictedFull())
        {
            SetAnotherPredictedFree(_Tray);
        }
    }

    private void AddChip(BlackjackDealerTray _Tray, ChipType _Type)
    {
        if (_Tray == null)
        {
            Print.LogError("Null dealer tray for type: " + _Type);
            return;
        }
        
        _Tray.AddChipInTheEnd(m_Player, _Type, true, false);
        if (_Tray.IsFull())
        {
            SetAnotherFree(_Tray);
        }
    }

    /// <summary>
    /// If no tray has this cost, logs an error and falls back to the identity rotation.
    /// </summary>
    private Quaternion GetInputRot(ChipType _ChipType)
    {
        var tray = GetTray(_ChipType);
        if (tray == null)
        {
            Print.LogError("Null dealer tray for type: " + _ChipType);
            return Quaternion.identity;
        }
        return tray.GetInputRot();
    }
}

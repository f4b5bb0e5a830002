/*
 * Flies a list of chips one at a time along arcs onto a chip tray, starting from the end of the
 * list. Start picks the chips to move, takes them out of the caller's list, stores their rotations
 * and random arc heights, and fits the timing under one second. Update waits out an optional start
 * delay, then moves each chip toward the tray's next position; at phase 1 the tray receives the
 * chip's type and the chip is utilized.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BlackjackChipLinearCollectAnimation : BlackjackAction
{
    private const float MAX_ANIMATION_TIME = 1.0f;

    private List<Chip> m_Chips;
    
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
    private IChipTray m_Tray;
    private IChipFrom m_ChipSource;
    private Dictionary<Chip, Quaternion> m_SourceRotations;
    private Dictionary<Chip, float> m_Heights;
    private float m_StartTimeDelay;
    private float m_StopTimeDelay;
    private IBjDj m_BjDj;
    private int m_SoundCounter;
    private int m_RemoveFromTopNum;
    private bool m_Instant;
    private System.Action m_OnStart;
    private System.Action m_OnFinish;

    /// <summary>
    /// A _RemoveFromTopNum of -1 animates the whole list.
    /// </summary>
    public BlackjackChipLinearCollectAnimation(PlayerBase _Player, List<Chip> _Chips, IChipTray _Tray, IChipFrom _ChipSource, IBjDj _BjDj, System.Action _OnStart, System.Action _OnFinish, bool _Instant, float _StartTimeDelay = 0, float _StopTimeDelay = 0.5f, int _RemoveFromTopNum = -1)
    {
        m_Instant = _Instant;
        m_OnStart = _OnStart;
        m_OnFinish = _OnFinish;
        m_BjDj = _BjDj;
        m_Player = _Player;
        m_Tray = _Tray;
        m_ChipSource = _ChipSource;
        m_Chips = _Chips;
        m_StartTimeDelay = _StartTimeDelay;
        m_StopTimeDelay = _StopTimeDelay;
        m_RemoveFromTopNum = _RemoveFromTopNum;
    }

    public override void Start()
    {
        // Splits off the last N chips: the caller's list keeps the rest, and only those N are
        // animated. Example: 5 chips with N = 2 leave chips 0 to 2 in the caller's list and move
        // chips 3 and 4.
        if (m_RemoveFromTopNum != -1 && m_Chips.Count > 0)
        {
            m_RemoveFromTopNum = System.Math.Min(m_Chips.Count, m_RemoveFromTopNum);

            var orgList = new List<Chip>(m_Chips);
            m_Chips.RemoveRange(m_Chips.Count - m_RemoveFromTopNum, m_RemoveFromTopNum);
            m_Chips = orgList.GetRange(orgList.Count - m_RemoveFromTopNum, m_RemoveFromTopNum);
        }

        // Copies the chips into a private list without nulls, then empties the source list. When
        // no split happened, that source is the caller's own list, so the caller is left with no
        // chips.
        var orgChips = m_Chips;
        m_Chips = new List<Chip>();
        m_Chips.AddRange(orgChips);
        m_Chips.RemoveAll(r => r == null);
        orgChips.Clear();
        m_SoundCounter = m_Chips.Count - 1;
        ShootTime = .2f;
        OffsetTime = .1f;

        m_StartTime = Time.time;

        m_SourceRotations = new Dictionary<Chip, Quaternion>();
        m_Heights = new Dictionary<Chip, float>();
        foreach (var chip in m_Chips)
        {
            // Chips skipped here get no rotation or height entry, and for that reason
            // InternalUpdate skips them too.
            if (chip == null || chip.InStore)
            {
                continue;
            }
            chip.Source = chip.transform.position;
            if (!m_SourceRotations.ContainsKey(chip))
            {
                m_SourceRotations.Add(chip, chip.transform.rotation);
            }

            if (!m_Heights.ContainsKey(chip))
            {
                m_Heights.Add(chip, Random.Range(.15f, 1f));
            }
            chip.SetText((double)chip.Cost);
            chip.LabelDisabled = false;
        }

        var totalTime = TotalTime();
        // Uses the same proportional scaling as the dealer-tray collect, capped at 1 s. Example:
        // 11 chips give 10*0.1+0.2 = 1.2 s; the ratio 0.833 gives ShootTime 0.167 and OffsetTime
        // 0.083.
        if (totalTime > MAX_ANIMATION_TIME)
        {
            var tmp = OffsetTime / ShootTime;
            var ratio = MAX_ANIMATION_TIME / totalTime;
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

    public override void Update()
    {
        InternalUpdate(false);
        if (Finished())
        {
            Pop();
        }
    }

    private float TotalTime()
    {
        return m_Chips.Count() * OffsetTime + ShootTime - OffsetTime;
    }

    private void InternalUpdate(bool _Stop)
    {
        // Nothing moves until the start delay has passed, unless Stop forces completion.
        if (Time.time - m_StartTimeDelay - m_StartTime < 0 && !_Stop)
        {
            return;
        }
        for (var i = m_Chips.Count - 1; i >= 0; --i)
        {
            var chip = m_Chips[i];
            if (chip == null || chip.InStore)
            {
                continue;
            }

            if (!m_Heights.ContainsKey(chip) || !m_SourceRotations.ContainsKey(chip))
            {
                continue;
            }

            // Walking from the end, the last chip gets offset 0 and flies first, the chip before
            // it OffsetTime later, and so on.
            var offset = (m_Chips.Count - 1 - i)*OffsetTime;
            var t = Mathf.Max(0, Time.time - m_StartTimeDelay - (m_StartTime + offset));
            if (t > 0 || _Stop)
            {
                chip.EnableShadow(false);
            }
            var phase = _Stop ? 1f : Mathf.Clamp01(t/ShootTime);

            var source = chip.Source;
            // The arc starts and ends at the chip's original height; only x and z move toward the
            // tray.
            var heightModificator = source.y;
            source.Set(source.x, 0, source.z);
            // The target is read from the tray on every frame, so it follows the tray's next
            // position as landed chips are added.
            var target = m_Tray.GetNextPos();
            target.Set(target.x, 0, target.z);
            var center = (target + source)/2f;

            var lerp = Vector3.Lerp(source, target, phase);
            var height = m_Heights[chip];
            var a = height / (source - center).sqrMagnitude;
            var y = -a*(lerp - center).sqrMagnitude + height + heightModificator;

            var pos = new Vector3(lerp.x, y, lerp.z);

            chip.transform.position = pos;
            chip.transform.rotation = Quaternion.Lerp(m_SourceRotations[chip], m_ChipSource.GetInputRot(), phase);

            if (phase >= 0.8f && m_BjDj != null)
            {
                if (m_SoundCounter == i)
                {
                    m_SoundCounter--;
                }
            }

            // On landing the tray receives the chip's type before the chip itself is utilized.
            if (_Stop || Mathf.Approximately(1f, phase))
            {
                chip.Source = chip.transform.position;
                chip.Target = chip.Source;
                m_Tray.AddChipInTheEnd(m_Player, chip.Type, false, false);
                chip.Utilize();
            }
        }
    }

    public override void Stop()
    {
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
        // The action lasts the staggered flight plus both delays. With 3 chips and default values
        // that is 0.4 + 0 + 0.5 = 0.9 s.
        return (Time.time - m_StartTime) / (TotalTime() + m_StartTimeDelay + m_StopTimeDelay) >= 1f;
    }
}

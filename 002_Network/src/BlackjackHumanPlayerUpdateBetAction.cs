/*
 * Brings a player's bet stack in line with a new amount, either at once or by queueing an
 * animation that adds chips to the top or removes them. Start does nothing when the player is out
 * of the game or the chip count already fits the amount. Otherwise it compares the current stack
 * with the chip list ChipMath builds for the amount. Based on the difference, it queues either a
 * dealer bet-chip animation or a BlackjackHumanPlayerTakeBetAction, passing m_OnFinish to it.
 * After placing or taking its chips, that child rebuilds the whole stack through InstantFix where
 * needed.
 */
using UnityEngine;
using System.Collections.Generic;


public class BlackjackHumanPlayerUpdateBetAction : BlackjackAction
{
    /// <summary>
    /// Player's current bet stack, bottom first; the queued child actions read and change this same
    /// list.
    /// </summary>
    private List<Chip> m_Chips = null;
    private Quaternion[] m_SourceRots;
    private Vector3 m_BetPlace;
    private ChipStoreBlackjack m_ChipStore = null;
    /// <summary>
    /// Target bet value; InstantFix rebuilds the stack for it and writes it on the top chip.
    /// </summary>
    private double m_FinalAmount = 0;
    private PlayerBlackjack m_Player = null;
    private GameObject m_Sampler = null;
    private AnimationClip m_Clip = null;
    private AnimationSampler m_Anim = null;
    private float m_RotationPhase = 0.0f;
    private int m_Hand = 0;
    private bool m_NoNeedToFix = false;
    private IBjDj m_BjDj = null;
    private PlayerHandsAvatar m_Avatar = null;
    private IChipTray m_Tray = null;
    private IChipFrom m_ChipSource = null;
    private Blackjack m_Blackjack = null;
    private BlackjackRealDealerAnimator m_DealerAnimator = null;

    private bool m_Instant = false;
    private System.Action m_OnStart = null;
    private System.Action m_OnFinish = null;

    public BlackjackHumanPlayerUpdateBetAction(Blackjack _Blackjack,
                                               BlackjackRealDealerAnimator _DealerAnimator,
                                               int _Hand,
                                               PlayerBlackjack _Player,
                                               ChipStoreBlackjack _ChipStore,
                                               List<Chip> _Chips,
                                               Vector3 _BetPlace,
                                               double _FinalAmount,
                                               IBjDj _BjDj,
                                               PlayerHandsAvatar _Avatar,
                                               IChipTray _Tray,
                                               IChipFrom _ChipSource,
                                               System.Action _OnStart,
                                               System.Action _OnFinish,
                                               bool _Instant)
    {
        m_Instant = _Instant;
        m_OnStart = _OnStart;
        m_OnFinish = _OnFinish;
        m_Blackjack = _Blackjack;
        m_Tray = _Tray;
        m_ChipSource = _ChipSource;
        m_Avatar = _Avatar;
        m_BjDj = _BjDj;
        m_Chips = _Chips;
        m_BetPlace = _BetPlace;
        m_ChipStore = _ChipStore;
        m_FinalAmount = _FinalAmount;
        m_Player = _Player;
        m_DealerAnimator = _DealerAnimator;
        m_Hand = _Hand;
    }

    public override void Start()
    {
        if (m_OnStart != null)
        {
            m_OnStart();
        }
        // With no fix needed, the action ends here and Stop only fires m_OnFinish.
        m_NoNeedToFix = !m_Player.InGame() || m_DealerAnimator.ChipNumIsValid(m_Player, m_FinalAmount, m_Hand);
        if (m_NoNeedToFix)
        {
            Pop();
            return;
        }
        m_Blackjack.Miscellaneous.RemoveStackValue(m_Player, m_Instant);
        if (m_Instant)
        {
            InstantFix();
            Pop();
            return;
        }

        // Chip types that make up the final amount, capped at the dealer's maximum chips per bet;
        // only their count and last entries are compared with the current stack.
        List<ChipType> chips = ChipMath.ChangeChips(m_Blackjack, (long) m_FinalAmount, true, m_Blackjack.DealerAnimator.MaxChipsNumForBet);
        int numDiff = chips.Count - m_Chips.Count;
        // An empty stack has the full amount animated directly; a non-empty one animates only the
        // change and is then rebuilt by InstantFix.
        bool needToRepaintStack = (m_Chips.Count > 0);

        bool forward;
        List<Chip> chipToRemove = new List<Chip>();
        double finalAmount = 0;

        // Same count: a smaller amount removes one top chip. An equal or larger amount adds one
        // chip of the top chip's type, or Purple when there is no live top chip. For example,
        // three chips and a higher amount animate one chip of the top type, then InstantFix
        // redraws the exact stack.
        if (numDiff == 0)
        {
            long currentAmout = ChipMath.GetChipsAmount(m_Blackjack, m_Chips);

            long diff = (long)m_FinalAmount - currentAmout;
            if (diff < 0)
            {
                forward = false;
                if (m_Chips.Count > 0)
                {
                    chipToRemove = m_Chips.GetRange(m_Chips.Count - 1, 1);
                }
            }
            else
            {
                forward = true;
                Chip last = null;
                if (m_Chips != null && m_Chips.Count > 0)
                {
                    last = m_Chips[m_Chips.Count - 1];
                }
                ChipType type = last == null || last.InStore ? ChipType.Purple : last.Type;
                finalAmount = !needToRepaintStack ? m_FinalAmount : m_Blackjack.GetChipCostByType(type);
            }
        }
        else if (numDiff < 0)
        {
            // Fewer chips needed: that many are removed from the top, the end of the list.
            forward = false;
            int numChips = -numDiff;
            chipToRemove = m_Chips.GetRange(m_Chips.Count - numChips, numChips);
        }
        else
        {
            // More chips needed: the last numDiff target types are animated; with 3 current and 5
            // target chips, target entries 3 and 4 are added.
            forward = true;
            List<ChipType> chipToAdd = chips.GetRange(chips.Count - numDiff, numDiff);
            finalAmount = !needToRepaintStack ? m_FinalAmount : ChipMath.GetChipsAmount(m_Blackjack, chipToAdd);
            
        }
        if (forward)
        {
            // New chips start above the existing stack, one chip width per chip already there;
            // with 3 chips that is 3 widths up.
            Vector3 startPos = m_BetPlace + Vector3.up * m_Blackjack.ChipWidth() * m_Chips.Count;
            BlackjackAction chipAction = m_DealerAnimator.CreateBetChipAnimation(
                m_Player,
                m_Blackjack,
                m_ChipStore,
                finalAmount,
                m_Tray,
                m_ChipSource, 
                startPos,
                m_Chips,
                m_Instant,
                null,
                null,
                delegate
                {
                    // Rebuilds exactly only when a stack existed, because an empty stack was
                    // animated with the full amount.
                    if (needToRepaintStack)
                    {
                        InstantFix();
                    }
                }, m_OnFinish);
            // Queued on the pool; this action pops right after.
            Pool.Add(chipAction);
        }
        else
        {
            // Captured now because the take action copies and clears chipToRemove when it starts.
            int removeNum = chipToRemove.Count;
            BlackjackHumanPlayerTakeBetAction takeBetAction = new BlackjackHumanPlayerTakeBetAction(m_Player, 
                      m_Avatar, 
                      new List<List<Chip>>() { chipToRemove },
                      m_Tray, 
                      m_DealerAnimator,
                      m_BjDj,
                      true,
                      false,         
                      delegate 
                      { 
                            // The take action now owns the removed chips, so the same number is
                            // dropped from the top of the bet stack.
                            m_Chips.RemoveRange(m_Chips.Count - removeNum, removeNum);
                      }, 
                      delegate { InstantFix(); },
                      m_OnFinish,
                      0.0f,
                      0.0f);
            Pool.Add(takeBetAction);
        }
        Pop();
    }

    public override void Update()
    {
    }

    public override void Stop()
    {
        // In every other case m_OnFinish belongs to the queued child action and fires when that
        // action ends.
        if (m_NoNeedToFix || m_Instant)
        {
            if (m_OnFinish != null)
            {
                m_OnFinish();
            }
            return;
        }

    }

    public override void Abort()
    {

    }

    private void InstantFix()
    {
        // Recycles the old chips; CrtBjChipStack then fills m_Chips again for m_FinalAmount at the
        // bet place.
        foreach (Chip chip in m_Chips)
        {
            if (chip != null && !chip.InStore)
            {
                chip.Utilize();
            }
        }
        m_ChipStore.CrtBjChipStack(m_Chips, m_Blackjack, m_FinalAmount, m_BetPlace, true, m_DealerAnimator.MaxChipsNumForBet);
        foreach (Chip chip in m_Chips)
        {
            if (chip == null)
            {
                continue;
            }
            chip.EnableShadow(false);
            chip.Source = chip.transform.position;
            chip.Target = chip.Source;
            // Only the top chip lies flat, faces the player and shows the total; the labels on the
            // rest are turned off.
            if (m_Chips.IndexOf(chip) == m_Chips.Count - 1)
            {
                chip.transform.rotation = Quaternion.Euler(-90.0f, chip.transform.eulerAngles.y, chip.transform.eulerAngles.z);
                chip.SetLabelRotation(ChipStoreBase.ChipLabelToPlayerRotation(m_Player));
                chip.SetText(m_FinalAmount);
                chip.UpdateLabelPos();
                chip.LabelDisabled = false;
            }
            else
            {
                chip.LabelDisabled = true;
            }
        }
        // Only the bottom chip casts a shadow.
        if (m_Chips.Count > 0)
        {
            m_Chips[0].EnableShadow(true);
        }
    }
}

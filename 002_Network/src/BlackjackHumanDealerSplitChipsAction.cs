/*
 * Animates the dealer moving a player's chips for a split. Start builds a hand descriptor from the
 * player's current hands and calls the dealer's split-chips motion. The motion's start callback
 * stacks the live chips on the dealer's chip anchor 0.03 apart and records their rotations. Its
 * finish callback returns the chips to their previous parent, restacks them at the target with the
 * same spacing, restores their rotations and pops the action.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BlackjackHumanDealerSplitChipsAction : BlackjackAction
{
    private Dealer m_Dealer = null;

    private PlayerBase m_Player = null;
    
    private Action m_OnStart = null;
    
    private Action m_OnFinish = null;

    private List<Chip> m_Chips = null;
    
    private int m_HandId = 0;

    private bool m_AnimationStarted = false;

    private Transform m_PrevParent = null;

    private Transform m_FinalPos = null;

    private Dictionary<Chip, Quaternion> m_RotationMap = new Dictionary<Chip, Quaternion>();

    public BlackjackHumanDealerSplitChipsAction(Dealer _Dealer, int _HandId, PlayerBase _Player, List<Chip> _Chips, IChipInfoProvider _ChipInfo, ChipStoreBlackjack _ChipStore, Transform _Target, float _Time, double _Amount, Action _OnStart = null, Action _OnFinish = null)
    {
        m_Dealer = _Dealer;
        
        m_HandId = _HandId;

        m_Player = _Player;
        
        m_OnStart = _OnStart;
        
        m_OnFinish = _OnFinish;

        m_Chips = _Chips;

        m_FinalPos = _Target;
    }
    
    public override void Start()
    {
        if(m_OnStart != null)
        {
            m_OnStart();
        }

        BlackjackPlayerInfo pi = m_Player.Info as BlackjackPlayerInfo;

        BlackjackBaseDealerAnimator.HandDescriptor hd = new BlackjackBaseDealerAnimator.HandDescriptor(m_Player.PlaceIndex, m_HandId, BlackjackHandInfo.GetIds(pi.Hands));
    
        // Null is passed for the first callback, so the pop comes only from OnMoveChipsFinished.
        m_Dealer.SplitChips(hd, m_Chips, m_Player.PlaceIndex, null, OnMoveChipsStart, OnMoveChipsFinished);
    }

    public override void Stop()
    {
        if(m_OnFinish != null)
        {
            m_OnFinish();
        }
    }

    public override void Abort()
    {
        m_Dealer.Reset();
    }

    public override void Update()
    {
    }
    
    private void OnMoveChipsStart()
    {
        int imr = 0;
        
        foreach(Chip chip in m_Chips)
        {
            if(chip != null && !chip.InStore)
            {
                // m_PrevParent ends as the parent of the last live chip, and that one parent
                // receives every chip on finish.
                this.m_PrevParent = chip.transform.parent;

                chip.transform.position = m_Dealer.ChipsPos.position + new Vector3(0, imr * 0.03f, 0);
                
                chip.transform.parent = m_Dealer.ChipsPos;

                // Dictionary.Add throws if the same chip appears twice in the list.
                m_RotationMap.Add(chip, chip.transform.rotation);

                imr++;
            }
        }
    }
    
    private void OnMoveChipsFinished()
    {
        int imr = 0;
        
        foreach(Chip chip in m_Chips)
        {
            if(chip != null  && !chip.InStore)
            {
                chip.transform.parent = this.m_PrevParent;
                    
                // For example, the third live chip lands 0.06 above the target position.
                chip.transform.position = m_FinalPos.position + new Vector3(0, imr * 0.03f, 0);

                if(m_RotationMap.ContainsKey(chip))
                {
                    chip.transform.rotation = m_RotationMap[chip];
                }

                imr++;
            }
        }

        // The pop comes after placement, so m_OnFinish in Stop runs with the chips already at the
        // target.
        Pop();
    }
}

/*
 * Animates the dealer moving a player's won chips to a final position. Start moves the chips from
 * the caller's buffer into its own list. After the start delay it builds a hand descriptor from
 * the player's hands and starts the dealer's win-chips motion. The motion's start callback stacks
 * the chips on the dealer's chip anchor, and its finish callback moves them to m_FinalPos. While
 * the chips are carried, a handler run after IK holds the anchor level at a fixed height. Stop
 * gives the chips back to the caller's buffer if the player is still in game, and utilizes them
 * otherwise.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class BlackjackHumanDealerMoveWinChipsAction : BlackjackAction
{   
    private Dealer m_Dealer = null;
    
    private bool m_Insurance = false;
    
    private PlayerBase m_Player = null;
    
    private int m_HandId = 0;

    private List<Chip> m_ChipsBuffer = null;
    
    private List<Chip> m_AnimatedChips = new List<Chip>();
    
    private Action m_OnStart = null;
    
    private Action m_OnFinish = null;
    
    private float m_StartTime = 0.0f;
    
    private bool m_StartedDealerAction = false;
    
    private float m_StartDelay = 0.0f;
    
    private bool m_CheckTransition = false;

    private int m_StackIndex = 0;
    
    private Transform m_PrevParent = null;
    
    private Action m_OnCollectWin = null;

    private Transform m_FinalPos = null;

    private Dictionary<Chip, Quaternion> m_RotationMap = new Dictionary<Chip, Quaternion>();

    /// <summary>
    /// Yaw of the anchor captured on the first post-IK frame after the grip. It is held for the
    /// rest of the carry.
    /// </summary>
    private Vector3? m_TakeRotation;
    
    private bool m_Took = false;

    public BlackjackHumanDealerMoveWinChipsAction(Dealer _Dealer, PlayerBase _Player, int _HandId, List<Chip> _WonChips, int _StackIndex, Transform _FinalPos, IBjDj _BjDj, bool _Insurance, Action _OnCollectWin, Action _OnStart, Action _OnFinish, float _StartDelay = 0)
    {
        m_OnCollectWin = _OnCollectWin;
        m_FinalPos = _FinalPos;
        m_StackIndex = _StackIndex;
        m_ChipsBuffer = _WonChips;
        m_Player = _Player;
        m_Dealer = _Dealer;
        m_OnStart = _OnStart;
        m_HandId = _HandId;
        m_OnFinish = _OnFinish;
        m_StartDelay = _StartDelay;
        m_Insurance = _Insurance;
    }

    public override void Start()
    {   
        this.m_AnimatedChips.AddRange(this.m_ChipsBuffer);

        this.m_ChipsBuffer.Clear();

        if(this.m_OnStart != null)
        {
            this.m_OnStart();
        }

        this.m_StartTime = Time.time;

        this.m_Dealer.OnAfterIkUpdate += this.OnAfterIKUpdate;
        
        // With no chips the action pops at once. Stop still runs, so it unregisters the handler
        // and invokes m_OnFinish.
        if(this.m_AnimatedChips.Count == 0)
        {   
            Pop();
        }
    }

    public override void Stop()
    {
        this.m_Dealer.OnAfterIkUpdate -= this.OnAfterIKUpdate;

        if(!m_Player.InGame())
        {
            this.DestroyAnimatedChips();
        }
        else
        {
            // The chips now lying at m_FinalPos are handed back to the caller's list.
            this.m_ChipsBuffer.AddRange(this.m_AnimatedChips);
        }

        if(this.m_OnFinish != null)
        {
            this.m_OnFinish();
        }
    }
    
    public override void Update()
    {
        InternalUpdate(false);
    }
    
    public override void Abort()
    {
        this.m_Dealer.OnAfterIkUpdate -= this.OnAfterIKUpdate;

        if(this.m_StartedDealerAction)
        {
            this.m_Dealer.Reset();
        }
        
        this.DestroyAnimatedChips();
    }
    
    private void OnAfterIKUpdate()
    {
        if(this.m_Took)
        {
            if(!this.m_TakeRotation.HasValue)
            {
                this.m_TakeRotation = this.m_Dealer.ChipsPos.transform.eulerAngles;
            }

            // The anchor is pinned at pitch 270, the captured yaw and zero roll, and at a fixed
            // world height. The chip rotations are re-recorded every carried frame, so
            // OnMoveFinished restores the latest ones.
            this.m_Dealer.ChipsPos.transform.eulerAngles = new Vector3(270.0f, this.m_TakeRotation.Value.y, 0);
                
            this.m_Dealer.ChipsPos.transform.position = new Vector3(this.m_Dealer.ChipsPos.transform.position.x, 2.781f, this.m_Dealer.ChipsPos.transform.position.z);
            
            foreach(Chip chip in this.m_AnimatedChips)
            {
                if(chip != null && !chip.InStore)
                {
                    this.m_RotationMap[chip] = chip.transform.rotation;
                }
            }
        }
    }
    
    private void DestroyAnimatedChips()
    {
        foreach(Chip chip in this.m_AnimatedChips)
        {
            if(chip != null && !chip.InStore)
            {
                chip.Utilize();
            }
        }
    }
    
    private void InternalUpdate(bool _Stop)
    {
        // m_OnCollectWin fires once, 0.4 s after Start, whether or not the dealer motion has
        // begun.
        if(((Time.time - this.m_StartTime) > 0.4f) && (this.m_OnCollectWin != null))
        {
            this.m_OnCollectWin();

            this.m_OnCollectWin = null;
        }
        
        if((!this.m_StartedDealerAction && (((Time.time - this.m_StartTime)) >= this.m_StartDelay)) && !_Stop)
        {
            this.m_StartedDealerAction = true;

            BlackjackPlayerInfo bpi = this.m_Player.Info as BlackjackPlayerInfo;

            BlackjackBaseDealerAnimator.HandDescriptor hd = new BlackjackBaseDealerAnimator.HandDescriptor(this.m_Player.PlaceIndex, m_HandId, BlackjackHandInfo.GetIds(bpi.Hands));
            
            // The pop comes from the first callback. OnMoveFinished only places the chips.
            this.m_Dealer.MoveChipsWin(hd, this.m_Player.PlaceIndex, this.m_AnimatedChips, this.m_StackIndex, this.m_Insurance, delegate()
            {
                Pop();
            }, OnMoveStart, OnMoveFinished);
        }
    }

    private void OnMoveStart()
    {
        this.m_Took = true;

        int imr = 0;
        
        foreach(Chip chip in this.m_AnimatedChips)
        {
            if(chip != null && !chip.InStore)
            {
                // m_PrevParent ends as the parent of the last live chip, and all chips are
                // returned to it.
                this.m_PrevParent = chip.transform.parent;

                // Live chips are spaced 0.03 apart upward. For example, the third live chip sits
                // 0.06 above the anchor.
                chip.transform.position = this.m_Dealer.ChipsPos.position + new Vector3(0, imr * 0.03f, 0);
                
                chip.transform.parent = this.m_Dealer.ChipsPos;

                // Dictionary.Add throws if the same chip appears twice in the list.
                this.m_RotationMap.Add(chip, chip.transform.rotation);

                imr++;
            }
        }
    }
    
    private void OnMoveFinished()
    {
        this.m_Took = false;

        int imr = 0;
        
        foreach(Chip chip in this.m_AnimatedChips)
        {
            if(chip != null && !chip.InStore)
            {
                chip.transform.parent = this.m_PrevParent;
                    
                // The chips are rebuilt at m_FinalPos with the same 0.03 spacing, and the
                // rotations recorded while carried are restored.
                chip.transform.position = this.m_FinalPos.position + new Vector3(0, imr * 0.03f, 0);

                if(this.m_RotationMap.ContainsKey(chip))
                {
                    chip.transform.rotation = this.m_RotationMap[chip];
                }

                imr++;
            }
        }
    }
}

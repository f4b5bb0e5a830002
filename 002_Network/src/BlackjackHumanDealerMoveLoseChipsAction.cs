/*
 * Animates the dealer collecting a losing player's chips and dropping them into a dealer tray.
 * Start takes over the caller's chip lists, reserves tray space and adds a put-chips action to
 * Pool; once the start delay passes, the dealer's lose-chips motion begins. The motion's start
 * callback grips the chips. If a second chip list exists, it also begins a restack arc that lands
 * the carried stack on that second stack. A handler run after the dealer's IK update reparents,
 * restacks and levels the chips each frame, so its results override the animation pose. The
 * motion's finish callback pops the action.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BlackjackHumanDealerMoveLoseChipsAction : BlackjackAction
{
    /// <summary>
    /// Length in seconds of the restack arc; RestackRoutine's main phase goes from 0 to 1 over this
    /// time.
    /// </summary>
    private const float RESTACK_TIME = 0.5f;
    
    /// <summary>
    /// The horizontal move and the rotation finish in 0.5 × 0.6 = 0.3 s. The stack is therefore
    /// above its target before the vertical arc ends at 0.5 s.
    /// </summary>
    private const float RESTACK_XY_PHASE_MODIFIER = 0.6f;
    
    private Blackjack m_Blackjack = null;
    
    private Dealer m_Dealer = null;

    private PlayerBase m_Player = null;
    
    private BlackjackBaseDealerAnimator.HandDescriptor m_HandDesc = null;
    
    /// <summary>
    /// The stack the dealer carries. After Start this is a private copy, and a finished restack
    /// puts the second list's chips in front of it.
    /// </summary>
    private List<Chip> m_LoseChips = null;
    
    /// <summary>
    /// An optional stack that stays on the table as the restack target. It is emptied once the
    /// restack completes.
    /// </summary>
    private List<Chip> m_LoseChips2 = null;

    private Action m_OnStart = null;
    
    private Action m_OnFinish = null;
    
    private AnimationClip m_AnimationClip = null;
    
    private int m_StackPlaceIndex = 0;
    
    private float m_StartDelay = 0.0f;
    
    private float m_StartTime = 0.0f;
    
    /// <summary>
    /// Set once MoveChipsLose has been issued. Abort resets the dealer only in that case.
    /// </summary>
    private bool m_DealerActionStarted = false;
    
    private bool m_Insurance = false;
    
    private int m_StackIndex = 0;
    
    private Transform m_PrevParent = null;
    
    /// <summary>
    /// The dealer's modifier transform, moved along the restack arc. It is set only when a restack
    /// begins, and Stop and Abort put it back to its start pose.
    /// </summary>
    private Transform m_Modifier = null;
    
    /// <summary>
    /// Vertical lift at the peak of the restack arc. Start sets it to 0.3 units up.
    /// </summary>
    private Vector3 m_RestackOffset = Vector3.up;
    
    /// <summary>
    /// A negative value means no restack is running. OnMoveStart sets it to the current time.
    /// </summary>
    private float m_StartRestackTime = -1f;
    
    private Vector3 m_RestackStartPos = Vector3.zero;
    
    private Vector3 m_RestackEndPos = Vector3.zero;
    
    private Quaternion m_RestackStartRot = Quaternion.identity;
    
    private Quaternion m_RestackEndRot = Quaternion.identity;
    
    /// <summary>
    /// World rotation of each chip at the moment of grip. FixTablePLaneY levels only the chips
    /// recorded here and keeps their yaw.
    /// </summary>
    private Dictionary<Chip, Quaternion> m_RotationMap = new Dictionary<Chip, Quaternion>();
    
    /// <summary>
    /// One-shot request, cleared after use, for FixTablePLaneY to rebuild the carried chips as a
    /// straight column.
    /// </summary>
    private bool m_OrderChipsRequest = false;
    
    /// <summary>
    /// One-shot request for CheckLinkToNode to parent the chips to the dealer's chip anchor.
    /// </summary>
    private bool m_NeedToLink = false;

    /// <summary>
    /// True while the carried stack is still rising over the target stack. After it clears the
    /// target, the chips are kept from sinking into it.
    /// </summary>
    private bool m_GoingUp = false;

    public BlackjackHumanDealerMoveLoseChipsAction(Dealer _Dealer, Blackjack _Blackjack, PlayerBase _Player, BlackjackBaseDealerAnimator.HandDescriptor _HandDesc, List<Chip> _LoseChips, List<Chip> _LoseChips2, int _StackIndex, IBjDj _BjDj, bool _Insurance, Action _OnStart, Action _OnFinish, float _StartDelay = 0, float _StopDelay = 0)
    {
        m_Blackjack = _Blackjack;
        m_LoseChips = _LoseChips;
        m_LoseChips2 = _LoseChips2;
        m_Player = _Player;
        m_Dealer = _Dealer;
        m_OnStart = _OnStart;
        m_HandDesc = _HandDesc;
        m_OnFinish = _OnFinish;
        m_StackIndex = _StackIndex;
        m_StartDelay = _StartDelay;
        m_Insurance = _Insurance;
    }
    
    public override void Start()
    {
        m_Dealer.OnAfterIkUpdate += OnAfterIKUpdate;

        // Copying and then clearing moves the chips into this action, and the caller's lists are
        // left empty.
        if(m_LoseChips != null)
        {
            List<Chip> clone1 = new List<Chip>(m_LoseChips);
                            
            m_LoseChips.Clear();
            
            m_LoseChips = clone1;
        }

        if(m_LoseChips2 != null)
        {
            List<Chip> clone2 = new List<Chip>(m_LoseChips2);
                
            m_LoseChips2.Clear();
            
            m_LoseChips2 = clone2;
        }

        // With no chips at all, only m_OnStart fires before the pop. m_OnFinish is invoked only by
        // the put-chips action, so it is not called on this path.
        if(m_LoseChips.Count == 0 && (m_LoseChips2 == null || m_LoseChips2.Count == 0))
        {
            if(m_OnStart != null)
            {
                m_OnStart();
            }
            
            Pop();
        }
        else
        {   
            m_RestackOffset = 0.3f * Vector3.up;

            m_StartTime = Time.time;
            
            int lc = m_LoseChips.Count;

            if(m_LoseChips2 != null)
            {
                lc += m_LoseChips2.Count;
            }
    
            // Room is reserved for the chips of both lists, for example 3 + 2 = 5. The tray is the
            // one third from the end of the list, which is the same tray the put-chips action
            // fills.
            m_Blackjack.TableSetup.DealerTrays[m_Blackjack.TableSetup.DealerTrays.Count - 3].ReservePlace4Chips(lc, 4);

            // The delegate reads m_LoseChips when the put action starts, so it sees the merged
            // list after a restack. The caller's m_OnFinish is forwarded to that action's finish.
            BlackjackHumanDealerPutChipsAction act = new BlackjackHumanDealerPutChipsAction(m_Player, delegate() {
                return m_LoseChips;
            }, m_Blackjack.TableSetup.DealerTrays, m_Dealer.DropChipsPrefab, m_Blackjack, null, delegate() {
                if(m_OnFinish != null)
                {
                    m_OnFinish();
                }
            });

            Pool.Add(act);
        
            if(m_OnStart != null)
            {
                m_OnStart();
            }

            // An immediate update lets a zero start delay launch the dealer motion in the same
            // frame.
            InternalUpdate(false);
        }
    }

    public override void Stop()
    {
        // If a restack was cut short, the second stack is merged in front so m_LoseChips holds
        // every chip. After a completed restack m_LoseChips2 is empty, so this adds nothing.
        if(m_LoseChips != null && m_LoseChips2 != null)
        {
            m_LoseChips.InsertRange(0, m_LoseChips2);
        }
        
        m_Dealer.OnAfterIkUpdate -= OnAfterIKUpdate;
         
        // Releases the freeze from OnMoveStart in case the restack never reached its end.
        m_Dealer.Unfreeze();

        if (m_Modifier != null)
        {
            m_Modifier.position = m_RestackStartPos;
            m_Modifier.rotation = m_RestackStartRot;
        }
    }
    
    public override void Update()
    {
        InternalUpdate(false);
    }

    public override void Abort()
    {
        m_Dealer.OnAfterIkUpdate -= OnAfterIKUpdate;

        if(m_DealerActionStarted)
        {
            m_Dealer.Reset();
        }

        if (m_Modifier != null)
        {
            m_Modifier.position = m_RestackStartPos;
            m_Modifier.rotation = m_RestackStartRot;
        }
    
        // Chips not already back in the store are utilized.
        foreach(Chip chip in m_LoseChips)
        {
            if(chip != null && !chip.InStore)
            {
                chip.Utilize();
            }
        }

        if(m_LoseChips2 != null)
        {
            foreach(Chip chip in m_LoseChips2)
            {
                if(chip != null && !chip.InStore)
                {
                    chip.Utilize();
                }
            }
        }
    }

    private void InternalUpdate(bool _Stop)
    {
        // Fires once per action, and never on a stop pass. Only m_LoseChips is handed to the
        // dealer; the second list stays on the table as the target.
        if(!m_DealerActionStarted && !_Stop)
        {
            if(Time.time - m_StartTime >= m_StartDelay)
            {
                m_DealerActionStarted = true;
            
                m_Dealer.MoveChipsLose(m_HandDesc, m_Player.PlaceIndex, m_LoseChips, m_StackIndex, m_Insurance, null, OnMoveStart, OnMoveFinished);
            }
        }
    }

    private void OnMoveStart()
    {
        GripChips();
        
        // With a second stack, the dealer is frozen and the modifier is animated from its current
        // pose to the pose GetModifierForCurrentState gives for index 1. In that case the move
        // sound plays when the restack ends instead of here.
        if(m_LoseChips2 != null && m_LoseChips2.Count > 0)
        {
            m_GoingUp = true;
            
            m_Dealer.Freeze();

            m_StartRestackTime = Time.time;
            

            m_Modifier = m_Dealer.Modifier();
            
            m_RestackStartPos = m_Modifier.position;
            
            m_RestackEndPos = m_Dealer.GetModifierForCurrentState(m_HandDesc, 1).position;
            
            m_RestackStartRot = m_Modifier.rotation;
            
            m_RestackEndRot = m_Dealer.GetModifierForCurrentState(m_HandDesc, 1).rotation;

            return;
        }
        
        if(m_LoseChips != null && m_LoseChips.Count > 0 && m_LoseChips[0] != null)
        {
            m_Blackjack.MoveChipsToDealerSound(m_LoseChips[0].gameObject, m_Insurance);
        }
    }

    private void GripChips()
    {
        // Both requests are served on the next post-IK update: linking happens first, then
        // ordering in FixTablePLaneY.
        m_NeedToLink = true;
        
        m_OrderChipsRequest = true;
    }
    
    private void OnMoveFinished()
    {
        Pop();
    }
    
    private void OnAfterIKUpdate()
    {
        // The order matters. Chips are reparented first, the restack then moves the modifier and
        // lifts the chips, and the levelling runs last on the final positions.
        CheckLinkToNode();

        RestackRoutine();
        
        FixTablePLaneY();
    }
    
    private void CheckLinkToNode()
    {
        if(m_NeedToLink)
        {
            m_NeedToLink = false;
        
            foreach(Chip chip in m_LoseChips)
            {
                if(chip != null && !chip.InStore)
                {
                    // Rotations are recorded before reparenting, while they still reflect the pose
                    // at the grip.
                    m_RotationMap[chip] = chip.transform.rotation;
                }
            }

            int imr = 0;
            
            foreach(Chip chip in m_LoseChips)
            {
                if(chip != null && !chip.InStore)
                {
                    // m_PrevParent ends as the parent of the last live chip, and all chips are
                    // returned to that single parent later.
                    m_PrevParent = chip.transform.parent;

                    chip.transform.parent = m_Dealer.ChipsPos;
                    
                    chip.EnableShadow(false);
                    
                    imr++;
                }
            }
        }
    }
    
    private void FixTablePLaneY()
    {
        // While ordering is requested or a restack is running, each chip is forced flat: pitch
        // 270, its recorded yaw and zero roll. Positions are rebuilt only on an ordering frame.
        if(m_OrderChipsRequest || m_StartRestackTime >= 0)
        {
            // The column is anchored at the first chip's x and z, or at the dealer's chip anchor
            // when the list is empty, with y at the table plane.
            Vector3 m_FirstPos = m_LoseChips.Count == 0 ? m_Dealer.ChipsPos.position : m_LoseChips[0].transform.position;
                
            float tablePlaneY = m_Blackjack.TableSetup.PlaneY;
            
            Vector3 correct = new Vector3(m_FirstPos.x, tablePlaneY, m_FirstPos.z);
            
            for(int i = 0; i < m_LoseChips.Count; i++)
            {
                Chip chip = m_LoseChips[i];
                
                if(chip == null || chip.InStore)
                {
                    continue;
                }

                if(!m_RotationMap.ContainsKey(chip))
                {
                    continue;
                }

                if(m_OrderChipsRequest)
                {
                    // Chip i sits i chip widths above the plane. For example, with ChipWidth w,
                    // chip 2 is placed at PlaneY + 2w.
                    chip.transform.position = correct + ((Vector3.up * i) * m_Blackjack.ChipWidth());
                }
                
                chip.transform.eulerAngles = new Vector3(270, m_RotationMap[chip].eulerAngles.y, 0);
            }

            m_OrderChipsRequest = false;
        }
        else
        {       
            // Otherwise, if the bottom chip has dipped below the table, every chip is lifted by
            // that depth. For example, a bottom chip at PlaneY − 0.02 lifts the whole stack by
            // 0.02.
            if(m_LoseChips.Count > 0)
            {
                float percY =  m_LoseChips[0].transform.position.y - m_Blackjack.TableSetup.PlaneY;
                
                if(percY < 0)
                {
                    foreach(Chip chip in m_LoseChips)
                    {
                        chip.transform.position -= percY * Vector3.up;
                    }
                }
            }
        }
    }
    
    private void RestackRoutine()
    {
        if(m_StartRestackTime > 0)
        {
            // Worked example at 0.15 s: phase = 0.3 and the raw horizontal phase = 0.15 / 0.3 =
            // 0.5, which is then eased by Utility.EaseInQuadFunc.
            float phase = Mathf.Clamp01((Time.time - m_StartRestackTime) / RESTACK_TIME);

            float phaseXZ = Mathf.Clamp01((Time.time - m_StartRestackTime) / (RESTACK_TIME * RESTACK_XY_PHASE_MODIFIER));
            
            phaseXZ = Utility.EaseInQuadFunc(0.0f, 1.0f, phaseXZ);
            
            // This is a triangle that is 0 at both ends and 1 at phase 0.5. At phase 0.3 it gives
            // 1 − |−0.2 × 2| = 0.6, so the lift is 0.3 × 0.6 = 0.18 units.
            float yMod = 1 - Mathf.Abs((phase - 0.5f) * 2);
            
            Vector3 upPos = Vector3.Lerp(m_RestackStartPos, m_RestackEndPos, phase) + m_RestackOffset * yMod;
            
            Vector3 endPos = Vector3.Lerp(m_RestackStartPos, m_RestackEndPos, phaseXZ) + m_RestackOffset * yMod;
            
            // Height follows the linear phase, while x, z and rotation follow the faster eased
            // phase.
            m_Modifier.position = new Vector3(endPos.x, upPos.y, endPos.z);

            m_Modifier.rotation = Quaternion.Lerp(m_RestackStartRot, m_RestackEndRot, phaseXZ);
            
            Chip lastDest = m_LoseChips2[m_LoseChips2.Count - 1];
            
            // The carried stack's bottom should rest one chip width above the top chip of the
            // target stack.
            float height = lastDest.transform.position.y + m_Blackjack.ChipWidth();

            if(m_LoseChips[0].transform.position.y >= height)
            {
                if(m_GoingUp)
                {         
                    m_GoingUp = false;
                }
            }
            
            // Once the stack has risen past this height, any frame that would sink it below is
            // corrected by setting chip i to height + i × ChipWidth, so the stack lands on the
            // target instead of passing through it.
            if(m_LoseChips[0].transform.position.y < height)
            {
                if(!m_GoingUp)
                {      
                    for(int i = 0; i < m_LoseChips.Count; i++)
                    {
                        Chip chip = m_LoseChips[i];

                        chip.transform.position = new Vector3(chip.transform.position.x, height + (Vector3.up * m_Blackjack.ChipWidth() * i).y, chip.transform.position.z);
                    }
                }
            }

            // Clamp01 makes the phase exactly 1 once 0.5 s have passed. The chips are then
            // returned to their previous parent, and the target stack is put first so index 0 is
            // the bottom chip of the whole pile. The merged pile is then regripped so it is
            // reparented and reordered as one column.
            if(Mathf.Approximately(1, phase))
            {
                foreach(Chip chip in m_LoseChips)
                {
                    if(chip != null && !chip.InStore)
                    {
                        chip.transform.parent = m_PrevParent;
                    }
                }

                m_StartRestackTime = -1;
            
                m_LoseChips.InsertRange(0, m_LoseChips2);
                
                m_LoseChips2.Clear();
                
                GripChips();
                
                if(m_LoseChips != null && m_LoseChips.Count > 0 && m_LoseChips[0] != null)
                {
                    m_Blackjack.ChipsRestakeSound(m_LoseChips[0].gameObject);

                    m_Blackjack.MoveChipsToDealerSound(m_LoseChips[0].gameObject, m_Insurance);
                }
                
                m_Dealer.Unfreeze();
            }
        }
    }
}

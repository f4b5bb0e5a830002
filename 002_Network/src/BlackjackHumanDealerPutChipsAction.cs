/*
 * Animates chips dropping into a dealer tray. Each frame it samples the drop prefab's animation
 * clip and copies the pose of the prefab's nested child i onto chip i. When the clip has played
 * through, Stop samples the final pose. It then adds each live chip to the tray third from the end
 * of the list and utilizes the chip. Abort takes the same path as Stop, so the tray is credited
 * even when the action is aborted.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class BlackjackHumanDealerPutChipsAction : BlackjackAction
{
    private List<Chip> m_Chips;

    private PlayerBase m_Player;

    private List<BlackjackDealerTray> m_Trays = null;
    
    private float m_StartTime;

    private Transform m_DropChipsPrefab;

    private Chip m_BottomChip = null;

    private Action m_OnStart;

    private Action m_OnFinish;

    private BlackjackBaseDealerAnimator.GetChipsDelegate m_GetChipList;
    
    public BlackjackHumanDealerPutChipsAction(PlayerBase _Player, BlackjackBaseDealerAnimator.GetChipsDelegate _GetChipList, List<BlackjackDealerTray> _Trays, Transform _DropChipsPrefab, IBjDj _BjDj, Action _OnStart, Action _OnFinish)
    {
        m_OnStart = _OnStart;
        
        m_OnFinish = _OnFinish;
    
        this.m_Player = _Player;

        this.m_GetChipList = _GetChipList;
        
        this.m_Trays = _Trays;

        this.m_DropChipsPrefab = _DropChipsPrefab;
    }

    public override void Start()
    {   
        // The list is fetched here rather than at construction, so it reflects any changes made
        // before this action starts.
        this.m_Chips = m_GetChipList();
        
        this.m_BottomChip = null;

        Chip topChip = null;

        if(m_Chips.Count > 0)
        {
            m_BottomChip = m_Chips[0];

            topChip = m_Chips[m_Chips.Count - 1];
        }

        // When both ends of the stack are live and the top chip shows a label, its text is moved
        // onto the bottom chip and that label is enabled.
        if(m_BottomChip != null && !m_BottomChip.InStore && topChip != null && !topChip.InStore)
        {
            TextMesh tm = topChip.Label.GetComponent<TextMesh>();

            if(tm != null && !topChip.LabelDisabled)
            {
                m_BottomChip.LabelDisabled = false;

                m_BottomChip.SetText(tm.text);

                m_BottomChip.UpdateLabelPos();
            }
        }

        this.m_StartTime = Time.time;

        if(this.m_OnStart != null)
        {
            this.m_OnStart();
        }
    }
    
    public override void Update()
    {   
        InternalUpdate(false);
    
        if(this.Finished())
        {
            Pop();
        }
    }
    
    private void InternalUpdate(bool _Stop)
    {
        float ph = this.Phase();
        
        if(_Stop)
        {
            ph = 1.0f;
        }

        if(m_BottomChip != null && !m_BottomChip.InStore)
        {
            m_BottomChip.UpdateLabelPos();
        }

        Transform parent = this.m_DropChipsPrefab.parent;
    
        // Detaching the prefab makes the sampled pose of its root a world pose, so the children's
        // world positions follow the clip alone. The parent is restored after the chips are
        // placed.
        this.m_DropChipsPrefab.parent = null;

        // The phase is scaled to clip time. For example, with a 1.2 s clip and a phase of 0.5, the
        // clip is sampled at 0.6 s.
        this.m_DropChipsPrefab.GetComponent<Animation>().clip.SampleAnimation(this.m_DropChipsPrefab.gameObject, ph * this.m_DropChipsPrefab.GetComponent<Animation>().clip.length);
        
        for(int i = 0; i < m_Chips.Count; i++)
        {
            Chip chip = m_Chips[i];

            if(chip == null || chip.InStore)
            {
                continue;
            }

            Transform child = this.GetChild(this.m_DropChipsPrefab, i);

            if(child != null)
            {
                chip.transform.position = child.position;
            
                // Each chip takes its position and rotation from its child node but keeps its own
                // local z spin.
                float rotZ = chip.transform.localEulerAngles.z;

                chip.transform.rotation = child.rotation;
                
                chip.transform.localEulerAngles = new UnityEngine.Vector3(chip.transform.localEulerAngles.x, chip.transform.localEulerAngles.y, rotZ);
            }
        }
        
        this.m_DropChipsPrefab.parent = parent;
        
        if(_Stop)
        {
            foreach(Chip chip in m_Chips)
            {
                if(chip != null && !chip.InStore)
                {
                    m_Trays[m_Trays.Count - 3].AddChipInTheEnd(m_Player, chip.Type, true, false);
                    
                    chip.Utilize();
                }
            }
        }
    }
    
    public override void Stop()
    {   
        this.InternalUpdate(true);
    
        m_Chips.Clear();

        if(this.m_OnFinish != null)
        {
            this.m_OnFinish();
        }
    }

    public override void Abort()
    {
        this.Stop();
    }

    private Transform GetChild(Transform _Root, int _Depth, int _Counter = 0)
    {
        // Follows the first child down _Depth levels: depth 0 is the root and depth 2 is the
        // root's first child's first child. The prefab must be nested at least as deep as the last
        // chip index, because Transform.GetChild(0) throws on a node with no children.
        if(_Depth == _Counter)
        {
            return _Root;
        }
        else
        {
            return this.GetChild(_Root.GetChild(0), _Depth, _Counter + 1);
        }
    }

    private float Phase()
    {
        // Elapsed time over clip length, clamped to 0 to 1. For example, 0.3 s into a 1.2 s clip
        // gives 0.25.
        return Mathf.Clamp01((Time.time - this.m_StartTime) / this.m_DropChipsPrefab.GetComponent<Animation>().clip.length);
    }

    public bool Finished()
    {
        return this.Phase() >= 1;
    }
}

/*
 * Wraps the hand avatar's animator, root transforms and shared hand material, and relays animation
 * events to subscribers. Each OnAnimation method only queues its event. Update runs the queue, so
 * handlers never run inside the animator's event callback.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class PlayerHandsAvatar : MonoBehaviour
{
    public event Action OnTakeChips;
    public event Action OnStageChips;
    public event Action OnAfterTransition;
    public event Action OnFinished;
    public event Action OnSound;

    private Material m_HandsMaterial = null;
    private Color m_OriginDiffuse;
    public Animator Animator { get; set; }
    public Transform Root { get; set; }
    public Transform Center { get; private set; }

    private List<Action> m_UpdateActions = new List<Action>();

    private void Update()
    {
        // Takes a snapshot and clears first, so events queued by handlers run in the next Update
        // rather than in this loop.
        List<Action> updateActions = new List<Action>(m_UpdateActions);
        m_UpdateActions.Clear();
        foreach (Action action in updateActions)
        {
            if (action != null)
            {
                action();
            }
        }
    }

    private void Awake()
    {
        Center = transform.FindChild("Center");

        Animator = GetComponent<Animator>();
        Root = transform.FindChild("AvatarRoot");
        Transform handL = transform.FindChild("AvatarHand_L");
        Transform handR = transform.FindChild("AvatarHand_R");
        // The left hand's own material instance is shared with the right hand, so SetAlpha fades
        // both hands.
        m_HandsMaterial = handL.GetComponent<SkinnedMeshRenderer>().material;
        handR.GetComponent<SkinnedMeshRenderer>().sharedMaterial = m_HandsMaterial;
        m_OriginDiffuse = m_HandsMaterial.GetColor("_DiffuseColor");

        // Starts hidden; actions activate it when they need the hands.
        gameObject.SetActive(false);
    }

    public void SetAlpha(float _Value)
    {
        // Keeps the original diffuse RGB and replaces only the alpha.
        m_HandsMaterial.SetColor("_DiffuseColor", new Color(m_OriginDiffuse.r, m_OriginDiffuse.g, m_OriginDiffuse.b, _Value));
    }

    public void OnAnimationAfterTransition()
    {
        m_UpdateActions.Add(() => { if (OnAfterTransition != null) { OnAfterTransition(); } });
    }

    public void OnAnimationTakeChips()
    {
        m_UpdateActions.Add(() => { if (OnTakeChips != null) { OnTakeChips(); } });
    }

    public void OnAnimationStageChips()
    {
        m_UpdateActions.Add(() => { if (OnStageChips != null) { OnStageChips(); } });
    }

    public void OnAnimationFinished()
    {
        m_UpdateActions.Add(() => { if (OnFinished != null) { OnFinished(); } });
    }

    public void OnAnimationSound()
    {
        m_UpdateActions.Add(() => { if (OnSound != null) { OnSound(); } });
    }

}

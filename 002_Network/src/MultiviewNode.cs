using UnityEngine;

/// <summary>
/// A screen that MultiviewManager places in a slot. Attaching links it under the slot's bucket
/// and records the slot; detaching unlinks it. OnShow and OnHide come from the manager when the
/// slot comes on or goes off screen, and are passed on once each as OnEnableView and
/// OnDisableView.
/// </summary>
public class MultiviewNode : UINode
{
    private MultiviewSlot m_Slot = MultiviewSlot.None;
    private bool m_Shown = false;

    public MultiviewSlot Slot
    {
        get { return m_Slot; }
    }

    /// <summary>
    /// Whether the view is on screen (between OnShow and OnHide).
    /// </summary>
    public bool Shown
    {
        get { return m_Shown; }
    }

    public virtual void OnAttachView(MultiviewSlot _Slot, UINode _Group)
    {
        m_Slot = _Slot;
        if (!gameObject.activeSelf)
            gameObject.SetActive(true);
        _Group.LinkChild(this);
    }

    /// <summary>
    /// A detached view leaves the tree and is switched off until it is attached again.
    /// </summary>
    public virtual void OnDetachView()
    {
        OnHide();
        if (Parent.IsNotNULL())
            Parent.UnlinkChild(this);
        m_Slot = MultiviewSlot.None;
        if (this.IsNotNULL())
            gameObject.SetActive(false);
    }

    public virtual void OnShow()
    {
        if (m_Shown)
            return;
        m_Shown = true;
        OnEnableView();
    }

    public virtual void OnHide()
    {
        if (!m_Shown)
            return;
        m_Shown = false;
        OnDisableView();
    }

    /// <summary>
    /// Seconds until this view's warning phase ends. A plain view has no warning phase, so it
    /// reports one already over (a negative value), and MultiviewManager drops its warnings.
    /// </summary>
    public virtual int TimeToEndOfWarningPhase()
    {
        return -1;
    }

    protected virtual void OnEnableView()
    {
    }

    protected virtual void OnDisableView()
    {
    }
}

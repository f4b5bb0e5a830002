using UnityEngine;

/// <summary>
/// A collapsible section of a profile, stacked in the profile's linked list: a header toggle
/// with the section name, and below it the Group a subclass fills in UpdateSection. The section
/// rebuilds whenever the toggle flips.
/// </summary>
public abstract class UIPlayerSection : UINode
{
    /// <summary>
    /// Height of the header toggle; the subclass places Group below it.
    /// </summary>
    protected const float HEADER_HEIGHT = 55f;

    private UIToggle m_Toggle;
    private UINode m_Group;
    private PlayerInfo m_Player;

    protected abstract string SectionName { get; }

    /// <summary>
    /// Rebuilds Group's content for the toggle's state and fits the section to it.
    /// </summary>
    protected abstract void UpdateSection(bool _Instant);

    /// <summary>
    /// The header toggle: on shows the section's content.
    /// </summary>
    protected UIToggle Toggle
    {
        get { return m_Toggle; }
    }

    /// <summary>
    /// Holds the section's content, below the header.
    /// </summary>
    protected UINode Group
    {
        get { return m_Group; }
    }

    /// <summary>
    /// The player whose profile the section shows.
    /// </summary>
    protected PlayerInfo Player
    {
        get { return m_Player; }
    }

    public void Create(Rect _Rect, PlayerInfo _Player)
    {
        base.Create(_Rect);
        m_Player = _Player;
        m_Toggle = UIToggle.Create(this, "header", new Rect(0f, 0f, RectInLCS.width, HEADER_HEIGHT), false, SectionName, UIRender.GetStyle("profile_section_header"),
            (bool _Toggled) => UpdateSection(false));
        m_Group = UINode.Create(this, "group", new Rect(0f, HEADER_HEIGHT, RectInLCS.width, 0f), false);
        UpdateSection(true);
    }

    /// <summary>
    /// Lays out again every linked list above this section, so the sections after it follow its
    /// new height. Lists lay out at once; _Instant is kept for the callers' animated layouts.
    /// </summary>
    protected void MoveParentIterator(bool _Instant)
    {
        for (UINode parent = Parent; parent.IsNotNULL(); parent = parent.Parent)
        {
            UILinkedList list = parent as UILinkedList;
            if (list.IsNotNULL())
                list.CommitChanges();
        }
    }
}

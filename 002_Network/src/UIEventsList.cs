using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The Events page: the server events kept in EventManager's history (achievements, chips,
/// friends, gifts, other; messages have their own page), newest first, each drawn by its own
/// list view. It follows the history as events arrive.
/// </summary>
public class UIEventsList : UINode
{
    private const float ROW_HEIGHT = 110f;

    private UILinkedList m_Rows;

    /// <summary>
    /// Unread events of every history list but the messages'.
    /// </summary>
    public static int UnreadCount
    {
        get
        {
            int unread = 0;
            if (EventManager.instance == null)
                return unread;
            foreach (KeyValuePair<ServerEventType, EventManager.EventsList> pair in EventManager.instance.History)
            {
                if (pair.Key != ServerEventType.Message)
                    unread += pair.Value.Unread;
            }
            return unread;
        }
    }

    /// <summary>
    /// The events the page lists: every history list but the messages', newest first.
    /// </summary>
    public static List<ServerEventArgs> Events()
    {
        List<ServerEventArgs> events = new List<ServerEventArgs>();
        if (EventManager.instance == null)
            return events;
        foreach (KeyValuePair<ServerEventType, EventManager.EventsList> pair in EventManager.instance.History)
        {
            if (pair.Key != ServerEventType.Message)
                events.AddRange(pair.Value.List);
        }
        events.Sort((ServerEventArgs _A, ServerEventArgs _B) => _B.Date.CompareTo(_A.Date));
        return events;
    }

    public static UINode Create(UINode _Group, string _ID, Rect _Rect)
    {
        UIEventsList page = UITools.CreateObject<UIEventsList>(_Group, _ID);
        page.Create(_Rect);
        return page;
    }

    public override void Create(Rect _Rect)
    {
        base.Create(_Rect);
        Rect area = new Rect(0f, 0f, _Rect.width, _Rect.height);
        UIDraggable scroll = UIDraggable.CreateVerticalList(this, "scroll", area, "rows");
        m_Rows = (UILinkedList)scroll.Movable;
        UIScrollView.Create(this, "scroll_view", area, scroll, UIScrollView.Oreintation.Vertical);
        EventManager.OnUpdateEvents += OnUpdateEvents;
        Rebuild();
    }

    protected override void DoDestroy()
    {
        EventManager.OnUpdateEvents -= OnUpdateEvents;
        base.DoDestroy();
    }

    private void OnUpdateEvents(ServerEventType _Type)
    {
        if (_Type != ServerEventType.Message)
            Rebuild();
    }

    private void Rebuild()
    {
        if (this.IsNULL())
            return;
        m_Rows.RemoveAllNodes();
        foreach (ServerEventArgs args in Events())
        {
            if (!args.HasValidView(UIContentStyle.List))
                continue;
            UINode row = UINode.Create(m_Rows, "event_" + args.ID, new Rect(0f, 0f, m_Rows.RectInLCS.width, ROW_HEIGHT), false);
            args.CreateView(row, new Rect(0f, 0f, row.RectInLCS.width, ROW_HEIGHT), UIContentStyle.List);
        }
        if (m_Rows.GetChilds().Count == 0)
            UIText.Create(m_Rows, "empty", new Rect(0f, 0f, m_Rows.RectInLCS.width, ROW_HEIGHT), Language.Get("MESSAGES_NO_EVENTS"), UIRender.GetStyle("menu_message_label"));
        m_Rows.CommitChanges();
    }
}

using System.Collections;
using UnityEngine;

/// <summary>
/// A scrolling list of players filled by a query: the owner's find method answers a query with
/// its items, the owner's view factory draws each row and the selector hears taps. Only the
/// answer to the latest query is shown; a reset answer replaces the rows, another one adds to
/// them.
/// </summary>
public class UIPlayersList : UINode
{
    /// <summary>
    /// Looks up the players for _Query and answers through _Response with the same _QueryID.
    /// </summary>
    public delegate void FindMethod(string _Query, int _QueryID, bool _Reset, UIObjectsList.ResponseDelegate _Response);

    /// <summary>
    /// Draws the row of _Item (the _Index-th item of the list) in _Group.
    /// </summary>
    public delegate UIObjectsListItem CreateViewMethod(UINode _Group, string _ObjectStyle, object _Item, int _Index);

    private FindMethod m_Find;
    private CreateViewMethod m_CreateView;
    private UIObjectsList.ISelector m_Selector;
    private string m_ObjectStyle;
    private string m_EmptyText;

    private string m_LastQuery = string.Empty;
    private int m_QueryID;
    private int m_Count;

    private UIDraggable m_Scroll;
    private UILinkedList m_Rows;
    private UIText m_Empty;

    public static UIPlayersList Create(UINode _Group, string _ID, Rect _Rect, FindMethod _Find, CreateViewMethod _CreateView, UIObjectsList.ISelector _Selector, string _ObjectStyle, string _EmptyText)
    {
        UIPlayersList list = UITools.CreateObject<UIPlayersList>(_Group, _ID);
        list.Create(_Rect, _Find, _CreateView, _Selector, _ObjectStyle, _EmptyText);
        return list;
    }

    public void Create(Rect _Rect, FindMethod _Find, CreateViewMethod _CreateView, UIObjectsList.ISelector _Selector, string _ObjectStyle, string _EmptyText)
    {
        base.Create(_Rect);
        m_Find = _Find;
        m_CreateView = _CreateView;
        m_Selector = _Selector;
        m_ObjectStyle = _ObjectStyle;
        m_EmptyText = _EmptyText;

        EnableAttribute(new UIAttributeClipping(this));
        Rect area = new Rect(0f, 0f, RectInLCS.width, RectInLCS.height);
        m_Scroll = UIDraggable.CreateVerticalList(this, "scroll", area, "rows");
        m_Rows = (UILinkedList)m_Scroll.Movable;
        UIScrollView.Create(this, "scroll_view", area, m_Scroll, UIScrollView.Oreintation.Vertical);
        m_Empty = UIText.Create(this, "empty", area, m_EmptyText ?? string.Empty, UIRender.GetStyle("players_list_empty"));
        m_Empty.gameObject.SetActive(false);
    }

    /// <summary>
    /// The query the list shows the answer of.
    /// </summary>
    public string LastQuery
    {
        get { return m_LastQuery; }
    }

    /// <summary>
    /// Asks for the players of _Query; an earlier query still running is ignored when it answers.
    /// </summary>
    public void Search(string _Query, bool _Reset)
    {
        m_LastQuery = _Query ?? string.Empty;
        if (m_Find != null)
            m_Find(m_LastQuery, ++m_QueryID, _Reset, OnResponse);
    }

    public void SearchAgainUsingLastQuery(bool _Reset)
    {
        Search(m_LastQuery, _Reset);
    }

    private void OnResponse(ArrayList _Items, int _QueryID, bool _Reset)
    {
        if (this.IsNULL() || _QueryID != m_QueryID)
            return;
        if (_Reset)
        {
            m_Rows.RemoveAllNodes();
            m_Count = 0;
        }
        if (_Items != null)
        {
            foreach (object item in _Items)
            {
                object rowItem = item;
                UIObjectsListItem view = m_CreateView(m_Rows, m_ObjectStyle, rowItem, m_Count);
                ++m_Count;
                if (view.IsNULL())
                    continue;
                view.QueryID = _QueryID;
                view.Index = m_Count - 1;
                // Every other row is drawn enabled, so the rows alternate as in the thread picker.
                view.Enabled = view.Index % 2 != 0;
                if (m_Selector != null)
                {
                    view.Selector = (UIObjectsListItem _View) => m_Selector.SelectItem(_View, rowItem);
                    m_Selector.DisplayView(view, rowItem);
                }
            }
        }
        m_Rows.CommitChanges();
        m_Scroll.ResetMoves();
        m_Empty.gameObject.SetActive(m_Count == 0 && !string.IsNullOrEmpty(m_EmptyText));
        if (m_Selector != null)
            m_Selector.UpdateItems(_Items, _Reset);
    }

    /// <summary>
    /// Answers with the player's friends whose nick holds _Query (any case; an empty query gives
    /// them all), online friends first, then by nick.
    /// </summary>
    public static void FindFriends(string _Query, int _QueryID, bool _Reset, UIObjectsList.ResponseDelegate _Response)
    {
        ArrayList items = new ArrayList();
        System.Collections.Generic.List<PlayerInfo> friends = new System.Collections.Generic.List<PlayerInfo>(FriendManager.instance.Friends);
        friends.Sort((PlayerInfo _A, PlayerInfo _B) => _A.Online != _B.Online ? (_A.Online ? -1 : 1) : string.Compare(_A.Nick, _B.Nick, System.StringComparison.OrdinalIgnoreCase));
        foreach (PlayerInfo friend in friends)
        {
            if (string.IsNullOrEmpty(_Query) || (friend.Nick ?? string.Empty).IndexOf(_Query, System.StringComparison.OrdinalIgnoreCase) >= 0)
                items.Add(friend);
        }
        if (_Response != null)
            _Response(items, _QueryID, _Reset);
    }
}

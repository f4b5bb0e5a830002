using System.Collections;
using UnityEngine;

/// <summary>
/// The Friends page: the player's friends on the left (online first) and the profile of the
/// chosen friend on the right. The list follows FriendManager's refreshes.
/// </summary>
public class UIFriendsList : UINode, UIObjectsList.ISelector
{
    private const float ROW_HEIGHT = 75f;

    private UIPlayersList m_List;
    private UINode m_ProfileNode;
    private PlayerInfo m_Selected;

    public static UINode Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player)
    {
        UIFriendsList page = UITools.CreateObject<UIFriendsList>(_Group, _ID);
        page.Create(_Rect, _Player);
        return page;
    }

    public void Create(Rect _Rect, PlayerInfo _Player)
    {
        base.Create(_Rect);
        m_Selected = _Player;

        float listWidth = Mathf.Round(RectInLCS.width * 0.4f);
        m_List = UIPlayersList.Create(this, "list", new Rect(0f, 0f, listWidth, RectInLCS.height), UIPlayersList.FindFriends, CreateView, this, "table_cell_dark_lite",
            Language.Get("FRIENDS_NO_FRIENDS"));
        m_ProfileNode = UINode.Create(this, "profile", new Rect(listWidth, 0f, RectInLCS.width - listWidth, RectInLCS.height), false);

        FriendManager.OnUpdateList += OnUpdateList;
        m_List.SearchAgainUsingLastQuery(true);
    }

    protected override void DoDestroy()
    {
        FriendManager.OnUpdateList -= OnUpdateList;
        base.DoDestroy();
    }

    private void OnUpdateList()
    {
        if (m_List.IsNotNULL())
            m_List.SearchAgainUsingLastQuery(true);
    }

    private UIObjectsListItem CreateView(UINode _Group, string _ObjectStyle, object _Item, int _Index)
    {
        return UIPlayersListItem.Create(_Group, "player", new Rect(0f, 0f, _Group.RectInLCS.width, ROW_HEIGHT), (PlayerInfo)_Item, _ObjectStyle,
            PlayerInfo.PropertyFlag.Nick | PlayerInfo.PropertyFlag.Online);
    }

    public void SelectItem(UIObjectsListItem _View, object _Item)
    {
        ShowProfile(_Item as PlayerInfo);
    }

    /// <summary>
    /// Every other row is drawn enabled, so the rows alternate as in the thread picker.
    /// </summary>
    public void DisplayView(UIObjectsListItem _View, object _Item)
    {
        _View.Enabled = _View.Index % 2 != 0;
    }

    /// <summary>
    /// Shows the friend asked for when the page opened, else the first friend; nobody when there
    /// are none.
    /// </summary>
    public void UpdateItems(ArrayList _Items, bool _Reset)
    {
        PlayerInfo shown = null;
        if (_Items != null)
        {
            foreach (object item in _Items)
            {
                PlayerInfo friend = item as PlayerInfo;
                if (friend == null)
                    continue;
                if (shown == null || (m_Selected != null && friend.ID == m_Selected.ID))
                    shown = friend;
            }
        }
        ShowProfile(shown);
    }

    private void ShowProfile(PlayerInfo _Player)
    {
        m_Selected = _Player;
        m_ProfileNode.RemoveAllNodes();
        if (_Player != null)
            UIPlayerProfileCompact.Create(m_ProfileNode, "profile", new Rect(0f, 0f, m_ProfileNode.RectInLCS.width, m_ProfileNode.RectInLCS.height), _Player);
    }
}

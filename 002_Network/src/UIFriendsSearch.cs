using System;
using System.Collections;
using Network.Packets;
using UnityEngine;

/// <summary>
/// The Search page: find people by nick or by ID (FindUsers), and, before any query, players the
/// server suggests (GetStrangers). The chosen player's profile shows on the right, where the
/// player can be added as a friend.
/// </summary>
public class UIFriendsSearch : UINode, UIObjectsList.ISelector
{
    private const float ROW_HEIGHT = 75f;
    private const float BAR_HEIGHT = 50f;

    private UIPlayersList m_List;
    private UINode m_ProfileNode;
    private PlayerInfo m_Selected;

    public static UINode Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, Action _OpenInvite)
    {
        UIFriendsSearch page = UITools.CreateObject<UIFriendsSearch>(_Group, _ID);
        page.Create(_Rect, _Player, _OpenInvite);
        return page;
    }

    public void Create(Rect _Rect, PlayerInfo _Player, Action _OpenInvite)
    {
        base.Create(_Rect);
        m_Selected = _Player;

        float listWidth = Mathf.Round(RectInLCS.width * 0.4f);
        m_List = UIPlayersList.Create(this, "list", new Rect(0f, BAR_HEIGHT, listWidth, RectInLCS.height - BAR_HEIGHT), Find, CreateView, this, "table_cell_dark_lite",
            Language.Get("FRIENDS_SEARCH_NOTHING_FOUND"));
        UIFriendsSearchFinderView.Create(this, "finder", new Rect(0f, 0f, listWidth, BAR_HEIGHT), _OpenInvite, () => m_List.Search(string.Empty, true), m_List);
        m_ProfileNode = UINode.Create(this, "profile", new Rect(listWidth, 0f, RectInLCS.width - listWidth, RectInLCS.height), false);

        m_List.SearchAgainUsingLastQuery(true);
    }

    /// <summary>
    /// An empty query asks for strangers; a number asks for that player ID; anything else is a
    /// nick search. A failed request shows an empty list.
    /// </summary>
    public static void Find(string _Query, int _QueryID, bool _Reset, UIObjectsList.ResponseDelegate _Response)
    {
        Action<PlayerInfo[]> success = (PlayerInfo[] _Players) =>
        {
            if (_Response != null)
                _Response(new ArrayList(_Players ?? new PlayerInfo[0]), _QueryID, _Reset);
        };
        Action<string> failed = (string _Error) =>
        {
            Print.LogError("UIFriendsSearch: " + _Error);
            if (_Response != null)
                _Response(new ArrayList(), _QueryID, _Reset);
        };

        ulong id;
        if (string.IsNullOrEmpty(_Query))
            GameClient.instance.Send(new GetStrangers(success, failed));
        else if (ulong.TryParse(_Query.Trim(), out id))
            GameClient.instance.Send(new FindUsers(id, success, failed));
        else
            GameClient.instance.Send(new FindUsers(_Query, success, failed));
    }

    private UIObjectsListItem CreateView(UINode _Group, string _ObjectStyle, object _Item, int _Index)
    {
        return UIPlayersListItem.Create(_Group, "player", new Rect(0f, 0f, _Group.RectInLCS.width, ROW_HEIGHT), (PlayerInfo)_Item, _ObjectStyle,
            PlayerInfo.PropertyFlag.Nick | PlayerInfo.PropertyFlag.Level | PlayerInfo.PropertyFlag.Online);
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
    /// Keeps showing the player the page was opened for; else shows the first one found.
    /// </summary>
    public void UpdateItems(ArrayList _Items, bool _Reset)
    {
        if (m_Selected != null)
        {
            ShowProfile(m_Selected);
            return;
        }
        if (_Items != null && _Items.Count > 0)
            ShowProfile(_Items[0] as PlayerInfo);
        else
            m_ProfileNode.RemoveAllNodes();
    }

    private void ShowProfile(PlayerInfo _Player)
    {
        m_Selected = _Player;
        m_ProfileNode.RemoveAllNodes();
        if (_Player != null)
            UIPlayerProfileCompact.Create(m_ProfileNode, "profile", new Rect(0f, 0f, m_ProfileNode.RectInLCS.width, m_ProfileNode.RectInLCS.height), _Player);
    }
}

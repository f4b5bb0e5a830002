using System;
using System.Collections;
using Network.Packets;
using UnityEngine;

/// <summary>
/// The Search page: find people by nick or by ID (FindUsers), and, before any query, players the
/// server suggests (GetStrangers). The chosen player's profile shows on the right, where the
/// player can be added as a friend.
/// </summary>
public class UIFriendsSearch : UIPlayersListPage
{
    private const float BAR_HEIGHT = 50f;

    public static UINode Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, Action _OpenInvite)
    {
        UIFriendsSearch page = UITools.CreateObject<UIFriendsSearch>(_Group, _ID);
        page.Create(_Rect, _Player, _OpenInvite);
        return page;
    }

    public void Create(Rect _Rect, PlayerInfo _Player, Action _OpenInvite)
    {
        base.Create(_Rect, _Player, BAR_HEIGHT, Find, Language.Get("FRIENDS_SEARCH_NOTHING_FOUND"), PlayerInfo.PropertyFlag.Nick | PlayerInfo.PropertyFlag.Level | PlayerInfo.PropertyFlag.Online);
        UIFriendsSearchFinderView.Create(this, "finder", new Rect(0f, 0f, m_List.RectInLCS.width, BAR_HEIGHT), _OpenInvite, () => m_List.Search(string.Empty, true), m_List);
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

    /// <summary>
    /// Keeps showing the player the page was opened for; else shows the first one found.
    /// </summary>
    public override void UpdateItems(ArrayList _Items, bool _Reset)
    {
        ShowProfile(m_Selected ?? (_Items != null && _Items.Count > 0 ? _Items[0] as PlayerInfo : null));
    }
}

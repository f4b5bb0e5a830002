using System.Collections;
using UnityEngine;

/// <summary>
/// The Friends page: the player's friends on the left (online first) and the profile of the
/// chosen friend on the right. The list follows FriendManager's refreshes.
/// </summary>
public class UIFriendsList : UIPlayersListPage
{
    public static UINode Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player)
    {
        UIFriendsList page = UITools.CreateObject<UIFriendsList>(_Group, _ID);
        page.Create(_Rect, _Player);
        return page;
    }

    public void Create(Rect _Rect, PlayerInfo _Player)
    {
        base.Create(_Rect, _Player, 0f, UIPlayersList.FindFriends, Language.Get("FRIENDS_NO_FRIENDS"), PlayerInfo.PropertyFlag.Nick | PlayerInfo.PropertyFlag.Online);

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

    /// <summary>
    /// Shows the friend asked for when the page opened, else the first friend; nobody when there
    /// are none.
    /// </summary>
    public override void UpdateItems(ArrayList _Items, bool _Reset)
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
}

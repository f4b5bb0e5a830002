using UnityEngine;

/// <summary>
/// The lobby's friends filter (a filter of the controller): while friends mode is on it lists the
/// friends found at tables, the selected one pressed; a tap on a friend selects that friend's
/// table.
/// </summary>
public class UIFriendsFilter : UINode, IUIFriendsFilter
{
    private const float ROW_HEIGHT = 44f;

    private UILobbyController m_Controller;

    public static UIFriendsFilter Create(UINode _Group, string _ID, Rect _Rect, UILobbyController _Controller)
    {
        UIFriendsFilter filter = UITools.CreateObject<UIFriendsFilter>(_Group, _ID);
        filter.Create(_Rect);
        filter.m_Controller = _Controller;
        _Controller.TableFilters.Add(filter);
        filter.gameObject.SetActive(_Controller.ShowFriends);
        return filter;
    }

    public void DisplayFriends(PlayerInfo[] _Friends, PlayerInfo _Selected)
    {
        RemoveAllNodes();
        for (int i = 0; i < _Friends.Length; ++i)
        {
            PlayerInfo friend = _Friends[i];
            UIButton.Create(this, "friend_" + friend.ID, new Rect(0f, i * ROW_HEIGHT, RectInLCS.width, ROW_HEIGHT), friend.Nick, UIRender.GetStyle("lobby_tab"),
                _Selected != null && _Selected.ID == friend.ID ? UIStyleStateType.Active : UIStyleStateType.Normal, () => m_Controller.SelectFriend(friend));
        }
    }

    public void SwitchDisplayFriend(bool _Value, bool _UpdateCategory)
    {
        gameObject.SetActive(_Value);
    }

    protected override void DoDestroy()
    {
        if (m_Controller != null)
            m_Controller.TableFilters.Remove(this);
        base.DoDestroy();
    }
}

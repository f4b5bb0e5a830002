using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Picks the social network friends to invite: one toggle per friend who has not installed the
/// game, a button to pick them all, and the invite button that hands the picked ones on. With a
/// limit, no more than that many can be picked.
/// </summary>
public class UIFriendListInvite : UINode
{
    private const float ROW_HEIGHT = 60f;
    private const float BAR_HEIGHT = 70f;

    private readonly List<SocialFriend> m_Picked = new List<SocialFriend>();
    private readonly Dictionary<SocialFriend, UIToggle> m_Toggles = new Dictionary<SocialFriend, UIToggle>();
    private int? m_Limit;
    private UIButton m_Invite;

    public static UIFriendListInvite Create(UINode _Group, string _ID, Rect _Rect, List<SocialFriend> _Friends, Action<List<SocialFriend>> _Invite, int? _Limit)
    {
        UIFriendListInvite list = UITools.CreateObject<UIFriendListInvite>(_Group, _ID);
        list.Create(_Rect, _Friends, _Invite, _Limit);
        return list;
    }

    public void Create(Rect _Rect, List<SocialFriend> _Friends, Action<List<SocialFriend>> _Invite, int? _Limit)
    {
        base.Create(_Rect);
        m_Limit = _Limit;

        Rect listRect = new Rect(0f, 0f, _Rect.width, _Rect.height - BAR_HEIGHT);
        UILinkedList rows = (UILinkedList)UIDraggable.CreateVerticalList(this, "friends", listRect, "rows").Movable;
        foreach (SocialFriend friend in _Friends)
        {
            if (friend.InstalledApp)
                continue;
            SocialFriend shown = friend;
            m_Toggles[shown] = UIToggle.Create(rows, "friend_" + m_Toggles.Count, new Rect(0f, 0f, listRect.width, ROW_HEIGHT), false, shown.Name, UIRender.GetStyle("invite_friend_toggle"),
                (bool _On) => Pick(shown, _On));
        }

        float half = _Rect.width * 0.5f;
        UIButton.Create(this, "button_all", new Rect(0f, listRect.height, half, BAR_HEIGHT), Language.Get("FRIENDS_INVITE_SELECT_ALL"), UIContentButton.ButtonType.Neutral.ToStyle(), PickAll);
        m_Invite = UIButton.Create(this, "button_invite", new Rect(half, listRect.height, half, BAR_HEIGHT), Language.Get("FRIENDS_INVITE_DIALOG_INVITE_FRIENDS"),
            UIContentButton.ButtonType.Positive.ToStyle(), () => _Invite(new List<SocialFriend>(m_Picked)));
        m_Invite.SetState(false);
    }

    /// <summary>
    /// The friends picked so far, in the order picked.
    /// </summary>
    public List<SocialFriend> Picked
    {
        get { return m_Picked; }
    }

    /// <summary>
    /// Picks or drops _Friend; a pick past the limit is undone.
    /// </summary>
    public void Pick(SocialFriend _Friend, bool _On)
    {
        if (_On && !m_Picked.Contains(_Friend))
        {
            if (m_Limit.HasValue && m_Picked.Count >= m_Limit.Value)
            {
                m_Toggles[_Friend].Toggled = false;
                return;
            }
            m_Picked.Add(_Friend);
        }
        else if (!_On)
        {
            m_Picked.Remove(_Friend);
        }
        m_Toggles[_Friend].Toggled = m_Picked.Contains(_Friend);
        m_Invite.SetState(m_Picked.Count > 0);
    }

    /// <summary>
    /// Picks every friend shown, up to the limit.
    /// </summary>
    public void PickAll()
    {
        foreach (SocialFriend friend in m_Toggles.Keys)
            Pick(friend, true);
    }
}

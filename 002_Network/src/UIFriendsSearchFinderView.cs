using System;
using UnityEngine;

/// <summary>
/// The bar above a players list: a search field that filters the list as the query is
/// committed, a button to invite friends and one to search for new people.
/// </summary>
public class UIFriendsSearchFinderView : UINode
{
    private const float BUTTON_WIDTH = 120f;

    private UIPlayersList m_List;
    private UITextField m_Query;

    public static UIFriendsSearchFinderView Create(UINode _Group, string _ID, Rect _Rect, Action _Invite, Action _Search, UIPlayersList _List)
    {
        UIFriendsSearchFinderView view = UITools.CreateObject<UIFriendsSearchFinderView>(_Group, _ID);
        view.Create(_Rect, _Invite, _Search, _List);
        return view;
    }

    public void Create(Rect _Rect, Action _Invite, Action _Search, UIPlayersList _List)
    {
        base.Create(_Rect);
        m_List = _List;

        float fieldWidth = RectInLCS.width - BUTTON_WIDTH * 2f;
        float height = RectInLCS.height;
        m_Query = UITextField.Create(this, "query", new Rect(0f, 0f, fieldWidth, height), string.Empty, Language.Get("FRIENDS_SEARCH_PLACEHOLDER"),
            UIRender.GetStyle("friends_search_field"), 32, false, UIKeyboardType.Text);
        m_Query.OnCommitChanges += OnQuery;
        UIButton.Create(this, "button_invite", new Rect(fieldWidth, 0f, BUTTON_WIDTH, height), Language.Get("FRIENDS_INVITE_PAGE"), UIRender.GetStyle("friends_search_button"), _Invite);
        UIButton.Create(this, "button_search", new Rect(fieldWidth + BUTTON_WIDTH, 0f, BUTTON_WIDTH, height), Language.Get("FRIENDS_SEARCH_PAGE"), UIRender.GetStyle("friends_search_button"), _Search);
    }

    private void OnQuery(string _Query)
    {
        if (m_List.IsNotNULL())
            m_List.Search(_Query, true);
    }
}

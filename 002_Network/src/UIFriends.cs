/*
 * Builds a tabbed friends window with Friends and Search pages, plus an Invite page when
 * InviteManager.IsSupport is true. The window builds each page by calling CreatePage, which takes
 * the player stored by Create or Open and then clears it, so a stored player reaches at most one
 * page build. The search page receives OpenFriendsInvite as a callback for switching to the invite
 * tab.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIFriends : UINode
{
	public enum PageType
	{
		None,
		Friends,
		Search,
		Invite
	}

	private PlayerInfo m_Player;

	private UITabbedWindow m_Window;

	public static UIFriends Create(UINode _Parent, string _ID, Rect _Rect, PageType _Start, Action _CloseAction, PlayerInfo _Player, bool _Preload)
	{
		UIFriends uIFriends = UITools.CreateObject<UIFriends>(_Parent, _ID);
		uIFriends.Create(_Rect, _Start, _CloseAction, _Player, _Preload);
		return uIFriends;
	}

	public void Create(Rect _Rect, PageType _Start, Action _CloseAction, PlayerInfo _Player, bool _Preload)
	{
		base.Create(_Rect);
		// The stored player is handed to the next page that CreatePage builds.
		m_Player = _Player;
		
		List<UITabbedWindow.DialogPage> list = new List<UITabbedWindow.DialogPage>();
		list.Add(new UITabbedWindow.DialogPage
			{
				Type = PageType.Friends,
				Title = Language.Get("FRIENDS_FRIENDS_PAGE")
			});
		list.Add(new UITabbedWindow.DialogPage
			{
				Type = PageType.Search,
				Title = Language.Get("FRIENDS_SEARCH_PAGE")
			});
		if (InviteManager.IsSupport)
		{
			list.Add(new UITabbedWindow.DialogPage
			{
				Type = PageType.Invite,
				Title = Language.Get("FRIENDS_INVITE_PAGE")
			});
		}
		
		// The window gets the page list and CreatePage as its page factory.
		m_Window = UITabbedWindow.Create(this, "window", RectInLCS, _Start, list.ToArray(), CreatePage, UITabbedWindow.ViewMode.Window, _Preload, _CloseAction);
	}

	public void Open(PageType _Page, PlayerInfo _Player, bool _Immediate = true)
	{
		if (m_Window.IsNotNULL())
		{
			// The player is set before switching so that a page built during the switch receives
			// it.
			m_Player = _Player;
			m_Window.SwitchToPage(_Page, _Immediate);
		}
	}

	private UINode CreatePage(UINode _Node, Rect _Rect, Enum _Page)
	{
		// Take-and-clear keeps a player from leaking into a later page build.
		PlayerInfo player = m_Player;
		m_Player = null;
		if (_Page.Equals(PageType.Friends))
		{
			return UIFriendsList.Create(_Node, "friends", _Rect, player);
		}
		if (_Page.Equals(PageType.Search))
		{
			return UIFriendsSearch.Create(_Node, "search", _Rect, player, OpenFriendsInvite);
		}
		if (_Page.Equals(PageType.Invite))
		{
			return UIFriendsInvite.Create(_Node, "invite", _Rect);
		}
		// PageType.None and any other value produce no page.
		return null;
	}

	private void OpenFriendsInvite()
	{
		// Uses a non-immediate switch; m_Player is null here unless Open set it after the last
		// page build.
		Open(PageType.Invite, m_Player, false);
	}
}

using System;
using System.Collections.Generic;
using UnityEngine;

public class UISignals : UINode
{
	public enum PageType
	{
		None,
		Messages,
		Events,
		Support
	}

	private UITabbedWindow m_Window;
	private PlayerInfo m_Player;
	private bool m_Shown;

	private Action m_CloseAction;

	public static string ID
	{
		get { return "UISignals"; }
	}

	public static UISignals Create(UINode _Parent, string _ID, Rect _Rect, PageType _Start, PlayerInfo _Player, Action _CloseAction, UITabbedWindow.ViewMode _ViewMode, bool _Preload)
	{
		UISignals item = UITools.CreateObject<UISignals>(_Parent, _ID);
		item.Create(_Rect, _Start, _Player, _CloseAction, _ViewMode, _Preload);
		return item;
	}

	public static int UnreadCount
	{
		get { return UIMessages.UnreadCount + UIEventsList.UnreadCount; }
	}

	private void Update()
	{
		if (m_Window.IsNotNULL())
		{
			m_Window.SetCount(PageType.Messages, UIMessages.UnreadCount);
			m_Window.SetCount(PageType.Events, UIEventsList.UnreadCount);
		}
	}
    
	public void Create(Rect _Rect, PageType _Start, PlayerInfo _Player, Action _CloseAction, UITabbedWindow.ViewMode _ViewMode, bool _Preload)
	{
		base.Create(_Rect);

		m_Player = _Player;
		m_CloseAction = _CloseAction;

		List<UITabbedWindow.DialogPage> pages = new List<UITabbedWindow.DialogPage>
		{
			new UITabbedWindow.DialogPage { Type = PageType.Messages, Title = Language.Get("MESSAGES_MESSAGES_PAGE"), Count=UIMessages.UnreadCount},
			new UITabbedWindow.DialogPage { Type = PageType.Events, Title = Language.Get("MESSAGES_EVENT_LOG_PAGE"), Count = UIEventsList.UnreadCount},
		};

		if (AppConfig.SUPPORT_SUPPORT)
			pages.Add(new UITabbedWindow.DialogPage { Type = PageType.Support, Title = Language.Get("MESSAGES_SUPPORT_PAGE") });
        
		m_Window = UITabbedWindow.Create(this, "tabbed_window", new Rect(0, 0, RectInLCS.width, RectInLCS.height),
			_Start, pages.ToArray(), CreatePage, _ViewMode, _Preload, Account.instance.EnableMultiview ? null : _CloseAction);
		m_Window.PageChanged += OnWindowPageChanged;

        if (Account.instance.EnableMultiview && !AppConfig.IS_HD)
        {
            var buttonStyle = UIRender.GetStyle("screens_button_frame");
            float buttonY = -(120 - buttonStyle.SpriteSize.height);
            UIMultiviewButton.Create(this, "view_signals_button_screens", new Rect(UICamera.width - 110, buttonY, 120, 120), UIRender.GetStyle("screens_button"), UIButtonHoverModificator.AppearingEffect, false, true);
            if (buttonY < 0) TouchOffset = new RectOffs(0, 0, buttonY, 0);
        }
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();

        if (m_Window.IsNotNULL())
        {
            m_Window.PageChanged -= OnWindowPageChanged;
        }
	}

	public void Open(PageType _Page, PlayerInfo _Player)
	{
		if (m_Window.IsNotNULL())
		{
			m_Player = _Player;
			m_Window.SwitchToPage(_Page, true);
		}
	}

	public void OnShow()
	{
		m_Shown = true;
		var messages = m_Window.ActivePage.Root as UIMessages;
		if (messages.IsNotNULL())
		{
			messages.OnShow();
		}
	}

	public void OnHide()
	{
		m_Shown = false;
		var messages = m_Window.ActivePage.Root as UIMessages;
		if (messages.IsNotNULL())
		{
			messages.OnHide();
		}
	}

	private UINode CreatePage(UINode _Node, Rect _Rect, Enum _Page)
	{
		PlayerInfo player = m_Player; m_Player = null;
		switch ((PageType)_Page)
		{
			case PageType.Messages:
				return UIMessages.Create(_Node, "messages", _Rect, player, m_CloseAction);
			case PageType.Events:
				return UIEventsList.Create(_Node, "events", _Rect);
			case PageType.Support:
                var parent = UINode.Create(_Node, "support", RectInLCS, false);
                UIUtils.CreateInnerFrame(parent, new Rect(_Rect.x, _Rect.y, _Rect.width, _Rect.height - (Account.instance.EnableMultiview ? 45 : 53)), _Area => {
                    UISupport.Create(parent, "support_inner", _Area);
                }, Account.instance.EnableMultiview);
                return parent;
		}

		return null;
	}

	private void OnWindowPageChanged(UITabbedWindow.DialogPage _PreviousPage, UITabbedWindow.DialogPage _NewPage)
	{
		if (_PreviousPage != null && _PreviousPage.Root.IsNotNULL() && _PreviousPage.Type.Equals(PageType.Messages))
		{
			((UIMessages)_PreviousPage.Root).OnHide();
		}
		if (_NewPage != null && _NewPage.Root.IsNotNULL() && _NewPage.Type.Equals(PageType.Messages))
		{
			if (m_Shown || !Account.instance.EnableMultiview)
			{
				((UIMessages)_NewPage.Root).OnShow();
			}
			else
			{
				((UIMessages)_NewPage.Root).OnHide();
			}
		}
	}
}

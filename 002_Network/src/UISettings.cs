/*
 * Builds a tabbed settings dialog whose pages depend on platform support. Create always adds a
 * General page, adds Push only when remote notifications are supported and Cards only in poker
 * builds, then hands the list to a tabbed window that calls CreatePage to build a page's content.
 * The window's close button is published through a static property, and every enable switches back
 * to the General page.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UISettings : UINode
{
	public static string ID
	{
		get { return "UISettings"; }
	}

	public enum PageType
	{
		None,
		General,
		Cards,
		Push
	}

	public static UISettings Create(UINode _Parent, string _ID, Rect _Rect, Action _CloseAction, bool _Preload = false)
	{
		UISettings slots = UITools.CreateObject<UISettings>(_Parent, _ID);
		slots.Create(_Rect, _CloseAction, _Preload);

		return slots;
	}

	/// <summary>
	/// Static, so it holds the close button of the most recently created settings dialog; each
	/// Create overwrites it.
	/// </summary>
	public static UIButton SettingsMenuCloseButton { get; private set;}
	
	private UITabbedWindow m_Window;

	protected override void DoEnable()
	{
		base.DoEnable();

		if(ExtensionUINode.IsNotNULL(m_Window))
		{
			// Reopening the dialog always returns to the General tab.
			m_Window.SwitchToPage(PageType.General, true);
		}
	}

	public void Create(Rect _Rect, Action _CloseAction, bool _Preload)
	{
		base.Create(_Rect);

		var pages = new List<UITabbedWindow.DialogPage>();

		// General settings
		pages.Add(new UITabbedWindow.DialogPage {Type = PageType.General, Title = Language.Get("SETTINGS_GENERAL_PAGE")});


		// Push notification
		if(RemoteNotificationManager.IsSupport) pages.Add(new UITabbedWindow.DialogPage { Type = PageType.Push, Title = Language.Get("SETTINGS_PUSH_PAGE") });

		// poker cards
		if(AppConfig.IS_POKER)
		{
			pages.Add(new UITabbedWindow.DialogPage { Type = PageType.Cards, Title = Language.Get("SETTINGS_CARDS_PAGE") });
		}

		m_Window = UITabbedWindow.Create(this, "tabbed_window", RectInLCS, PageType.General, pages.ToArray(), CreatePage, UITabbedWindow.ViewMode.Window, _Preload, _CloseAction);

		SettingsMenuCloseButton = m_Window.CloseButton;

	}

	private UINode CreatePage(UINode _Node, Rect _Rect, Enum _ActivePage)
	{
		// _ActivePage arrives as a boxed Enum, so Equals compares it against each boxed PageType
		// value; None or any other value yields null.
		if(_ActivePage.Equals(PageType.General))
		{
			return UISettingsGeneral.Create(_Node, "general", _Rect);
		}
		if(_ActivePage.Equals(PageType.Cards))
		{
			return UISettingsCards.Create(_Node, "cards", _Rect);
		}

		if(_ActivePage.Equals(PageType.Push))
		{
			return UISettingsPush.Create(_Node, "push", _Rect);
		}

		return null;
	}
}

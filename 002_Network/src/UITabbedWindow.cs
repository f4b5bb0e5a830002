using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A window with a row of tabs above its pages: a tab shows its page and hides the others. Pages
/// are built by the owner's page factory when first shown, or all at once when preloaded.
/// </summary>
[UIPool.PoolType]
public class UITabbedWindow : UINode
{
	/// <summary>
	/// One page: its type (the owner's own enum value), the tab title and the count shown on the
	/// tab (unread items; 0 shows none). Root is the page's node once built.
	/// </summary>
	public class DialogPage
	{
		public Enum Type;
		public string Title;
		public int Count;
		public UINode Root;
		public UIButton Tab;
	}

	/// <summary>
	/// A window draws its background behind the pages; the full screen modes leave the screen
	/// behind them.
	/// </summary>
	public enum ViewMode
	{
		Window,
		FullScreen,
		HDFullScreen
	}

	/// <summary>
	/// Height of the tab row, in interface units.
	/// </summary>
	const float TAB_HEIGHT = 60f;

	/// <summary>
	/// The previous page (null at the start) and the new one.
	/// </summary>
	public event Action<DialogPage, DialogPage> PageChanged;

	private DialogPage[] m_Pages = new DialogPage[0];
	private DialogPage m_ActivePage = null;
	private Func<UINode, Rect, Enum, UINode> m_CreatePage = null;
	private UINode m_Content = null;
	private UIButton m_CloseButton = null;

	public static UITabbedWindow Create(UINode _Group, string _ID, Rect _Rect, Enum _Start, DialogPage[] _Pages, Func<UINode, Rect, Enum, UINode> _CreatePage,
		ViewMode _ViewMode, bool _Preload, Action _CloseAction)
	{
		UITabbedWindow window = UITools.CreateObject<UITabbedWindow>(_Group, _ID);
		window.Create(_Rect, _Start, _Pages, _CreatePage, _ViewMode, _Preload, _CloseAction);
		return window;
	}

	/// <summary>
	/// Without a close action there is no close button and the tabs take the whole row.
	/// </summary>
	public void Create(Rect _Rect, Enum _Start, DialogPage[] _Pages, Func<UINode, Rect, Enum, UINode> _CreatePage, ViewMode _ViewMode, bool _Preload, Action _CloseAction)
	{
		base.Create(_Rect);
		m_Pages = _Pages;
		m_CreatePage = _CreatePage;

		Rect content = new Rect(0f, TAB_HEIGHT, RectInLCS.width, RectInLCS.height - TAB_HEIGHT);
		if (_ViewMode == ViewMode.Window)
			UIImage.Create(this, "background", content, UIRender.GetStyle("tabbed_window_background"));
		m_Content = UINode.Create(this, "content", content, false);

		float tabsWidth = RectInLCS.width;
		if (_CloseAction != null)
		{
			tabsWidth -= TAB_HEIGHT;
			m_CloseButton = UIButton.Create(this, "button_close", new Rect(tabsWidth, 0f, TAB_HEIGHT, TAB_HEIGHT), string.Empty, UIRender.GetStyle("dialog_button_close"),
				_CloseAction, UIButtonHoverModificator.AppearingEffect);
		}

		float tabWidth = m_Pages.Length > 0 ? tabsWidth / m_Pages.Length : 0f;
		for (int i = 0; i < m_Pages.Length; ++i)
		{
			DialogPage page = m_Pages[i];
			page.Tab = UIButton.Create(this, "tab_" + i, new Rect(i * tabWidth, 0f, tabWidth, TAB_HEIGHT), TabTitle(page), UIRender.GetStyle("tabbed_window_tab"),
				() => SwitchToPage(page.Type, true), UIButtonHoverModificator.AppearingEffect);
			if (_Preload)
				BuildPage(page);
		}

		SwitchToPage(_Start, true);
	}

	public DialogPage ActivePage
	{
		get { return m_ActivePage; }
	}

	public UIButton CloseButton
	{
		get { return m_CloseButton; }
	}

	/// <summary>
	/// Shows the page of _Type, building it if needed, and hides the others; PageChanged follows.
	/// The pages switch at once whatever _Immediate says: the window has no transition.
	/// </summary>
	public void SwitchToPage(Enum _Type, bool _Immediate)
	{
		DialogPage page = FindPage(_Type);
		if (page == null || page == m_ActivePage)
			return;

		DialogPage previous = m_ActivePage;
		m_ActivePage = page;
		BuildPage(page);
		foreach (DialogPage other in m_Pages)
		{
			if (other.Root.IsNotNULL())
				other.Root.gameObject.SetActive(other == page);
			if (other.Tab.IsNotNULL())
				other.Tab.State = other == page ? UIStyleStateType.Active : UIStyleStateType.Normal;
		}
		if (PageChanged != null)
			PageChanged(previous, page);
	}

	/// <summary>
	/// Sets the count shown on the tab of _Type.
	/// </summary>
	public void SetCount(Enum _Type, int _Count)
	{
		DialogPage page = FindPage(_Type);
		if (page == null)
			return;
		page.Count = _Count;
		if (page.Tab.IsNotNULL())
			page.Tab.Text = TabTitle(page);
	}

	private DialogPage FindPage(Enum _Type)
	{
		foreach (DialogPage page in m_Pages)
		{
			if (page.Type.Equals(_Type))
				return page;
		}
		return null;
	}

	/// <summary>
	/// A built page starts hidden; only the active page is shown.
	/// </summary>
	private void BuildPage(DialogPage _Page)
	{
		if (_Page.Root.IsNotNULL() || m_CreatePage == null)
			return;
		_Page.Root = m_CreatePage(m_Content, m_Content.RectInLCS, _Page.Type);
		if (_Page.Root.IsNotNULL())
			_Page.Root.gameObject.SetActive(_Page == m_ActivePage);
	}

	private static string TabTitle(DialogPage _Page)
	{
		return _Page.Count > 0 ? string.Format("{0} ({1})", _Page.Title, _Page.Count) : _Page.Title;
	}
}

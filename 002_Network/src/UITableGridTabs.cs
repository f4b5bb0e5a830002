using UnityEngine;

/// <summary>
/// The lobby's central table grid with two tabs above it, all tables and friends' tables; a tab
/// switches the controller's friends filter. Registers itself as a table collection and display
/// of the controller, and passes the tables on to the grid.
/// </summary>
public class UITableGridTabs : UINode, IUITableCollection, IUITableDisplay
{
	private const float TAB_HEIGHT = 44f;

	private UILobbyController m_Controller;
	private UICommonTableGrid m_Grid;
	private UIButton m_AllTab;
	private UIButton m_FriendsTab;
	private UINode m_Loader;
	private TableInfo[] m_Tables = new TableInfo[0];

	public static UINode Create(UINode _Group, string _ID, Rect _Rect, UILobbyController _Controller)
	{
		UITableGridTabs tabs = UITools.CreateObject<UITableGridTabs>(_Group, _ID);
		tabs.Create(_Rect, _Controller);
		return tabs;
	}

	public void Create(Rect _Rect, UILobbyController _Controller)
	{
		base.Create(_Rect);
		m_Controller = _Controller;
		Rect rect = RectInLCS;
		m_AllTab = UIButton.Create(this, "tab_all", new Rect(rect.x, rect.y, rect.width * 0.5f, TAB_HEIGHT), Language.Get("LOBBY_TAB_ALL_TABLES"),
			UIRender.GetStyle("lobby_tab"), () => m_Controller.UpdateShowFriend(false, false));
		m_FriendsTab = UIButton.Create(this, "tab_friends", new Rect(rect.x + rect.width * 0.5f, rect.y, rect.width * 0.5f, TAB_HEIGHT), Language.Get("LOBBY_TAB_FRIENDS_TABLES"),
			UIRender.GetStyle("lobby_tab"), () => m_Controller.UpdateShowFriend(true, false));
		m_Grid = UICommonTableGrid.Create(this, "grid", new Rect(rect.x, rect.y + TAB_HEIGHT, rect.width, rect.height - TAB_HEIGHT), _Controller);
		ShowFriends = _Controller.ShowFriends;
		_Controller.TableCollections.Add(this);
		_Controller.TableDisplays.Add(this);
	}

	/// <summary>The tab of the current filter is the pressed one; the other takes taps.</summary>
	public bool ShowFriends
	{
		set
		{
			m_AllTab.SetState(value);
			m_FriendsTab.SetState(!value);
		}
	}

	/// <summary>"Loading" over the grid until the next tables arrive.</summary>
	public void CreateLoader()
	{
		m_Loader = UITableList.CreateLoader(this, m_Loader, m_Grid.Rect);
	}

	public void UpdateTableView(TableInfo[] _Tables)
	{
		if (m_Loader.IsNotNULL())
			m_Loader.Remove();
		m_Tables = _Tables;
		m_Grid.UpdateTableView(_Tables);
	}

	/// <summary>
	/// Picks the row of the selected table as a tap on it does; shows the friends tab when the
	/// table is not in the current list.
	/// </summary>
	public void SelectTable(TableInfo _Table)
	{
		if (_Table != null && System.Array.IndexOf(m_Tables, _Table) < 0 && !m_Controller.ShowFriends)
			m_Controller.UpdateShowFriend(true, false);
		m_Grid.SelectTable(_Table);
	}

	protected override void DoDestroy()
	{
		if (m_Controller != null)
		{
			m_Controller.TableCollections.Remove(this);
			m_Controller.TableDisplays.Remove(this);
		}
		base.DoDestroy();
	}
}

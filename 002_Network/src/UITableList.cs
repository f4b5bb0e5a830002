using UnityEngine;

/// <summary>
/// The lobby's horizontal strip of tables: one card per table showing its buy-in and seats, the
/// selected table highlighted; a tap selects a table, a tap on the selected one plays it (or
/// observes it when it is full). Registers itself as a table collection and display of the
/// controller.
/// </summary>
public class UITableList : UINode, IUITableCollection, IUITableDisplay
{
	private UILobbyController m_Controller;
	private UIDraggable m_View;
	private float m_TableWidth;
	private float m_TableHeight;
	private int m_Spacing;
	private TableInfo[] m_Tables = new TableInfo[0];
	private TableInfo m_Selected;
	private UINode m_Loader;

	public static UITableList Create(UINode _Group, string _ID, Rect _Rect, UILobbyController _Controller, float _TableWidth, float _TableHeight, int _Spacing)
	{
		UITableList list = UITools.CreateObject<UITableList>(_Group, _ID);
		list.Create(_Rect, _Controller, _TableWidth, _TableHeight, _Spacing);
		return list;
	}

	public void Create(Rect _Rect, UILobbyController _Controller, float _TableWidth, float _TableHeight, int _Spacing)
	{
		base.Create(_Rect);
		m_Controller = _Controller;
		m_TableWidth = _TableWidth;
		m_TableHeight = _TableHeight;
		m_Spacing = _Spacing;
		m_View = UIDraggable.Create(this, "tables", RectInLCS, new Vector2(1f, 0f), false);
		_Controller.TableCollections.Add(this);
		_Controller.TableDisplays.Add(this);
	}

	/// <summary>The list shows whatever the controller filtered; nothing changes here.</summary>
	public bool ShowFriends
	{
		set { UpdateTableView(m_Tables); }
	}

	public void CreateLoader()
	{
		m_Loader = CreateLoader(this, m_Loader, RectInLCS);
	}

	/// <summary>"Loading" over _Rect of _Group until the next tables arrive; _Loader if it still shows.</summary>
	public static UINode CreateLoader(UINode _Group, UINode _Loader, Rect _Rect)
	{
		if (_Loader.IsNotNULL())
			return _Loader;
		UINode loader = UINode.Create(_Group, "loader", _Rect);
		UIText.Create(loader, "text", loader.RectInLCS, Language.Get("LOADING"), UIRender.GetStyle("table_grid_label"));
		return loader;
	}

	public void UpdateTableView(TableInfo[] _Tables)
	{
		if (m_Loader.IsNotNULL())
			m_Loader.Remove();
		m_Tables = _Tables;
		UINode movable = m_View.Movable;
		movable.RemoveAllNodes();
		for (int i = 0; i < _Tables.Length; i++)
		{
			TableInfo table = _Tables[i];
			Rect rect = new Rect(m_Spacing + i * (m_TableWidth + m_Spacing), 0f, m_TableWidth, m_TableHeight);
			UIButton.Create(movable, "table_" + i, rect, table.ToString(), UIRender.GetStyle(table == m_Selected ? "lobby_table_selected" : "lobby_table"), () => OnTable(table));
		}
		movable.RectInLCS = new Rect(0f, 0f, m_Spacing + _Tables.Length * (m_TableWidth + m_Spacing), m_TableHeight);
		m_View.ResetMoves();
	}

	public void SelectTable(TableInfo _Table)
	{
		if (m_Selected == _Table)
			return;
		m_Selected = _Table;
		UpdateTableView(m_Tables);
	}

	private void OnTable(TableInfo _Table)
	{
		if (m_Selected != _Table)
		{
			m_Controller.SelectTable(_Table);
			return;
		}
		if (_Table.Available)
			TableManager.instance.Play(_Table, m_Controller.Return, ExternalApp.Location.TABLES, true);
		else
			TableManager.instance.Observe(_Table, m_Controller.Return, ExternalApp.Location.TABLES, true);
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

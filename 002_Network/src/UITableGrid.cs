using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The lobby's table list as a grid: a header with the column titles along its bottom and rows of
/// tables below it that scroll vertically. The columns share the width equally; a subclass names
/// them and builds its rows.
/// </summary>
public abstract class UITableGrid : UINode
{
	/// <summary>
	/// Height of the column title band at the bottom of the header; the space above it is free
	/// for a subclass's label.
	/// </summary>
	public const float HEADER_SPLIT = 30f;

	/// <summary>
	/// Height of the whole header.
	/// </summary>
	const float HEADER_HEIGHT = 70f;

	private UILobbyController m_Controller = null;
	private UINode m_Header = null;
	private UIDraggable m_TablesView = null;
	private List<UIBaseTableGridRow> m_Rows = new List<UIBaseTableGridRow>();

	/// <summary>
	/// Localisation keys of the column titles, left to right.
	/// </summary>
	public abstract string[] Columns { get; }

	public UINode Header
	{
		get { return m_Header; }
	}

	/// <summary>
	/// The scrolling view the rows are built in (under its Movable).
	/// </summary>
	public UIDraggable TablesView
	{
		get { return m_TablesView; }
	}

	public virtual void Create(Rect _Rect, UILobbyController _Controller)
	{
		Create(_Rect, _Controller, true);
	}

	/// <summary>
	/// With _Refresh the controller is asked for its tables at once.
	/// </summary>
	protected void Create(Rect _Rect, UILobbyController _Controller, bool _Refresh)
	{
		base.Create(_Rect);
		m_Controller = _Controller;
		m_Header = UINode.Create(this, "header", new Rect(0f, 0f, RectInLCS.width, HEADER_HEIGHT), false);
		string[] columns = Columns;
		for (int i = 0; i < columns.Length; ++i)
		{
			UIText.Create(m_Header, "column_" + i, Rect.MinMaxRect(ColumnOffset(i), HEADER_HEIGHT - HEADER_SPLIT, ColumnOffset(i + 1), HEADER_HEIGHT),
				Language.Get(columns[i]), UIRender.GetStyle("table_grid_label"));
		}
		m_TablesView = UIDraggable.Create(this, "tables", new Rect(0f, HEADER_HEIGHT, RectInLCS.width, RectInLCS.height - HEADER_HEIGHT), new Vector2(0f, 1f), false);
		if (_Refresh && m_Controller != null)
			m_Controller.RefreshTables();
	}

	/// <summary>
	/// Left edge of column _Column; _Column equal to the column count gives the right edge of the
	/// last one.
	/// </summary>
	public float ColumnOffset(int _Column)
	{
		return RectInLCS.width * _Column / Columns.Length;
	}

	/// <summary>
	/// Builds one row per table, top to bottom, in place of the rows shown before.
	/// </summary>
	public void UpdateTableView(TableInfo[] _Tables)
	{
		UINode movable = m_TablesView.Movable;
		movable.RemoveAllNodes();
		m_Rows.Clear();
		float height = UIBaseTableGridRow.STANDARD_HEIGHT;
		for (int i = 0; i < _Tables.Length; ++i)
		{
			m_Rows.Add(CreateRow(_Tables[i], new Rect(0f, i * height, movable.RectInLCS.width, height), i.ToString()));
		}
		movable.RectInLCS = new Rect(0f, 0f, movable.RectInLCS.width, _Tables.Length * height);
		m_TablesView.ResetMoves();
	}

	/// <summary>
	/// Marks _Row as the only selected row and tells the controller its table.
	/// </summary>
	public void SelectRow(UIBaseTableGridRow _Row)
	{
		foreach (UIBaseTableGridRow row in m_Rows)
		{
			if (row.IsNotNULL())
				row.Selected = row.IsEqual(_Row);
		}
		if (m_Controller != null)
			m_Controller.SelectTable(_Row.TableInfo);
	}

	/// <summary>
	/// Selects the row of _Table as a tap on it does; nothing when no row shows it.
	/// </summary>
	public void SelectTable(TableInfo _Table)
	{
		UIBaseTableGridRow row = m_Rows.Find(_Row => _Row.TableInfo == _Table);
		if (row.IsNotNULL())
			SelectRow(row);
	}

	protected abstract UIBaseTableGridRow CreateRow(TableInfo _Table, Rect _Rect, string _Name);
}

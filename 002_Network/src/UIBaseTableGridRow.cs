/*
 * Table-grid row that shows one table's data in per-column text labels, with a toggled selection
 * highlight and an optional full-row button that passes the row to a select callback. Create must
 * run before the label helpers, because it sizes the label array from the grid's column count and
 * stores the grid used for column rects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIBaseTableGridRow : UITableItem
{
	#region Static Fields
	public const float STANDARD_HEIGHT = 30.0f;
	#endregion

	#region Fields
	UIImage m_SelectionBackground;
	bool m_Selected;
	UITableGrid m_TableGrid;
	UIText[] m_Labels;
	#endregion

	#region Properties
	public bool Selected
	{
		get { return m_Selected; }
		set { m_Selected = value; m_SelectionBackground.gameObject.SetActive(value); }
	}
	#endregion

	#region Protected Properties
	protected string PlayerAmount
	{
		// Seated players over places; e.g. 3 players at 6 places gives 3/6.
		get { return Utility.StringFormat("{0}/{1}", TableInfo.Players.Length, TableInfo.Places); }
	}
	protected string FriendsPlaying
	{
		get
		{
			var players = new List<PlayerInfo>(TableInfo.Players);
			// Keeps only seated players the friend manager lists as friends, matched by the
			// PlayerInfo comparer; the result is an empty string when none play.
			players = players.Intersect(FriendManager.instance.Friends, new PlayerInfoEqualityComparer()).ToList();
			return string.Join(", ", players.Select(_Player => _Player.Nick).ToList().ToArray());
		}
	}
	#endregion

	#region Public Methods
	public virtual void Create(
		Rect _Rect, TableInfo _Table,
		Action<UIBaseTableGridRow> _SelectAction, UITableGrid _TableGrid)
	{
		Create(_Rect);

		m_TableGrid = _TableGrid;

		m_Labels = new UIText[m_TableGrid.Columns.Length];

		m_SelectionBackground = UIImage.Create(
			this, "selection_background", RectInLCS, UIRender.GetStyle("table_grid_rows_selected"));

		TableInfo = _Table;
		Selected = false;

		if (_SelectAction != null)
		{
			UIButton.Create(this, "select_button", RectInLCS, string.Empty, null, () => _SelectAction(this), null);
		}
	}
	#endregion

	#region Protected Methods
	protected Rect ColumnRect(int _Column)
	{
		// Spans from this column's offset to the next column's offset, at full row height.
		return Rect.MinMaxRect(
				m_TableGrid.ColumnOffset(_Column), 0.0f, m_TableGrid.ColumnOffset(_Column + 1), RectInLCS.height);
	}

	protected void SetLabel(int _Index, string _Text)
	{
		// Out-of-range indexes are logged and ignored. An existing label is removed first, so
		// repeated calls replace the text instead of stacking it.
		if (_Index >= m_Labels.Length || _Index < 0)
		{
			Print.LogError("Invalid index: " + _Index);
			return;
		}

		if(m_Labels[_Index].IsNotNULL())
		{
			m_Labels[_Index].Remove();
		}

		m_Labels[_Index] = UIText.Create(this, "column_" + _Index,
			ColumnRect(_Index), _Text, UIRender.GetStyle("table_grid_column_content"));
	}

	protected void ResetLabels()
	{
		for (var i=0; i<m_Labels.Length; i++)
		{
			SetLabel(i, string.Empty);
		}
	}
	#endregion
}

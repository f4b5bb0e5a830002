/*
 * A table-grid row that, whenever TableInfo is assigned, fills its four labels in the order of
 * UICommonTableGrid.Columns: buy-in, game title looked up by game ID, player count and friends
 * playing.
 */
using System;
using UnityEngine;

public class UICommonTableGridRow : UIBaseTableGridRow
{
    public UICommonTableGridRow()
    {
    }

    public static UICommonTableGridRow Create(UINode _Group, String _ID, Rect _Rect, TableInfo _Table, UITableGrid _TableGrid, Action<UIBaseTableGridRow> _SelectAction = null)
    {
        UICommonTableGridRow row = UITools.CreateObject<UICommonTableGridRow>(_Group, _ID);
        row.Create(_Rect, _Table, _SelectAction, _TableGrid);
        return row;
    }

    public override TableInfo TableInfo
    {
        get
        {
            return this.m_TableInfo;
        }

        set
        {
            this.m_TableInfo = value;
            // The label indexes must stay in step with the column order of the grid.
            this.SetLabel(0, this.TableInfo.Buyin.ToString());
            this.SetLabel(1, Account.instance.GetTitleByGameID(this.TableInfo.GameID));
            this.SetLabel(2, this.PlayerAmount);
            this.SetLabel(3, this.FriendsPlaying);
        }
    }

    private TableInfo m_TableInfo;
}

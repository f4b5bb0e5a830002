/*
 * A lobby table grid with four fixed columns (buy-in, game, players and friends) and a friends
 * label added to its header. Its rows are UICommonTableGridRow instances, created in the scrolling
 * view and wired to the grid's SelectRow.
 */
using System;
using UnityEngine;

public class UICommonTableGrid : UITableGrid
{
    public UICommonTableGrid()
    {
    }

    public static UICommonTableGrid Create(UINode _Group, String _ID, Rect _Rect, UILobbyController _Controller)
    {
        UICommonTableGrid grid = UITools.CreateObject<UICommonTableGrid>(_Group, _ID);
        grid.Create(_Rect, _Controller);
        return grid;
    }

    public override String[] Columns
    {
        // Language keys rather than display text; a new array is returned on each access.
        get
        {
            return new String[]
            {
                "TABLE_GRID_COLUMN_BUY_IN",
                "TABLE_GRID_COLUMN_GAME",
                "TABLE_GRID_COLUMN_PLAYERS",
                "TABLE_GRID_COLUMN_FRIENDS"
            };
        }
    }

    public override void Create(Rect _Rect, UILobbyController _Controller)
    {
        this.Create(_Rect, _Controller, false);
        // The label fills the header's height minus HEADER_SPLIT.
        UIText.Create(this.Header, "label_friends", new Rect(0f, 0f, this.Header.RectInLCS.width, this.Header.RectInLCS.height - HEADER_SPLIT), Language.Get("TABLE_GRID_FRIENDS_LABEL"), UIRender.GetStyle("table_grid_label"), false, null);
    }

    protected override UIBaseTableGridRow CreateRow(TableInfo _Table, Rect _Rect, String _Name)
    {
        return UICommonTableGridRow.Create(this.TablesView.Movable, "table_" + _Name, _Rect, _Table, this, new Action<UIBaseTableGridRow>(this.SelectRow));
    }
}

using System;
using Network.Packets;
using UnityEngine;

/// <summary>
/// The tables a player sits at, asked from the server (SearchUser) when the section is built:
/// one button per table, which joins the table as an observer. _Action runs after a tap (the
/// owner closes its dialog). Shows nothing for the player's own profile or an offline player.
/// </summary>
public class UIPlayerTables : UINode
{
    private const float ROW_HEIGHT = 64f;

    private UIStyle m_Style;
    private Action m_Action;
    private TableInfo[] m_Tables = new TableInfo[0];

    public static UIPlayerTables Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, Action _Action)
    {
        return Create(_Group, _ID, _Rect, _Player, UIRender.GetStyle("profile_game_table"), _Action);
    }

    public static UIPlayerTables Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, UIStyle _Style, Action _Action)
    {
        UIPlayerTables tables = UITools.CreateObject<UIPlayerTables>(_Group, _ID);
        tables.Create(_Rect, _Player, _Style, _Action);
        return tables;
    }

    public void Create(Rect _Rect, PlayerInfo _Player, UIStyle _Style, Action _Action)
    {
        base.Create(new Rect(_Rect.x, _Rect.y, _Rect.width, 0f));
        m_Style = _Style;
        m_Action = _Action;
        if (_Player == null || _Player.IsAccount || !_Player.Online)
            return;
        GameClient.instance.Send(new SearchUser(new PlayerInfo[] { _Player }, (TableInfo[] _Tables) =>
        {
            if (this.IsNotNULL())
                ShowTables(_Tables);
        }, (string _Error) => Print.LogError("UIPlayerTables: " + _Error)));
    }

    public TableInfo[] Tables
    {
        get { return m_Tables; }
    }

    /// <summary>
    /// One row per table; the section grows to hold them (its list moves the sections below).
    /// </summary>
    public void ShowTables(TableInfo[] _Tables)
    {
        m_Tables = _Tables ?? new TableInfo[0];
        RemoveAllNodes();
        for (int i = 0; i < m_Tables.Length; ++i)
        {
            TableInfo table = m_Tables[i];
            UIButton.Create(this, "table_" + table.ID, new Rect(0f, i * ROW_HEIGHT, RectInLCS.width, ROW_HEIGHT), table.ToString(), m_Style, () =>
            {
                TableManager.instance.Observe(table, null);
                if (m_Action != null)
                    m_Action();
            });
        }
        Rect = new Rect(Rect.x, Rect.y, Rect.width, m_Tables.Length * ROW_HEIGHT);
    }
}

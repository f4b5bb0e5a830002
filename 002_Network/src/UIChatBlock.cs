/*
 * Builds a vertical list of mute toggles for a table's chat. There are three fixed rows (all,
 * dealer, observers) and then one row per other seated player. Each toggle starts from the current
 * mute flag on the Table or player object and writes a change straight back to it, so nothing is
 * stored in the block itself.
 */
using UnityEngine;

/// <summary>
/// Who the table's chat is heard from: toggles to mute everybody, the dealer, the observers and
/// each player seated at the table. A muted sender's messages are dropped (Table.AddChatText).
/// </summary>
public class UIChatBlock : UINode
{
    private const float ROW_HEIGHT = 60f;

    private Table m_Table;

    public static UIChatBlock Create(UINode _Group, string _ID, Rect _Rect, Table _Table)
    {
        UIChatBlock block = UITools.CreateObject<UIChatBlock>(_Group, _ID);
        block.Create(_Rect, _Table);
        return block;
    }

    public void Create(Rect _Rect, Table _Table)
    {
        base.Create(_Rect);
        // The table is stored before the rows are built, because the toggle callbacks write to it.
        m_Table = _Table;

        UILinkedList rows = UILinkedList.Create(this, "rows", new Rect(0f, 0f, _Rect.width, 0f), UILinkedList.Direction.Vertical);
        AddRow(rows, "all", Language.Get("CHAT_BLOCK_ALL"), m_Table.AllMuted, (bool _Muted) => m_Table.AllMuted = _Muted);
        AddRow(rows, "dealer", Language.Get("CHAT_BLOCK_DEALER"), m_Table.DealerMuted, (bool _Muted) => m_Table.DealerMuted = _Muted);
        AddRow(rows, "observers", Language.Get("CHAT_BLOCK_OBSERVERS"), m_Table.ObserversMuted, (bool _Muted) => m_Table.ObserversMuted = _Muted);
        foreach (PlayerBase player in m_Table.Players)
        {
            // The loop variable is copied so that each toggle's callback writes to its own player
            // rather than to one shared variable.
            PlayerBase seat = player;
            // Empty seats, seats with no info, and the account's own seat get no row.
            if (seat == null || seat.Info == null || seat.Info.IsAccount)
                continue;
            // Row IDs are "player_" plus the player's ID, so each player gets a separate toggle
            // even when two players share a nick.
            AddRow(rows, "player_" + seat.Info.ID, seat.Info.Nick, seat.Muted, (bool _Muted) => seat.Muted = _Muted);
        }
    }

    private static void AddRow(UINode _Rows, string _ID, string _Label, bool _Muted, System.Action<bool> _Changed)
    {
        // Every row gets the list's full width and a fixed 60-unit height.
        UIToggle.Create(_Rows, _ID, new Rect(0f, 0f, _Rows.RectInLCS.width, ROW_HEIGHT), _Muted, _Label, UIRender.GetStyle("chat_block_toggle"), _Changed);
    }
}

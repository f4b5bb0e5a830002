/*
 * Builds one selectable players-list row for a PlayerInfo: a padded square avatar, then two
 * half-height text lines, the nick when _Flags has Nick and a comma-joined details line from
 * Details. The player is kept for the Player getter. The flags only decide what is shown when the
 * row is built, so nothing here updates the texts afterwards.
 */
using UnityEngine;

/// <summary>
/// A row of a players list: the player's avatar and, beside it, the properties _Flags asks for
/// (nick, chips, level, online state, location, status).
/// </summary>
public class UIPlayersListItem : UIObjectsListItemSelective
{
    private PlayerInfo m_Player;

    public PlayerInfo Player
    {
        get { return m_Player; }
    }

    public static UIPlayersListItem Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, string _Background, PlayerInfo.PropertyFlag _Flags)
    {
        UIPlayersListItem item = UITools.CreateObject<UIPlayersListItem>(_Group, _ID);
        item.Create(_Rect, _Player, _Background, _Flags);
        return item;
    }

    private void Create(Rect _Rect, PlayerInfo _Player, string _Background, PlayerInfo.PropertyFlag _Flags)
    {
        base.Create(_Rect, _Background);
        m_Player = _Player;

        float padding = 5f;
        // The avatar fills the row height less 5 units above and below, and the text starts 10
        // units after it. For example, a 400x60 row gives a 50x50 avatar at (5, 5) and text at x =
        // 65, 330 wide, with the nick at y = 5 and the info at y = 30, each 25 high.
        float size = RectInLCS.height - padding * 2f;
        // The Online flag is also passed to the avatar as its last argument, alongside the state
        // text that Details adds.
        UIPlayerAvatar.Create(this, "avatar", new Rect(padding, padding, size, size), _Player, (_Flags & PlayerInfo.PropertyFlag.Online) != 0);

        // Without the Nick flag the nick line is still created, empty, so the info line keeps its
        // lower position.
        string nick = (_Flags & PlayerInfo.PropertyFlag.Nick) != 0 ? _Player.Nick : string.Empty;
        UIText.Create(this, "nick", new Rect(size + padding * 3f, padding, RectInLCS.width - size - padding * 4f, size * 0.5f), nick, UIRender.GetStyle("players_list_nick"));
        UIText.Create(this, "info", new Rect(size + padding * 3f, padding + size * 0.5f, RectInLCS.width - size - padding * 4f, size * 0.5f), Details(_Player, _Flags), UIRender.GetStyle("players_list_info"));
    }

    /// <summary>
    /// The second line: every asked property but the nick, in flag order, separated by commas.
    /// </summary>
    public static string Details(PlayerInfo _Player, PlayerInfo.PropertyFlag _Flags)
    {
        // The order of parts is fixed by the checks below, not by the flag bits: chips, level,
        // online state, converted ID, location, status. Status is skipped when it is empty, but
        // the other parts are added even when empty. So Amount with Location and an empty location
        // gives "<chips>, ". No flags at all give an empty string.
        System.Collections.Generic.List<string> parts = new System.Collections.Generic.List<string>();
        if ((_Flags & PlayerInfo.PropertyFlag.Amount) != 0)
            parts.Add(Utility.ToDisplayCurrencyString(_Player.Amount, false, false, false, true));
        if ((_Flags & PlayerInfo.PropertyFlag.Level) != 0)
            parts.Add(Utility.StringFormat(Language.Get("PROFILE_LEVEL_OF_PLAYER"), _Player.Level));
        if ((_Flags & PlayerInfo.PropertyFlag.Online) != 0)
            parts.Add(PlayerInfo.StateToString(_Player.GetState()));
        if ((_Flags & PlayerInfo.PropertyFlag.Id) != 0)
            parts.Add(Utility.GetConvertedUserID(_Player.ID.ToString()));
        if ((_Flags & PlayerInfo.PropertyFlag.Location) != 0)
            parts.Add(_Player.Location);
        if ((_Flags & PlayerInfo.PropertyFlag.Status) != 0 && !string.IsNullOrEmpty(_Player.Status))
            parts.Add(_Player.Status);
        return string.Join(", ", parts.ToArray());
    }
}

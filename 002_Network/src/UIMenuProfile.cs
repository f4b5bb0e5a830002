/*
 * Builds the lobby's own-player card as a button that runs the given action on tap, with a square
 * avatar on the left and three equal text lines (nick, chips, level) to its right. Refresh copies
 * Account.instance.Info into those children. It runs once when the card is built, again on every
 * enable, and on each balance or profile event. The event handlers stay subscribed only between
 * DoEnable and DoDisable.
 */
using System;
using UnityEngine;

/// <summary>
/// The player's own card in the lobby: avatar, nick, chips and level, kept up to date with the
/// account. A tap on the card runs the owner's action (opens the profile).
/// </summary>
public class UIMenuProfile : UIButton
{
    private UIPlayerAvatar m_Avatar;
    private UIText m_Nick;
    private UIText m_Amount;
    private UIText m_Level;

    public static UIMenuProfile Create(UINode _Group, string _ID, Rect _Rect, Action _Action)
    {
        UIMenuProfile profile = UITools.CreateObject<UIMenuProfile>(_Group, _ID);
        profile.Create(_Rect, _Action);
        return profile;
    }

    public void Create(Rect _Rect, Action _Action)
    {
        Create(_Rect, null, string.Empty, null, UIStyleStateType.Normal, true, UIRender.GetStyle("main_profile_background"), _Action, KeyCode.None, UIButtonHoverModificator.AppearingEffect);

        // The avatar is a square as tall as the card, and the text takes the rest of the width
        // less a 10-unit gap. For example, a 300x90 card gives a 90x90 avatar and three 200x30
        // lines starting at x = 100, at y = 0, 30 and 60.
        float size = _Rect.height;
        float textWidth = _Rect.width - size - 10f;
        float line = _Rect.height / 3f;
        // The avatar gets the account info here at build time, and Refresh assigns Player again
        // each time so the avatar follows later account changes.
        m_Avatar = UIPlayerAvatar.Create(this, "avatar", new Rect(0f, 0f, size, size), Account.instance.Info);
        m_Nick = UIText.Create(this, "nick", new Rect(size + 10f, 0f, textWidth, line), string.Empty, UIRender.GetStyle("main_profile_nick"));
        m_Amount = UIText.Create(this, "amount", new Rect(size + 10f, line, textWidth, line), string.Empty, UIRender.GetStyle("main_profile_amount"));
        m_Level = UIText.Create(this, "level", new Rect(size + 10f, line * 2f, textWidth, line), string.Empty, UIRender.GetStyle("main_profile_level"));
        Refresh();
    }

    protected override void DoEnable()
    {
        base.DoEnable();
        // Handlers are added here and removed in DoDisable, so a hidden card ignores events, and
        // the Refresh below catches up on anything that changed while it was hidden.
        EventSink.BalanceUpdate += OnBalanceUpdate;
        EventSink.ProfileUpdate += OnProfileUpdate;
        Refresh();
    }

    protected override void DoDisable()
    {
        base.DoDisable();
        EventSink.BalanceUpdate -= OnBalanceUpdate;
        EventSink.ProfileUpdate -= OnProfileUpdate;
    }

    private void OnBalanceUpdate(BalanceUpdateEventsArgs _Args)
    {
        Refresh();
    }

    private void OnProfileUpdate(ProfileUpdateEventsArgs _Args)
    {
        Refresh();
    }

    /// <summary>
    /// Shows the account's current nick, chips and level.
    /// </summary>
    public void Refresh()
    {
        PlayerInfo info = Account.instance.Info;
        // Skips the update while there is no account info or while m_Nick is reported by IsNULL.
        // Only m_Nick is checked, because Create builds all four children together.
        if (info == null || m_Nick.IsNULL())
            return;
        m_Avatar.Player = info;
        m_Nick.Text = info.Nick;
        m_Amount.Text = Utility.ToDisplayCurrencyString(info.Amount, false, false, false, true);
        m_Level.Text = Utility.StringFormat(Language.Get("PROFILE_LEVEL_OF_PLAYER"), info.Level);
    }
}

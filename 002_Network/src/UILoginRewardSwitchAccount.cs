/*
 * Builds the content of the dialog shown when an existing game account is found. It has a title,
 * an explanation, the nick of the account from _Account, and a switch button and a stay button
 * side by side. Both buttons call _Close first. Switch then runs the optional _Switch callback.
 */
using System;
using UnityEngine;

/// <summary>
/// Content of the dialog shown when the social account signed in with already has a game
/// account: it names that account and offers to switch to it or to stay.
/// </summary>
public class UILoginRewardSwitchAccount : UINode
{
    private const float LINE_HEIGHT = 60f;
    private const float BUTTON_WIDTH = 244f;

    public static UILoginRewardSwitchAccount Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Account, Action _Close, Action _Switch)
    {
        UILoginRewardSwitchAccount node = UITools.CreateObject<UILoginRewardSwitchAccount>(_Group, _ID);
        node.Create(_Rect, _Account, _Close, _Switch);
        return node;
    }

    private void Create(Rect _Rect, PlayerInfo _Account, Action _Close, Action _Switch)
    {
        base.Create(_Rect);
        float width = _Rect.width;

        UIText.Create(this, "title", new Rect(0f, 0f, width, LINE_HEIGHT), Language.Get("LOGIN_REWARD_ACCOUNT_EXISTS_TITLE"), UIRender.GetStyle("dialog_title"));
        UIText.Create(this, "text", new Rect(20f, LINE_HEIGHT, width - 40f, _Rect.height - 4f * LINE_HEIGHT), Language.Get("LOGIN_REWARD_ACCOUNT_EXISTS_TEXT"), UIRender.GetStyle("dialog_notification_label"));
        // The nick is taken from the account passed in, so _Account must not be null.
        UIText.Create(this, "nick", new Rect(20f, _Rect.height - 3f * LINE_HEIGHT, width - 40f, LINE_HEIGHT), _Account.Nick, UIRender.GetStyle("dialog_title"));

        float y = _Rect.height - 1.5f * LINE_HEIGHT;
        // Two 244-unit slots are centred across the width. Width 600 gives x = 56, and the stay
        // button then sits at 300.
        float x = (width - 2f * BUTTON_WIDTH) * 0.5f;
        UIButton.Create(this, "switch", new Rect(x, y, BUTTON_WIDTH - 20f, LINE_HEIGHT), Language.Get("LOGIN_REWARD_SWITCH_ACCOUNT"), UIContentButton.ButtonType.Positive.ToStyle(), () =>
        {
            // _Close is required here because it is called without a check, while _Switch may be
            // null.
            _Close();
            if (_Switch != null)
                _Switch();
        }, UIButtonHoverModificator.AppearingEffect);
        UIButton.Create(this, "stay", new Rect(x + BUTTON_WIDTH, y, BUTTON_WIDTH - 20f, LINE_HEIGHT), Language.Get("GENERAL_CANCEL"), UIContentButton.ButtonType.Neutral.ToStyle(), _Close, UIButtonHoverModificator.AppearingEffect);
    }
}

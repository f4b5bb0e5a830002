/*
 * Builds the content of the dialog that offers push notifications. Its rows are placed from the
 * bottom of the given rect upward: the OK button 90 units from the bottom, the "don't show again"
 * row 180 units from the bottom, and the offer text filling the space between the title and that
 * row. Both controls write straight to the account's notification settings object. Only OK turns
 * notifications on and then hands control back through _Ok.
 */
using System;
using UnityEngine;

/// <summary>
/// Content of the dialog that asks the player to turn push notifications on: the offer, a
/// "don't show again" switch and OK, which turns them on.
/// </summary>
public class UIEnablePushNotificationsContent : UINode
{
    private const float LINE_HEIGHT = 60f;

    public static UIEnablePushNotificationsContent Create(UINode _Group, Rect _Rect, Action _Ok)
    {
        UIEnablePushNotificationsContent node = UITools.CreateObject<UIEnablePushNotificationsContent>(_Group, "enable_push_notifications");
        node.Create(_Rect, _Ok);
        return node;
    }

    private void Create(Rect _Rect, Action _Ok)
    {
        base.Create(_Rect);
        float width = _Rect.width;
        EnableNotificaitonInfo info = Account.instance.EnableNotificaitonInfo;

        UIText.Create(this, "title", new Rect(0f, 0f, width, LINE_HEIGHT), Language.Get("ENABLE_NOTIFICATIONS_TITLE"), UIRender.GetStyle("dialog_title"));
        // The text area is 60 units from the top and the full height less 240 units tall, which
        // leaves room for the title, the switch row and the button.
        UIText.Create(this, "text", new Rect(20f, LINE_HEIGHT, width - 40f, _Rect.height - 4f * LINE_HEIGHT), Language.Get("ENABLE_NOTIFICATIONS_TEXT"), UIRender.GetStyle("dialog_notification_label"));

        Rect switchRect = new Rect(20f, _Rect.height - 3f * LINE_HEIGHT, width - 40f, LINE_HEIGHT);
        UIText.Create(this, "dont_show_label", switchRect, Language.Get("ENABLE_NOTIFICATIONS_DONT_SHOW_AGAIN"), UIRender.GetStyle("settings_param_label"));
        // The toggle is 144 by 44 and sits 20 units in from the right edge, on the switch row.
        UINode toggleArea = UINode.Create(this, "dont_show", new Rect(width - 164f, switchRect.y, 144f, 44f));
        UIUtils.CreateToggle(toggleArea, toggleArea.RectInLCS, info.DontShowAgain, _Value =>
        {
            // The flag is written as soon as the switch changes, even if OK is never pressed.
            info.DontShowAgain = _Value;
            return true;
        });

        UIButton.Create(this, "ok", new Rect((width - 244f) * 0.5f, _Rect.height - 1.5f * LINE_HEIGHT, 244f, LINE_HEIGHT), Language.Get("GENERAL_OK"),
            UIContentButton.ButtonType.Positive.ToStyle(), () =>
            {
                // The player's choice is recorded before remote notifications are started, and the
                // caller's callback runs last.
                info.PlayerEnableNotifications = true;
                RemoteNotificationManager.StartRemoteNotifications();
                if (_Ok != null)
                    _Ok();
            }, UIButtonHoverModificator.AppearingEffect);
    }
}

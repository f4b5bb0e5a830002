/*
 * Lays out a general transaction message: caption, value and text rows from the top, with a
 * centred row of up to two buttons near the bottom. The short overload shows only the OK button.
 * An action button appears only when both an action and its label are given, and it closes the
 * dialog before running the action.
 */
using System;
using UnityEngine;

/// <summary>
/// Content of the general transaction dialog: a caption, the amount, a text, and an action button
/// and/or the default OK button, either of which closes the dialog.
/// </summary>
public class UIGeneralTransaction : UINode
{
    private const float LINE_HEIGHT = 60f;
    private const float BUTTON_WIDTH = 244f;

    public static UIGeneralTransaction Create(UINode _Group, Rect _Rect, string _Caption, string _Text, string _Value, string _ActionButtonText, Action _Action, Action _Close, bool _ShowDefaultCloseButton)
    {
        UIGeneralTransaction node = UITools.CreateObject<UIGeneralTransaction>(_Group, "general_transaction");
        node.Create(_Rect, _Caption, _Text, _Value, _ActionButtonText, _Action, _Close, _ShowDefaultCloseButton);
        return node;
    }

    public static UIGeneralTransaction Create(UINode _Group, Rect _Rect, string _Caption, string _Text, string _Value, Action _Close)
    {
        // No action and no action label are passed, and the default OK button is always shown.
        return Create(_Group, _Rect, _Caption, _Text, _Value, null, null, _Close, true);
    }

    private void Create(Rect _Rect, string _Caption, string _Text, string _Value, string _ActionButtonText, Action _Action, Action _Close, bool _ShowDefaultCloseButton)
    {
        base.Create(_Rect);
        float width = _Rect.width;

        UIText.Create(this, "caption", new Rect(0f, 0f, width, LINE_HEIGHT), _Caption, UIRender.GetStyle("dialog_title"));
        UIText.Create(this, "value", new Rect(0f, LINE_HEIGHT, width, LINE_HEIGHT), _Value, UIRender.GetStyle("dialog_title"));
        UIText.Create(this, "text", new Rect(20f, 2f * LINE_HEIGHT, width - 40f, _Rect.height - 4f * LINE_HEIGHT), _Text, UIRender.GetStyle("dialog_notification_label"));

        // An action without a label, or a label without an action, shows no action button.
        bool hasAction = _Action != null && !string.IsNullOrEmpty(_ActionButtonText);
        int buttons = (hasAction ? 1 : 0) + (_ShowDefaultCloseButton ? 1 : 0);
        // Buttons are centred as a group of 244-unit slots, each 224 units wide. Width 600 with
        // two buttons gives x = 56 and 300.
        float x = (width - buttons * BUTTON_WIDTH) * 0.5f;
        float y = _Rect.height - 1.5f * LINE_HEIGHT;
        if (hasAction)
        {
            UIButton.Create(this, "action", new Rect(x, y, BUTTON_WIDTH - 20f, LINE_HEIGHT), _ActionButtonText, UIContentButton.ButtonType.Positive.ToStyle(), () =>
            {
                // _Close is called here without a null check, so it must not be null when an
                // action button is shown.
                _Close();
                _Action();
            }, UIButtonHoverModificator.AppearingEffect);
            x += BUTTON_WIDTH;
        }
        if (_ShowDefaultCloseButton)
        {
            UIButton.Create(this, "ok", new Rect(x, y, BUTTON_WIDTH - 20f, LINE_HEIGHT), Language.Get("GENERAL_OK"), UIContentButton.ButtonType.Neutral.ToStyle(), _Close, UIButtonHoverModificator.AppearingEffect);
        }
    }
}

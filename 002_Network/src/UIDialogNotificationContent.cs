/*
 * Builds a notification dialog's body from top to bottom by keeping a running y offset named top.
 * Each optional part is drawn only when its argument is present and then moves top down by its
 * height plus padding. At the end the node's rect is replaced so that its height equals top. The
 * return callback is stored before layout and is called when the node is destroyed, whatever
 * button closed it.
 */
using System;
using UnityEngine;

/// <summary>
/// The body of a notification dialog (purchase, bonus, gift, achievement), stacked from the top:
/// a coloured banner with the title, the subtitle, the icon, the value (yellow when asked), the
/// text, the action button with an optional second button beside it, and an optional flag line
/// (icon and text) at the bottom. The content takes the width it is given and sets its height to
/// what it holds. _Return runs when the content goes away.
/// </summary>
public class UIDialogNotificationContent : UINode
{
    public enum BannerColor
    {
        Red,
        Green,
        Yellow,
        Magenta,
        Cyan,
        White
    }

    private const float PADDING = 16f;
    private const float BANNER_HEIGHT = 70f;
    private const float LINE_HEIGHT = 36f;
    private const float VALUE_HEIGHT = 56f;
    private const float DEFAULT_ICON_SIZE = 160f;
    private const float FLAG_ICON_SIZE = 32f;

    /// <summary>
    /// The value colour used when the caller asks for a yellow value, overriding the style's text
    /// colour.
    /// </summary>
    private static readonly Color YELLOW = new Color(1f, 0.85f, 0.2f, 1f);

    private Action m_Return = null;

    public static UIDialogNotificationContent Create(UINode _Parent, Rect _Rect, string _Title, string _Subtitle, string _Value, bool _YellowValue, string _Text,
        BannerColor _BannerColor, UIStyle _IconStyle, UISize _IconSize, string _ActionButtonText, Action _Action, bool _ActionButtonGold,
        string _SecondButtonText, Action _SecondAction, Action _Return, string _FlagText = null, UIStyle _FlagIconStyle = null)
    {
        UIDialogNotificationContent content = UITools.CreateObject<UIDialogNotificationContent>(_Parent, "notification_content");
        // The callback is set before Create, so it is in place however the content is removed.
        content.m_Return = _Return;
        content.Create(_Rect, _Title, _Subtitle, _Value, _YellowValue, _Text, _BannerColor, _IconStyle, _IconSize, _ActionButtonText, _Action, _ActionButtonGold,
            _SecondButtonText, _SecondAction, _FlagText, _FlagIconStyle);
        return content;
    }

    private void Create(Rect _Rect, string _Title, string _Subtitle, string _Value, bool _YellowValue, string _Text, BannerColor _BannerColor, UIStyle _IconStyle,
        UISize _IconSize, string _ActionButtonText, Action _Action, bool _ActionButtonGold, string _SecondButtonText, Action _SecondAction, string _FlagText, UIStyle _FlagIconStyle)
    {
        base.Create(_Rect);
        float width = _Rect.width;
        // Inner width leaves 16 units of padding on each side; for example a width of 400 gives
        // 368.
        float inner = width - 2f * PADDING;
        float top = 0f;

        Rect banner = new Rect(0f, top, width, BANNER_HEIGHT);
        // The banner style is picked by colour name, so Green uses
        // "dialog_notification_banner_green".
        UIImage.Create(this, "banner", banner, UIRender.GetStyle("dialog_notification_banner_" + _BannerColor.ToString().ToLowerInvariant()));
        UILabel.Create(this, "title", banner, _Title, UIRender.GetStyle("dialog_title"));
        // After the banner, top is 70 + 16 = 86. A subtitle moves it to 138.
        top += BANNER_HEIGHT + PADDING;

        if (!string.IsNullOrEmpty(_Subtitle))
        {
            UILabel.Create(this, "subtitle", new Rect(PADDING, top, inner, LINE_HEIGHT), _Subtitle, UIRender.GetStyle("dialog_notification_label"));
            top += LINE_HEIGHT + PADDING;
        }

        if (_IconStyle != null)
        {
            // The icon keeps to the requested size but never exceeds the default box.
            float iconWidth = Mathf.Min(_IconSize.width, Mathf.Min(DEFAULT_ICON_SIZE, inner));
            // Example: a requested 200 by 100 icon in a 368-wide inner area is drawn at 160 by 100
            // and centred across the full width.
            float iconHeight = Mathf.Min(_IconSize.height, DEFAULT_ICON_SIZE);
            UIImage.Create(this, "icon", new Rect((width - iconWidth) * 0.5f, top, iconWidth, iconHeight), _IconStyle);
            top += iconHeight + PADDING;
        }

        if (!string.IsNullOrEmpty(_Value))
        {
            UILabel value = UILabel.Create(this, "value", new Rect(PADDING, top, inner, VALUE_HEIGHT), _Value, UIRender.GetStyle("dialog_notification_value"));
            if (_YellowValue)
                value.TextColor = YELLOW;
            top += VALUE_HEIGHT + PADDING;
        }

        if (!string.IsNullOrEmpty(_Text))
            top += UITextPage.CreateText(this, new Rect(PADDING, top, inner, LINE_HEIGHT), _Text, UIRender.GetStyle("dialog_game_notification_center_text")).RectInLCS.height + PADDING;

        // CreateButtons returns 0 when there are no buttons, so top then stays where it is.
        top += CreateButtons(new Rect(PADDING, top, inner, UIContentButton.DEFAULT_AREA_HEIGHT), _ActionButtonText, _Action, _ActionButtonGold, _SecondButtonText, _SecondAction);

        if (!string.IsNullOrEmpty(_FlagText) || _FlagIconStyle != null)
        {
            float left = PADDING;
            if (_FlagIconStyle != null)
            {
                UIImage.Create(this, "flag_icon", new Rect(left, top, FLAG_ICON_SIZE, FLAG_ICON_SIZE), _FlagIconStyle);
                // With an icon, the flag text starts 32 + 8 = 40 units further right and takes the
                // remaining width up to the right padding.
                left += FLAG_ICON_SIZE + PADDING * 0.5f;
            }
            if (!string.IsNullOrEmpty(_FlagText))
                UILabel.Create(this, "flag_text", new Rect(left, top, width - PADDING - left, FLAG_ICON_SIZE), _FlagText, UIRender.GetStyle("dialog_notification_label"));
            top += FLAG_ICON_SIZE + PADDING;
        }

        // The given height is discarded: the final rect uses the full width and the height that
        // was actually used.
        RectInLCS = new Rect(0f, 0f, width, top);
    }

    /// <summary>
    /// One button is centred; with a second button both share the row. Returns the height used.
    /// </summary>
    private float CreateButtons(Rect _Row, string _ActionText, Action _Action, bool _Gold, string _SecondText, Action _SecondAction)
    {
        bool hasSecond = !string.IsNullOrEmpty(_SecondText);
        if (string.IsNullOrEmpty(_ActionText) && !hasSecond)
            return 0f;

        // Each button area is the default width, but shrinks when the row cannot fit that many
        // side by side. The pair is centred: left is offset by half the unused width.
        int count = hasSecond ? 2 : 1;
        float areaWidth = Mathf.Min(UIContentButton.DEFAULT_AREA_WIDTH, _Row.width / count);
        float left = _Row.x + (_Row.width - areaWidth * count) * 0.5f;

        // A gold action uses the sign style; otherwise the positive style is used.
        UIStyle actionStyle = UIRender.GetStyle(_Gold ? "dialog_button_sign" : "dialog_button_positive");
        UIButton.Create(this, "action_button", UIContentButton.GetButtonRect(new Rect(left, _Row.y, areaWidth, _Row.height)), _ActionText, actionStyle, _Action);
        if (hasSecond)
        {
            UIButton.Create(this, "second_button", UIContentButton.GetButtonRect(new Rect(left + areaWidth, _Row.y, areaWidth, _Row.height)), _SecondText,
                UIRender.GetStyle("dialog_button_neutral"), _SecondAction);
        }
        // The row height plus padding is reported no matter how narrow the buttons became.
        return _Row.height + PADDING;
    }

    protected override void DoDestroy()
    {
        // The caller's return callback runs only after the base teardown has finished.
        base.DoDestroy();
        if (m_Return != null)
            m_Return();
    }
}

using System;
using UnityEngine;

/// <summary>
/// A text dialog page: an optional title, the message, and a centred row of buttons, stacked
/// from the top with PADDING around and between them. The page takes the width it is given and
/// sets its height to what it holds, so the window around it can fit it. Each button runs its
/// own delegate and then the page's close action.
/// </summary>
public class UITextPage : UINode
{
    public const float PADDING = 20f;
    public const float TITLE_HEIGHT = 50f;
    public const float MIN_TEXT_HEIGHT = 40f;

    public static UITextPage Create(UINode _Parent, string _ID, Rect _Rect, UIContentStyle _Style, string _Title, string _Text, UIContentButton[] _Buttons = null, Action _Close = null)
    {
        UITextPage page = UITools.CreateObject<UITextPage>(_Parent, _ID);
        page.Create(_Rect, _Title, _Text, _Buttons, _Close);
        return page;
    }

    private void Create(Rect _Rect, string _Title, string _Text, UIContentButton[] _Buttons, Action _Close)
    {
        base.Create(_Rect);
        float width = _Rect.width - 2f * PADDING;
        float top = PADDING;

        if (!string.IsNullOrEmpty(_Title))
        {
            UILabel.Create(this, "title", new Rect(PADDING, top, width, TITLE_HEIGHT), _Title, UIRender.GetStyle("dialog_title"));
            top += TITLE_HEIGHT + PADDING;
        }

        if (!string.IsNullOrEmpty(_Text))
            top += CreateText(this, new Rect(PADDING, top, width, MIN_TEXT_HEIGHT), _Text, UIRender.GetStyle("dialog_text")).RectInLCS.height + PADDING;

        if (_Buttons != null && _Buttons.Length > 0)
        {
            top += CreateButtons(new Rect(PADDING, top, width, UIContentButton.DEFAULT_AREA_HEIGHT), _Buttons, _Close) + PADDING;
        }

        RectInLCS = new Rect(0f, 0f, _Rect.width, top);
    }

    /// <summary>
    /// The label "text" at _Rect, made as high as _Text needs in _Style but never lower than _Rect.
    /// </summary>
    public static UILabel CreateText(UINode _Parent, Rect _Rect, string _Text, UIStyle _Style)
    {
        if (_Style != null)
            _Rect.height = Mathf.Max(_Rect.height, _Style.CalcHeight(_Text, _Rect.width));
        return UILabel.Create(_Parent, "text", _Rect, _Text, _Style);
    }

    /// <summary>
    /// Lays the buttons out left to right in areas of DEFAULT_AREA_WIDTH, narrowed evenly when
    /// the row would not fit, and centres the row. Returns the row height.
    /// </summary>
    private float CreateButtons(Rect _Row, UIContentButton[] _Buttons, Action _Close)
    {
        float areaWidth = Mathf.Min(UIContentButton.DEFAULT_AREA_WIDTH, _Row.width / _Buttons.Length);
        float left = _Row.x + (_Row.width - areaWidth * _Buttons.Length) * 0.5f;
        for (int index = 0; index < _Buttons.Length; ++index)
        {
            UIContentButton button = _Buttons[index];
            Rect area = new Rect(left + index * areaWidth, _Row.y, areaWidth, _Row.height);
            Action action = () =>
            {
                if (button.Delegate != null)
                    button.Delegate();
                if (_Close != null)
                    _Close();
            };
            UIButton.Create(this, "button_" + index, UIContentButton.GetButtonRect(area), button.Text, button.Type.ToStyle(), action);
        }
        return _Row.height;
    }
}

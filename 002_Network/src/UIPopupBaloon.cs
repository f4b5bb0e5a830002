using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A small balloon of buttons that pops up above a point of the screen (a context menu). A tap on
/// a button closes the balloon, then runs the button's action; a tap outside only closes it.
/// </summary>
public class UIPopupBaloon : UINode
{
    private const float BUTTON_WIDTH = 180f;
    private const float BUTTON_HEIGHT = 60f;

    public static string ID
    {
        get { return "UIPopupBaloon"; }
    }

    /// <summary>
    /// Opens the balloon with its bottom centre at _Pivot (screen coordinates), kept on screen.
    /// </summary>
    public static UIDialogModal Instantiate(Vector2 _Pivot, List<PopupButton> _Buttons)
    {
        UIDialogModal dialog = null;
        float width = BUTTON_WIDTH * _Buttons.Count;
        Rect rect = new Rect(Mathf.Clamp(_Pivot.x - width * 0.5f, 0f, Mathf.Max(0f, UICamera.width - width)), Mathf.Max(0f, _Pivot.y - BUTTON_HEIGHT), width, BUTTON_HEIGHT);
        dialog = UIDialogModal.Instantiate(ID, rect, (Rect _Rect) =>
        {
            UIPopupBaloon baloon = UITools.CreateObject<UIPopupBaloon>(null, "baloon");
            baloon.Create(_Rect, _Buttons, () =>
            {
                if (dialog.IsNotNULL())
                    dialog.Remove(false);
            });
            return baloon;
        }, UIDialogModal.PropertyFlag.CanClose);
        return dialog;
    }

    private void Create(Rect _Rect, List<PopupButton> _Buttons, System.Action _Close)
    {
        base.Create(_Rect);
        UIImage.Create(this, "background", new Rect(0f, 0f, RectInLCS.width, RectInLCS.height), UIRender.GetStyle("popup_baloon_background"));
        for (int i = 0; i < _Buttons.Count; ++i)
        {
            PopupButton button = _Buttons[i];
            UIButton.Create(this, "button_" + i, new Rect(i * BUTTON_WIDTH, 0f, BUTTON_WIDTH, BUTTON_HEIGHT), button.Caption, UIRender.GetStyle("popup_baloon_button"), () =>
            {
                _Close();
                if (button.Action != null)
                    button.Action();
            });
        }
    }
}

using System;
using UnityEngine;

/// <summary>
/// A dialog offering one store tier: the tier the selector picks from the request's list, with
/// the caller's buttons; the positive one buys it.
/// </summary>
public static class UIDialogStoreItem
{
    public static UIDialogModal Instantiate(string _ID, string _Title, UIContentButton[] _Buttons, StoreItem.Select _Select, PaymentManager.ItemRequestDesc _Request, bool _CanClose)
    {
        UIDialogModal dialog = null;
        Action close = () =>
        {
            if (dialog.IsNotNULL())
                dialog.Remove();
        };

        dialog = UIDialogModal.Instantiate(_ID, new UISize(UIContentButton.DEFAULT_AREA_WIDTH * Mathf.Max(2, _Buttons.Length) + 40f, 480f), (Rect _DialogRect) =>
        {
            return UIWindowFrame.Create(null, "window_store_item", _DialogRect, (UINode _Frame, Rect _FrameRect) =>
            {
                return UIStoreItem.Create(_Frame, "store_item", _FrameRect, _Buttons, _Title, close, _Select, _Request).Rect;
            }, _CanClose ? close : null);
        }, _CanClose);
        return dialog;
    }
}

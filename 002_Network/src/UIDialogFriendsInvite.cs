/*
 * Opens a 909x497 modal whose window frame holds a UIFriendsInvite panel, and returns the dialog
 * to the caller. The dialog's ID is UIFriendsInvite.ID, and the close action given to the frame
 * removes the dialog once the variable has been assigned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIDialogFriendsInvite
{
    #region Public Methods

    public static UIDialogModal Instantiate()
    {
        UIDialogModal dialog = null;
        Action close = () =>
        {
            if (dialog.IsNotNULL())
            {
                dialog.Remove();
            }
        };
        dialog = UIDialogModal.Instantiate(UIFriendsInvite.ID, new UISize(909f, 497f), (_DialogRect) =>
        {
            return UIWindowFrame.Create(null, "window", _DialogRect,(_Frame, _FrameRect) =>
            {
                UIFriendsInvite content = UIFriendsInvite.Create(_Frame, "avatar", _FrameRect);
                return content.Rect;
            },
            close);
        });
        return dialog;
    }
    #endregion
}

/*
 * Opens the language list in a modal whose window frame holds a UILanguageList. The list receives
 * the same close action as the frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIDialogLanguageList
{
    #region Public Methods

    public static void Instantiate()
    {
        UIDialogModal dialog = null;
        Action close = () =>
        {
            if (dialog.IsNotNULL())
            {
                dialog.Remove();
            }
        };

        // HD builds use a fixed 900x600 dialog. Otherwise the dialog fills the viewport less 60 on
        // each axis, so a 1280x720 viewport gives 1220x660.
        dialog = UIDialogModal.Instantiate(UILanguageList.ID, AppConfig.IS_HD ? new UISize(900f, 600f) : new UISize(UICamera.viewPort.width - 60, UICamera.viewPort.height - 60), (_DialogRect) =>
        {
            return UIWindowFrame.Create(null, "window",
                                        _DialogRect,
                                        (_Frame, _FrameRect) =>
                                        {
                                            UILanguageList content = UILanguageList.Create(_Frame, "list", _FrameRect, close);
                           return content.Rect;
                                        }, close);
        });
    }
    #endregion
}

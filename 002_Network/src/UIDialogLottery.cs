/*
 * Loads the lottery skin from Resources, opens a modal lottery window that uses it, and releases
 * the skin when the dialog is removed.
 */
using System;
using UnityEngine;

public class UIDialogLottery
{
    #region Public Methods
    public static void Instantiate(LotteryDesc _Lottery)
    {
        // HD builds take three quarters of the standard size; for example, a standard 1000x700
        // becomes 750x525.
        Vector2 dialogSize = UIFancyWindow.StandardSize;
        if(AppConfig.IS_HD)
        {
            dialogSize *= 0.75f;
        }
        UIDialogModal dialog = null;
        Action close = () =>
        {
            if (dialog.IsNotNULL())
            {
                dialog.Remove();
            }
        };
        // Unused assets are released before the skin is loaded.
        Resources.UnloadUnusedAssets();
        UILottery.UISettings settings = new UILottery.UISettings();
        settings.Skin = (UISkin)Resources.Load("Skins/Lottery", typeof(UISkin));
        // A missing skin is logged but does not stop the dialog; validation runs only on a skin
        // that loaded.
        if(settings.Skin == null)
        {
            Print.LogError("Cant load skin for lottery");
        }
        if (settings.Skin != null)
        {
            UIRender.ValidateSkin(settings.Skin);
        }
        dialog = UIDialogModal.Instantiate("LotteriDialog", new UISize(dialogSize.x, dialogSize.y), (_DialogRect) =>
            {
                // The pivot starts at half the dialog's width on x, so an 800-wide dialog gives
                // 400. It is passed to the lottery content and returned as the dialog's root node.
                UINode dialogPivot = UINode.Create(null, "dialog_pivot", new Rect(0.5f * _DialogRect.width, 0f, _DialogRect.width, _DialogRect.height));
                UIWindowFrame.Create(dialogPivot, "window",
                                     dialogPivot.RectInLCS, (_Frame, _FrameRect) =>
                                     {
                                         UILottery content = UILottery.Instantiate(_Frame, "Lottery", _FrameRect, _Lottery, settings, close, dialogPivot);
                         return content.Rect;
                                     }, close, new RectOffset(0, 0, 0, 0), UIRender.GetStyle("fancy_dialog_bg"), true, UIRender.GetStyle("fancy_dialog_bg_pattern"));
                return dialogPivot;
            });
        // On removal, the skin reference and the settings are cleared before unused assets are
        // unloaded, so they no longer hold the skin when the unload runs.
        dialog.OnRemove += (_Node) =>
        {
            settings.Skin = null;
            settings = null;
            Resources.UnloadUnusedAssets();
        };
    }
    #endregion
}

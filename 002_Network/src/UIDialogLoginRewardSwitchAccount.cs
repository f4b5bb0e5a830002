/*
 * Logs a statistic for the social login reward dialog and then opens a 724x450 modal. The modal
 * holds a UILoginRewardSwitchAccount panel for the given player info, and the method returns it.
 */
using System;
using UnityEngine;

public class UIDialogLoginRewardSwitchAccount
{
    #region Properties
    public static string ID { get { return "UIDialogLoginRewardSwitchAccount"; } }
    #endregion

    #region Public Methods

    public static UIDialogModal Instantiate(PlayerInfo _SwithAccount, Action _OnSwitchAction)
    {
        UIDialogModal dialog = null;
        Action closeAction = () =>
        {
            if (dialog.IsNotNULL())
            {
                dialog.Remove();
            }
        };
        StatisticManager.LogSocialLoginRewardDialogExistsShown();

        // The dialog ID is UIDialogSocialLoginReward.ID. The frame gets a null close action and
        // the dialog_login_reward_bg style. Only the panel receives closeAction, together with the
        // switch callback.
        dialog = UIDialogModal.Instantiate(UIDialogSocialLoginReward.ID, new UISize(724f, 450f),(_DialogRect) =>
        {
            return UIWindowFrame.Create(null, "window_frame", _DialogRect,
                                        (_Frame, _FrameRect) =>
                                        {
                                            UILoginRewardSwitchAccount content = UILoginRewardSwitchAccount.Create(_Frame, "login_reward_switch_account_content", _FrameRect, _SwithAccount, closeAction, _OnSwitchAction);
                           return content.Rect;
                                        }, null, UIRender.GetStyle("dialog_login_reward_bg"), false, false);
        }, false);
        return dialog;
    }
    #endregion
}

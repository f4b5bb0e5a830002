/*
 * Asks the server how large the social-login bonus is and, if it is positive, shows a modal reward
 * dialog. Instantiate shows a processing indicator and stores a callback in a static field. It
 * then sends a SeeFacebookRegBonus packet carrying that callback and a second callback, and both
 * take the indicator down. When a positive bonus arrives, the reward is marked shown and a framed
 * dialog with the reward content is built. Statistics then record whether the player clicked login
 * or closed the dialog.
 */
using UnityEngine;
using System;

public class UIDialogSocialLoginReward
{
    /// <summary>
    /// Handler passed to the packet; every Instantiate call overwrites it, so the field holds only
    /// the latest one.
    /// </summary>
    static Action<long> OnRecieveBonusSize;

    public static string ID
    {
        get { return "UIDialogSocialLoginReward"; }
    }

    public static void Instantiate()
    {
        UIProcessing.Instantiate();

        OnRecieveBonusSize = (bonus) =>
            {
                UIProcessing.DestroyInstance();

                // A zero or negative bonus only removes the indicator: no dialog is built and the
                // reward is not marked shown.
                if (bonus <= 0)
                {
                    return;
                }

                // Declared before the closures so closeAction can capture it; the IsNotNULL check
                // covers a close before assignment or after removal.
                UIDialogModal dialog = null;
                bool loginClicked = false;
                Account.instance.SocialLoginRewardInfo.Shown();

                Action closeAction = () =>
                        {
                            if (dialog.IsNotNULL())
                            {
                                dialog.Remove();
                            }
                        };

                Action loginClickedAction = () =>
                        {
                            StatisticManager.LogSocialLoginRewardLoginClicked();
                            loginClicked = true;
                            closeAction();
                        };

                dialog = UIDialogModal.Instantiate(ID, Account.instance.DialogHolder, new UISize(724, 450), (rect) =>
                {
                    return UIWindowFrame.Create(null, "window_frame", rect,
                           (frame, content_rect) =>
                        {
                            UISocialLoginRewardContent content = UISocialLoginRewardContent.Create(frame, "social_login_reward_content", content_rect, loginClickedAction, bonus);
                            return content.Rect;
                        }, closeAction, UIRender.GetStyle("dialog_login_reward_bg"));
                }, true);

                // loginClicked is set before closeAction removes the dialog, so a close is logged
                // only when the login button was not the cause.
                dialog.OnRemove += (x) =>
                        {
                            if (!loginClicked)
                                StatisticManager.LogSocialLoginRewardCloseClicked();
                        };
            };
        GameClient.instance.Send(new Network.Packets.SeeFacebookRegBonus(OnRecieveBonusSize, ()=>UIProcessing.DestroyInstance()));
    }
}

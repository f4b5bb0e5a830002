/*
 * Fetches the social friends who lack the app from the given provider and, on success, shows a
 * modal list. The player picks friends from it, and they are invited together with a redeem value.
 * A processing indicator covers both the fetch and the later invite request, and each promise's
 * OnResolved handler removes it. A failed or cancelled fetch shows a localized error dialog and
 * logs a statistic, but the USER_CANCELLED_LOGIN failure code is only logged. The list dialog is
 * closed before the invite request starts, so the indicator and any error dialog appear on their
 * own.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIDialogFriendListInvite
{
    #region Properties
    public static string ID { get { return "UIDialogFriendListInvite"; } }

    #endregion

    #region Public Methods
    public static void Instantiate(string _Redeem, FriendListProviderSocialManager _FriendProvider)
    {
        // A null provider ends the call with no dialog, no processing indicator and no log entry.
        if (_FriendProvider == null)
        {
            return;
        }
        // Shown before the request starts; the OnResolved handler below takes it down again.
        UIProcessing.Instantiate();
        var promiseGetFriends = _FriendProvider.GetFriendsWithoutApp();
        promiseGetFriends.OnResolved(() =>
        {
            UIProcessing.DestroyInstance();
        });
        promiseGetFriends.OnFail(
           (string s) =>
            {
                // A USER_CANCELLED_LOGIN failure shows no dialog but still reaches the statistic
                // log below. A null message falls back to the localized ERROR_GET_SOCIAL_FRIENDS
                // text, with the social network's name formatted into it.
                if(s != "USER_CANCELLED_LOGIN")
                    UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), s ?? string.Format(Language.Get("ERROR_GET_SOCIAL_FRIENDS"), SocialManager.Instance.SocialName), true, UIDialog.BehaviourType.HideIfHidden);
                StatisticManager.LogErrorMessage("ERROR_GET_SOCIAL_FRIENDS");
            });
        promiseGetFriends.OnCancel(() =>
        {
            // A cancellation carries no message of its own, so it always gets the generic
            // formatted text.
            UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), string.Format(Language.Get("ERROR_GET_SOCIAL_FRIENDS"), SocialManager.Instance.SocialName), true, UIDialog.BehaviourType.HideIfHidden);
            StatisticManager.LogErrorMessage("ERROR_GET_SOCIAL_FRIENDS");
        });
        promiseGetFriends.OnSuccess((List<SocialFriend> _FriendList) =>
        {
            // Declared before the lambda so close can capture it. It stays null until
            // UIDialogModal.Instantiate returns, and close does nothing until then.
            UIDialogModal dialog = null;
            Action close = () =>
            {
                if(dialog.IsNotNULL())
                {
                    dialog.Remove();
                }
            };
            // This is an 840x600 modal whose window frame holds the friend list. close is also
            // given to the frame as its close handler.
            dialog = UIDialogModal.Instantiate(UIDialogFriendListInvite.ID, new UISize(840f, 600f),
                                               (_DialogRect) =>
                                               {
                                                   return UIWindowFrame.Create(null, "window_invite",
                                                                               _DialogRect,
                                                                               (_Frame, _FrameRect) =>
                                                                               {
                                                                                   // The provider's InviteLimit is passed to the list
                                                                                   // after the selection callback.
                                                                                   UIFriendListInvite content = UIFriendListInvite.Create(_Frame, "frame_invite", _FrameRect, _FriendList, (List<SocialFriend> _SelectedFriends) =>
                                                                                       {
                                                                                           Print.Log("UIDialogFriendListInvite fiends selected " + _SelectedFriends.Count);
                                                                                           // The list dialog is removed first, so the invite
                                                                                           // request runs with only the processing indicator on
                                                                                           // screen.
                                                                                           close();
                                                                                           UIProcessing.Instantiate();
                                                                                           // Sends the chosen friends together with the _Redeem
                                                                                           // value that Instantiate received.
                                                                                           var promiseInvited = _FriendProvider.InviteFriends(_Redeem, _SelectedFriends);
                                                                                           promiseInvited.OnResolved(() =>
                                                                                           {
                                                                                               UIProcessing.DestroyInstance();
                                                                                           });
                                                                                           (promiseInvited as Promises.Promise<string>).OnFail((string s) =>
                                                                                               {
                                                                                                   // The failure handler is attached through a cast to
                                                                                                   // Promises.Promise<string> so that it receives the
                                                                                                   // message string. Cancelled logins again skip the
                                                                                                   // dialog but are still logged, and a null message
                                                                                                   // falls back to ERROR_CANT_LOGIN_TO_FACEBOOK.
                                                                                                   if (s != "USER_CANCELLED_LOGIN")
                                                                                                       UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), s ?? Language.Get("ERROR_CANT_LOGIN_TO_FACEBOOK"), true, UIDialog.BehaviourType.HideIfHidden);
                                                                                                   StatisticManager.LogErrorMessage("ERROR_CANT_LOGIN_TO_FACEBOOK");
                                                                                               });
                                                                                       }, _FriendProvider.InviteLimit);
                                                                                   // The content's Rect is returned to the frame that
                                                                                   // asked for it.
                                                                                   return content.Rect;
                                                                               },
                                                                               close);
                                               },
                                                true, null, UIPriority.Dialog);
        });
    }
    #endregion
}

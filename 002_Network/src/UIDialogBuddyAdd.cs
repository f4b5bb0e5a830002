/*
 * Shows a modal buddy card that asks to add the given player as a friend. Pressing the positive
 * button shows the processing overlay and sends an AddBuddy packet. Each of the packet's three
 * callbacks removes the overlay first. Success then shows a confirmation text dialog. An error
 * shows the server's message and logs an error statistic. The third callback only removes the
 * overlay.
 */
using System;
using UnityEngine;

public class UIDialogBuddyAdd
{
	public static string ID
	{
		get
		{
			return "UIDialogBuddyAdd";
		}
	}

	public static UIDialogModal Instantiate(PlayerInfo _Friend)
	{
		UIDialogModal dialog = null;
		Action close = delegate
		{
			if (dialog.IsNotNULL())
			{
				dialog.Remove();
			}
		};
		// The dialog is keyed by the fixed ID, one name for any friend.
		dialog = UIDialogModal.Instantiate(ID, new UISize(740f, 100f), delegate(Rect _DialogRect)
		{
			return UIWindowFrame.Create(null, "window_buddy", _DialogRect, delegate(UINode _Frame, Rect _FrameRect)
			{
				UIBuddy buddy = UIBuddy.Create(_Frame, "frame_buddy", _FrameRect, _Friend, Utility.StringFormat(Language.Get("FRIENDS_DIALOG_ADD_TEXT"), _Friend.Nick), Language.Get("FRIENDS_DIALOG_ADD_BUTTON"), delegate
				{
					UIProcessing.Instantiate();
					GameClient.instance.Send(new Network.Packets.AddBuddy(_Friend.ID, delegate
					{
						UIProcessing.DestroyInstance();
						UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("REQUEST_SUCCESS_DIALOG_TITLE"), Language.Get("PACKET_CODE_ADD_BUDDY_1"), true, UIDialog.BehaviourType.HideIfHidden, true);
					}, delegate(string _Error)
					{
						UIProcessing.DestroyInstance();
						UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("REQUEST_FAILURE_DIALOG_TITLE"), _Error, true, UIDialog.BehaviourType.HideIfHidden, false);
						// Logged after the error dialog is queued, so the statistic is recorded
						// even while the dialog is shown.
						StatisticManager.LogErrorMessage("ERROR_ADD_FRIEND");
					}, delegate
					{
						UIProcessing.DestroyInstance();
					}));
				}, close, UIContentButton.ButtonType.Positive);
				return buddy.Rect;
			}, close);
		}, true, null, UIPriority.Dialog, UIDialog.BehaviourType.HideIfHidden);
		return dialog;
	}
}

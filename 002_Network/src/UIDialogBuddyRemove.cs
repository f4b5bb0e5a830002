/*
 * Same modal buddy card as the add flow, but with remove text and a negative-styled button that
 * sends a RemoveBuddy packet. Each outcome clears the processing overlay. Only success does more:
 * it asks the friend manager to reload the friend list, passing true, so lists built from it can
 * pick up the removal.
 */
using System;
using UnityEngine;

public class UIDialogBuddyRemove
{
	public static string ID
	{
		get
		{
			return "UIDialogBuddyRemove";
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
		dialog = UIDialogModal.Instantiate(ID, new UISize(740f, 100f), delegate(Rect _DialogRect)
		{
			return UIWindowFrame.Create(null, "window_buddy", _DialogRect, delegate(UINode _Frame, Rect _FrameRect)
			{
				UIBuddy buddy = UIBuddy.Create(_Frame, "frame_buddy", _FrameRect, _Friend, Utility.StringFormat(Language.Get("FRIENDS_DIALOG_REMOVE_TEXT"), _Friend.Nick), Language.Get("FRIENDS_DIALOG_REMOVE_BUTTON"), delegate
				{
					UIProcessing.Instantiate();
					GameClient.instance.Send(new Network.Packets.RemoveBuddy(_Friend.ID, delegate
					{
						UIProcessing.DestroyInstance();
						FriendManager.instance.RefreshFriends(true);
					}, delegate(string _Error)
					{
						UIProcessing.DestroyInstance();
					}, delegate
					{
						UIProcessing.DestroyInstance();
					}));
				}, close, UIContentButton.ButtonType.Negative);
				return buddy.Rect;
			}, close);
		}, true, null, UIPriority.Dialog, UIDialog.BehaviourType.HideIfHidden);
		return dialog;
	}
}

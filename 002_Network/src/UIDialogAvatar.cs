/*
 * Opens a 900x580 modal holding the default-avatar picker; the picker and the window frame both
 * receive the same action, which removes the modal.
 */
using System;
using UnityEngine;

public class UIDialogAvatar
{
	public static void Instantiate()
	{
		UIDialogModal dialog = null;
		Action actionClose = delegate
		{
			if (dialog.IsNotNULL())
			{
				dialog.Remove();
			}
		};
		dialog = UIDialogModal.Instantiate(UIDefaultAvatar.ID, new UISize(900f, 580f), delegate(Rect _DialogRect)
		{
			return UIWindowFrame.Create(null, "window", _DialogRect, delegate(UINode _Frame, Rect _FrameRect)
			{
				UIDefaultAvatar avatar = UIDefaultAvatar.Create(_Frame, "avatar", _FrameRect, actionClose);
				return avatar.Rect;
			}, actionClose);
		}, true, null, UIPriority.Dialog, UIDialog.BehaviourType.HideIfHidden);
	}
}

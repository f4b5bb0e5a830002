/*
 * Opens the chat-block modal for a table: an 890×630 window frame whose content is a UIChatBlock,
 * with the frame's close callback removing the modal. The close delegate captures dialog before it
 * is assigned, hence its null check.
 */
using UnityEngine;

public class UIDialogChatBlock
{
	public static string ID
	{
		get
		{
			return "UIChatBlock";
		}
	}
	
	#region INSTANTIATE

	public static UIDialogModal Instantiate(Table _Table)
	{
		UIDialogModal dialog = null;
		System.Action close = delegate() {
			if(dialog.IsNotNULL())
				dialog.Remove();
		};
		dialog = UIDialogModal.Instantiate(
			ID,
			_Table,
			new UISize(890, 630),
			delegate(Rect _DialogRect) {
				return UIWindowFrame.Create(null, "window_chatBlock", _DialogRect, delegate(UINode _Frame, Rect _FrameRect) {
					UIChatBlock content = UIChatBlock.Create(_Frame, "chatBlock_content", _FrameRect, _Table);
					return content.Rect;
				}, close);
			},
			true,
			null,
			UIPriority.Dialog,
            null,
			UIDialog.BehaviourType.HideIfHidden);
		
		return dialog;
	}
	#endregion // INSTANTIATE

}

/// <summary>
/// Opens a 720×480 modal for starting a thread, hosting a UICreateThread that gets the caller's
/// player action and the close delegate, which removes the modal once assigned; the frame's close
/// button uses the same delegate.
/// </summary>
public class UIDialogCreateThread
{
	#region INSTANTIATE
	
	public static void Instantiate(System.Action<PlayerInfo> _Action)
	{
		UIDialogModal dialog = null;
		System.Action close = delegate() {
			if (dialog.IsNotNULL())
				dialog.Remove();
		};
		
		dialog = UIDialogModal.Instantiate(
			UICreateThread.ID,
			new UISize(720, 480),
			delegate(UnityEngine.Rect _DialogRect) {
				return UIWindowFrame.Create(null, "window", _DialogRect, delegate(UINode _Frame, UnityEngine.Rect _FrameRect) {
					UICreateThread content = UICreateThread.Create(_Frame, "avatar", _FrameRect, _Action, close);
					return content.Rect;
					
				}, close);
			},
			true,
			null,
			UIPriority.Dialog,
			UIDialog.BehaviourType.HideIfHidden);
	}
	#endregion
}

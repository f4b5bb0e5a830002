/// <summary>
/// Opens the daily quests modal sized to the viewport minus DIALOG_PADDING in each dimension, so a
/// 1024×768 viewport gives 974×718, with UIDailyQuests as content and given the close delegate that
/// removes the modal.
/// </summary>
public class UIDialogDailyQuests
{
	private const float DIALOG_PADDING = 50.0f;

	public static string ID
	{
		get
		{
			return "UIDialogDailyQuests";
		}
	}
	
	#region INSTANTIATE
	
	public static void Instantiate()
	{
		UIDialogModal dialog = null;
		System.Action close = delegate() {
			if (dialog.IsNotNULL())
				dialog.Remove();
		};
		
		dialog = UIDialogModal.Instantiate(
			ID,
			new UISize(UICamera.viewPort.width - DIALOG_PADDING, UICamera.viewPort.height - DIALOG_PADDING),
			delegate(UnityEngine.Rect _DialogRect) {
				return UIDailyQuests.Create(null, "content", _DialogRect, close);
			},
			true,
			null,
			UIPriority.Dialog,
			UIDialog.BehaviourType.HideIfHidden);
	}

	#endregion //INSTANTIATE
	
}

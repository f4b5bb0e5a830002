/// <summary>
/// Shows the enable-push-notifications prompt in the account's dialog holder and records statistics
/// about it. Before building the modal it marks the prompt as shown in the account's notification
/// info, and logs the show event after. The OK action sets okClicked, logs an OK click and closes
/// the modal. The OnRemove handler logs a close click, with the don't-show-again flag, only when OK
/// was not pressed, so a removal after OK logs nothing more.
/// </summary>
public class UIDialogEnablePushNotifications
{
	
	public static string ID
	{
		get
		{
			return "UIDialogEnablePushNotifications";
		}
	}
	
	#region INSTANTIATE

	public static UIDialogModal Instantiate()
	{
		UIDialogModal dialog = null;
		bool okClicked = false;

		System.Action closeClicked = delegate() 
		{
			if (dialog.IsNotNULL())
				dialog.Remove();
		};

		System.Action okClickedAction = delegate()
		{
			okClicked = true;
			StatisticManager.LogDialogEnableNotificationsOkClicked();
			closeClicked.Invoke();
		};

		Account.instance.EnableNotificaitonInfo.DialogShown();

		dialog = UIDialogModal.Instantiate(
			ID,
			Account.instance.DialogHolder,
			new UISize(724, 450),
			delegate(UnityEngine.Rect _DialogRect) {
				return UIWindowFrame.Create(
					null,
					"Window_EnableNotificationsDialog",
					_DialogRect,
					delegate(UINode _Frame, UnityEngine.Rect _FrameRect) {
						UIEnablePushNotificationsContent content = UIEnablePushNotificationsContent.Create(
							_Frame,
							_FrameRect,
							okClickedAction);
						return content.Rect;
					},
					closeClicked);
			},
			true,
			null,
			UIPriority.Dialog,
            null,
			UIDialog.BehaviourType.HideIfHidden);

		StatisticManager.LogDialogEnableNotificationsShown();

		dialog.OnRemove += delegate(UINode obj) {
			if(!okClicked)
				StatisticManager.LogDialogEnableNotificationsCloseClicked(Account.instance.EnableNotificaitonInfo.DontShowAgain);
		};

		return dialog;
	}

	#endregion //INSTANTIATE
}

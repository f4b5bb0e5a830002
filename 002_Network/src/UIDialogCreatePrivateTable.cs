/// <summary>
/// Opens the private-table creation modal for a table's info, hosting a UICreatePrivateTable in a
/// window frame. Successful creation first removes the modal and then calls _Success if one was
/// given; the frame's close button only removes the modal.
/// </summary>
public class UIDialogCreatePrivateTable
{
	public static string ID
	{
		get
		{
			return "UIDialogCreatePrivateTable";
		}
	}

	#region INSTANTIATE

	public static void Instantiate(TableInfo _Table, System.Action _Success)
	{
		UIDialogModal dialog = null;
		System.Action close = delegate() {
			if (dialog.IsNotNULL())
				dialog.Remove();
		};

		dialog = UIDialogModal.Instantiate(
			ID,
			delegate(UnityEngine.Rect _DialogRect) {
				return UIWindowFrame.Create(null, "window_create_private_table", _DialogRect, delegate(UINode _Frame, UnityEngine.Rect _FrameRect) {
					return UICreatePrivateTable.Create(_Frame, "create_private_table", _FrameRect, _Table, delegate(){
						close();
						if (_Success != null)
							_Success();
					}).Rect;
					
				}, close);
			},
			true,
			UIDialog.BehaviourType.HideIfHidden);
	}

	#endregion //INSTANTIATE

}

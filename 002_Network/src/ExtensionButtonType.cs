/// <summary>
/// Maps a dialog content button's type to its skin style.
/// </summary>
public static class ExtensionButtonType
{
	/// <summary>
	/// Neutral, Positive and Negative give the styles dialog_button_neutral, dialog_button_positive
	/// and dialog_button_negative.
	/// </summary>
	public static UIStyle ToStyle(this UIContentButton.ButtonType _Type)
	{
		return UIRender.GetStyle("dialog_button_" + _Type.ToString().ToLowerInvariant());
	}
}

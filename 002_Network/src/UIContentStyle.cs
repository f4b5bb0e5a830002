/// <summary>
/// Where a server event view is shown: in a dialog, a modal notification or a list row. Modal and
/// MODAL are the same value under the two spellings the callers use.
/// </summary>
public enum UIContentStyle
{
	Dialog,
	Modal,
	MODAL = Modal,
	List
}

/// <summary>
/// Where a server event view is shown: in a modal dialog or a list row. Dialog, Modal and MODAL are
/// the same value under the spellings the callers use (EventManager asks for Modal views, the event
/// classes test for Dialog or MODAL).
/// </summary>
public enum UIContentStyle
{
	Modal,
	Dialog = Modal,
	MODAL = Modal,
	List
}

/*
 * Carries a title and message sent by the server, with a warning flag. It shows them either as a
 * 700 by 100 modal dialog with an OK button or as a text page in the events list. Building either
 * view first triggers deletion on the server through the base class.
 */
using System;

public class ServerMessageEventArgs : ServerEventArgs
{
	public ServerMessageEventArgs() {}
    public ServerMessageEventArgs(bool _Offline, string _Title, string _Message, bool _Warning) : base(_Offline) 
	{
		Message = _Message;
		Title = _Title;
        Warning = _Warning;
	}

	/* PROPERTIES *************************************************************/
	public string Title { get; set; }
	public string Message { get; set; }
	public bool Warning { get; set; }
	[System.Xml.Serialization.XmlIgnore]
    public override ServerEventType Type { get { return ServerEventType.NotLoggable; } }

	/* METHODS ****************************************************************/
	public override UINode CreateView(UINode _Group, UnityEngine.Rect _Rect, UIContentStyle _Style)
    {
        DeleteEvent(null);
		if (_Style == UIContentStyle.MODAL)
		{ 
			UIDialogModal dialog = null;
			System.Action close = () =>
			{
				if (dialog.IsNotNULL()) {dialog.Remove();}
			};
			// The dialog is placed in the account's dialog holder. Both the text page and the
			// window frame receive the same close action, which removes the dialog once the
			// variable has been assigned.
			dialog = UIDialogModal.Instantiate(UIDialogModal.DEFAULT_ID, Account.instance.DialogHolder, new UISize(700, 100), delegate(UnityEngine.Rect _DialogRect)
			{
				return UIWindowFrame.Create(null, "window", _DialogRect, 
					(UINode _Frame, UnityEngine.Rect _FrameRect) =>
				{
					var content = UITextPage.Create(_Frame, "content", _FrameRect, _Style, Title, Message, new UIContentButton[] {new UIContentButton() {Text = Language.Get("GENERAL_OK")}}, close);
					return content.Rect;
				}, close);
			});
			return dialog;
		}
        // The list view shows the text page without buttons or a close action.
        return UITextPage.Create(_Group, "content", _Rect, _Style, Title, Message, null, null);
    }
}

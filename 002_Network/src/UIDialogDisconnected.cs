/*
 * Shows an unable-to-connect prompt. A full-viewport node registered at Infinity priority catches
 * the Escape key and runs the escape callback, while a separate 700×100 modal holds the retry
 * button. Retry removes both the Escape-catching node and the modal before calling _retry.
 */
using UnityEngine;
using Network;
using System;
using System.Collections.Generic;

public class UIDialogDisconnected : UINode
{
	/// <summary>
	/// Called on Escape; when null, the key is still marked used.
	/// </summary>
	private Action m_Escape;
	
	public static void Instantiate(System.Action _retry, System.Action _escape)
	{
		UIDialogDisconnected dialog = UITools.CreateObject<UIDialogDisconnected>(null, "UNABLE_TO_CONNECT");
		UIRender.RegisterGroup(dialog, UICamera.viewPort, UIPriority.Infinity);
		dialog.Create(UICamera.viewPort, _escape);

		UIDialogModal content = null;
		content = UIDialogModal.Instantiate("dialog",
		                                    new UISize(700, 100),
		                                    delegate(Rect _DialogRect) {
												return UIWindowFrame.Create(content, "window", _DialogRect, delegate(UINode _Frame, Rect _FrameRect) {
													UITextPage content2 = UITextPage.Create(_Frame, "text_page", _FrameRect,
													                                       UIContentStyle.Modal,
													                                       Language.Get("UNABLE_TO_CONNECT_TITLE"),
													                                       Language.Get("CONNECTION_ATTEMPT_FAILED"),
													                                       new UIContentButton[] { new UIContentButton { Text = Language.Get("DIALOG_RETRY_BUTTON"), Delegate = delegate() { dialog.Remove(-1f); content.Remove(); _retry(); } } },
													                                       null);
													return content2.Rect;
												}, null);
		                                    },
		                                    false);
	}

	private void Create(Rect _rect, Action _escape)
	{
		base.Create(_rect);
		m_Escape = _escape;
	}

	public override UIEventType SupportEvents { get { return base.SupportEvents | UIEventType.Input; } }
	
	public override void OnProcessEvent(UIEvent _Event)
	{
		// Only Escape is acted on and marked used; the base handler still runs afterwards for
		// every event.
		if (_Event.Type == UIEventType.Input)
		{
			if (_Event.KeyCode == KeyCode.Escape)
			{
				if (m_Escape != null)
					m_Escape();
				UseEvent(_Event);
			}
		}
		base.OnProcessEvent(_Event);
	}
}

/*
 * Shows a given texture in a modal window frame. The close action that removes the dialog is
 * passed both to the screenshot view and to the frame.
 */
using UnityEngine;

public class UIDialogScreenshot {

	public static string ID { get { return "UIDialogScreenshot"; } }

	public static UIDialogModal Instantiate(Texture2D _Screenshot) {
		UIDialogModal dialog = null;
		System.Action close = () => {
			if(dialog.IsNotNULL()) {
				dialog.Remove();
			}
		};
		dialog = UIDialogModal.Instantiate(ID, (rect) => {
			return UIWindowFrame.Create (null, "window_screenshot", rect, (frame, frameRect) => {
				// The screenshot view receives close, so it can remove the dialog itself.
				UIScreenshot screenshot = UIScreenshot.Create (frame, "frame_screenshot", frameRect, _Screenshot, close);
				return screenshot.Rect;
			}, close);
		});
		return dialog;
	}
}

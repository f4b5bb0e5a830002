/*
 * Opens a modal that lists the account's enabled games that have an app URL inside a window frame,
 * with a close action that removes the dialog. The dialog is sized from the camera, and CanShow
 * uses the same game filter to decide whether showing it is worthwhile.
 */
using UnityEngine;
using System.Linq;

public class UIDialogMoreGames {

	public static void Instantiate() {
		UIDialogModal dialog = null;
		// The lambda reads dialog when it runs, not when it is created, so it sees the value
		// assigned below.
		System.Action close = () => {
			if(dialog.IsNotNULL()) {
				dialog.Remove();
			}
		};
		// The height is capped at 580; for example, a camera height of 500 gives 440.
		dialog = UIDialogModal.Instantiate ("DialogMoreGames", new UISize (UICamera.width - 40, Mathf.Min (580.0f, UICamera.height - 60.0f)), (rect) => {
			return UIWindowFrame.Create (null, "window", rect, (frame, frameRect) => {
				return UIMoreGames.Create (frame, "more_games", frameRect, EnabledBannerGames).Rect;
			}, close);
		});
	}

	/// <summary>
	/// True only with three or more games; it re-runs the filter each time.
	/// </summary>
	public static bool CanShow { get { return EnabledBannerGames.Count > 2; } }

	private static System.Collections.Generic.List<GameInfo> EnabledBannerGames
	{
		get { return Account.instance.Games.Where (_GameInfo => _GameInfo.Enabled && !string.IsNullOrEmpty (_GameInfo.AppURL)).ToList (); }
	}
}

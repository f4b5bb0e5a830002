using System;
using UnityEngine;

/// <summary>
/// Modal dialog with the profile of a player at a table (UIPlayerProfile), opened from the seat
/// panel; the table gives the profile its gift and mute actions.
/// </summary>
public static class UIDialogProfile
{
	public const string DIALOG_ID = "PROFILE_DIALOG";

	public static void Instantiate(Table _Table, PlayerInfo _Player)
	{
		UIDialogModal dialog = null;
		Action close = delegate
		{
			if (dialog.IsNotNULL())
				dialog.Remove();
		};

		dialog = UIDialogModal.Instantiate(DIALOG_ID, UIDialogModal.DEFAULT_SIZE, (rect) =>
		{
			return UIWindowFrame.Create(null, "window", rect,
				(frame, content_rect) =>
				{
					UIPlayerProfile content = UIPlayerProfile.Create(frame, "profile", content_rect, _Table, _Player, close);
					return content.Rect;
				}, close);
		});
	}
}

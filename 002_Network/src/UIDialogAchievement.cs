/*
 * Builds a modal notification for one achievement, using its name, description and icon, with an
 * OK button that closes it. When the achievement belongs to another game, three helpers add that
 * game's title, its icon and a "play in" button. The button opens the external app at its
 * achievements page and then closes the dialog. All three helpers return null for the running game
 * (AppConfig.GAME_ID), so those extras are left out there.
 */
using System;
using UnityEngine;

public class UIDialogAchievement
{
	public static string ID
	{
		get
		{
			return "UIDialogProperty_{0}";
		}
	}

	public static UIDialogModal Instantiate(Achievement _Achievement)
	{
		UIDialogModal dialog = null;
		// The delegate reads dialog when it runs, not when it is created, so it sees the modal
		// assigned below; the null check covers a modal already gone.
		Action action = delegate
		{
			if (dialog.IsNotNULL())
			{
				dialog.Remove();
			}
		};
		dialog = UIDialogModal.Instantiate(UIDialogGeneralTransaction.ID, Account.instance.DialogHolder, new UISize(756f, 560f), delegate(Rect _DialogRect)
		{
			return UIWindowFrame.Create(null, "Window_NotificationDialog", _DialogRect, delegate(UINode _Frame, Rect _FrameRect)
			{
				string secondButtonText = GetSecondButtonText(_Achievement.GameID);
				UIDialogNotificationContent content = UIDialogNotificationContent.Create(_Frame, _FrameRect, Language.Get("ACHIEVEMENT").ToUpperInvariant(), null, _Achievement.Name, false, _Achievement.Descr, UIDialogNotificationContent.BannerColor.Cyan, AtlasManager.instance.PrefetchAchievementIcon(_Achievement.Icon.ToString()), new UISize(128f, 128f), Language.Get("GENERAL_OK").ToUpperInvariant(), action, false, secondButtonText, delegate
				{
					PlayIn(_Achievement.GameID);
					action();
				}, null, GetFlagText(_Achievement.GameID), GetFlagIconStyle(_Achievement.GameID));
				return content.Rect;
			}, action);
		}, true, null, UIPriority.Dialog, null, UIDialog.BehaviourType.HideIfHidden, null, 3f);
		return dialog;
	}

	private static UIStyle GetFlagIconStyle(GameID _GameId)
	{
		// Same-game achievements get no flag icon; another game also gets none when it has no info
		// or its IconID is zero or negative.
		if (AppConfig.GAME_ID == _GameId)
		{
			return null;
		}
		GameInfo infoByGameID = Account.instance.GetInfoByGameID(_GameId);
		if (infoByGameID == null || infoByGameID.IconID <= 0)
		{
			return null;
		}
		return AtlasManager.instance.PrefetchGameIcon(infoByGameID.IconID);
	}

	private static string GetFlagText(GameID _GameId)
	{
		if (AppConfig.GAME_ID == _GameId)
		{
			return null;
		}
		return Account.instance.GetTitleByGameID(_GameId);
	}

	/// <summary>
	/// The button is offered only for a known, enabled game with a non-empty LaunchURL; otherwise
	/// null, which leaves the button out.
	/// </summary>
	private static string GetSecondButtonText(GameID _GameId)
	{
		if (AppConfig.GAME_ID == _GameId)
		{
			return null;
		}
		GameInfo infoByGameID = Account.instance.GetInfoByGameID(_GameId);
		if (infoByGameID == null || string.IsNullOrEmpty(infoByGameID.LaunchURL) || !infoByGameID.Enabled)
		{
			return null;
		}
		return Utility.StringFormat(Language.Get("PLAY_IN"), infoByGameID.Name).ToUpperInvariant();
	}

	private static void PlayIn(GameID _GameId)
	{
		// Guard repeated here, so calling it for the running game does nothing.
		if (_GameId != AppConfig.GAME_ID)
		{
			ExternalApp.Open(_GameId, ExternalApp.Location.ACHIEVEMENTS);
		}
	}
}

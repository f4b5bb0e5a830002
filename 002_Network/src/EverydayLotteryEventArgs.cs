/*
 * Shows the daily lottery win, either as a magenta dialog or as a list entry, both titled with
 * Amount formatted as currency. The button label and action follow
 * RemoteConfig.LotteryUnavailable. With the lottery available, the button asks the server for a
 * lottery ticket and opens the lottery dialog on reply. When the lottery is unavailable, the label
 * is GENERAL_OK and MoreChips does nothing.
 */
using Network.Packets;
using System;
using System.Xml.Serialization;
using UnityEngine;

public class EverydayLotteryEventArgs : ServerEventArgs
{
	public EverydayLotteryEventArgs()
	{ }

	public EverydayLotteryEventArgs(bool _Offline, DateTime _Date, ulong _EventID, long _Amount, string _Comment)
		: base(_Offline, _Date, _EventID)
	{
		Amount = _Amount;
		Comment = _Comment;
	}

	public long Amount { get; set; }
	public string Comment { get; set; }

	[XmlIgnore] public override ServerEventType Type { get { return ServerEventType.Chips; } }

	public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style)
	{
		DeleteEvent(null);
		// The subtitle is empty and the bonus flag false, unlike the purchase events.
		if (_Style == UIContentStyle.Dialog)
			return UIDialogNotification.Instantiate(Language.Get("NOTIFICATION_BOX_EVERY_DAY_LOTTARY_TITLE").ToUpperInvariant(), string.Empty, GetTitle(), false,
				Language.Get("MESSAGES_EVENT_EVERY_DAY_LOTTERY_TEXT"), UIDialogNotificationContent.BannerColor.Magenta, AtlasManager.instance.PrefetchNotificationIcon("notification_lottery_win"),
				(RemoteConfig.LotteryUnavailable ? Language.Get("GENERAL_OK") : Language.Get("LOTTERY_PLAY_MOTE")).ToUpperInvariant(), () => { MoreChips(); }, false,
				UIDialog.BehaviourType.HideIfHidden, () => { SoundManager.instance.PlaySfx2D("Bonus", -1); });

		return UINotificationView.Create(_Group, "content", new Rect(_Rect.x, _Rect.y, _Rect.width, 135.0f), _Style,
			AtlasManager.instance.PrefetchNotificationIcon("notification_lottery_win", true), GetTitle(), new[] { Language.Get("NOTIFICATION_BOX_EVERY_DAY_LOTTARY_TITLE") },
			UIRender.GetStyle("events_box_title"), UIRender.GetStyle("events_box_text"), null, GetButtons(), false, null, null, Date, 90.0f);
	}

	private UINotificationView.UIButtonConfig[] GetButtons()
	{
		// The label is chosen on each call from the same flag that MoreChips checks.
		return new[] { new UINotificationView.UIButtonConfig() { ButtonContent = new UIContentButton() { Delegate = () => { MoreChips(); }, Text = RemoteConfig.LotteryUnavailable ?
			Language.Get("GENERAL_OK").ToUpperInvariant() : Language.Get("LOTTERY_PLAY_MOTE").ToUpperInvariant(), Type = UIContentButton.ButtonType.Positive },
			Style = UIRender.GetStyle("events_box_accept_button") } };
	}

	private string GetTitle()
	{
		return Language.Get("NOTIFICATION_MESSAGE_CHIPS_COUNT").StringFormat(Utility.ToDisplayCurrencyString(Amount, false, false, true, true));
	}

	private void MoreChips()
	{
		if (!RemoteConfig.LotteryUnavailable)
		{
			// The processing indicator goes up before the send, and each callback removes it
			// first, so it is cleared whether the request succeeds or fails.
			UIProcessing.Instantiate();
			GameClient.instance.Send(new SeeLotteryTicket((LotteryDesc _Lottery) =>
			{
				UIProcessing.DestroyInstance();
				UIDialogLottery.Instantiate(_Lottery);
			}, (string _Error) =>
			{
				UIProcessing.DestroyInstance();
				// A failure is only logged here; no dialog is opened.
				Print.LogError("Error see lottery ticket: {0}".StringFormat(_Error));
			}));
		}
	}
}

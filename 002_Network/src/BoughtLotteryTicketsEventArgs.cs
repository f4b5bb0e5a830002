/*
 * Builds the view for a server record of lottery tickets credited to the player, either as a
 * dialog or as a list entry 135 high. Reason picks bonus or purchase wording, and CASINO_BONUS
 * gets a red banner instead of magenta. What the button says and does also depends on two remote
 * flags, read on each call. CanGoToStore, GetButtonText, GetButtons and MoreTickets must keep the
 * same three cases: store reachable, lottery unavailable, and neither.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using Network.Packets;

public class BoughtLotteryTicketsEventArgs : ServerEventArgs
{
	public BoughtLotteryTicketsEventArgs()
	{ }

	public BoughtLotteryTicketsEventArgs(bool _Offline, DateTime _Date, ulong _EventID, long _Amount, string _Comment, TranscationReason _Reason)
		: base(_Offline, _Date, _EventID)
	{
		Amount = _Amount;
		Comment = _Comment;
		Reason = _Reason;
	}

	public long Amount { get; set; }
	public string Comment { get; set; }
	public TranscationReason Reason { get; set; }

	/// <summary>
	/// Ticket events are filed under Other rather than Chips; the value is computed, so it is kept
	/// out of the XML.
	/// </summary>
	[XmlIgnore] public override ServerEventType Type { get { return ServerEventType.Other; } }

	public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style)
	{
		DeleteEvent(null);
		if (_Style == UIContentStyle.Dialog)
		{
			// Computed once so the body text and the dialog button show the same label.
			string storeString = GetButtonText().ToUpperInvariant();
			return UIDialogNotification.Instantiate(GetDialogTitle(), GetDialogSubtitle(), GetValue(), (Reason == TranscationReason.PURCHASE_BONUS
				|| Reason == TranscationReason.CASINO_BONUS), GetDialogText(storeString), GetBannerColor(), GetDialogIcon(), storeString,
				() => { MoreTickets(); }, false, UIDialog.BehaviourType.HideIfHidden, () => { SoundManager.instance.PlaySfx2D("GotCoins", -1); });
		}

		return UINotificationView.Create(_Group, "content", new Rect(_Rect.x, _Rect.y, _Rect.width, 135.0f), _Style, GetIcon(), GetValue(), GetText(),
			UIRender.GetStyle("events_box_title"), UIRender.GetStyle("events_box_text"), null, GetButtons(), false, null, null,
			Date, 90.0f);
	}

	private UIDialogNotificationContent.BannerColor GetBannerColor()
	{
		if (Reason == TranscationReason.CASINO_BONUS)
			return UIDialogNotificationContent.BannerColor.Red;
		return UIDialogNotificationContent.BannerColor.Magenta;
	}

	private string GetDialogTitle()
	{
		if (Reason == TranscationReason.PURCHASE_BONUS || Reason == TranscationReason.CASINO_BONUS)
			return Language.Get("NOTIFICATION_BONUS").ToUpperInvariant();
		else
			return Language.Get("NOTIFICATION_PURCHASE").ToUpperInvariant();
	}

	private string GetDialogSubtitle()
	{
		if (Reason == TranscationReason.CASINO_BONUS)
			return string.Empty;
		if (Reason == TranscationReason.PURCHASE_BONUS)
			return Language.Get("NOTIFICATION_BONUS_TICKETS").ToUpperInvariant();
		else
			return Language.Get("NOTIFICATION_PURCHASE_TICKETS").ToUpperInvariant();
	}

	private UIStyle GetDialogIcon()
	{
		if (Reason == TranscationReason.PURCHASE_BONUS || Reason == TranscationReason.CASINO_BONUS)
			return AtlasManager.instance.PrefetchNotificationIcon("notification_bonus_tickets");
		else
			return AtlasManager.instance.PrefetchNotificationIcon("notification_purchase_tickets");
	}

	private string GetValue()
	{
		if (Reason == TranscationReason.PURCHASE_BONUS || Reason == TranscationReason.CASINO_BONUS)
			return Language.Get("NOTIFICATION_BOX_COUNT_FREE_LOTTERY_TICKETS").StringFormat(Amount);
		else
			return Language.Get("NOTIFICATION_BOX_COUNT_LOTTERY_TICKETS").StringFormat(Amount);
	}

	private UIStyle GetIcon()
	{
		if (Reason == TranscationReason.PURCHASE_BONUS || Reason == TranscationReason.CASINO_BONUS)
			return AtlasManager.instance.PrefetchNotificationIcon("notification_bonus_tickets", true);
		else
			return AtlasManager.instance.PrefetchNotificationIcon("notification_purchase_tickets", true);
	}

	private string GetDialogText(string _ButtonText)
	{
		// When the lottery is unavailable the text points at the balance instead of at withdrawing
		// tickets; _ButtonText fills the placeholder either way.
		if (RemoteConfig.LotteryUnavailable)
			return Language.Get("NOTIFICATION_BALANCE_TEXT").StringFormat(_ButtonText);
		else
			return Language.Get("NOTIFICATION_WITHDRAW_TICKETS_TEXT").StringFormat(_ButtonText);
	}

	private string GetButtonText()
	{
		// Example: LotteryUnavailable false and SupportStoreOther true gives MORE_LOTTERY_TICKETS;
		// LotteryUnavailable true gives MORE_CHIPS; LotteryUnavailable false with
		// SupportStoreOther false gives WITHDRAW_TICKETS.
		if (CanGoToStore())
			return Language.Get("MORE_LOTTERY_TICKETS");
		else if (RemoteConfig.LotteryUnavailable)
			return Language.Get("MORE_CHIPS");
		else
			return Language.Get("WITHDRAW_TICKETS");
	}

	private UINotificationView.UIButtonConfig[] GetButtons()
	{
		// Returns null in the third case, lottery available but store not supported, so the list
		// entry gets no button there, though the dialog still shows one labelled WITHDRAW_TICKETS.
		if (CanGoToStore() || RemoteConfig.LotteryUnavailable)
			return new[] { new UINotificationView.UIButtonConfig() { ButtonContent = new UIContentButton() { Delegate = () => { MoreTickets(); }, Text = GetButtonText().ToUpperInvariant(), Type = UIContentButton.ButtonType.Positive },
				Style = UIRender.GetStyle("events_box_accept_button") } };
		else
			return null;
	}

	private string[] GetText()
	{
		if (Reason == TranscationReason.CASINO_BONUS)
			return null;
		if (Reason == TranscationReason.PURCHASE_BONUS)
			return new[] { Language.Get("NOTIFICATION_BOX_BONUS_FOR_BOUGHT_TICKETS") };
		return new[] { Language.Get("NOTIFICATION_PURCHASE") };
	}

	private bool CanGoToStore()
	{
		// True only when the lottery is available and the remote config allows the store's Other
		// page.
		return !RemoteConfig.LotteryUnavailable && RemoteConfig.SupportStoreOther;
	}

	private void MoreTickets()
	{
		// Opens the Other page when the store is reachable, the Chips page when the lottery is
		// unavailable, and nothing in the remaining case.
		if (CanGoToStore())
			MenuStore.Instantiate(UIStore.PageType.Other, null, null);
		else if (RemoteConfig.LotteryUnavailable)
			MenuStore.Instantiate(UIStore.PageType.Chips, null, null);
	}
}

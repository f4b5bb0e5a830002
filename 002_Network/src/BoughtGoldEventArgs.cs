/*
 * Turns a server record of gold credited to the player into one of two views: a dialog when the
 * style is Dialog, otherwise a list entry. Reason splits the wording into two groups.
 * PURCHASE_BONUS and CASINO_BONUS read as a bonus, and every other value reads as a purchase.
 * CASINO_BONUS alone also gets a red banner, an empty subtitle and no body text. Each private
 * getter picks its key or icon by that split, and both views route their button to MoreCoins,
 * which opens the coin page of the store.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using Network.Packets;

public class BoughtGoldEventArgs : ServerEventArgs
{
	/// <summary>
	/// XmlSerializer needs a public parameterless constructor to create the object before filling
	/// its public properties.
	/// </summary>
	public BoughtGoldEventArgs()
	{ }

	public BoughtGoldEventArgs(bool _Offline, DateTime _Date, ulong _EventID, long _Amount, string _Comment, TranscationReason _Reason)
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
	/// Derived from the class rather than stored, so it is kept out of the XML; gold events are
	/// filed under Chips.
	/// </summary>
	[XmlIgnore] public override ServerEventType Type { get { return ServerEventType.Chips; } }

	public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style)
	{
		// Called before the style check, so it runs for both the dialog and the list entry.
		DeleteEvent(null);
		if (_Style == UIContentStyle.Dialog)
		{
			string storeString = Language.Get("MORE_GOLD").ToUpperInvariant();
			return UIDialogNotification.Instantiate(GetDialogTitle(), GetDialogSubtitle(), GetValue(), (Reason == TranscationReason.PURCHASE_BONUS
				|| Reason == TranscationReason.CASINO_BONUS), Language.Get("NOTIFICATION_BALANCE_TEXT").StringFormat(storeString), GetBannerColor(), GetDialogIcon(), storeString,
				() => { MoreCoins(); }, false, UIDialog.BehaviourType.HideIfHidden, () => { SoundManager.instance.PlaySfx2D("GotCoins", -1); });
		}

		// The list entry keeps the caller's x, y and width but always uses a height of 135.
		return UINotificationView.Create(_Group, "content", new Rect(_Rect.x, _Rect.y, _Rect.width, 135.0f), _Style, GetIcon(), GetValue(), GetText(),
			UIRender.GetStyle("events_box_title"), UIRender.GetStyle("events_box_text"), null, GetButtons(), false, null, null,
			Date, 90.0f);
	}

	private UIDialogNotificationContent.BannerColor GetBannerColor()
	{
		if (Reason == TranscationReason.CASINO_BONUS)
			return UIDialogNotificationContent.BannerColor.Red;
		return UIDialogNotificationContent.BannerColor.Yellow;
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
			return Language.Get("NOTIFICATION_BONUS_COINS").ToUpperInvariant();
		else
			return Language.Get("NOTIFICATION_PURCHASE_COINS").ToUpperInvariant();
	}

	private UIStyle GetDialogIcon()
	{
		if (Reason == TranscationReason.PURCHASE_BONUS || Reason == TranscationReason.CASINO_BONUS)
			return AtlasManager.instance.PrefetchNotificationIcon("notification_bonus_coins");
		else
			return AtlasManager.instance.PrefetchNotificationIcon("notification_purchase_coins");
	}

	private string GetValue()
	{
		if (Reason == TranscationReason.PURCHASE_BONUS || Reason == TranscationReason.CASINO_BONUS)
			return Language.Get("NOTIFICATION_BONUS_COINS_VALUE").StringFormat(Amount);
		else
			return Language.Get("NOTIFICATION_PURCHASE_COINS_VALUE").StringFormat(Amount);
	}

	private UIStyle GetIcon()
	{
		if (Reason == TranscationReason.PURCHASE_BONUS || Reason == TranscationReason.CASINO_BONUS)
			return AtlasManager.instance.PrefetchNotificationIcon("notification_bonus_coins", true);
		else
			return AtlasManager.instance.PrefetchNotificationIcon("notification_purchase_coins", true);
	}

	private UINotificationView.UIButtonConfig[] GetButtons()
	{
		// A single positive button whose label uses the same MORE_GOLD key as the dialog button.
		return new[] { new UINotificationView.UIButtonConfig() { ButtonContent = new UIContentButton() { Delegate = () => { MoreCoins(); }, Text = Language.Get("MORE_GOLD").ToUpperInvariant(), Type = UIContentButton.ButtonType.Positive },
			Style = UIRender.GetStyle("events_box_accept_button") } };
	}

	private string[] GetText()
	{
		// CASINO_BONUS gets null instead of a line of text, matching its empty dialog subtitle.
		if (Reason == TranscationReason.CASINO_BONUS)
			return null;
		if (Reason == TranscationReason.PURCHASE_BONUS)
			return new[] { Language.Get("NOTIFICATION_BOX_BONUS_FOR_BOUGHT_GOLD") };
		return new[] { Language.Get("NOTIFICATION_PURCHASE") };
	}

	private void MoreCoins()
	{
		// Logs the click first, then opens the store on its coin page with both optional arguments
		// null.
		StatisticManager.LogUIButtonClick("transaction_store_button");
		MenuStore.Instantiate(UIStore.PageType.Coins, null, null);
	}
}

/*
 * Builds the view for a server record of VIP credited to the player: a dialog when the style is
 * Dialog, otherwise a list entry 135 high at the caller's position and width. Reason selects bonus
 * wording (PURCHASE_BONUS or CASINO_BONUS) or purchase wording for the title, subtitle, value,
 * icons and body text. CASINO_BONUS alone gets a red banner, an empty subtitle and null body text.
 * Both the dialog button and the list button call MoreVip, which opens the VIP page of the store.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using Network.Packets;

public class BoughtVipEventArgs : ServerEventArgs
{
	public BoughtVipEventArgs()
	{ }

	public BoughtVipEventArgs(bool _Offline, DateTime _Date, ulong _EventID, long _Amount, string _Comment, TranscationReason _Reason)
		: base(_Offline, _Date, _EventID)
	{
		Comment = _Comment;
		Amount = _Amount;
		Reason = _Reason;
	}

	public long Amount { get; set; }
	public string Comment { get; set; }
	public TranscationReason Reason { get; set; }

	/// <summary>
	/// Computed from the class and excluded from the XML; VIP events are filed under Other.
	/// </summary>
	[XmlIgnore] public override ServerEventType Type { get { return ServerEventType.Other; } }

	public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style)
	{
		// Runs ahead of the style check, so both views are preceded by it.
		DeleteEvent(null);
		if (_Style == UIContentStyle.Dialog)
		{
			string storeString = Language.Get("MORE_VIP").ToUpperInvariant();
			// The bonus flag passed here matches the two reasons that every getter treats as a
			// bonus; the last callback plays GotChips.
			return UIDialogNotification.Instantiate(GetDialogTitle(), GetDialogSubtitle(), GetValue(), (Reason == TranscationReason.PURCHASE_BONUS
				|| Reason == TranscationReason.CASINO_BONUS), Language.Get("NOTIFICATION_VIP_TEXT").StringFormat(storeString), GetBannerColor(), GetDialogIcon(), storeString,
				() => { MoreVip(); }, false, UIDialog.BehaviourType.HideIfHidden, () => { SoundManager.instance.PlaySfx2D("GotChips", -1); });
		}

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
			return Language.Get("NOTIFICATION_BONUS_VIP").ToUpperInvariant();
		else
			return Language.Get("NOTIFICATION_PURCHASE_VIP").ToUpperInvariant();
	}

	private UIStyle GetDialogIcon()
	{
		if (Reason == TranscationReason.PURCHASE_BONUS || Reason == TranscationReason.CASINO_BONUS)
			return AtlasManager.instance.PrefetchNotificationIcon("notification_bonus_vip");
		else
			return AtlasManager.instance.PrefetchNotificationIcon("notification_purchase_vip");
	}

	private string GetValue()
	{
		if (Reason == TranscationReason.PURCHASE_BONUS || Reason == TranscationReason.CASINO_BONUS)
			return Language.Get("NOTIFICATION_BONUS_VIP_VALUE").StringFormat(Amount);
		else
			return Language.Get("NOTIFICATION_PURCHASE_VIP_VALUE").StringFormat(Amount);
	}

	private UIStyle GetIcon()
	{
		if (Reason == TranscationReason.PURCHASE_BONUS || Reason == TranscationReason.CASINO_BONUS)
			return AtlasManager.instance.PrefetchNotificationIcon("notification_bonus_vip", true);
		else
			return AtlasManager.instance.PrefetchNotificationIcon("notification_purchase_vip", true);
	}

	private UINotificationView.UIButtonConfig[] GetButtons()
	{
		// The label uses the same MORE_VIP key as the dialog button, so both read alike.
		return new[] { new UINotificationView.UIButtonConfig() { ButtonContent = new UIContentButton() { Delegate = () => { MoreVip(); }, Text = Language.Get("MORE_VIP").ToUpperInvariant(), Type = UIContentButton.ButtonType.Positive },
			Style = UIRender.GetStyle("events_box_accept_button") } };
	}

	private string[] GetText()
	{
		if (Reason == TranscationReason.CASINO_BONUS)
			return null;
		if (Reason == TranscationReason.PURCHASE_BONUS)
			return new[] { Language.Get("NOTIFICATION_BOX_BONUS_FOR_BOUGHT_VIP") };
		return new[] { Language.Get("NOTIFICATION_PURCHASE") };
	}

	private void MoreVip()
	{
		// Unlike the gold event, no click is logged before the store opens.
		MenuStore.Instantiate(UIStore.PageType.Vip, null, null);
	}
}

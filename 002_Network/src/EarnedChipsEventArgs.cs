/*
 * Shows chips earned as a reward, either as a red congratulations dialog or as a list entry 135
 * high. The formatted amount is built once and used as the value in both views. Both buttons call
 * MoreChips, which opens the chip store with a selector that prefers a free item.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

public class EarnedChipsEventArgs : ServerEventArgs
{
	public EarnedChipsEventArgs()
	{ }

	public EarnedChipsEventArgs(bool _Offline, DateTime _Date, ulong _EventID, long _Amount, string _Comment)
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
		string chips = Language.Get("NOTIFICATION_BONUS_CHIPS_VALUE").StringFormat(Utility.ToDisplayCurrencyString(Amount, false, false, true, true));
		if (_Style == UIContentStyle.Dialog)
		{
			// The dialog label switches to WITHDRAW_CHIPS while UIOfferBanner is open; the list
			// button always says MORE_CHIPS.
			string buttonStoreString = (UIOfferBanner.IsOpened ? Language.Get("WITHDRAW_CHIPS") : Language.Get("MORE_CHIPS")).ToUpperInvariant();
			return UIDialogNotification.Instantiate(Language.Get("NOTIFICATION_CONGRATULATIONS").ToUpperInvariant(), Language.Get("NOTIFICATION_EARNED_CHIPS").ToUpperInvariant(),
				chips, true, Language.Get("NOTIFICATION_CHIPS_TEXT").StringFormat(buttonStoreString), UIDialogNotificationContent.BannerColor.Red,
				AtlasManager.instance.PrefetchNotificationIcon("notification_chips_box"), buttonStoreString, () => { MoreChips(); }, false,
				UIDialog.BehaviourType.HideIfHidden, () => { SoundManager.instance.PlaySfx2D("GotChips", -1); });
		}

		return UINotificationView.Create(_Group, "content", new Rect(_Rect.x, _Rect.y, _Rect.width, 135.0f), _Style,
			AtlasManager.instance.PrefetchNotificationIcon("notification_chips_box", true), chips, GetText(),
			UIRender.GetStyle("events_box_title"), UIRender.GetStyle("events_box_text"), null, GetButtons(), false, null, null, Date, 90.0f);
	}

	private string[] GetText()
	{
		return new[] { Language.Get("NOTIFICATION_BOX_BONUS_FOR_COMPLETE_TASK") };
	}

	private UINotificationView.UIButtonConfig[] GetButtons()
	{
		// No button Type is set here, unlike the Positive buttons in the other events.
		return new[] { new UINotificationView.UIButtonConfig() { ButtonContent = new UIContentButton() { Text = Language.Get("MORE_CHIPS").ToUpperInvariant(), Delegate = () => { MoreChips(); } },
			Style = UIRender.GetStyle("events_box_accept_button") } };
	}

	private void MoreChips()
	{
		// The selector receives the store items. The first FreeItem wins, and only when there is
		// none does it fall back to the default selector built with 5000000, invoked on the same
		// items.
		MenuStore.Instantiate(UIStore.PageType.Chips, (_Items) => 
			{
				foreach(StoreItem item in _Items)
					if(item is FreeItem)
						return item;
					
				return StoreItem.SelectDefaultItem(5000000).Invoke(_Items);
			}, null);
	}
}

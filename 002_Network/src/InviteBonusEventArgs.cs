/*
 * Shows the chip bonus for an invited friend, either as a red congratulations dialog or as a list
 * entry 135 high, with the formatted amount as the value. Both buttons call InviteMore, which
 * hands off to InviteManager.InviteBySocial.
 */
using System;
using System.Xml.Serialization;

public class InviteBonusEventArgs : ServerEventArgs
{
	public InviteBonusEventArgs()
	{ }

	public InviteBonusEventArgs(bool _Offline, DateTime _Date, ulong _EventID, long _Amount, string _Comment)
		: base(_Offline, _Date, _EventID)
	{
		Amount = _Amount;
		Comment = _Comment;
	}

	public long Amount { get; set; }
	public string Comment { get; set; }

	[XmlIgnore] public override ServerEventType Type { get { return ServerEventType.Chips; } }

	/// <summary>
	/// Rect is fully qualified because this file has no using for UnityEngine.
	/// </summary>
	public override UINode CreateView(UINode _Group, UnityEngine.Rect _Rect, UIContentStyle _Style)
	{
		// Runs before the style check, so it applies to both views.
		DeleteEvent(null);

		// Built once so the dialog and the list entry show the same formatted amount.
		string chips = Language.Get("NOTIFICATION_BONUS_CHIPS_VALUE").StringFormat(Utility.ToDisplayCurrencyString(Amount, false, false, true, true));
		if (_Style == UIContentStyle.Dialog)
		{
			// Computed once so the body text placeholder and the button caption match.
			string buttonInviteString = Language.Get("NOTIFICATION_BOX_INVITE_MORE").ToUpperInvariant();
			return UIDialogNotification.Instantiate(Language.Get("NOTIFICATION_CONGRATULATIONS").ToUpperInvariant(), Language.Get("NOTIFICATION_FRIEND").ToUpperInvariant(),
				chips, true, Language.Get("NOTIFICATION_INVITE_TEXT").StringFormat(buttonInviteString), UIDialogNotificationContent.BannerColor.Red,
				AtlasManager.instance.PrefetchNotificationIcon("notification_friend"), buttonInviteString, () => { InviteMore(); }, false,
				UIDialog.BehaviourType.HideIfHidden, () => { SoundManager.instance.PlaySfx2D("GotChips", -1); });
		}

		return UINotificationView.Create(_Group, "content", new UnityEngine.Rect(_Rect.x, _Rect.y, _Rect.width, 135.0f), _Style,
			AtlasManager.instance.PrefetchNotificationIcon("notification_friend", true), chips, GetText(),
			UIRender.GetStyle("events_box_title"), UIRender.GetStyle("events_box_text"), null, GetButtons(), false, null, null, Date, 90.0f);
	}

	private string[] GetText()
	{
		return new[] { Language.Get("NOTIFICATION_BOX_BOUNS_INVITE") };
	}

	private void InviteMore()
	{
		InviteManager.InviteBySocial();
	}

	private UINotificationView.UIButtonConfig[] GetButtons()
	{
		// As in the earned chips event, the button sets no Type, and its label reuses the dialog's
		// key.
		return new[] { new UINotificationView.UIButtonConfig() { ButtonContent = new UIContentButton() { Text = Language.Get("NOTIFICATION_BOX_INVITE_MORE").ToUpperInvariant(), Delegate = () => { InviteMore(); } },
			Style = UIRender.GetStyle("events_box_accept_button") } };
	}
}

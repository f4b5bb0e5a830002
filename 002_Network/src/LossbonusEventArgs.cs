using System;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Chips the server paid back to the player after losses (a "lostbonus" transaction).
/// </summary>
public class LossbonusEventArgs : ServerEventArgs
{
	/// <summary>
	/// For the XML history, which recreates stored events.
	/// </summary>
	public LossbonusEventArgs()
	{ }

	public LossbonusEventArgs(bool _Offline, DateTime _Date, ulong _EventID, long _Amount, string _Comment)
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
		return CreateChipsView(this, Amount, Comment, _Group, _Rect, _Style);
	}

	/// <summary>
	/// The view of a chips bonus the server paid (lostbonus, h2p): deletes the event on the server,
	/// then shows the amount with the server's comment in a dialog, or as a row of the events list.
	/// </summary>
	public static UINode CreateChipsView(ServerEventArgs _Event, double _Amount, string _Comment, UINode _Group, Rect _Rect, UIContentStyle _Style)
	{
		_Event.DeleteEvent(null);
		string chips = Language.Get("NOTIFICATION_BONUS_CHIPS_VALUE").StringFormat(Utility.ToDisplayCurrencyString(_Amount, false, false, true, true));
		if (_Style == UIContentStyle.Dialog)
		{
			return UIDialogNotification.Instantiate(Language.Get("NOTIFICATION_CONGRATULATIONS").ToUpperInvariant(), Language.Get("NOTIFICATION_BONUS").ToUpperInvariant(),
				chips, true, _Comment, UIDialogNotificationContent.BannerColor.Red, AtlasManager.instance.PrefetchNotificationIcon("notification_chips_box"),
				Language.Get("GENERAL_OK").ToUpperInvariant(), null, false, UIDialog.BehaviourType.HideIfHidden, () => { SoundManager.instance.PlaySfx2D("GotChips", -1); });
		}
		return UINotificationView.Create(_Group, "content", new Rect(_Rect.x, _Rect.y, _Rect.width, 135.0f), _Style,
			AtlasManager.instance.PrefetchNotificationIcon("notification_chips_box", true), chips, new[] { _Comment },
			UIRender.GetStyle("events_box_title"), UIRender.GetStyle("events_box_text"), null, null, false, null, null, _Event.Date, 90.0f);
	}
}

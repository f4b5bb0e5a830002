/*
 * Shows a gift of chips from another player: a notification frame built by a callback for the
 * Dialog style, otherwise a list entry. Both views share GetTitle, which names the sender by Nick,
 * and GetText, whose single line shows Amount as a currency string.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

public class ChipsGiftedEventArgs : ServerEventArgs
{
	public ChipsGiftedEventArgs()
	{ }

	public ChipsGiftedEventArgs(bool _Offline, DateTime _Date, ulong _EventID, string _Nick, ulong _FromID, long _Amount,
		string _Comment, string _Avatar, int _Level, long _FromAmount)
		: base(_Offline, _Date, _EventID)
	{
		Nick = _Nick;
		FromID = _FromID;
		Amount = _Amount;
		Comment = _Comment;
		Avatar = _Avatar;
		Level = _Level;
		FromAmount = _FromAmount;
	}

	public string Nick { get; set; }
	public ulong FromID { get; set; }
	public long Amount { get; set; }
	public string Comment { get; set; }
	public string Avatar { get; set; }
	public int Level { get; set; }
	public long FromAmount { get; set; }

	[XmlIgnore] public override ServerEventType Type { get { return ServerEventType.Chips; } }

	public override UINode CreateView(UINode _Group, Rect _Rect, UIContentStyle _Style)
	{
		DeleteEvent(null);
		if (_Style == UIContentStyle.Dialog)
			return UINotification.Show((_Frame, _FrameRect) =>
			{
				UINotificationView.Create(_Frame, "content", _FrameRect, _Style, UIRender.GetStyle("dialog_chips_received_icon"), GetTitle(_Style),
					GetText(_Style), UIRender.GetStyle("dialog_game_notification_center_title"), UIRender.GetStyle("dialog_game_notification_center_text"));
			});

		// The button argument, which is GetButtons() in the other events, is null here.
		return UINotificationView.Create(_Group, "content", new Rect(_Rect.x, _Rect.y, _Rect.width, 135.0f), _Style, UIRender.GetStyle("dialog_chips_received_icon"),
			GetTitle(_Style), GetText(_Style), UIRender.GetStyle("events_box_title"), UIRender.GetStyle("events_box_text"), null, null, false, null, null,
			Date, 90.0f);
	}

	private string GetTitle(UIContentStyle _Style)
	{
		return Language.Get("NOTIFICATION_GIFT_USER").StringFormat(Nick);
	}

	private string[] GetText(UIContentStyle _Style)
	{
		return new[]
		{
			Language.Get("NOTIFICATION_MESSAGE_CHIPS_COUNT").StringFormat(Utility.ToDisplayCurrencyString(Amount, false, false, true, true))
		};
	}
}

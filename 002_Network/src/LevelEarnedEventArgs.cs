/*
 * Announces that the player reached a new level, with a fixed congratulations title and a message
 * formatted with Level. CreateView deletes the event on the server first. It then either shows a
 * modal notification built inside a frame callback or returns a list entry 135 high with the same
 * icon and text.
 */
using System;

public class LevelEarnedEventArgs : ServerEventArgs
{
	public LevelEarnedEventArgs() {}
	/// <summary>
	/// Only the offline flag goes to the base class, which supplies the current time and
	/// INVALID_ID, so DeleteEvent returns without contacting the server for events built here.
	/// </summary>
	public LevelEarnedEventArgs(bool _Offline, int _Level) : base(_Offline) 
	{
		Level = _Level;
	}

	/* PROPERTIES *************************************************************/
	public int Level { get; set; }
	[System.Xml.Serialization.XmlIgnore]
	public override ServerEventType Type { get { return ServerEventType.Achievements; } }

	/* METHODS ****************************************************************/
    public override UINode CreateView(UINode _Group, UnityEngine.Rect _Rect, UIContentStyle _Style)
    {
        DeleteEvent(null);
        if (_Style == UIContentStyle.MODAL) 
		{ 
			// The view is built inside the callback that UINotification.Show invokes with its
			// frame and rect, and the node returned by UINotificationView.Create is not used
			// there.
			return UINotification.Show((UINode _Frame, UnityEngine.Rect _FrameRect) =>
			{
				UINotificationView.Create(_Frame, "notification_view", _FrameRect, _Style,
				UIRender.GetStyle("notification_level_up_icon"),
				GetTitle(), GetText(),
				UIRender.GetStyle("dialog_game_notification_center_title"),
				UIRender.GetStyle("dialog_game_notification_center_text"),
				null, null,
				true, null);
			});
		}
		return UINotificationView.Create(
            _Group, "event_view", new UnityEngine.Rect(_Rect.x, _Rect.y, _Rect.width, 135f), _Style, 
            UIRender.GetStyle("notification_level_up_icon"),
            GetTitle(), GetText(),
            UIRender.GetStyle("events_box_title"),
            UIRender.GetStyle("events_box_text"),
            null, null,
            true, null, null, Date);
    }
	private string[] GetText()
	{
		return (new string[]{Utility.StringFormat(Language.Get("NOTIFICATION_MESSAGE_LEVEL_EARNED_TEXT"), Level)});
	}
	private string GetTitle()
	{
		return Language.Get("NOTIFICATION_CONGRATULATIONS");
	}
}

/*
 * Shows an unlocked achievement either as a dialog notification or as an events-list row. Both use
 * the achievement's icon, a fixed title and the achievement name as the only text line. The event
 * is deleted before either view is built.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class AchievementGotEventArgs : ServerEventArgs
{
    public AchievementGotEventArgs()
    {

    }

    /// <summary>
    /// Only the offline flag goes to the base constructor, unlike events that also pass a date and
    /// an event ID.
    /// </summary>
    public AchievementGotEventArgs( Boolean _Offline, Achievement _Achievement ) : base( _Offline )
    {
        Achievement = _Achievement;
    }
    
    [XmlIgnore]
    public override ServerEventType Type
    {
        get { return ServerEventType.Achievements; }
    }

    public Achievement Achievement { get; set; }

    public override UINode CreateView( UINode _Group, Rect _Rect, UIContentStyle _Style )
    {
        DeleteEvent();

        if( _Style == UIContentStyle.Dialog )
        {
            return UINotification.Show( ( _Frame, _FrameRect ) =>
            {
                // Achievement must be set before a view is built, because both paths read its
                // Icon, as a string key for the atlas prefetch, and its Name.
                UINotificationView.Create( _Frame, "content", _FrameRect, _Style,
                                          AtlasManager.instance.PrefetchAchievementIcon( Achievement.Icon.ToString() ),
                                          GetTitle(),
                                          GetText(),
                                          UIRender.GetStyle( "dialog_game_notification_center_title" ),
                                          UIRender.GetStyle( "dialog_game_notification_center_text" ), null, null, true );
            } );
        }

        // The list row is fixed at 135 pixels high and carries Date, which the dialog path does
        // not pass.
        return UINotificationView.Create( _Group, "content", new Rect( _Rect.x, _Rect.y, _Rect.width, 135.0f ), _Style,
                                          AtlasManager.instance.PrefetchAchievementIcon( Achievement.Icon.ToString() ),
                                          GetTitle(),
                                          GetText(),
                                          UIRender.GetStyle( "events_box_title" ),
                                          UIRender.GetStyle( "events_box_text" ), null, null, true, null, null, Date );
    }

    private String GetTitle()
    {
        return Language.Get( "NOTIFICATION_MESSAGE_GOT_NEW_ACHIEVEMENT" );
    }

    private String[] GetText()
    {
       return new String[] { Achievement.Name };
    }
}

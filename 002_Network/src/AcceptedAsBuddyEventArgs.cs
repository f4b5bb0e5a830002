/*
 * Builds the notice shown when a player is accepted as a buddy. It appears either as a centred
 * dialog or as a 135-pixel-high row in the events list that also shows the event date. The Social
 * flag picks the wording through GetTitle and GetText, and both view paths call those two methods,
 * so the dialog and the list row show the same strings.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class AcceptedAsBuddyEventArgs : ServerEventArgs
{
    public AcceptedAsBuddyEventArgs()
    {

    }

    public AcceptedAsBuddyEventArgs( Boolean _Offline, DateTime _Date, UInt64 _EventID, Boolean _Social, PlayerInfo _Player ) 
        : base( _Offline, _Date, _EventID )
    {
        Player = _Player;
        Social = _Social;
    }

    [XmlIgnore]
    public override ServerEventType Type
    {
        get { return ServerEventType.Friends; }
    }

    public PlayerInfo Player { get; set; }
    public bool Social { get; set; }

    public override UINode CreateView( UINode _Group, Rect _Rect, UIContentStyle _Style )
    {
        // DeleteEvent is called first, whichever style is requested.
        DeleteEvent();

        // The dialog path returns whatever UINotification.Show returns, and the lambda places the
        // view inside the frame and rectangle it is handed.
        if( _Style == UIContentStyle.Dialog )
        {
            return UINotification.Show( (_Frame, _FrameRect) =>
            {
                UINotificationView.Create( _Frame, "content", _FrameRect, _Style,
                                          null,
                                          GetTitle(),
                                          GetText(),
                                          UIRender.GetStyle( "dialog_game_notification_center_title" ),
                                          UIRender.GetStyle( "dialog_game_notification_center_text" ),
                                          Player );
            } );
        }

        // Non-dialog styles keep the caller's x, y and width but fix the height at 135.
        return UINotificationView.Create( _Group, "content", new Rect( _Rect.x, _Rect.y, _Rect.width, 135.0f ), _Style,
                                          null,
                                          GetTitle(),
                                          GetText(),
                                          UIRender.GetStyle( "events_box_title" ),
                                          UIRender.GetStyle( "events_box_text" ),
                                          Player, null, false, null, null, Date );
    }

    private String[] GetText()
    {
        // Social true gives the generic join line. False formats the friend message with
        // Player.Nick, so Player must be set here.
        return new String[] { Social ? Language.Get( "NOTIFICATION_PLAYER_JOIN_GAME" ) : Utility.StringFormat( Language.Get( "NOTIFICATION_MESSAGE_PLAYER_IS_YOUR_FRIEND" ), Player.Nick ) };
    }

    private String GetTitle()
    {
        // The social title takes two format arguments, the social network name from SocialManager
        // and the nick. The plain title takes neither.
        return Social ? Utility.StringFormat( Language.Get( "NOTIFICATION_MESSAGE_SOCIAL_FRIEND_JOIN_GAME" ), SocialManager.Instance.SocialName, Player.Nick ) : Language.Get( "NOTIFICATION_CONGRATULATIONS" );
    }
}

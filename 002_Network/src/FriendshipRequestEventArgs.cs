/*
 * Handles an incoming friendship request with decline and accept buttons, shown as a dialog
 * notification or as an events-list row. Result starts at None and moves to Ignore or Added.
 * GetButtons reads Result, so a decided request shows one disabled label instead of two buttons.
 * Either choice is applied to every undecided request from the same player in EventManager
 * history, not only to this one. Accepting sends AcceptBuddy for each request, and the reply,
 * success or failure, refreshes friends and deletes that event.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using Network;
using Network.Packets;

public class FriendshipRequestEventArgs : ServerEventArgs
{
    /// <summary>
    /// None means undecided, and only requests still at None are gathered by
    /// GetIncompleteFriendRequests.
    /// </summary>
    public enum RequestResult
    {
        None,
        Ignore,
        Added,
    }

    public FriendshipRequestEventArgs()
    {
        // Submit starts false, as in the other constructor. OnIgnore and OnAdded skip any event
        // whose Submit is true.
        Submit = false;
    }

    public FriendshipRequestEventArgs( Boolean _Offline, DateTime _Date, UInt64 _EventID, PlayerInfo _Player ) : base( _Offline, _Date, _EventID )
    {
        Player = _Player;
        Result = RequestResult.None;
        Submit = false;
    }

    public PlayerInfo Player { get; set; }

    public RequestResult Result { get; set; }

    [XmlIgnore]
    public override ServerEventType Type
    {
        get { return ServerEventType.Friends; }
    }

    public override UINode CreateView( UINode _Group, Rect _Rect, UIContentStyle _Style )
    {
        // The request is not deleted when shown. It stays in history for the list view and for the
        // same-player scan until a decision calls DeleteEvent.
        if( _Style == UIContentStyle.Dialog )
        {
            UINotification notification = null;

            // close is passed as the view's _Action. Because notification is captured as a
            // variable, close acts on the value assigned after Show returns, and it does nothing
            // while that value is still null.
            Action close = () =>
            {
                if ( notification.IsNotNULL() )
                {
                    notification.Remove();
                }
            };

            notification = UINotification.Show( ( _Frame, _FrameRect ) =>
            {
                UINotificationView.Create( _Frame, "content", _FrameRect, _Style,
                                          null,
                                          GetTitle(),
                                          GetText(),
                                          UIRender.GetStyle( "dialog_game_notification_center_title" ),
                                          UIRender.GetStyle( "dialog_game_notification_center_text" ),
                                          Player,
                                          GetButtons( _Style ), _Action: close );
            } ) as UINotification;

            return notification;
        }

        return UINotificationView.Create( _Group, "content", new Rect( _Rect.x, _Rect.y, _Rect.width, 135.0f ), _Style,
                                          null,
                                          GetTitle(),
                                          GetText(),
                                          UIRender.GetStyle( "events_box_title" ),
                                          UIRender.GetStyle( "events_box_text" ),
                                          Player, GetButtons( _Style ), false, null, null, Date );
    }

    private List<FriendshipRequestEventArgs> GetIncompleteFriendRequests()
    {
        List<FriendshipRequestEventArgs> events = new List<FriendshipRequestEventArgs>();

        EventManager.EventsList el = null;

        // History is keyed by event type, and anything under that key that is not a friendship
        // request is skipped by the as cast.
        if( EventManager.instance.History.TryGetValue( Type, out el ) )
        {
            foreach( var e in el.List )
            {
                FriendshipRequestEventArgs friendRequest = e as FriendshipRequestEventArgs;

                // Matching uses Player.ID and Result None, so the list includes this event itself.
                // For example, three undecided requests from player 42 and one already Added give
                // a list of three.
                if( friendRequest != null && friendRequest.Player.ID == Player.ID && friendRequest.Result == RequestResult.None )
                {
                    events.Add( friendRequest );
                }
            }
        }

        return events;
    }

    private String[] GetText()
    {
        // An empty or null Location yields an empty text array rather than one blank line.
        return String.IsNullOrEmpty( Player.Location ) ? new String[ 0 ] : new String[] { Player.Location };
    }

    private String GetTitle()
    {
        return Utility.StringFormat( Language.Get( "NOTIFICATION_MESSAGE_PLAYER_FRIENDSHIP_REQUEST" ), Player.Nick );
    }

    private UINotificationView.UIButtonConfig[] GetButtons( UIContentStyle _Style )
    {
        // Undecided requests get two buttons, decline first and accept second. The button style
        // follows dialog or list, but the icons use the dialog styles in both cases.
        if( Result == RequestResult.None )
        {
            return new UINotificationView.UIButtonConfig[]
            {
                new UINotificationView.UIButtonConfig()
                {
                    ButtonContent = new UIContentButton() { Delegate = OnIgnore, Type = UIContentButton.ButtonType.Negative },
                    Style = _Style == UIContentStyle.Dialog ? UIRender.GetStyle( "dialog_game_notification_decline_button" ) : UIRender.GetStyle( "events_box_decline_button" ),
                    Icon = UIRender.GetStyle( "dialog_game_notification_decline" ),
                },
                new UINotificationView.UIButtonConfig()
                {
                    ButtonContent = new UIContentButton() { Delegate = OnAdded, Type = UIContentButton.ButtonType.Positive },
                    Style = _Style == UIContentStyle.Dialog ? UIRender.GetStyle( "dialog_game_notification_accept_button" ) : UIRender.GetStyle( "events_box_accept_button" ),
                    Icon = UIRender.GetStyle( "dialog_game_notification_accept" ),
                },
            };
        }
        if( Result == RequestResult.Ignore )
        {
            return new UINotificationView.UIButtonConfig[]
            {
                new UINotificationView.UIButtonConfig()
                {
                    // After an ignore, the single button is a label whose Enabled always returns
                    // false, so it cannot be pressed again.
                    ButtonContent = new UIContentButton(){ Text = Language.Get( "NOTIFICATION_BOX_DECLINE" ).ToUpperInvariant(), Type = UIContentButton.ButtonType.Neutral },
                    Style = UIRender.GetStyle( "events_box_decline_disable_button" ),
                    Enabled = ()=> false
                },
            };
        }

        if( Result == RequestResult.Added )
        {
            return new UINotificationView.UIButtonConfig[]
            {
                new UINotificationView.UIButtonConfig()
                {
                    // The accepted label reuses the disabled decline style, as the ignored label
                    // does.
                    ButtonContent = new UIContentButton(){ Text = Language.Get( "NOTIFICATION_BOX_ACCEPTED" ).ToUpperInvariant(), Type = UIContentButton.ButtonType.Neutral },
                    Style = UIRender.GetStyle( "events_box_decline_disable_button" ),
                    Enabled = ()=> false
                },
            };
        }
        return null;
    }

    /// <summary>
    /// Passes OnDelete to DeleteEvent for each undecided request. OnDelete, not this method, is
    /// what sets Result to Ignore and stamps DateOfLastChange.
    /// </summary>
    private void OnIgnore()
    {
        // decline all pending requests from the same player
        foreach( var e in GetIncompleteFriendRequests() )
            if( !e.Submit )
                e.DeleteEvent( e.OnDelete );
    }

    private void OnDelete()
    {
        Result = RequestResult.Ignore;
        DateOfLastChange = DateTime.Now;
    }

    private void OnAdded()
    {
        // accept all pending requests from the same player
        foreach( var e in GetIncompleteFriendRequests() )
        {
            // The loop variable is copied into evt so that each AcceptBuddy callback captures its
            // own request, whatever the compiler's foreach capture rules are.
            var evt = e;
            if( evt.Submit )
                continue;

            // The failure callback also calls OnAccept, so the friends refresh and DeleteEvent
            // happen whether the server accepts or reports an error.
            GameClient.instance.Send( new AcceptBuddy( evt.ID, evt.OnAccept, _Failed: ( _Error ) => evt.OnAccept() ) );
            // Result becomes Added right after sending, without waiting for the reply, so the
            // button turns into the disabled accepted label at once.
            evt.SetResult( RequestResult.Added );
        }
    }

    /// <summary>
    /// Runs on the request that was sent: it refreshes the friend list with true, then deletes this
    /// event.
    /// </summary>
    private void OnAccept()
    {
        FriendManager.instance.RefreshFriends( true );
        DeleteEvent();
    }

    /// <summary>
    /// Besides setting Result and the change time, this clears Submit and marks this event type
    /// dirty in EventManager.
    /// </summary>
    private void SetResult( RequestResult _Result )
    {
        Submit = false;
        Result = _Result;
        DateOfLastChange = DateTime.Now;
        EventManager.instance.SetDirty( Type );
    }
}

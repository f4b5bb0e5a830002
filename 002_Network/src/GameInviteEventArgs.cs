/*
 * Shows an invitation from a player to a table. In dialog style it shows a notification with a
 * Play button, but only while TableManager has no view of that table. List style gives a dated row
 * without buttons, and every other case returns null. The wording depends on whether the table's
 * game is AppConfig.GAME_ID and, for poker, on whether the table is a tournament. The Play button
 * asks TableManager to observe the table if no view exists yet, with MenuMain.Instantiate as the
 * callback.
 */
using Network.Packets;
using System;
using System.Xml.Serialization;
using UnityEngine;

public class GameInviteEventArgs : ServerEventArgs
{
    public GameInviteEventArgs()
    {

    }

    /// <summary>
    /// The date comes from DateTime.Now at construction, not from a server-supplied date.
    /// </summary>
    public GameInviteEventArgs( Boolean _Offline, TableInfo _Table, PlayerInfo _Player )
        : base( _Offline, DateTime.Now )
    {
        PlayerInfo = _Player;
        TableInfo = _Table;
    }

    public PlayerInfo PlayerInfo { get; set; }
    public TableInfo TableInfo { get; set; }

    [XmlIgnore]
    public override ServerEventType Type
    {
        get { return ServerEventType.Other; }
    }

    public override UINode CreateView( UINode _Group, Rect _Rect, UIContentStyle _Style )
    {
        // When the table already has a view, a dialog-style call skips this branch, fails the List
        // check and returns null, so no popup appears.
        if( _Style == UIContentStyle.Dialog && !TableManager.instance.HasTableView(TableInfo) )
        {
            UINotification notification = null;

            Action close = () =>
            {
                if ( notification.IsNotNULL() )
                {
                    notification.Remove();
                }
            };

            notification = UINotification.Show( ( _Frame, _FrameRect ) =>
            {
                // close reads notification only when it runs, so the local copy passed as _Action
                // still removes the popup assigned after Show returns.
                Action temp_method = close;
                UINotificationView.Create( _Frame, "content", _FrameRect, _Style,
                                          null,
                                          GetTitle(),
                                          GetText(),
                                          UIRender.GetStyle( "dialog_game_notification_center_title" ),
                                          UIRender.GetStyle( "dialog_game_notification_center_text" ), 
                                          PlayerInfo, GetButtons( TableInfo ) , _Action: temp_method );
            } ) as UINotification;

            return notification;
        }

        if( _Style == UIContentStyle.List )
        {
            return UINotificationView.Create( _Group, "content", new Rect( _Rect.x, _Rect.y, _Rect.width, 135.0f ), _Style,
                                          null,
                                          GetTitle(),
                                          GetText(),
                                          UIRender.GetStyle( "events_box_title" ),
                                          UIRender.GetStyle( "events_box_text" ),
                                          PlayerInfo, null, false, null, null, Date );
        }
        return null;
    }

    private UINotificationView.UIButtonConfig[] GetButtons(TableInfo _TableInfo)
    {
        return new[]
        {
            new UINotificationView.UIButtonConfig()
            {
                ButtonContent = new UIContentButton()
                {
                    Text = Language.Get( "NOTIFICATION_MESSAGE_PLAY" ).ToUpperInvariant(),
                    Type = UIContentButton.ButtonType.Neutral,
                    Delegate = ()=> 
                    {
                        // The view check is repeated at click time, so a table opened after the
                        // button was built is not observed again.
                        if( !TableManager.instance.HasTableView( _TableInfo ) )
                        {
                            TableManager.instance.Observe( _TableInfo, () => { MenuMain.Instantiate(); }, external: ExternalApp.Location.FRIEND_INVITE, activate: false);
                        }
                    } 
                },
                Style = UIRender.GetStyle( "dialog_game_notification_accept_button" ),
            },
        };
    }

    private String[] GetText()
    {
        // For the app's own game, line one is the tournament buy-in and fee for a poker
        // tournament, blinds and speed for other poker tables, and blinds only for non-poker
        // games. Line two is players out of places; for example, 3 players at a 6-place table
        // format with 3 and 6.
        if( TableInfo.GameID == AppConfig.GAME_ID )
        {
            return new String[] {
                TableInfo.GameID == GameID.Poker ? 
                TableInfo is PokerTournamentTableInfo ? Utility.StringFormat( Language.Get( "TABLE_INFO_TOURNAMENT_BUYIN_FEE" ),
                                                                            Utility.ToDisplayCurrencyString((TableInfo as PokerTournamentTableInfo).TournamentBuyIn),
                                                                            Utility.ToDisplayCurrencyString((TableInfo as PokerTournamentTableInfo).TournamentFee)  ) 
                : Utility.StringFormat( Language.Get( "NOTIFICATION_MESSAGE_INVITE_PLAYER_TABLE_BLINDS_SPEED" ), TableInfo.BlindsToString(),
                                                                                                                 (TableInfo as PokerTableInfo).SpeedToString() ) 
                : Utility.StringFormat( Language.Get( "NOTIFICATION_MESSAGE_INVITE_PLAYER_TABLE_BLINDS" ), TableInfo.BlindsToString() ),
                Utility.StringFormat( Language.Get( "NOTIFICATION_MESSAGE_INVITE_PLAYER_PLAYERS_COUNT" ), TableInfo.Players.Length, TableInfo.Places ),
            };
        }
        else
        {
            // For any other game, the generic message is formatted with that game's title from
            // Account.
            String TitleIfnoAnyGame = Utility.StringFormat(
                Language.Get( "NOTIFICATION_MESSAGE_INVITE_TOPLAY_IN_GAME_ANY" ), Account.instance.GetTitleByGameID( TableInfo.GameID ) );

            // The lookup key is the invite prefix plus the GameID's string form, and the generic
            // text is passed to Language.Get together with a true flag.
            return new String[]
            { 
                Language.Get( Utility.StringFormat("NOTIFICATION_MESSAGE_INVITE_TOPLAY_IN_GAME_{0}", TableInfo.GameID.ToString() ),
                Convert.ToBoolean( 1 ),
                TitleIfnoAnyGame )
            };
        }
    }

    private String GetTitle()
    {
        // The tournament title is used only for a tournament table in the app's own game. Invites
        // to other games always get the play-with title.
        return TableInfo is PokerTournamentTableInfo && TableInfo.GameID == AppConfig.GAME_ID ?
            Utility.StringFormat( Language.Get( "NOTIFICATION_MESSAGE_INVITE_TOURNAMENT_PLAY_WITH" ), PlayerInfo.Nick ) : 
            Utility.StringFormat( Language.Get( "NOTIFICATION_MESSAGE_INVITE_PLAY_TO_PLAY_WITH" ), PlayerInfo.Nick );
    }
}

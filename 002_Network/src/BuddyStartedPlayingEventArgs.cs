/*
 * Describes one buddy who started playing: their player ID, nick, avatar string and the GameID
 * they are in.
 */
using System;

public class BuddyStartedPlayingEventArgs : EventArgs
{
    public BuddyStartedPlayingEventArgs( UInt64 _PlayerID, String _Nick, String _Avatar, GameID _GameID )
    {
        PlayerID = _PlayerID;
        Nick = _Nick;
        Avatar = _Avatar;
        GameID = _GameID;
    }

    public UInt64 PlayerID { get; set; }
    public String Nick { get; set; }
    public String Avatar { get; set; }
    public GameID GameID { get; set; }
}

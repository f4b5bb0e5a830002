/*
 * Reports a friend's online flag and GameID by player ID. The setters are private, so the values
 * are fixed at construction.
 */
using System;

public class FriendStatusChangedEventArgs : EventArgs
{
    public FriendStatusChangedEventArgs( UInt64 _ID, Boolean _Online, GameID _GameID )
    {
        ID = _ID;
        Online = _Online;
        GameID = _GameID;
    }

    public UInt64 ID { get; private set; }
    public Boolean Online { get; private set; }
    public GameID GameID { get; private set; }
}

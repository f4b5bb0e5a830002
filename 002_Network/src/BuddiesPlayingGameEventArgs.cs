/*
 * Reports the IDs of buddies playing one GameID, with a separate total player count that nothing
 * ties to the list length.
 */
using System;
using System.Collections.Generic;

public class BuddiesPlayingGameEventArgs : EventArgs
{
    public BuddiesPlayingGameEventArgs( List<UInt64> _PlayerIDs, Int32 _TotalPlayerCount, GameID _GameID )
    {
        PlayerIDs = _PlayerIDs;
        TotalPlayerCount = _TotalPlayerCount;
        GameID = _GameID;
    }

    public List<UInt64> PlayerIDs { get; set; }
    public Int32 TotalPlayerCount { get; set; }
    public GameID GameID { get; set; }
}

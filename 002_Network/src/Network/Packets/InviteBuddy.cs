/*
 * Sends INVITEBUDDY with the player ID as -p and the table ID as -d, and defines no response
 * parsing of its own.
 */
using System;

namespace Network.Packets {
    public class InviteBuddy : Packet {
    	public InviteBuddy(ulong _PlayerID, ulong _TableID, Action _Success, Action<string> _Failed) :
            base(string.Format("INVITEBUDDY -p{0} -d{1}", _PlayerID, _TableID), _Success, _Failed, null) {
        }
    }
}

/*
 * Sends BLACKJACK_LEAVE for a desk ID, with a success action and no failure or cancel action.
 */
using System;

namespace Network.Packets {
    public class LeaveBlackjackDesk : Packet {
        public LeaveBlackjackDesk(ulong _DeskId, Action _Success) :
            base(string.Format("BLACKJACK_LEAVE -d{0}", _DeskId), _Success, (Action)null, null) {
        }
    }
}

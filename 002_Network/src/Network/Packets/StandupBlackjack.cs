/*
 * Asks the server to stand up from a blackjack table; table 7 becomes BLACKJACK_STANDUP -d7.
 */
namespace Network.Packets
{
    using System;

    public class StandupBlackjack : Packet
    {
        public StandupBlackjack(ulong _TableID, Action _Success, Action<string> _Failed, Action _Cancel) : base(string.Format("BLACKJACK_STANDUP -d{0}", _TableID), _Success, _Failed, _Cancel, true)
        {
        }
    }
}

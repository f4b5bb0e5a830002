namespace Network.Packets
{
    public class BlackjackConfirmBet : Packet
    {
        /// <summary>
        /// Sends BLACKJACK_CONFIRMBET for an amount at a desk place and deal. It has no callbacks
        /// and no request ID.
        /// </summary>
        public BlackjackConfirmBet(ulong _DeskID, ulong _Amount, long _Place, long _DealID) : base($"BLACKJACK_CONFIRMBET -d{_DeskID} -p{_Place} -m{_Amount} -D{_DealID}", true)
        {
        }
    }
}

namespace Network.Packets
{
    public class BlackjackCreateBet : Packet
    {
        /// <summary>
        /// Sends BLACKJACK_CREATEBET for an amount at a desk place and deal. It is resent and has
        /// no callbacks.
        /// </summary>
        public BlackjackCreateBet(ulong _DeskID, ulong _Amount, long _Place, long _DealID) : base($"BLACKJACK_CREATEBET -d{_DeskID} -p{_Place} -m{_Amount} -D{_DealID}", true)
        {
        }
    }
}

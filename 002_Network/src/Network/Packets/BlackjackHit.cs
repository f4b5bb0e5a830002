namespace Network.Packets
{
    public class BlackjackHit : Packet
    {
        /// <summary>
        /// Sends BLACKJACK_HIT for one hand at a place and deal, with no callbacks.
        /// </summary>
        public BlackjackHit(ulong _DeskID, int _Hand, long _Place, long _DealID) : base($"BLACKJACK_HIT -d{_DeskID} -p{_Place} -h{_Hand} -D{_DealID}", true)
        {
        }
    }
}

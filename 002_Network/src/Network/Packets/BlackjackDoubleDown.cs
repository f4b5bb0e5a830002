namespace Network.Packets
{
    public class BlackjackDoubleDown : Packet
    {
        /// <summary>
        /// Sends BLACKJACK_DOUBLEDOWN for one hand at a desk place and deal, with no callbacks
        /// attached.
        /// </summary>
        public BlackjackDoubleDown(ulong _DeskID, int _Hand, long _Place, long _DealID) : base($"BLACKJACK_DOUBLEDOWN -d{_DeskID} -p{_Place} -h{_Hand} -D{_DealID}", true)
        {
        }
    }
}

namespace Network.Packets
{
    public class BlackjackStand : Packet
    {
        /// <summary>
        /// Sends BLACKJACK_STAND for one hand at a place and deal, with no callbacks.
        /// </summary>
        public BlackjackStand(ulong _DeskID, int _Hand, long _Place, long _DealID) : base($"BLACKJACK_STAND -d{_DeskID} -p{_Place} -h{_Hand} -D{_DealID}", true)
        {
        }
    }
}

namespace Network.Packets
{
    public class BlackjackSurrender : Packet
    {
        /// <summary>
        /// Sends BLACKJACK_SURRENDER for one hand at a place and deal, with no callbacks attached.
        /// </summary>
        public BlackjackSurrender(ulong _DeskId, ulong _Hand, long _Place, long _DealID) : base($"BLACKJACK_SURRENDER -d{_DeskId} -p{_Place} -h{_Hand} -D{_DealID}", true)
        {
        }
    }
}

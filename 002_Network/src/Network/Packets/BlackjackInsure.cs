namespace Network.Packets
{
    public class BlackjackInsure : Packet
    {
        /// <summary>
        /// Sends the insurance choice as -i1 or -i0 for a place and deal, without callbacks.
        /// </summary>
        public BlackjackInsure(ulong _DeskID, long _Place, long _DealID, bool _Insurance) : base($"BLACKJACK_INSURE -d{_DeskID} -p{_Place} -D{_DealID} -i{(_Insurance ? 1 : 0)}", true)
        {
        }
    }
}

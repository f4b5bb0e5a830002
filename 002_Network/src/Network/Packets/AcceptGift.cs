namespace Network.Packets
{
    public class AcceptGift : Packet
    {
        /// <summary>
        /// Answers a gift offer with -a1 or -a0, as a non-request packet that is never resent.
        /// </summary>
        public AcceptGift(ulong _OfferID, bool _Accept) : base($"ACCEPT_GIFT -o{_OfferID} -a{(_Accept ? "1" : "0")}", false, false)
        {
        }
    }
}

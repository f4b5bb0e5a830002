namespace Network.Packets
{
    using System;

    public class BlackjackPayInTable : Packet
    {
        /// <summary>
        /// Pays an amount into a table. The packet becomes a request with an ID suffix when either
        /// callback is non-null.
        /// </summary>
        public BlackjackPayInTable(ulong _TableID, long _Amount, System.Action _Success, System.Action _Fail) : base($"BLACKJACK_PAYINTABLE -d{_TableID} -m{_Amount}", _Success, _Fail, null, true)
        {
        }
    }
}

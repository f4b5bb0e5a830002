/*
 * Sends a transfer command; player 42 and amount 1000 give TRANSFER -u42 -m1000.
 */
namespace Network.Packets
{
    using System;

    public class Transfer : Packet
    {
        public Transfer(ulong _PlayerID, long _Amount, Action _Success, Action<string> _Failed, Action _Cancel) : base(string.Format("TRANSFER -u{0} -m{1}", _PlayerID, _Amount), _Success, _Failed, _Cancel, true)
        {
        }
    }
}

/*
 * Sends ACCEPTBUDDY for an ID. It is a request only when _Success is non-null, since the base
 * receives no fail callback.
 */
namespace Network.Packets
{
    using Depracated;
    using System;

    public class AcceptBuddy : Packet
    {
        public AcceptBuddy(ulong _ID, System.Action _Success, System.Action<string> _Failed) : base(string.Format("ACCEPTBUDDY -n{0}", _ID), _Success, (System.Action) null, null, true)
        {
            this.Failed = delegate {
                if (_Failed != null)
                {
                    _Failed(this.ErrorMSG);
                }
            };
        }
    }
}

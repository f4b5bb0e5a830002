/*
 * Builds the status-change command, URL-escaping the text. On success it hands back the status
 * that was sent, not a value from the server.
 */
namespace Network.Packets
{
    using System;
    using UnityEngine;

    public class SetStatus : Packet
    {
        public static int MaxLength;

        static SetStatus()
        {
            MaxLength = 40;
        }

        public SetStatus(string _Status, Action<string> _Success, Action<string> _Failed, Action _Cancel) : base(string.Format("SETSTATUS -s{0}", WWW.EscapeURL(_Status)), null, _Failed, _Cancel, true)
        {
            base.Success = delegate {
                if (_Success != null)
                {
                    _Success(_Status);
                }
            };
        }
    }
}

namespace Network.Packets
{
    using System;
    using UnityEngine;

    public class ChatAdd : Packet
    {
        /// <summary>
        /// Posts chat text to a table. The text is URL-escaped so spaces cannot split the command's
        /// options.
        /// </summary>
        public ChatAdd(ulong _TableID, string _Text, System.Action _Success, System.Action<string> _Failed) : base($"CHATADD -d{_TableID} -m{WWW.EscapeURL(_Text)}", _Success, _Failed, null, true)
        {
        }
    }
}

namespace Network.Packets
{
    using System;
    using UnityEngine;

    public class BuyItem : Packet
    {
        /// <summary>
        /// Sends BUYITEM with the fixed -tVR option and the item ID. It is always a request and is
        /// never resent.
        /// </summary>
        public BuyItem(string _ItemID, System.Action _Success, System.Action<string> _Failed, System.Action _Cancel) : base($"BUYITEM -tVR -i{_ItemID}", _Success, _Failed, _Cancel, false)
        {
        }
    }
}

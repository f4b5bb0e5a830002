using System;
using UnityEngine;

namespace Network.Packets
{
    public class SetNick : Packet
    {
        /// <summary>
        /// Renaming player
        /// </summary>
        /// <param name="_Success">Success callback.</param>
        /// <param name="_Failed">Failure callback with failure reason.</param>
        /// <param name="_Cancel">Cancellation callback.</param>
        public SetNick( string _Nick, Action<string> _Success, Action<string> _Failed, Action _Cancel )
                : base( string.Format( "SETNICK -n{0}", WWW.EscapeURL( _Nick ) ), null, _Failed, _Cancel, true )
        {
            Success = () =>
            {
                if ( _Success != null )
                    _Success( _Nick );
            };
        }
    }
}

/*
 * Sends REMOVEBUDDY for a player ID (7 gives "REMOVEBUDDY -p7") with the caller's callbacks.
 */
using System;


namespace Network.Packets
{
	public class RemoveBuddy : Packet
	{
		public RemoveBuddy( ulong _ID, Action _Success, Action<string> _Failed, Action _Cancel ) : base(
				string.Format( "REMOVEBUDDY -p{0}", _ID ),
				_Success,
				_Failed,
				_Cancel,
				true ) { }
	}
}

/*
 * Sends the bare SAVEAVATAR command and forwards the success, failure and cancel callbacks.
 */
using System;


namespace Network.Packets
{
	public class SaveAvatar : Packet
	{
		public SaveAvatar( Action _Success, Action<string> _Failed, Action _Cancel ) : base( string.Format( "SAVEAVATAR" ), _Success, _Failed, _Cancel, true ) {}
	}		
}

/*
 * Sends REMOVEGIFT with the item ID inserted unescaped after -a, passing the callbacks through.
 */
using System;


namespace Network.Packets
{
	public class RemoveGift : Packet
	{
		public RemoveGift( string _ItemID, Action _Success, Action<string> _Failed, Action _Cancel ) : base(
				string.Format( "REMOVEGIFT -a{0}", _ItemID ),
				_Success,
				_Failed,
				_Cancel ) { }
	}
}

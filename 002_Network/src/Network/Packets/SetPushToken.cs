/*
 * Registers a push token with SETPUSHTOKEN, sending the token after -t and the remote type number
 * after -q.
 */
using System;


namespace Network.Packets
{
	public class SetPushToken : Packet
	{
		public SetPushToken( string _Token, int _RemoteType, Action _Success, Action<string> _Failed ) : base(
				string.Format( "SETPUSHTOKEN -t{0} -q{1}", _Token, _RemoteType ),
				_Success,
				_Failed,
				_Resend:true ) { }
	}
}

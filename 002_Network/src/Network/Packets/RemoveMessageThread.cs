/*
 * Sends REMOVEMESSAGETHREAD for a thread ID, as in "REMOVEMESSAGETHREAD -t3".
 */
namespace Network.Packets
{
	public class RemoveMessageThread : Packet
	{
		public RemoveMessageThread( ulong _ID ) : base(string.Format("REMOVEMESSAGETHREAD -t{0}", _ID), true) { }
	}
}

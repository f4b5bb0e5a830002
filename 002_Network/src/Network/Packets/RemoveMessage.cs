/*
 * Sends REMOVEMESSAGE for one message ID, as in "REMOVEMESSAGE -t3".
 */
namespace Network.Packets
{
	public class RemoveMessage : Packet
	{
		public RemoveMessage( ulong _ID ) : base(string.Format("REMOVEMESSAGE -t{0}", _ID), true) { }
	}
}

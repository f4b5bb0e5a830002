/*
 * Sends NEED_TIMEOUT for one desk; desk 42 gives "NEED_TIMEOUT -d42".
 */
namespace Network.Packets
{
	public class NeedTimeout : Packet
	{
		public NeedTimeout( ulong _DeskId ) : base( string.Format ("NEED_TIMEOUT -d{0}", _DeskId ), true)
		{
		}
	}	
}

/*
 * Sends QUIT, or "QUIT -r1" when a reconnect is requested.
 */
namespace Network.Packets
{
	public class Quit : Packet
	{
		public Quit(bool _Reconnect = false) : base(!_Reconnect ? "QUIT" : "QUIT -r1", true)
		{
		}
	}	
}

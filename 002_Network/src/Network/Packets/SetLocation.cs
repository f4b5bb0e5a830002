using System;
using System.Globalization;


namespace Network.Packets
{
	public class SetLocation : Packet
	{
		/// <summary>
		/// Update location
		/// </summary>
		/// <param name="_Latitude">Location point.</param>
		/// <param name="_Longitude">Location point.</param>
		/// <param name="_Success">Success callback.</param>
		/// <param name="_Failed">Failure callback.</param>
		/// <param name="_Cancel">Cancellation callback.</param>
		public SetLocation( float _Latitude, float _Longitude, Action _Success, Action<string> _Failed, Action _Cancel )
				: base( string.Format( CultureInfo.InvariantCulture, "UPDATELOCATION -a{0} -b{1}", _Latitude, _Longitude ), _Success, _Failed, _Cancel, true ) { }
	}
}

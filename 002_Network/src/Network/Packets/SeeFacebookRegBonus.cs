/*
 * Requests the Facebook registration bonus with SEEFACEBOOKREGBONUS and passes the VALUE attribute
 * of /R/P/FB_REG_BONUS to the success callback as a long.
 */
using System;
using System.Xml.Linq;


namespace Network.Packets
{
	/// <summary>
	/// Packet for SEEFACEBOOKREGBONUS action
	/// </summary>
	public class SeeFacebookRegBonus : Packet
	{
		/// <summary>
		/// Public, and read by the Success closure at call time; it stays 0 until an OK reply is
		/// parsed.
		/// </summary>
		public long Bonus;


		public SeeFacebookRegBonus( Action<long> _Success, Action _Failed ) : base(
				"SEEFACEBOOKREGBONUS",
				null,
				_Failed,
				null,
				true )
		{
			Success = () =>
			{
				if ( _Success != null )
					_Success( Bonus );
			};
		}


		public override void ResponseParser( XContainer _Packet )
		{
			try
			{
				XElement aRoot = _Packet.SelectSingleElement( "/R/R" );
				if ( aRoot != null )
				{
					XAttribute anCode = aRoot.Attribute( "CODE" );
					if ( anCode != null )
					{
						if ( anCode.Value == "ERROR" )
						{
							ErrorMSG = aRoot.GetStrAttr( "MSG" );
						}
						else if ( anCode.Value == "OK" )
						{
							// IsOK is set before the bonus node is read, so a failure while
							// reading it still leaves IsOK true while ErrorMSG gets the generic
							// message.
							IsOK = true;
							XElement aBonusNode = _Packet.SelectSingleElement("/R/P/FB_REG_BONUS");							
							Bonus = aBonusNode.GetLongAttr("VALUE", 0);
						}
					}
					else
						throw new Exception( "Error in SEEFACEBOOKREGBONUS response format: Cant find 'CODE' attribute in R node" );
				}
			}
			catch( Exception anException )
			{
				Print.LogException( anException );
				ErrorMSG = Language.Get( "ERROR_INVALID_RESPONSE_FORMAT" );
			}
		}
	}		
}

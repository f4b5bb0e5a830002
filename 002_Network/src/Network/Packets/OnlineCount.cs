/*
 * Asks for the online count with GETONLINECOUNT and passes the VALUE attribute of /R/P/ONLINECOUNT
 * to the success callback through m_Count.
 */
using System;
using System.Xml.Linq;


namespace Network.Packets
{
	public class OnlineCount : Packet
	{
		/// <summary>
		/// Stays 0 until an OK reply with an ONLINECOUNT node is parsed.
		/// </summary>
		int m_Count;

		/// <summary>
		/// Retrieve current online count in current game.
		/// </summary>
		/// <param name="_Success">Success callback.</param>
		public OnlineCount( Action<int> _Success ) : base( "GETONLINECOUNT", _Resend:true, _isRequest:true )
		{
			Success = () =>
			{
				if ( _Success != null )
					_Success( m_Count );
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
							XElement aDataNode = _Packet.SelectSingleElement( "/R/P/ONLINECOUNT" );
							// An OK reply without ONLINECOUNT is treated as malformed: the throw
							// lands in the catch and IsOK stays unset.
							if ( aDataNode == null )
								throw new Exception( "Error in GETONLINECOUNT response format: Cant find 'ONLINECOUNT' node" );

							m_Count = aDataNode.GetIntAttr( "VALUE" );
							IsOK = true;
						}
					}
					else
						throw new Exception( "Error in GETONLINECOUNT response format: Cant find 'CODE' attribute in R node" );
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

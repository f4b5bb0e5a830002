/*
 * Asks for a blackjack seat with BLACKJACK_PLAYNOW and passes the TableInfo parsed from /R/P/DESK
 * to the success callback through m_TableInfo.
 */
using System;
using System.Xml.Linq;


namespace Network.Packets
{
	/// <summary>
	/// Packet for PLAYNOW action
	/// </summary>
	public class PlayNowBlackjack : Packet
	{
		/// <summary>
		/// Null until an OK reply is parsed.
		/// </summary>
		TableInfo m_TableInfo;


		public PlayNowBlackjack( Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel ) : base( "BLACKJACK_PLAYNOW",
				                                                                                                null,
				                                                                                                _Failed,
				                                                                                                _Cancel,
				                                                                                                true )
		{
			// Reads m_TableInfo when invoked, so it delivers whatever ResponseParser stored.
			Success = () =>
			{
				if ( _Success != null )
					_Success( m_TableInfo );
			};
		}


		/// <summary>
		/// ERROR copies the server's MSG into ErrorMSG. OK parses the desk and only then sets IsOK,
		/// so a parse failure leaves IsOK unset and reports the generic format message.
		/// </summary>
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
							m_TableInfo = TableInfo.Parse( _Packet.SelectSingleElement( "/R/P/DESK" ), GameID.BLACKJACK );
							IsOK = true;
						}
					}
					else
						throw new Exception( "Error in BJ_PLAYNOW response format: Cant find 'CODE' attribute in R node" );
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

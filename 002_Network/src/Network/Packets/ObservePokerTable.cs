/*
 * Sends OBSERVE for a poker desk and builds a PokerTableState from the reply. The desk ID is kept
 * because the reply's /R/P node is parsed together with it. The Success closure passes the state
 * that ResponseParser built, or null when no OK reply was parsed.
 */
using System;
using System.Xml.Linq;


namespace Network.Packets
{
	public class ObservePokerTable : Packet
	{
		PokerTableState m_PokerTableState;
		/// <summary>
		/// Read only by ResponseParser, which passes it to PokerTableState alongside the reply
		/// node.
		/// </summary>
		ulong m_DeskId;

		/// <summary>
		/// Observe other player's stats in Poker desk
		/// </summary>
		/// <param name="_DeskId">Desk ID.</param>
		/// <param name="_Success">Success callback.</param>
		/// <param name="_Failed">Failure callback.</param>
		/// <param name="_Cancel">Cancellation callback.</param>
		public ObservePokerTable( ulong _DeskId, Action<PokerTableState> _Success, Action<string> _Failed, Action _Cancel ) : base(
														string.Format( "OBSERVE -d{0}", _DeskId ),
				                                                                                                                   null,
				                                                                                                                   _Failed,
				                                                                                                                   _Cancel,
				                                                                                                                   true )
		{
			Success = () =>
			{
				if ( _Success != null )
					_Success( m_PokerTableState );
			};
			m_DeskId = _DeskId;
		}


		/// <summary>
		/// The whole /R/P node goes to PokerTableState. Any exception there, or a missing CODE,
		/// ends in the generic invalid-format message, while a missing /R/R changes nothing.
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
							m_PokerTableState = new PokerTableState(_Packet.SelectSingleElement("/R/P"), m_DeskId);
							
							IsOK = true;
						}
					}
					else
						throw new Exception( "Error in OBSERVE response format: Cant find 'CODE' attribute in R node" );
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

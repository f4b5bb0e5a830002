/*
 * Requests a view of a blackjack desk with BLACKJACK_OBSERVE and hands the parsed TableInfo to the
 * caller. ResponseParser stores the table in m_TableInfo on an OK reply, and the Success closure
 * reads that field when it runs. On ERROR the server's MSG becomes ErrorMSG unchanged.
 */
using System;
using System.Xml.Linq;


namespace Network.Packets
{
	/// <summary>
	/// Packet for OBSERVE action. Retrieve pocket card from other player in blackjack
	/// </summary>
	public class ObserveBlackjackTable : Packet
	{
		/// <summary>
		/// Set only by an OK reply; otherwise null.
		/// </summary>
		TableInfo m_TableInfo;


		/// <summary>
		/// Observe other player's stats in blackjack desk
		/// </summary>
		/// <param name="_TableID">Table ID.</param>
		/// <param name="_Success">Success callback.</param>
		/// <param name="_Failed">Failure callback.</param>
		/// <param name="_Cancel">Cancellation callback.</param>
		public ObserveBlackjackTable( ulong _TableID, Action<TableInfo> _Success, Action<string> _Failed, Action _Cancel ) : base(
				                                                                                                                   string.Format( "BLACKJACK_OBSERVE -d{0}", _TableID ),
				                                                                                                                   null,
				                                                                                                                   _Failed,
				                                                                                                                   _Cancel,
				                                                                                                                   true )
		{
			// Replaces the null success action given to the base, because the base takes a
			// parameterless action; the closure forwards the parsed table.
			Success = () =>
			{
				if ( _Success != null )
					_Success( m_TableInfo );
			};
		}


		/// <summary>
		/// A missing /R/R or an unknown CODE leaves IsOK and ErrorMSG unchanged. A missing CODE or
		/// a failure in TableInfo.Parse is logged and reported as the generic invalid-format
		/// message.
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

/*
 * Requests the lottery ticket with SEELOTTERYTICKET, parses /R/P/LOTTERY through
 * NetUtils.ParseLottery into m_Lottery and passes it to the success callback. A cancel reaches the
 * failure callback as "timeout".
 */
using System;
using System.Xml.Linq;


namespace Network.Packets
{
	public class SeeLotteryTicket : Packet
	{
		/// <summary>
		/// Null until an OK reply is parsed.
		/// </summary>
		LotteryDesc m_Lottery;


		public SeeLotteryTicket( Action<LotteryDesc> _Success, Action<string> _Failed ) : base(
				"SEELOTTERYTICKET",
				null,
				_Failed,
				() => { if ( _Failed != null ) _Failed( "timeout" ); },
				true )
		{
			Success = () =>
			{
				if ( _Success != null )
					_Success( m_Lottery );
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
							// IsOK is set only after ParseLottery returns, so a throw there
							// reports the generic format message instead.
							XElement aLotteryNode = _Packet.SelectSingleElement( "/R/P/LOTTERY" );
							m_Lottery = NetUtils.ParseLottery( aLotteryNode );
							IsOK = true;
						}
					}
					else
						throw new Exception( "Error in SEELOTTERYTICKET response format: Cant find 'CODE' attribute in R node" );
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

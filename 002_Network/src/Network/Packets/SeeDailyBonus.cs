/*
 * Requests the daily bonus state with SEEDAILYBONUS and passes a DailyBonusInfo to the success
 * callback. A cancel is reported to the failure callback as "timeout".
 */
using System;
using System.Xml.Linq;


namespace Network.Packets
{
	/// <summary>
	/// Packet for SEEDAILYBONUS action
	/// </summary>
	public class SeeDailyBonus : Packet
	{
		DailyBonusInfo m_DailyBonusInfo;


		public SeeDailyBonus( Action<DailyBonusInfo> _Success, Action<string> _Failed ) : base(
				"SEEDAILYBONUS",
				null,
				_Failed,
				() => { if ( _Failed != null ) _Failed( "timeout" ); },
				true )
		{
			Success = () =>
			{
				if ( _Success != null )
					_Success( m_DailyBonusInfo );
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
							IsOK = true;
						}

						// Runs whenever CODE is present, after both ERROR and OK, so an error
						// reply still builds a DailyBonusInfo from /R/P/DAILY_BONUS. A throw here
						// after OK leaves IsOK true while ErrorMSG gets the generic message.
						m_DailyBonusInfo = new DailyBonusInfo( _Packet.SelectSingleElement( "/R/P/DAILY_BONUS" ) );
					}
					else
						throw new Exception( "Error in SEEDAILYBONUS response format: Cant find 'CODE' attribute in R node" );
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

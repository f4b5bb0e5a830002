/*
 * Asks which desks hold given users and returns them as TableInfo[]. One constructor sends the
 * list from Utility.GenerateUsersList with -f0; the other sends only -f1. Both deliver m_Tables
 * through the Success closure, and neither supplies a cancel callback.
 */
using System;
using System.Xml.Linq;


namespace Network.Packets
{
	public class SearchUser : Packet
	{
		/// <summary>
		/// Filled from /R/P/DESKS/DESK on an OK reply, parsed with GameID.INVALID rather than the
		/// current game.
		/// </summary>
		TableInfo[] m_Tables;

		public SearchUser(PlayerInfo[] _Friends, Action<TableInfo[]> _Success, Action<string> _Failed ) : base(
				string.Format("SEARCHUSER -u{0} -f0", Utility.GenerateUsersList(_Friends)),
				null,
				_Failed,
				null,
				true)
		{
			Success = () =>
			{
				if ( _Success != null )
					_Success( m_Tables );
			};
		}

		public SearchUser(Action<TableInfo[]> _Success, Action<string> _Failed ) : base(
				"SEARCHUSER -f1",
				null,
				_Failed,
				null,
				true)
		{
			Success = () =>
			{
				if ( _Success != null )
					_Success( m_Tables );
			};
		}


		/// <summary>
		/// A missing CODE or a table parse failure is logged and reported as the generic
		/// invalid-format message, with IsOK left unset.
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
							m_Tables = NetUtils.ParseAllTables( _Packet.SelectElements( "/R/P/DESKS/DESK" ), GameID.INVALID );
							IsOK = true;
						}
					}
					else
						throw new Exception( "Error in SEARCHUSER response format: Cant find 'CODE' attribute in R node" );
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

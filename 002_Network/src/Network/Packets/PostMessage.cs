/*
 * Sends POSTMESSAGE with optional player and thread keys joined without a space, then URL-escaped
 * text. Player 5, thread 9 and text "hi" give "POSTMESSAGE -p5-t9 -shi".
 */
using System;
using UnityEngine;


namespace Network.Packets
{
	public class PostMessage : Packet
	{
		MessageThread m_MessageThread;

		public PostMessage( ulong? _PlayerID, ulong? _ThreadID, string _Text ) : base(string.Format("POSTMESSAGE {0} {1}", CreateKey(_PlayerID, _ThreadID), CreateText(_Text)), true) { }


		static string CreateKey( ulong? _PlayerID, ulong? _ThreadID )
		{
			string anKey = string.Empty;
			if ( _PlayerID != null )
				anKey += string.Format( "-p{0}", _PlayerID.Value );
			if ( _ThreadID != null )
				anKey += string.Format( "-t{0}", _ThreadID.Value );

			return anKey;
		}


		static string CreateText( string _Text )
		{
			// Null or empty text sends no -s argument.
			return String.IsNullOrEmpty( _Text ) ? String.Empty : String.Format( "-s{0}", WWW.EscapeURL( _Text ) );
		}
	}
}

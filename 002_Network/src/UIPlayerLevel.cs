/*
 * Shows a player's Level as formatted text. Create caches the level and builds the label from it.
 * Update polls every frame and rewrites the text only when the level changes.
 */
using UnityEngine;

public class UIPlayerLevel : UINode {
	private PlayerInfo	m_Player	= null;
	/// <summary>
	/// Last level shown, used by Update to skip unchanged frames.
	/// </summary>
	private int	m_Value	= 0;
	private UIText	m_Label	= null;

	public UIPlayerLevel () {
	}

	static public UIPlayerLevel Create ( UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, UIStyle _Style ){
		UIPlayerLevel _UILevel	= UITools.CreateObject< UIPlayerLevel >( _Group, _ID );
		
		_UILevel.Create( _Rect, _Profile, _Style );
		
		return _UILevel;
	}

	void Update () {
		if ( m_Label.IsNotNULL() && m_Player.Level != m_Value )	{
			m_Value	= m_Player.Level;
			
			m_Label.Text	= Level2String( m_Value );
		}
	}

	public void Create ( Rect _Rect, PlayerInfo _Profile, UIStyle _Style ) {
		base.Create( _Rect );
		
		m_Player	= _Profile;
		m_Value	= m_Player.Level;
		
		m_Label	= UIText.Create( this, "val", RectInLCS, Level2String( m_Value ), _Style );
	}

	string Level2String( int _Level ) {
		// The "N" format applies CurrencyFormatInfo's group separator and decimal-digit count to
		// the integer.
		return _Level.ToString( "N", Utility.CurrencyFormatInfo );
	}
}

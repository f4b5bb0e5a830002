/*
 * Shows a player's Gold as formatted text. Create caches the current value and builds the label
 * from it. Update then polls every frame and reformats only when Gold differs from the cache. Full
 * is a formatter that callers can pass in.
 */
using System;

using UnityEngine;

public class UIPlayerCoins : UINode {
	private PlayerInfo	m_Player	= null;
	/// <summary>
	/// Cached Gold value, compared against each frame.
	/// </summary>
	private double	m_Value	= 0;
	private System.Func< double, string >	m_Convert	= null;
	private UIText	m_Label	= null;

	public UIPlayerCoins () {
	}

	static public UIPlayerCoins Create ( UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, UIStyle _Style, System.Func< double, string > _Convert ){
		UIPlayerCoins _UICoins	= UITools.CreateObject< UIPlayerCoins >( _Group, _ID );
		
		_UICoins.Create( _Rect, _Profile, _Style, _Convert );
		
		return _UICoins;
	}

	void Update () {
		if ( m_Label.IsNotNULL() && m_Player.Gold != m_Value )	{
			m_Value	= m_Player.Gold;
			
			m_Label.Text	= m_Convert( m_Value );
		}
	}

	public void Create ( Rect _Rect, PlayerInfo _Profile, UIStyle _Style, System.Func< double, string > _Convert ) {
		base.Create( _Rect );
		
		m_Player	= _Profile;
		m_Convert	= _Convert;
		m_Value	= m_Player.Gold;
		
		m_Label	= UIText.Create( this, "val", RectInLCS, m_Convert( m_Value ), _Style );
	}

	static public string Full ( double _Value ) {
		// "N" gives grouped digits, using the separators and decimal count from
		// CurrencyFormatInfo.
		return _Value.ToString( "N", Utility.CurrencyFormatInfo );
	}
}

/*
 * Shows a player's Amount as text and refreshes it only when the value changes. The static Create
 * builds the node through UITools, and the instance Create stores the player and formatter and
 * adds a child label with the first formatted value. The per-frame Update compares against the
 * cached value. Compact and Full are ready-made formatters that callers can pass in.
 */
using System;

using UnityEngine;

public class UIPlayerAmount : UINode {
	private PlayerInfo	m_Player	= null;
	/// <summary>
	/// Last value shown; the comparison in Update uses it so the text is rebuilt only on change.
	/// </summary>
	private double	m_Amount	= 0;
	private System.Func< double, string >	m_Convert	= null;
	private UIText	m_Label	= null;

	public UIPlayerAmount () {
	}

	static public UIPlayerAmount Create ( UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, UIStyle _Style, System.Func< double, string > _Convert ){
		UIPlayerAmount _UIAmount	= UITools.CreateObject< UIPlayerAmount >( _Group, _ID );
		
		_UIAmount.Create( _Rect, _Profile, _Style, _Convert );
		
		return _UIAmount;
	}

	void Update () {
		// The label check also stops Update from touching m_Player before Create has run.
		if ( m_Label.IsNotNULL() && m_Player.Amount != m_Amount )	{
			m_Amount	= m_Player.Amount;
			
			m_Label.Text	= m_Convert( m_Amount );
		}
	}

	public void Create ( Rect _Rect, PlayerInfo _Profile, UIStyle _Style, System.Func< double, string > _Convert ) {
		base.Create( _Rect );
		
		m_Player	= _Profile;
		m_Convert	= _Convert;
		m_Amount	= m_Player.Amount;
		
		m_Label	= UIText.Create( this, "nick", RectInLCS, m_Convert( m_Amount ), _Style );
	}

	static public string Compact ( double _Amount ) {
		return Utility.ToDisplayCurrencyString( _Amount, true, false, false, true );
	}

	static public string Full ( double _Amount ) {
		// The "C" format takes its symbol, separators and decimals from
		// Utility.CurrencyFormatInfo.
		return _Amount.ToString( "C", Utility.CurrencyFormatInfo );
	}
}

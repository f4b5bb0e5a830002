/*
 * Shows the gift returned by a delegate as a shop-item icon, or a default gift button when no shop
 * item matches. Create stores the delegate, click callback and flip flag. It then builds the
 * optional default button, a container holding the web image, an optional daily-bonus badge and an
 * invisible buy button. Finally it runs Update once so visibility is right before the first frame.
 * While gifts are enabled, each Update resolves the property to a shop item and switches between
 * the container and the default button. It mirrors the image when flipped and when the item allows
 * it. The icon is re-requested only when the delegate returns a different object, tracked in
 * m_PrevPropertyValue.
 */
using System;
using UnityEngine;

public class UIPlayerGift : UINode {
	public delegate Property PrefetchGift();

	private PrefetchGift	m_GetPropertyDelegate	= null;
	private UINode	m_DefGift	= null;
	private UINode	m_CurGift	= null;
	private UIWebImage	m_CurGiftImage	= null;
	private bool	m_Flip	= false;
	
	private System.Action	m_OnClick	= null;

	/// <summary>
	/// Property object whose icon was last requested; Update and ChangeReflectType share it to
	/// avoid repeat requests.
	/// </summary>
	private Property		m_PrevPropertyValue = null;

	public UIPlayerGift () {	
	}

	static public UIPlayerGift Create ( UINode _Group, string _ID, Rect _Rect, PrefetchGift _GetPropertyDelegate, System.Action _OnClick, bool _Flip = false, bool _EnableGiftButton = true ){
		UIPlayerGift _UIGift	= UITools.CreateObject< UIPlayerGift >( _Group, _ID );
		
		_UIGift.Create( _Rect, _GetPropertyDelegate, _OnClick, _Flip, _EnableGiftButton );
		
		return _UIGift;
	}

	static public UIStyle GiftStyle { get {
		return AppConfig.IS_HD ? 
						UIRender.GetStyle("game_opponent_gift_hd") :
						UIRender.GetStyle("game_opponent_gift");
	}}

	public bool Flip { get {return m_Flip;} set {m_Flip = value;} }

	void Update () {
		// Both flags start as EnableGifts, so disabling gifts hides the container and the default
		// button alike.
		bool _Show	= Account.instance.EnableGifts;
		bool _Show2	= Account.instance.EnableGifts;

		if ( m_GetPropertyDelegate != null && Account.instance.EnableGifts )	{
			Property _Property	= m_GetPropertyDelegate();
			ShopItem _ShopItem	= _Property != null ? ShopManager.instance.GetItemByTypeID( _Property.TypeID ) : null;
			// A missing shop item counts as flippable, but reflection changes only when an item
			// exists.
			bool _Flippable = _ShopItem == null || _ShopItem.Flippable;
			
			if( m_CurGift.IsNotNULL()) {
				_Show	= _ShopItem != null;
				if ( _ShopItem != null ) ChangeReflectType( ( _Flippable && m_Flip ) ? UIReflectType.Horizontal : UIReflectType.None );
			}
			
			if ( m_DefGift.IsNotNULL() ) {
				_Show2	= _ShopItem == null;
			}

			if ( m_CurGiftImage.IsNotNULL() ) {
				Property _PropertyTemp	= m_GetPropertyDelegate();

				// The test is by reference, so a new Property instance triggers a request even
				// when its contents are equal.
				if( !ReferenceEquals( _PropertyTemp, m_PrevPropertyValue ) ) {
					m_PrevPropertyValue = _PropertyTemp;
					m_CurGiftImage.ImageRequest = GetImageRequst();
				}
			}
		}

		if ( m_CurGift.IsNotNULL() ) {
			m_CurGift.gameObject.SetActive( _Show );
		}

		if ( m_DefGift.IsNotNULL() ) {
			m_DefGift.gameObject.SetActive( _Show2 );
		}
	}

	void ChangeReflectType( UIReflectType _ReflectType )
	{		
		if( m_CurGiftImage.IsNotNULL() && _ReflectType != m_CurGiftImage.ReflectType ) {
			m_CurGiftImage.ChangeReflectType( _ReflectType );

			// Recording the property here keeps Update's reference check from requesting the same
			// icon again.
			m_PrevPropertyValue = m_GetPropertyDelegate();
			m_CurGiftImage.ImageRequest = GetImageRequst();
		}
	}

	/// <summary>
	/// Returns null when the delegate gives null or the type ID has no shop item; otherwise it
	/// returns the prefetched icon style.
	/// </summary>
	UIStyle	GetImageRequst()
	{
		Property	_Property	= m_GetPropertyDelegate();
		if ( _Property != null )	{
			ShopItem	_ShopItem	= ShopManager.instance.GetItemByTypeID( _Property.TypeID );
			if ( _ShopItem != null )	{
				return AtlasManager.instance.PrefetchStoreItemIcon( _ShopItem.Icon );
			}
			return null;
		}
		return null;
	}

	void Create ( Rect _Rect, PrefetchGift _GetPropertyDelegate, System.Action _OnClick, bool _Flip, bool _EnableGiftButton ) {
		base.Create( _Rect );
		
		m_GetPropertyDelegate	= _GetPropertyDelegate;
		m_OnClick	= _OnClick;
		m_Flip	= _Flip;
		
		// Without the gift button, m_DefGift stays null, and the null checks in Update skip it.
		if ( _EnableGiftButton ) {
			m_DefGift	= UIButton.Create( this, "defgift", RectInLCS, string.Empty, GiftStyle, () => {
					if ( m_OnClick != null )	{
						m_OnClick();
					} else {
						Print.LogError ( "m_OnClick is null!" );
					}
			}, UIButtonHoverModificator.DarkeningEffect );
		}
		
		m_CurGift	= UINode.Create( this, "current_gift_container", RectInLCS, false );
		
		// The initial reflection follows only m_Flip; Update resets it to None if the item turns
		// out not to be flippable.
		m_CurGiftImage	= UIWebImage.Create( m_CurGift, "curgift", RectInLCS, GetImageRequst(), false, true, UIScaleMode.ScaleToFit, ( m_Flip ) ? UIReflectType.Horizontal : UIReflectType.None );

		Property property = m_GetPropertyDelegate();
		// The badge is decided once here, at the top-right corner inset by 4, and later property
		// changes don't add or remove it.
		if( property != null && property.IsDailyBonus ) {
			UIImage.Create( m_CurGift, "daily_bonus_badge", 
							new Rect( RectInLCS.xMax - 4, RectInLCS.yMin + 4, 0, 0 ), 
							UIRender.GetStyle("daily_bonus_gift_badge") );
		}
		if ( _EnableGiftButton )	{
			// A transparent button over the container; unlike the default button, it does nothing
			// when m_OnClick is null.
			UIButton.Create( m_CurGift, "button_buygift", RectInLCS, string.Empty, UIStyle.none, () => {
				if ( m_OnClick != null )	{
					m_OnClick();
				}
			}, null );
		}

		Update();
	}
}

/*
 * Builds one store panel with a title, a fixed-height content frame showing a loader, and a
 * centred row of buttons, stacked top to bottom. It then asks PaymentManager for store tiers. On
 * success, the caller's selector picks one tier, which replaces the loader with a tier view and
 * enables the buy button. On failure, the message fills the content area.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// UIStoreItem. Represents a panel in UIStoreItemList
/// </summary>
public class UIStoreItem : UINode
{
    ///--------------------------------------------------------------------------------
	public static UIStoreItem Create( UINode _Group, string _ID, UnityEngine.Rect _Rect
        , UIContentButton[] _Buttons, string _Title
        , Action _ClickAction, StoreItem.Select _Select, PaymentManager.ItemRequestDesc _Request )
    {
        UIStoreItem _Instance = UITools.CreateObject<UIStoreItem>( _Group, _ID );

        _Instance.Create( _Rect, _Buttons, _Title, _ClickAction, _Select, _Request );

        return _Instance;
    }

    private void Create( UnityEngine.Rect _Rect, UIContentButton[] _Buttons, string _Title, Action _ClickAction, StoreItem.Select _Select, PaymentManager.ItemRequestDesc _Request )
	{
        // Content is created before the loader and the tier request, which both read its rect, and
        // the buttons are created before the request so that a success reply finds m_BuyButton.
        Create( _Rect );

        // store _Select
        m_Select = _Select;

        float _CurrentOffset = 0f;

        CreateTitle( ref _CurrentOffset, _Title );

        CreateContent( ref _CurrentOffset );

        CreateLoader();

        CreateButtons( ref _CurrentOffset, _Buttons, _ClickAction );
        
        PaymentManager.instance.RequestStoreTiers( _Request, m_Content.RectInLCS
            , _Items => OnLoadingItemsSuccess( _Items )
            , _Msg => OnLoadingFailed( _Msg ) );

        // Height is the stacked offset plus 15: a 40 title, 270 content and 20 + 72 buttons give
        // 402, which becomes 417.
        _CurrentOffset += 15f;

        // update actual height
        RectInLCS = new UnityEngine.Rect( 0, 0, RectInLCS.width, _CurrentOffset );
    }

    private void OnLoadingItemsSuccess( List<PaymentManager.StoreTier> _Items )
    {
        // Returns early if this node is reported gone when the reply runs.
        if( ExtensionUINode.IsNULL( this ) ) return;

        if( m_Select == null ) return;

        // If the selector returns null or a non-StoreTier, the method stops here, leaving the
        // loader up and the buy button disabled.
        m_Item = m_Select( new List<StoreItem>( _Items.Cast<StoreItem>() ) ) as PaymentManager.StoreTier;

        if( m_Item == null ) return;

        UpdateItem();
    }

    private void UpdateItem()
    {
        // remove loader
        RemoveLoader();

        // remove content
        m_Content.RemoveAllNodes();

        // create store item
        UIStoreTierView.Create( m_Content, "store_item", m_Content.RectInLCS, UIRender.GetStyle( "store_chips_buy_button" ), m_Item, UnityEngine.Vector2.zero, null, false );

        // enable Buy button
        if( ExtensionUINode.IsNotNULL( m_BuyButton ) )
        {
            m_BuyButton.SetState( true );

            // Uses the tier's own title if it is set, and otherwise the localized buy text
            // formatted with the price.
            m_BuyButton.Text = !string.IsNullOrEmpty( m_Item.BuyButtonTitle )
                ? m_Item.BuyButtonTitle
                : Utility.StringFormat( Language.Get( "STORE_BUTTON_BUY" ), m_Item.Price );
        }
    }
  
    private void OnLoadingFailed( string _Msg )
    {
        if( ExtensionUINode.IsNULL( this ) ) return;

        // remove loader
        RemoveLoader();

        // remove content
        m_Content.RemoveAllNodes();

        // create error message
        UIText.Create( m_Content, "error"
            , new UnityEngine.Rect( 0f, 0f, m_Content.RectInLCS.width, m_Content.RectInLCS.height ), _Msg, UIRender.GetStyle( "menu_message_label" ), false, null );
    }

    private void RemoveLoader()
    {
        if( ExtensionUINode.IsNotNULL( m_Loader ) )
        {
            m_Loader.Remove();
            m_Loader = null;
        }
    }

    private void CreateLoader()
    {
        // The loader is a child of the panel, not of m_Content, so clearing the content does not
        // remove it; RemoveLoader does that separately.
        m_Loader = UILoader.Create( this, "loader", m_Content.Rect, Language.Get( "STORE_CONNECTING_TO_STORE" ), null, null );
    }

    private void CreateTitle( ref float _Offset, string _Title )
    {
        if( string.IsNullOrEmpty( _Title ) ) return;

        // check title style
        var _TitleStyle = UIRender.GetStyle( "dialog_title" );

        // calculate title height
        float _TitleHeight = _TitleStyle.CalcHeight( _Title, RectInLCS.width - _TitleStyle.Padding.horizontal )
            + _TitleStyle.Padding.vertical;

        // add Title
        var _TitleRect = new UnityEngine.Rect( 0f, _Offset, RectInLCS.width, _TitleHeight );

        UIText.Create( this, "title", _TitleRect, _Title, _TitleStyle, false, null );

        _Offset += _TitleHeight;
    }
    
    private void CreateContent( ref float _Offset )
    {
        // add content
        var _ContentRect = new UnityEngine.Rect( 10f, _Offset, RectInLCS.width - 20f, 270f );

        // m_Content is assigned in this callback; CreateLoader and the request read it right
        // afterwards.
        UIUtils.CreateInnerFrame( this, _ContentRect, _Area => m_Content = Create( this, "content", _Area ) );

        _Offset += _ContentRect.height;
    }

    private void CreateButtons( ref float _Offset, UIContentButton[] _Buttons, Action _ClickAction )
	{
	    var _HasButtons = _Buttons != null && _Buttons.Length > 0;

	    if( !_HasButtons )
	    {
	        return;
	    }

	    float _ButtonWidth = 244;
	    float _ButtonHeight = 72;

        // Buttons use 244-wide cells centred as a group, each inset 15 per side and 51 high; with
        // a 600 panel and two buttons, the rects start at x 71 and 315.
        _Offset += 20;

        // buttons are centered horizontally
        float _StartX = ( RectInLCS.width - _ButtonWidth * _Buttons.Length ) * 0.5f;

	    for( int i = 0; i < _Buttons.Length; i++ )
	    {
	        var _Button = _Buttons[i];

	        var _ButtonRect = new UnityEngine.Rect( _StartX + 15f, _Offset - 5f + 13f, _ButtonWidth - 30f, _ButtonHeight + 10f - 31f );

	        var _ButtonName = string.Format( "button_{0}", i );

            // Because _Button is declared inside the loop, each closure keeps its own button; a
            // positive button buys first, then runs its own delegate and the caller's action.
            UIButton _Node = UIButton.Create
            (
                group: this,
                name: _ButtonName,
                rect: _ButtonRect,
                clickable: true,
                draggable: false,
                checkedEnabled: false,
                text: _Button.Text,
                style: ExtensionButtonType.ToStyle( _Button.Type ),
                action: () =>
                {
                    if( _Button.Type == UIContentButton.ButtonType.Positive )
                    {
                        BuyItem();
                    }
                    
                    if( _Button.Delegate != null )
                    {
                        _Button.Delegate();
                    }

                    if( _ClickAction != null )
                    {
                        _ClickAction();
                    }
                },
                processing: UIButtonHoverModificator.AppearingEffect,
                parentStyle: null
            );

	        // The positive button stays disabled until a tier loads; if there are several positive
	        // buttons, the last one is kept.
	        if( _Button.Type == UIContentButton.ButtonType.Positive )
	        {
	            m_BuyButton = _Node;
                m_BuyButton.SetState( false );
	        }

            _StartX += _ButtonWidth;
	    }

        _Offset += _ButtonHeight;
	}

    private void BuyItem()
    {
        PaymentManager.instance.Purchase( m_Item, null );
    }

    private StoreItem.Select m_Select;
    private UINode m_Loader;
    private UINode m_Content;

    private UIButton m_BuyButton;

    private PaymentManager.StoreTier m_Item;
}

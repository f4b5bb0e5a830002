/*
 * Presents a gift offer that the player can accept or decline. The gift is resolved from GiftID
 * through ShopManager on every call, and no view is built when the shop has no such item. Dialog
 * style opens a notification dialog with accept and decline actions. List style gives a row whose
 * buttons show the decision once made. Decision sends AcceptGift at most once, records the result
 * and marks the Gifts history dirty.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using Network.Packets;

public class GiftOfferEventArgs : ServerEventArgs
{
    /// <summary>
    /// Result stays None until Decision runs, then becomes Accept or Decline. It never changes
    /// afterwards, because Decision returns early once it is set.
    /// </summary>
    public enum DecisionResult
    {
        None,
        Accept,
        Decline,
    }

    public GiftOfferEventArgs()
    {

    }

    public GiftOfferEventArgs( Boolean _Offline, UInt64 _OfferID, String _GiftID, UInt64 _FromID, String _FromNick, String _FromAvatar ) : base( _Offline )
    {
        OfferID = _OfferID;
        GiftID = _GiftID;
        FromID = _FromID;
        FromNick = _FromNick;
        FromAvatar = _FromAvatar;
    }

    public UInt64 OfferID { get; set; }
    public String GiftID { get; set; }
    public UInt64 FromID { get; set; }
    public String FromNick { get; set; }
    public String FromAvatar { get; set; }
    public DecisionResult Result { get; set; }

    [XmlIgnore]
    public override ServerEventType Type
    {
        get { return ServerEventType.Gifts; }
    }

    /// <summary>
    /// A view is valid only when ShopManager knows GiftID, whatever the style.
    /// </summary>
    public override Boolean HasValidView( UIContentStyle _Style )
    {
        return GetShopItem().IsNotNULL();
    }

    public override UINode CreateView( UINode _Group, Rect _Rect, UIContentStyle _Style )
    {
        // Unlike a received gift, the offer is not deleted here, and its Result is kept for the
        // list buttons.
        if( !HasValidView( _Style ) )
            return null;

        ShopItem shopItem = GetShopItem();
        UIDialogModal dialog = null;
       
        // Both handlers defer to Decision, so the result is set only when the player acts.
        Action decline = () => Decision( false );
        Action accept = () => Decision( true );
        if( _Style == UIContentStyle.Dialog )
        {
            // A FromID of 0 shows the casino as sender; any other ID shows FromNick in the user
            // format, both upper-cased.
            String sender = FromID > 0 ? Utility.StringFormat( Language.Get( "NOTIFICATION_GIFT_USER" ).ToUpperInvariant(), FromNick ) : Language.Get( "NOTIFICATION_GIFT_CASINO" ).ToUpperInvariant();

            // Decline is wired twice, once as the decline action and once as a further callback.
            // The Result guard in Decision stops a second call from sending another packet.
            dialog = UIDialogNotification.Instantiate( sender, String.Empty, shopItem.Name, false, Language.Get( "NOTIFICATION_GIFT_OFFER_TEXT" ), UIDialogNotificationContent.BannerColor.Red, AtlasManager.instance.PrefetchStoreItemIcon( shopItem.Icon ),
                Language.Get( "GIFT_OFFER_ACCEPT" ).ToUpperInvariant(), accept, false, UIDialog.BehaviourType.HideIfHidden, null, Language.Get( "GIFT_OFFER_DECLINE" ).ToUpperInvariant(), decline, () => Decision( false ), null, new UISize( 128.0f, 128.0f ) );
        }
        else if( _Style == UIContentStyle.List )
        {
            return UINotificationView.Create( _Group, "content", new Rect( _Rect.x, _Rect.y, _Rect.width, 135.0f ), _Style,
                                      AtlasManager.instance.PrefetchStoreItemIcon( shopItem.Icon ),
                                      GetTitle(),
                                      GetText(),
                                      UIRender.GetStyle( "events_box_title" ),
                                      UIRender.GetStyle( "events_box_text" ), null, GetButtons(), shopItem.IsProperty, null, null, Date );
        }
        // For a style other than Dialog or List, dialog is still null, so null is returned.
        return dialog;
    }

    private UINotificationView.UIButtonConfig[] GetButtons()
    {
        // While undecided, the list row gets null as its button set. After a decision it shows one
        // disabled label, declined or accepted, both in the disabled decline style.
        if( Result == DecisionResult.Decline )
        {
            return new[]
            {
                new UINotificationView.UIButtonConfig()
                {
                    ButtonContent = new UIContentButton(){ Text = Language.Get( "NOTIFICATION_BOX_DECLINE" ).ToUpperInvariant(), Type = UIContentButton.ButtonType.Neutral },
                    Style = UIRender.GetStyle( "events_box_decline_disable_button" ),
                    Enabled = ()=> false
                },
            };
        }
        else if( Result == DecisionResult.Accept )
        {
            return new[]
            {
                new UINotificationView.UIButtonConfig()
                {
                    ButtonContent = new UIContentButton(){ Text = Language.Get( "NOTIFICATION_BOX_ACCEPTED" ).ToUpperInvariant(), Type = UIContentButton.ButtonType.Neutral },
                    Style = UIRender.GetStyle( "events_box_decline_disable_button" ),
                    Enabled = ()=> false
                },
            };
        }
        return null;
    }

    private String GetTitle()
    {
        ShopItem shopItem = GetShopItem();
        // Returns null when the item is missing; CreateView does not reach this case because it
        // checks HasValidView first.
        return shopItem.IsNULL() ? null : shopItem.Name;
    }

    private String[] GetText()
    {
        // Uses the same sender rule as the dialog, but without upper-casing and with the box's
        // casino text.
        return new String[] { 
            FromID > 0 ? Utility.StringFormat( Language.Get( "NOTIFICATION_GIFT_USER" ),
            FromNick ) : 
            Language.Get( "NOTIFICATION_BOX_GIFT_FROM_CASINO" )
        };
    }

    private ShopItem GetShopItem()
    {
        return ShopManager.instance.GetItemByTypeID( GiftID );
    }

    private void Decision( Boolean _Accept )
    {
        // The first call decides. For example, Accept followed by a dismiss that calls
        // Decision(false) leaves Result at Accept and sends one packet.
        if( Result != DecisionResult.None )
            return;
        GameClient.instance.Send( new AcceptGift( OfferID, _Accept ) );
        Result = _Accept ? DecisionResult.Accept : DecisionResult.Decline;
        DateOfLastChange = DateTime.Now;
        // The change time and SetDirty flag this Gifts event as changed in EventManager.
        EventManager.instance.SetDirty( Type );
    }
}

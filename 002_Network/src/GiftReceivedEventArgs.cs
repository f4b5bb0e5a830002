/*
 * Shows a gift the player has received, looked up by GiftID in ShopManager. The event is deleted
 * first, and nothing is built if the shop does not know the item. In dialog style, bonus gifts
 * open a notification dialog with an OK button and other gifts use the compact notification; list
 * style gives a dated row. Bonus also swaps which of the item name and the sender line is the
 * title.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

using Network.Packets;

// received player gift
public class GiftReceivedEventArgs : ServerEventArgs
{
    public GiftReceivedEventArgs()
    {

    }

    public GiftReceivedEventArgs( Boolean _Offline, String _GiftID, UInt64 _FromID, String _FromNick, String _Avatar, Boolean _Bonus )
        : base( _Offline )
    {
        GiftID = _GiftID;
        FromID = _FromID;
        FromNick = _FromNick;
        Avatar = _Avatar;
        Bonus = _Bonus;
    }

    public String GiftID { get; set; }
    public UInt64 FromID { get; set; }
    public String FromNick { get; set; }
    public String Avatar { get; set; }
    public Boolean Bonus { get; set; }

    [XmlIgnore]
    public override ServerEventType Type
    {
        get { return ServerEventType.Gifts; }
    }

    public override Boolean HasValidView( UIContentStyle _Style )
    {
        return GetShopItem().IsNotNULL();
    }

    public override UINode CreateView( UINode _Group, Rect _Rect, UIContentStyle _Style )
    {
        // DeleteEvent runs before the validity check, so an event whose item is missing is still
        // deleted and returns null.
        DeleteEvent();

        if( !HasValidView( _Style ) )
            return null;

        ShopItem shopItem = GetShopItem();

        if( _Style == UIContentStyle.Dialog )
        {
            if( Bonus )
            {
                String message = String.Empty;

                // The dialog body is the generic gift text for property items and the item's own
                // description otherwise.
                return UIDialogNotification.Instantiate(
                    Language.Get( "NOTIFICATION_GIFT_CASINO" ).ToUpperInvariant(),
                    string.Empty,
                    shopItem.Name,
                    true,
                    shopItem.IsProperty ? Language.Get( "NOTIFICATION_GIFT_TEXT" ) : shopItem.Descr, UIDialogNotificationContent.BannerColor.Red, AtlasManager.instance.PrefetchStoreItemIcon( shopItem.Icon ),
                    Language.Get( "GENERAL_OK" ).ToUpperInvariant(), null, false, UIDialog.BehaviourType.HideIfHidden, null, message, null, null, null, new UISize( 128.0f, 128.0f ) );
            }
            else
            {
                return UINotification.Show( ( _Frame, _FrameRect ) =>
                {
                    // shopItem.IsProperty is passed to the view in both the notification and the
                    // list paths.
                    UINotificationView.Create( _Frame, "content", _FrameRect, _Style,
                                              AtlasManager.instance.PrefetchStoreItemIcon( shopItem.Icon ),
                                              GetTitle(),
                                              GetText(),
                                              UIRender.GetStyle( "dialog_game_notification_center_title" ),
                                              UIRender.GetStyle( "dialog_game_notification_center_text" ),
                                              null, null, shopItem.IsProperty );
                } );
            }
        }

        return UINotificationView.Create( _Group, "content", new Rect( _Rect.x, _Rect.y, _Rect.width, 135.0f ), _Style,
                                          AtlasManager.instance.PrefetchStoreItemIcon( shopItem.Icon ),
                                          GetTitle(),
                                          GetText(),
                                          UIRender.GetStyle( "events_box_title" ),
                                          UIRender.GetStyle( "events_box_text" ),
                                          null, null, shopItem.IsProperty, null, null, Date );
    }

    private String GetTitle()
    {
        ShopItem shopItem = GetShopItem();

        if( shopItem.IsNULL() )
            return null;

        // A bonus gift shows the item name as title and the casino line as text. A gift from a
        // player shows the formatted nick as title and the item name as text.
        return Bonus ? shopItem.Name : Utility.StringFormat( Language.Get( "NOTIFICATION_GIFT_USER" ), FromNick );
    }

    private String[] GetText()
    {
        ShopItem shopItem = GetShopItem();

        if( shopItem.IsNULL() )
            return null;

        // Returns null rather than an empty array when the item is missing; CreateView avoids that
        // case by checking HasValidView first.
        return Bonus ? new String[] { Language.Get( "NOTIFICATION_BOX_GIFT_FROM_CASINO" ) } : new String[] { shopItem.Name };
    }

    private ShopItem GetShopItem()
    {
        // The item is looked up again on each call, so the title and text follow the shop's
        // current data.
        return ShopManager.instance.GetItemByTypeID( GiftID );
    }
}

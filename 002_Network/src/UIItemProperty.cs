/*
 * Dialog for a property item a player already owns, built on UIItemBase with one button below the
 * item. When the target is the player's own account and selling is enabled, the button sells or
 * removes the property with a RemoveGift packet and updates the property count. Otherwise it is an
 * OK button that calls the success delegate. A badge marks daily-bonus properties.
 */
using System;
using UnityEngine;
using System.Linq;
using Network.Packets;

public class UIItemProperty : UIItemBase
{
    #region Variables

    private Property m_Property;
    private PlayerInfo m_Target;
    private Action m_Success;
    private Action m_Failed;

    #endregion

    #region Properties

    #endregion

    #region Static

    public static UIItemProperty Create(UINode _Group, string _ID, Rect _Rect, ShopItem _Item, PlayerInfo _Target, Property _Property, Action _Success, Action _Failed)
    {
        UIItemProperty node = UITools.CreateObject<UIItemProperty>(_Group, _ID);
        node.Create(_Rect, _Item, _Target, _Property, _Success, _Failed);
        return node;
    }

    #endregion

    #region UINode implementation

    public void Create(Rect _Rect, ShopItem _Item, PlayerInfo _Target, Property _Property, Action _Success, Action _Failed)
    {
        m_Property = _Property;
        m_Target = _Target;
        m_Success = _Success;
        m_Failed = _Failed;

        base.Create(_Rect, _Item);

        UIStyle btnStyle = UIRender.GetStyle("dialog_button_positive");
        // Uses the same centred button position as the single buy button in UIItemBuy.
        Rect rectButton = new Rect((RectInLCS.width - 258f) * .5f + 15, (RectInLCS.height - 72f - 30f) + 13f + 20f, 228f, 51);

        string uiLabel;
        Action uiActions;
        // Selling is offered only on the player's own account and only when the sell coefficient
        // isn't about zero.
        if (m_Target.IsAccount && !Mathf.Approximately(ShopManager.instance.SellCoeff, 0))
        {
            // A property bought by this account shows its sale value, which is cost times the
            // coefficient; one received from someone else can only be removed.
            if (m_Property.FromID == Account.instance.ID)
            {
                uiLabel = Utility.StringFormat(Language.Get(m_Item.IsVIP ? "SHOP_SELL_COINS_BUTTON" : "SHOP_SELL_CHIPS_BUTTON"), Utility.CashToCompactString(m_Item.Cost * ShopManager.instance.SellCoeff));
            } else {
                uiLabel = Language.Get("SHOP_REMOVE_BUTTON");
            }

            uiActions = () =>
            {
                UIProcessing.Instantiate();
                GameClient.instance.Send(new Network.Packets.RemoveGift(m_Property.ID, () => //success
                {
                    UIProcessing.DestroyInstance();

                    // Lowers the count by what RemoveProperty returns, then clamps it so it never
                    // goes below zero.
                    m_Target.PropertiesQty -= m_Target.RemoveProperty(m_Property);
                    m_Target.PropertiesQty = Mathf.Max(0, m_Target.PropertiesQty);

                    if (m_Success != null)
                        m_Success();
                }, (_Error) => //failed
                {
                    UIProcessing.DestroyInstance();

                    UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID,
                                             Language.Get("ERROR"),
                                             Language.Get("ERROR_PACKET_SELL_PROPERTY"),
                                             true, UIDialog.BehaviourType.HideIfHidden);

                    StatisticManager.LogErrorMessage("ERROR_PACKET_SELL_PROPERTY");

                    if (m_Failed != null)
                        m_Failed();
                }, () =>
                {
                    // This third callback closes the overlay and reports failure without showing a
                    // dialog.
                    UIProcessing.DestroyInstance();
                    if (m_Failed != null)
                        m_Failed();
                }));
            };
        } else {
            uiLabel = Language.Get("GENERAL_OK");
            // The OK button runs the success delegate directly, with no packet sent.
            uiActions = m_Success;
        }

        UIButton.Create(this, "button_sell", rectButton, true, false, false, uiLabel,
            btnStyle, uiActions, UIButtonHoverModificator.AppearingEffect);
        
        if (m_Property.IsDailyBonus)
        {
            // With zero size, the badge is placed by its offset from the image centre: 50 pixels
            // right and 50 pixels up.
            UIImage.Create(this, "daily_bonus_badge", new Rect(ImageRect.center.x + 50, ImageRect.center.y - 50, 0, 0), UIRender.GetStyle("daily_bonus_gift_badge"));
        }
    }

    #endregion
}

/*
 * Gift purchase dialog built on UIItemBase. It adds an expiration note, a buy button for the first
 * target, and a buy-for-all button when there are several targets. GetBuyAction builds each
 * button's handler, which checks funds, shows a processing overlay and sends a BuyGift packet. The
 * packet's callbacks close the overlay, update the targets' gifts or properties, and report
 * through the success or failure delegate. Create stores the delegates and targets before the base
 * layout, and the handlers capture them.
 */
using System;
using UnityEngine;
using Network.Packets;

public class UIItemBuy : UIItemBase
{
    #region Variables

    private Action<Property> m_Success;
    private Action<bool> m_Failed;
    private PlayerInfo[] m_Targets;

    #endregion

    #region Implementation

    #endregion

    #region Static

    public static UIItemBuy Create(UINode _Group, string _ID, Rect _Rect, ShopItem _Gift, PlayerInfo[] _Targets, Action<Property> _Success, Action<bool> _Failed)
    {
        UIItemBuy node = UITools.CreateObject<UIItemBuy>(_Group, _ID);
        node.Create(_Rect, _Gift, _Targets, _Success, _Failed);
        return node;
    }

    /// <summary>
    /// With _ForEveryone the handler buys for every target at the total cost; otherwise it buys for
    /// _Targets[0] only and relies on the item's own money check.
    /// </summary>
    public static Action GetBuyAction(bool _ForEveryone, ShopItem _Gift, PlayerInfo[] _Targets, Action<Property> _Success, Action<bool> _Failed)
    {
        if (_ForEveryone)
        {
            return () =>
            {
                // VIP gifts are checked against coins for the full count; other gifts are checked
                // against chips, except that a VIP account pays nothing for a non-property gift.
                // For example, cost 100 for 3 targets checks 300, or 0 in that VIP case.
                bool chipsEnough = _Gift.IsVIP ? GameManager.instance.IsEnoughCoins(_Gift.Cost * _Targets.Length, _Failed) :
                        GameManager.instance.IsEnoughChips((Account.instance.Info.Vip && !_Gift.IsProperty) ? 0 : _Gift.Cost * _Targets.Length, _Failed);
                if (chipsEnough)
                {
                    UIProcessing.Instantiate(Language.Get("SHOP_DIALOG_GIFT_PROCESS"));
                    GameClient.instance.Send(new BuyGift(_Gift.TypeID, _Targets, (_PropGift) => //success
                    {
                        UIProcessing.DestroyInstance();
                        foreach (var target in _Targets)
                        {
                            // A property is added to the target and its count grows by what
                            // AddProperty returns; any other gift replaces the target's current
                            // gift.
                            if (_PropGift.IsProperty)
                                target.PropertiesQty += target.AddProperty(_PropGift);
                            else target.Gift = _PropGift;
                        }

                        if (_Success != null)
                            _Success(_PropGift);
                        // The item is counted as popular only when ShopManager.instance tests
                        // true.
                        if (ShopManager.instance)
                            ShopManager.instance.AddToPopular(_Gift.TypeID);
                    }, (_Error) => //failed
                    {
                        UIProcessing.DestroyInstance();

                        string error = string.Empty;
                        // Picks the plural or singular error text by target count, and the same
                        // key is sent to statistics.
                        if (_Targets.Length > 1)
                        {
                            error = Language.Get("ERROR_PACKET_BUY_GIFTS");
                            StatisticManager.LogErrorMessage("ERROR_PACKET_BUY_GIFTS");
                        }
                        else
                        {
                            error = Language.Get("ERROR_PACKET_BUY_GIFT");
                            StatisticManager.LogErrorMessage("ERROR_PACKET_BUY_GIFT");
                        }

                        UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID,
                                                 Language.Get("ERROR"),
                                                 error,
                                                 true, UIDialog.BehaviourType.HideIfHidden);
                        if (_Failed != null)
                            _Failed(false);
                    },() => 
                    {
                        // This third callback closes the overlay and reports failure without
                        // showing a dialog.
                        UIProcessing.DestroyInstance();
                        if (_Failed != null)
                            _Failed(false);
                    }));
                }
                else if (_Failed != null)
                {
                    // A failed funds check skips the packet and reports failure straight away.
                    _Failed(false);
                }
            };
        }
        else
        {
            return () =>
            {
                if (_Gift.IsEnoughMoney(_Failed))
                {
                    UIProcessing.Instantiate(Language.Get("SHOP_DIALOG_GIFT_PROCESS"));
                    GameClient.instance.Send(new BuyGift(_Gift.TypeID, new PlayerInfo[] { _Targets[0] }, (_PropGift) => //success
                    {
                        UIProcessing.DestroyInstance();
                        if (_PropGift.IsProperty)
                            _Targets[0].PropertiesQty += _Targets[0].AddProperty(_PropGift);
                        else _Targets[0].Gift = _PropGift;

                        if (_Success != null)
                            _Success(_PropGift);
                        if (ShopManager.instance)
                            ShopManager.instance.AddToPopular(_Gift.TypeID);
                    }, (_Error) => //failed
                    {
                        UIProcessing.DestroyInstance();
                        UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID,
                                                 Language.Get("ERROR"),
                                                 Language.Get("ERROR_PACKET_BUY_GIFT"),
                                                 true, UIDialog.BehaviourType.HideIfHidden);

                        StatisticManager.LogErrorMessage("ERROR_PACKET_BUY_GIFT");

                        if (_Failed != null)
                            _Failed(false);
                    }, () =>
                    {
                        UIProcessing.DestroyInstance();
                        if (_Failed != null)
                            _Failed(false);
                    }));
                }
                else if (_Failed != null)
                {
                    _Failed(false);
                }
            };
        }
    }

    #endregion

    #region UINode implementation

    public void Create(Rect _Rect, ShopItem _Gift, PlayerInfo[] _Targets, Action<Property> _Success, Action<bool> _Failed)
    {
        m_Success = _Success;
        m_Failed = _Failed;
        m_Targets = _Targets;

        // More than one target turns on the wider layout and the buy-all button.
        bool forEveryone = _Targets.Length > 1;

        UIStyle expirationWarneringStyle = new UIStyle(UIRender.GetStyle("show_buy_window_gift_warning"));
        string expirationWarning = string.Empty;
        if (!_Gift.IsProperty)
        {
			if (_Gift.Expiration > 0)
			{
				// Expiration divided by 24 is the number placed in the warning (72 gives 3), and
				// the text turns yellow.
				expirationWarning = Utility.StringFormat(Language.Get("GIFT_EXPIRES_WARNING_VIP"), _Gift.Expiration / 24);
				expirationWarneringStyle.FontColor = Color.yellow;
			}
			else
			{
				expirationWarning = Language.Get("GIFT_EXPIRES_WARNING");
				// Gifts without an expiration get a half-transparent warning; property items get
				// no warning text at all.
				expirationWarneringStyle.FontColor.a = 0.5f;
			}
        }
        
        float warningHeight = expirationWarneringStyle.CalcScreenHeight(expirationWarning, _Rect.width);

        // The minimum height grows by the warning's height so the note fits above the buttons.
        base.Create(_Rect, _Gift, forEveryone ? 600 : 0, 297f + warningHeight);

        Rect rectButton;
        if (forEveryone)
        {
            // Two 228-wide buttons sit on either side of the centre: this one starts 251 pixels
            // left of it and the buy-all one 23 pixels right of it. Both sit 69 pixels above the
            // bottom.
            rectButton = new Rect(RectInLCS.width * .5f - 258f - 8 + 15, (RectInLCS.height - 72f - 30f) + 13f + 20f, 228f, 51);
        }
        else
        {
            rectButton = new Rect((RectInLCS.width - 258f) * .5f + 15, (RectInLCS.height - 72f - 30f) + 13f + 20f, 228f, 51);
        }

        // The warning sits directly above the button row.
        UIText.Create(this, "expiration_warning", new Rect(RectInLCS.x, rectButton.y - warningHeight, RectInLCS.width, warningHeight), expirationWarning, expirationWarneringStyle);

        //buy button
        UIStyle btnStyle = m_Item.IsVIP ? UIRender.GetStyle("dialog_button_golden") : UIRender.GetStyle("dialog_button_positive");

        // This button always buys for the first target only and shows the price for one.
        UIButton.Create(this, "button_buy", rectButton, true, false, false, Language.Get("SHOP_BUY_BUTTON") + " " + m_Item.GetCost(1), btnStyle, 
            GetBuyAction(false, m_Item, m_Targets, m_Success, m_Failed), UIButtonHoverModificator.AppearingEffect);

        if (forEveryone)
        {
            rectButton = new Rect(RectInLCS.width * .5f + 8 + 15, (RectInLCS.height - 72f - 30f) + 13f + 20f, 228f, 51);
            UIButton.Create(this, "button_buy_all", rectButton, true, false, false, Utility.StringFormat(Language.Get("SHOP_BUY_ALL_BUTTON"), m_Item.GetCost(_Targets.Length)), UIRender.GetStyle("dialog_button_neutral"),
                GetBuyAction(true, m_Item, m_Targets, m_Success, m_Failed), UIButtonHoverModificator.AppearingEffect);
        }
    }

    #endregion
}

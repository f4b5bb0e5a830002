using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The store: a tab per kind of tier (chips, coins, lottery tickets and VIP where the project
/// sells it). A page loads its tiers through the PaymentManager and lists them; the tier the
/// caller's selector picks is framed, and buying a tier buys it for the giftee, if one is set.
/// </summary>
public class UIStore : UINode
{
    public enum PageType
    {
        None,
        Chips,
        Coins,
        Other,
        Vip
    }

    private const float OFFER_HEIGHT = 80f;
    private const float TIER_WIDTH = 260f;

    private UITabbedWindow m_Window;
    private StoreItem.Select m_Select;
    private PlayerInfo m_Giftee;
    private Action m_CloseAction;
    private bool m_Preload;

    /// <summary>
    /// What the store's tab counts: the free videos ready to watch.
    /// </summary>
    public static int UnreadCount
    {
        get { return OffersManager.HasOffers(StoreItem.ItemType.Chips) ? 1 : 0; }
    }

    public static UIStore Create(UINode _Parent, string _ID, Rect _Rect, PageType _Start, StoreItem.Select _Select, Action _CloseAction, PlayerInfo _Giftee, bool _Preload)
    {
        UIStore store = UITools.CreateObject<UIStore>(_Parent, _ID);
        store.Create(_Rect, _Start, _Select, _CloseAction, _Giftee, _Preload);
        return store;
    }

    /// <summary>
    /// The tier list a page shows.
    /// </summary>
    public static PaymentManager.ItemRequestDesc GetRequestByPage(PageType _Page)
    {
        switch (_Page)
        {
            case PageType.Coins:
                return PaymentManager.instance.CoinsItemsRequest;
            case PageType.Other:
                return PaymentManager.instance.LotteryItemsRequest;
            case PageType.Vip:
                return PaymentManager.ItemRequestDesc.TypeSpecificRequest("vip", StoreItem.ItemType.VIP);
            default:
                return PaymentManager.instance.ChipsItemsRequest;
        }
    }

    private void Create(Rect _Rect, PageType _Start, StoreItem.Select _Select, Action _CloseAction, PlayerInfo _Giftee, bool _Preload)
    {
        base.Create(_Rect);
        m_CloseAction = _CloseAction;
        m_Preload = _Preload;
        Open(_Start, _Select, _Giftee);
    }

    /// <summary>
    /// Shows _Page with a new selector and giftee; the pages are built anew, so their tiers load
    /// again.
    /// </summary>
    public void Open(PageType _Page, StoreItem.Select _Select, PlayerInfo _Giftee)
    {
        m_Select = _Select;
        m_Giftee = _Giftee;

        if (m_Window.IsNotNULL())
            m_Window.Remove();

        List<UITabbedWindow.DialogPage> pages = new List<UITabbedWindow.DialogPage>
        {
            new UITabbedWindow.DialogPage { Type = PageType.Chips, Title = Language.Get("STORE_CHIPS_PAGE"), Count = UnreadCount },
            new UITabbedWindow.DialogPage { Type = PageType.Coins, Title = Language.Get("STORE_COINS_PAGE") }
        };
        if (AppConfig.SUPPORT_LOTTERY)
            pages.Add(new UITabbedWindow.DialogPage { Type = PageType.Other, Title = Language.Get("STORE_LOTTERY_PAGE") });
        if (AppConfig.SUPPORT_VIP)
            pages.Add(new UITabbedWindow.DialogPage { Type = PageType.Vip, Title = Language.Get("STORE_VIP_PAGE") });

        m_Window = UITabbedWindow.Create(this, "tabbed_window", new Rect(0f, 0f, RectInLCS.width, RectInLCS.height), _Page, pages.ToArray(), CreatePage,
            UITabbedWindow.ViewMode.Window, m_Preload, m_CloseAction);
    }

    private UINode CreatePage(UINode _Node, Rect _Rect, Enum _Page)
    {
        PageType page = (PageType)_Page;
        UINode root = UINode.Create(_Node, "page_" + page, _Rect);
        float top = 0f;

        // Free videos are offered for chips and coins, when one is ready.
        if ((page == PageType.Chips || page == PageType.Coins) && OffersManager.HasOffers(page == PageType.Chips ? StoreItem.ItemType.Chips : StoreItem.ItemType.Coins))
        {
            UIOfferBanner.Create(root, "offer_banner", new Rect(0f, 0f, _Rect.width, OFFER_HEIGHT));
            top = OFFER_HEIGHT;
        }

        Rect listRect = new Rect(0f, top, _Rect.width, _Rect.height - top);
        UINode loader = UILoader.Create(root, "loader", listRect, Language.Get("STORE_CONNECTING_TO_STORE"));
        PaymentManager.instance.RequestStoreTiers(GetRequestByPage(page), listRect, _Tiers =>
        {
            if (root.IsNULL())
                return;
            loader.Remove();
            ShowTiers(root, listRect, _Tiers);
        }, _Error =>
        {
            if (root.IsNULL())
                return;
            loader.Remove();
            UIText.Create(root, "error", listRect, _Error, UIRender.GetStyle("menu_message_label"));
        });
        return root;
    }

    private void ShowTiers(UINode _Root, Rect _Rect, List<PaymentManager.StoreTier> _Tiers)
    {
        StoreItem selected = m_Select != null ? m_Select(_Tiers.ConvertAll(_Tier => (StoreItem)_Tier)) : null;
        PlayerInfo giftee = m_Giftee;

        UIStoreItemList list = UIStoreItemList.Create(_Root, "tiers", _Rect);
        list.Populate(_Tiers.Count, _Index => TIER_WIDTH, _Index => _Rect.height, (_Item, _Index) =>
        {
            PaymentManager.StoreTier tier = _Tiers[_Index];
            UIStoreTierView.Create(_Item, "tier", _Item.RectInLCS, UIRender.GetStyle("store_chips_buy_button"), tier, Vector2.zero,
                _Tier => PaymentManager.instance.Purchase(_Tier, giftee), tier == selected);
        });
    }
}

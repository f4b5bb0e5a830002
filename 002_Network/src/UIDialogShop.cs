using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The gift or property shop: the items of the shop's visible groups of that kind, the ones
/// bought lately first. Choosing an item opens its buy dialog for the targets.
/// </summary>
public static class UIDialogShop
{
    private const float ITEM_WIDTH = 220f;
    private const float LINE_HEIGHT = 50f;

    private static UIDialogModal m_Instance;

    public static string ID
    {
        get { return "UIDialogShop"; }
    }

    /// <summary>
    /// Opens the shop of _Type for _Targets; when _Table is given the shop closes with it.
    /// _Preload only fetches the icons of the items, so a later shop opens at once.
    /// </summary>
    public static void Instantiate(Table _Table, PlayerInfo[] _Targets, ShopClassType _Type, Action<Property> _Success = null, Action<bool> _Failed = null, bool _Preload = false)
    {
        List<ShopItem> items = GetItems(_Type);
        if (_Preload)
        {
            foreach (ShopItem item in items)
                AtlasManager.instance.PrefetchStoreItemIcon(item.Icon);
            return;
        }

        DestroyInstance();
        UIDialogModal dialog = null;
        Action close = () =>
        {
            if (dialog.IsNotNULL())
                dialog.Remove();
        };

        dialog = UIDialogModal.Instantiate(ID, new UISize(UICamera.viewPort.width - 100f, 480f), (Rect _DialogRect) =>
        {
            return UIWindowFrame.Create(null, "window_shop", _DialogRect, (UINode _Frame, Rect _FrameRect) =>
            {
                UINode content = UINode.Create(_Frame, "shop", _FrameRect);
                string title = Language.Get(_Type == ShopClassType.Gift ? "SHOP_GIFT_PAGE" : "SHOP_PROPERTY_PAGE");
                UIText.Create(content, "title", new Rect(0f, 0f, _FrameRect.width, LINE_HEIGHT), title, UIRender.GetStyle("dialog_title"));

                UIStoreItemList list = UIStoreItemList.Create(content, "items", new Rect(0f, LINE_HEIGHT, _FrameRect.width, _FrameRect.height - LINE_HEIGHT));
                list.Populate(items.Count, _Index => ITEM_WIDTH, _Index => _FrameRect.height - LINE_HEIGHT, (_Page, _Index) =>
                {
                    ShopItem item = items[_Index];
                    Rect pageRect = _Page.RectInLCS;
                    UIButton.Create(_Page, "icon", new Rect(0f, 0f, pageRect.width, pageRect.width), string.Empty, AtlasManager.instance.PrefetchStoreItemIcon(item.Icon),
                        () => UIDialogBuy.Instantiate(item, _Targets, _Success, _Failed), UIButtonHoverModificator.AppearingEffect);
                    UIText.Create(_Page, "name", new Rect(0f, pageRect.width, pageRect.width, LINE_HEIGHT), Language.Get(item.Name, true, item.Name), UIRender.GetStyle("dialog_notification_label"));
                    UIText.Create(_Page, "cost", new Rect(0f, pageRect.width + LINE_HEIGHT, pageRect.width, LINE_HEIGHT), item.GetCost(1), UIRender.GetStyle("dialog_notification_label"));
                });
                return _FrameRect;
            }, close);
        }, true, null, UIPriority.Dialog, UIDialog.BehaviourType.HideIfHidden);

        m_Instance = dialog;
        if (_Table.IsNotNULL())
            _Table.OnRemove += _Node => close();
    }

    public static void DestroyInstance()
    {
        if (m_Instance.IsNotNULL())
            m_Instance.Remove();
        m_Instance = null;
    }

    /// <summary>
    /// The items of the visible groups of _Type, the ones bought lately first.
    /// </summary>
    public static List<ShopItem> GetItems(ShopClassType _Type)
    {
        List<ShopItem> items = new List<ShopItem>();
        foreach (ShopClass shopClass in ShopManager.instance.Classes)
        {
            if (!shopClass.IsHidden && shopClass.IsProperty == (_Type == ShopClassType.Property))
                items.AddRange(shopClass.Items);
        }

        List<string> popular = ShopManager.instance.Popular;
        List<ShopItem> sorted = new List<ShopItem>();
        foreach (string typeID in popular)
            sorted.AddRange(items.FindAll(_Item => _Item.TypeID == typeID));
        sorted.AddRange(items.FindAll(_Item => !popular.Contains(_Item.TypeID)));
        return sorted;
    }
}

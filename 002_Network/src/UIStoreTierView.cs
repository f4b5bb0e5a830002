/*
 * Lays out one store tier from top to bottom inside _Rect, moving y past each part it adds. The
 * parts are an optional selection frame behind everything, the title, the badge when the tier has
 * one, the icon, and the amount when it is positive. Last comes either a price line or, when _Buy
 * is given, a buy button pinned to the bottom edge. Every text line is LINE_HEIGHT tall.
 */
using System;
using UnityEngine;

/// <summary>
/// One tier of the store: icon, title, amount, badge and price, with a buy button when a buy
/// action is given. The selected tier is framed.
/// </summary>
public class UIStoreTierView : UINode
{
    private const float LINE_HEIGHT = 50f;

    /// <summary>
    /// _IconSize zero lets the icon take the view's width.
    /// </summary>
    public static UIStoreTierView Create(UINode _Group, string _ID, Rect _Rect, UIStyle _ButtonStyle, PaymentManager.StoreTier _Tier, Vector2 _IconSize, Action<PaymentManager.StoreTier> _Buy, bool _Selected)
    {
        UIStoreTierView node = UITools.CreateObject<UIStoreTierView>(_Group, _ID);
        node.Create(_Rect, _ButtonStyle, _Tier, _IconSize, _Buy, _Selected);
        return node;
    }

    private void Create(Rect _Rect, UIStyle _ButtonStyle, PaymentManager.StoreTier _Tier, Vector2 _IconSize, Action<PaymentManager.StoreTier> _Buy, bool _Selected)
    {
        base.Create(_Rect);
        float width = _Rect.width;

        if (_Selected)
            UIImage.Create(this, "selected", new Rect(0f, 0f, width, _Rect.height), UIRender.GetStyle("store_item_selected"));

        float y = 0f;
        UIText.Create(this, "title", new Rect(0f, y, width, LINE_HEIGHT), _Tier.Title, UIRender.GetStyle("dialog_title"));
        y += LINE_HEIGHT;

        if (_Tier.BadgeTypeID != StoreItem.BadgeType.None)
        {
            // The localisation key is built from the badge enum name in upper case, so every
            // BadgeType other than None needs a matching STORE_BADGE_ key.
            UIText.Create(this, "badge", new Rect(0f, y, width, LINE_HEIGHT), Language.Get("STORE_BADGE_" + _Tier.BadgeTypeID.ToString().ToUpperInvariant()), UIRender.GetStyle("dialog_notification_label"));
            y += LINE_HEIGHT;
        }

        // Leaves room below the icon for the amount, the price and the button.
        float iconHeight = _IconSize == Vector2.zero ? Mathf.Min(width, _Rect.height - y - 3f * LINE_HEIGHT) : _IconSize.y;
        // With a zero _IconSize the icon is square, sized to the smaller of the width and the room
        // left after three more lines. For example, a 200x400 view with a badge has y = 100 and
        // room 400 - 100 - 150 = 150, so the icon is 150x150, centred at x = 25.
        float iconWidth = _IconSize == Vector2.zero ? iconHeight : _IconSize.x;
        // An empty icon name or a non-positive height, as when the view is too short for three
        // lines below, drops the icon and leaves y unchanged.
        if (!string.IsNullOrEmpty(_Tier.Icon) && iconHeight > 0f)
        {
            UIImage.Create(this, "icon", new Rect((width - iconWidth) * 0.5f, y, iconWidth, iconHeight), AtlasManager.instance.PrefetchStoreItemIcon(_Tier.Icon));
            y += iconHeight;
        }

        if (_Tier.Amount > 0)
        {
            UIText.Create(this, "amount", new Rect(0f, y, width, LINE_HEIGHT), string.Format(_Tier.GetStorePriceFormat(), _Tier.Amount), UIRender.GetStyle("dialog_notification_label"));
            y += LINE_HEIGHT;
        }

        if (_Buy != null)
        {
            string title = !string.IsNullOrEmpty(_Tier.BuyButtonTitle) ? _Tier.BuyButtonTitle : Utility.StringFormat(Language.Get("STORE_BUTTON_BUY"), _Tier.Price);
            // The button is anchored to the bottom edge, not to y. There is no separate price line
            // in this case, so the price appears only through the title fallback, STORE_BUTTON_BUY
            // formatted with the price.
            UIButton.Create(this, "buy", new Rect(0f, _Rect.height - LINE_HEIGHT, width, LINE_HEIGHT), title, _ButtonStyle, () => _Buy(_Tier), UIButtonHoverModificator.AppearingEffect);
        }
        else
        {
            UIText.Create(this, "price", new Rect(0f, y, width, LINE_HEIGHT), _Tier.Price, UIRender.GetStyle("dialog_notification_label"));
        }
    }
}

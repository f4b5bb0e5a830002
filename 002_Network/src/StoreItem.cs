/*
 * Holds one store tier and builds selector delegates that pick an entry from a list. Each selector
 * scans the list in the order given and never sorts it, so the caller's ordering decides which
 * tier wins.
 */
using System;
using System.Collections.Generic;

public class StoreItem
{
    public const long DEFAULT_CHIPS_TIER_AMOUNT = 5000000L;

	public StoreItem(string _Icon, string _Title, string _Price, string _ItemID, long _Amount, BadgeType _BadgeTypeID, ItemType _Type, double _SaleLeftTime)
	{
		Icon = _Icon;
        DefTitle = _Title;
		Price = _Price;
        TierID = _ItemID;
		Amount = _Amount;
		BadgeTypeID = _BadgeTypeID;
		Type = _Type;
		SaleLeftTime = _SaleLeftTime;
	}

    public string DefTitle { get; set; }
    public string TierID { get; set; }
	public string Icon { get; private set; }
	public string Price { get; set; }
	public long Amount { get; private set; }
	public BadgeType BadgeTypeID { get; private set; }
	public ItemType Type { get; private set; }
	public bool NotDefault { get; protected set; }

    public delegate StoreItem Select(List<StoreItem> _Items);

    public static Select SelectItemByID(string _ItemID)
    {
        return delegate(List<StoreItem> _Items)
        {
            foreach (var item in _Items)
            {
                if (item.TierID == _ItemID)
                {
                    return item;
                }
            }
            return null;
        };
    }

    /// <summary>
    /// Returns the first item whose Amount reaches the target, else the last item, or null for an
    /// empty list. Example: amounts 1000, 5000, 20000 give 20000 for a target of either 6000 or
    /// 50000.
    /// </summary>
    public static Select SelectItemByAmount(long _Amount)
    {
        return delegate (List<StoreItem> _Items)
        {
            StoreItem lastItem = null;
            foreach (var item in _Items)
            {
                if (item.Amount >= _Amount)
                {
                    return item;
                }
                lastItem = item;
            }
            return lastItem;
        };
    }

    /// <summary>
    /// Only default items (NotDefault false) qualify: first the one at or above the amount
    /// (5,000,000 unless given), then the first default item at all, then null.
    /// </summary>
    public static Select SelectDefaultItem(long _DefaultAmount = DEFAULT_CHIPS_TIER_AMOUNT)
    {
        return delegate(List<StoreItem> _Items)
        {
            foreach (var item in _Items)
            {
                if (!item.NotDefault && item.Amount >= _DefaultAmount)
                {
                    return item;
                }
            }
            foreach (var item in _Items)
            {
                if (!item.NotDefault)
                {
                    return item;
                }
            }
            return null;
        };
    }

	/// <summary>
	/// DefTitle is passed to Language.Get both as the key and as the third argument.
	/// </summary>
	public string Title { get { return Language.Get(DefTitle, true, DefTitle); } }

    public double SaleLeftTime { get; private set; }

	public enum BadgeType
	{
		None,
		BestPrice,
		MostPopular,
		Sale
	}

	public enum ItemType
	{
		None,
		Chips,
		Coins,
		Tickets,
		VIP,
		Other
	}

	public string GetStorePriceFormat()
	{
		switch(Type)
		{
		case ItemType.Chips:
			// Example: 5000000 formats as $5,000,000 under an en-US culture; the other types take
			// their format from Language or use a plain placeholder.
			return "${0:N0}";
		case ItemType.Coins:
			return Language.Get("STORE_COINS_PRICE");
		case ItemType.Tickets:
			return Language.Get("STORE_TICKETS_QUANTITY");
		default:
			return "{0}";
		}
	}
}

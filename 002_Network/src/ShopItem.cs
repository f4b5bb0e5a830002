using System;

/// <summary>
/// A gift or property item of the shop, as the login reply lists it (GIFTS/GROUP/GIFT). VIP items
/// cost coins, the others chips.
/// </summary>
public class ShopItem
{
    public string ClassID { get; set; }
    public string TypeID { get; set; }
    public string Name { get; set; }
    public string Icon { get; set; }
    public string Descr { get; set; }
    /// <summary>
    /// The price of one item, in coins when IsVIP, otherwise in chips.
    /// </summary>
    public long Cost { get; set; }
    /// <summary>
    /// Hours the item lasts; 0 or less: it does not expire.
    /// </summary>
    public int Expiration { get; set; }
    public bool IsVIP { get; set; }
    public bool IsProperty { get; set; }
    /// <summary>
    /// Whether the icon may be mirrored to face the player's side of the table.
    /// </summary>
    public bool Flippable { get; set; }

    /// <summary>
    /// What buying _Count items costs the account, as display text. A VIP account pays nothing for
    /// chip gifts that are not property.
    /// </summary>
    public string GetCost(int _Count)
    {
        if (IsVIP)
            return Utility.StringFormat(Language.Get("STORE_COINS_PRICE"), Cost * _Count);

        bool free = Account.instance != null && Account.instance.Info.Vip && !IsProperty;
        return Utility.ToDisplayCurrencyString(free ? 0 : Cost * _Count);
    }

    /// <summary>
    /// Whether the account can pay for one item; if not, the game's not-enough dialog is shown and
    /// _Failed is called by it.
    /// </summary>
    public bool IsEnoughMoney(Action<bool> _Failed)
    {
        if (IsVIP)
            return GameManager.instance.IsEnoughCoins(Cost, _Failed);

        return GameManager.instance.IsEnoughChips((Account.instance.Info.Vip && !IsProperty) ? 0 : Cost, _Failed);
    }
}

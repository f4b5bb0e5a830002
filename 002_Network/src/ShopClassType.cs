/// <summary>
/// Which side of the shop a dialog opens: gifts for players, or property.
/// </summary>
public enum ShopClassType
{
    Gift,
    Property
}

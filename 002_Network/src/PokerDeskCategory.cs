/// <summary>
/// The poker lobby's bet filter, stored by number in the shared preferences: a stored value
/// outside ALL..VIP is not a filter and is ignored.
/// </summary>
public enum PokerDeskCategory
{
    ALL = 0,
    VIP = 1,
}

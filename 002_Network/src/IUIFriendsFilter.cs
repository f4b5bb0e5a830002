/// <summary>
/// A lobby view that shows the friends found at tables (UILobbyController.TableFilters).
/// </summary>
public interface IUIFriendsFilter
{
    /// <summary>
    /// Shows _Friends with _Selected highlighted (null: none).
    /// </summary>
    void DisplayFriends(PlayerInfo[] _Friends, PlayerInfo _Selected);

    /// <summary>
    /// Turns the friends mode of the view on or off; _UpdateCategory also switches its category.
    /// </summary>
    void SwitchDisplayFriend(bool _Value, bool _UpdateCategory);
}

/// <summary>
/// A player's MODERATOR level from the server. The order matters: every level at or above
/// GAME_MASTER counts as a moderator.
/// </summary>
public enum AccessLevel
{
    USER = 0,
    GAME_MASTER = 1,
}

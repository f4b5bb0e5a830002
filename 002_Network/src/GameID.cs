/// <summary>
/// The games the server knows. The server sends these as numbers (the GID of a desk reply, the ID
/// of a game in the login reply), so the values are fixed: a desk reply without a GID counts as
/// blackjack (2), the one game whose desk events this client parses.
/// </summary>
public enum GameID
{
    INVALID = 0,
    POKER = 1,
    BLACKJACK = 2,
    ROULETTE = 3,
    /// <summary>
    /// Older spelling of POKER, still used by the game invite text.
    /// </summary>
    Poker = POKER,
    /// <summary>
    /// A player node without GID (PlayerInfo's fallback, uint.MaxValue), named so the events
    /// history can store it.
    /// </summary>
    UNKNOWN = -1,
}

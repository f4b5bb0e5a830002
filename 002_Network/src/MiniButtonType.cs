/// <summary>
/// The lobby's mini buttons; remote config weights name them without case.
/// </summary>
public enum MiniButtonType
{
    SignIn,
    Tournaments,
    Quests,
    MoreGames,
    Bonus,
    Store,
    Offerwall,
    DailyBonus,
    Lottery,
    Tutorial,
}

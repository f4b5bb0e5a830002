/// <summary>
/// How an account logs in. The names are stored in preferences (Enum.Parse of the stored text)
/// and the numbers come from remote config's rc_avaible_login_types, so neither may change.
/// Roulette is the game's own e-mail and password account ("normal" for the other apps).
/// </summary>
public enum AccountType
{
    Guest = 0,
    Roulette = 1,
    Facebook = 2,
    Odnoklassniki = 3,
    Tango = 4,
    Vk = 5,
    QQ = 6,
    Yahoo = 7,
}

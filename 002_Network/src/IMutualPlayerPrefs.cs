/// <summary>
/// Settings kept by the platform's own storage (shared with the other apps of the family). A
/// getter gives null when the platform holds no value; MutualPlayerPrefs then moves the value to
/// PlayerPrefs and deletes the platform copy.
/// </summary>
public interface IMutualPlayerPrefs
{
    /// <summary>
    /// The stored login types as numbers; each equals the AccountType it stands for.
    /// </summary>
    public enum LoginTypes
    {
        GUEST_LOGIN_TYPE = (int)AccountType.Guest,
        POKERIST_LOGIN_TYPE = (int)AccountType.Roulette,
        FACEBOOK_LOGIN_TYPE = (int)AccountType.Facebook,
        ODNOKLASSNIKI_LOGIN_TYPE = (int)AccountType.Odnoklassniki,
    }

    float? Volume { get; }
    int? BonusEarned { get; }
    int? EnableCardHints { get; }
    int? EnableFriendsOnlineStatuses { get; }
    int? EnableGifts { get; }
    int? EnableMultiview { get; }
    int? EnableVibration { get; }
    int? LoginType { get; }
    int? PokerDeskCategory { get; }
    int? PokerTableDifficulty { get; }
    int? PokerTableFull { get; }
    int? PokerTableSeats { get; }
    int? PokerTableSpeed { get; }
    int? PokerTableVIP { get; }
    int? VREnabled { get; }
    string AuthToken { get; }
    string Login { get; }
    string Password { get; }
    string VRSpeechLanguage { get; }

    void DeleteAuthToken();
    void DeleteBonusEarned();
    void DeleteEnableCardHints();
    void DeleteEnableFriendsOnlineStatuses();
    void DeleteEnableGifts();
    void DeleteEnableMultiview();
    void DeleteEnableVibration();
    void DeleteLogin();
    void DeleteLoginType();
    void DeletePassword();
    void DeletePokerDeskCategory();
    void DeletePokerTableDifficulty();
    void DeletePokerTableFull();
    void DeletePokerTableSeats();
    void DeletePokerTableSpeed();
    void DeletePokerTableVIP();
    void DeleteVREnabled();
    void DeleteVRSpeechLanguage();
    void DeleteVolume();
}

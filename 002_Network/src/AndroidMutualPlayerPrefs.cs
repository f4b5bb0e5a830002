#if !UNITY_IPHONE

public class AndroidMutualPlayerPrefs : IMutualPlayerPrefs
{
    public string MultiviewKey
    {
        get { return MULTISCREEN_KEY + Account.instance.ID; }
    }
#region PokeristSettingStorage

   public AndroidSharedPreferences Settings
   {
       get {
           if (m_Settings == null)
           {
               m_Settings = new AndroidSharedPreferences(AppConfig.SHARED_PREFERENCE_NAMES.POKERIST);
           }
           return m_Settings;
       }
   }

    public AndroidSharedPreferences LoginSettings
    {
        get
        {
            if (m_LoginSettings == null)
            {
                m_LoginSettings = new AndroidSharedPreferences(AppConfig.SHARED_PREFERENCE_NAMES.LOGIN);
            }
            return m_LoginSettings;
        }
    }

    public AndroidSharedPreferences LobbySettings
    {
        get
        {
            if (Account.instance.EnableMultiview)
            {
                if (Account.instance.EnableVip)
                    return new AndroidSharedPreferences(AppConfig.SHARED_PREFERENCE_NAMES.VIP_MULTIVIEW);
                else
                    return new AndroidSharedPreferences(AppConfig.SHARED_PREFERENCE_NAMES.MULTIVIEW);
            }
            else
            {
                if (Account.instance.EnableVip)
                    return new AndroidSharedPreferences(AppConfig.SHARED_PREFERENCE_NAMES.VIP);
                else
                    return new AndroidSharedPreferences(AppConfig.SHARED_PREFERENCE_NAMES.EMPTY);
            }
        }
    }

    public int? BonusEarned
    {
        get
        {
            return null;
        }
    }

    public void DeleteBonusEarned()
    {
    }


    private const string MULTISCREEN_KEY = "ProfessionalMode";
    private const string CARD_HINTS_KEY = "SettingCardHints";
    private const string VIBRATON_KEY = "SettingVibration";
    private const string FRIENDS_STATUS_KEY = "SettingFriendsStatus";
    private const string SITS_FILTER_KEY = "SitsFilter";
    private const string SPEED_FILTER_KEY = "SpeedFilter";
    private const string FULL_FILTER_KEY = "FullFilter";
    private const string VIP_FILTER_KEY = "ShowVIP";
    private const string BET_FILTER_KEY = "BetFilter";

    #endregion PokeristSettingStorage

    #region LoginStorage

    private const string AUTH_TOKEN_KEY = "AuthToken";
    private const string LOGIN_KEY = "Normal.Login";
    private const string LOGIN_METHOD_KEY = "LoginMethod";

    private AndroidSharedPreferences m_Settings;
    private AndroidSharedPreferences m_LoginSettings;

    private static bool m_Upgrading = false;

    public string AuthToken
    {
        get
        {
            if (LoginSettings.ContainsKey(AUTH_TOKEN_KEY))
            {
                m_Upgrading = true;
                return LoginSettings.GetString(AUTH_TOKEN_KEY, null);
            }
            return null;
        }
    }

    public void DeleteAuthToken()
    {
        LoginSettings.RemoveKey(AUTH_TOKEN_KEY);
    }

    public string Login
    {
        get
        {
            return LoginSettings.ContainsKey(LOGIN_KEY)
                ? LoginSettings.GetString(LOGIN_KEY, null)
                : null;
        }
    }

    public void DeleteLogin()
    {
        LoginSettings.RemoveKey(LOGIN_KEY);
    }

    public string Password
    {
        get
        {
            return null;
        }
    }

    public void DeletePassword()
    {
    }

    public float? Volume
    {
        get
        {
            return null;
        }
    }

    public void DeleteVolume()
    {
    }

    #endregion LoginStorage

    #region FiltersStorage

    public int? PokerTableSeats
    {
        get
        {
            return LobbySettings.ContainsKey(SITS_FILTER_KEY)
                    ? LobbySettings.GetInt(SITS_FILTER_KEY, 0)
                    : (int?)null;
        }
    }

    public void DeletePokerTableSeats()
    {
        LobbySettings.RemoveKey(SITS_FILTER_KEY);
    }

    public int? PokerTableSpeed
    {
        get
        {
            return LobbySettings.ContainsKey(SPEED_FILTER_KEY)
                    ? LobbySettings.GetInt(SPEED_FILTER_KEY, 0)
                    : (int?)null;
        }
    }

    public void DeletePokerTableSpeed()
    {
        LobbySettings.RemoveKey(SPEED_FILTER_KEY);
    }

    public int? PokerTableVIP
    {
        get
        {
            return LobbySettings.ContainsKey(VIP_FILTER_KEY)
                    ? LobbySettings.GetInt(VIP_FILTER_KEY, 0)
                    : (int?)null;
        }
    }

    public void DeletePokerTableVIP()
    {
        LobbySettings.RemoveKey(VIP_FILTER_KEY);
    }

    public int? PokerTableDifficulty
    {
        get
        {
            int? value = LobbySettings.ContainsKey(BET_FILTER_KEY)
                    ? LobbySettings.GetInt(BET_FILTER_KEY, 0)
                    : (int?)null;

            if (value != null)
            {
                if ((int)value > (int)global::PokerDeskCategory.VIP
                    || (int)value < (int)global::PokerDeskCategory.ALL)
                {
                    value = null;
                }
            }
            return value;
        }
    }

    public void DeletePokerTableDifficulty()
    {
        LobbySettings.RemoveKey(BET_FILTER_KEY);
    }

    public int? PokerDeskCategory
    {
        get
        {
            return LobbySettings.ContainsKey(BET_FILTER_KEY)
                    ? LobbySettings.GetInt(BET_FILTER_KEY, 0)
                    : (int?)null;
        }
    }

    public void DeletePokerDeskCategory()
    {
        LobbySettings.RemoveKey(BET_FILTER_KEY);
    }

    public int? PokerTableFull
    {
        get
        {
            return LobbySettings.ContainsKey(FULL_FILTER_KEY)
                    ? (LobbySettings.GetInt(FULL_FILTER_KEY, 0) == 1 ? 0 : 1)
                    : (int?)null;
        }
    }

    public void DeletePokerTableFull()
    {
        LobbySettings.RemoveKey(FULL_FILTER_KEY);
    }

    private const string POKERIST_LOGIN_TYPE = "Normal";
    private const string GUEST_LOGIN_TYPE = "Guest";
    private const string FACEBOOK_LOGIN_TYPE = "Facebook";
    private const string ODNOKLASSNIKI_LOGIN_TYPE = "Odnoklassniki";

    public int? LoginType
    {
        get
        {
            if (!LoginSettings.ContainsKey(LOGIN_METHOD_KEY))
                return null;
    
            string loginType = LoginSettings.GetString(LOGIN_METHOD_KEY, null);

            if (string.IsNullOrEmpty(loginType))
                return null;

            switch (loginType)
            {
                case POKERIST_LOGIN_TYPE:
                    return (int)IMutualPlayerPrefs.LoginTypes.POKERIST_LOGIN_TYPE;
                case GUEST_LOGIN_TYPE:
                    return (int)IMutualPlayerPrefs.LoginTypes.GUEST_LOGIN_TYPE;
                case FACEBOOK_LOGIN_TYPE:
                    return (int)IMutualPlayerPrefs.LoginTypes.FACEBOOK_LOGIN_TYPE;
                case ODNOKLASSNIKI_LOGIN_TYPE:
                    return (int)IMutualPlayerPrefs.LoginTypes.ODNOKLASSNIKI_LOGIN_TYPE;
                default:
                    return null;
            }
        }
    }

    public void DeleteLoginType()
    {
        LoginSettings.RemoveKey(LOGIN_METHOD_KEY);
    }

    #endregion FiltersStorage

    #region VRStorage

    public string VRSpeechLanguage
    {
        get
        {
            return null;
        }
    }

    public void DeleteVRSpeechLanguage()
    {

    }

    public int? VREnabled
    {
        get
        {
            return null;
        }
    }

    public void DeleteVREnabled()
    {

    }

    #endregion VRStorage

    #region SettingStorage

    public int? EnableMultiview
    {
        get
        {
            int? r = Settings.ContainsKey(MultiviewKey) || m_Upgrading ? 
                (Settings.GetBoolean(MultiviewKey, (Account.instance.Info.Level >= RemoteConfig.MultiscreenLevelRestriction)) ? 1 : 0) : (int?)null;
            m_Upgrading = false;
            return r;
        }
    }


    public void DeleteEnableMultiview()
    {
        Settings.RemoveKey(MultiviewKey);
    }

    public int? EnableCardHints
    {
        get
        {
            return Settings.ContainsKey(CARD_HINTS_KEY) ? (Settings.GetBoolean(CARD_HINTS_KEY,false) ? 1 : 0) : (int?)null;
        }
    }

    public void DeleteEnableCardHints()
    {
        Settings.RemoveKey(CARD_HINTS_KEY);
    }

    public int? EnableGifts
    {
        get
        {
            return null;
        }
    }

    public void DeleteEnableGifts()
    {
    }

    public int? EnableFriendsOnlineStatuses
    {
        get
        {
            return Settings.ContainsKey(FRIENDS_STATUS_KEY) ? (Settings.GetBoolean(FRIENDS_STATUS_KEY, false) ? 1 : 0) : (int?)null;
        }
    }

    public void DeleteEnableFriendsOnlineStatuses()
    {
        Settings.RemoveKey(FRIENDS_STATUS_KEY);
    }

    public int? EnableVibration
    {
        get
        {
            return Settings.ContainsKey(VIBRATON_KEY) ? (Settings.GetBoolean(VIBRATON_KEY, false) ? 1 : 0) : (int?)null;
        }
    }

    public void DeleteEnableVibration()
    {
        Settings.RemoveKey(VIBRATON_KEY);
    }



    #endregion SettingStorage
}
#endif //!UNITY_IPHONE

/// <summary>
/// Exposes an IMutualPlayerPrefs view of settings kept under short keys such as "places" or
/// "speed", each one a nullable getter paired with a delete method. Every getter first asks
/// AppleMutualPlayerPrefs_HasValue and returns null when the key is absent, so null means "nothing
/// stored" rather than zero. Some getters convert stored codes to another numbering, or turn a
/// stored "disabled" flag into an "enabled" one. MutualPlayerPrefs reads these getters, copies any
/// non-null result into its own store under its own key, and then calls the matching delete method.
/// </summary>
public class AppleMutualPlayerPrefs : IMutualPlayerPrefs
{
    private static float AppleMutualPlayerPrefs_GetFloat(string _Key)
    {
        return 0f;
    }
    
    private static string AppleMutualPlayerPrefs_GetString(string _Key)
    {
        return null;
    }
    
    private static int AppleMutualPlayerPrefs_GetInt(string _Key)
    {
        return 0;
    }
    
    /// <summary>
    /// Returns the flag as an int, so the bool-backed getters can wrap it as int? and the inverted
    /// ones can compare it with 1.
    /// </summary>
    private static int AppleMutualPlayerPrefs_GetBool(string _Key)
    {
        return 0;
    }
    
    private static bool AppleMutualPlayerPrefs_HasValue(string _Key)
    {
        return false;
    }
    
    private static void AppleMutualPlayerPrefs_DeleteKey(string _Key)
    {
    }


    #region IMutualPlayerPrefs implementation



    public int? BonusEarned
    { get {
            // The flag is widened to int? so that an absent key stays distinct from a stored 0.
            return AppleMutualPlayerPrefs_HasValue("bonusEarned") ? (int?)AppleMutualPlayerPrefs_GetBool("bonusEarned") : null;
        } 
    }

    public void DeleteBonusEarned()
    {
        // Deletes the same key the getter reads, so a later BonusEarned read returns null once the
        // key is gone.
        AppleMutualPlayerPrefs_DeleteKey("bonusEarned");
    }

    public string AuthToken
    { get {
            return AppleMutualPlayerPrefs_HasValue("authToken") ? AppleMutualPlayerPrefs_GetString("authToken") : null;
        }
    }

    public void DeleteAuthToken()
    {
        AppleMutualPlayerPrefs_DeleteKey("authToken");
    }

    public string Login
    { get {
            return AppleMutualPlayerPrefs_HasValue("login") ? AppleMutualPlayerPrefs_GetString("login") : null;
        }
    }

    public void DeleteLogin()
    {
        AppleMutualPlayerPrefs_DeleteKey("login");
    }

    public string Password
    { get {
            return AppleMutualPlayerPrefs_HasValue("pass") ? AppleMutualPlayerPrefs_GetString("pass") : null;
        }
    }

    public void DeletePassword()
    {
        AppleMutualPlayerPrefs_DeleteKey("pass");
    }

    public float? Volume
    { get {
            return AppleMutualPlayerPrefs_HasValue("volume") ? (float?)AppleMutualPlayerPrefs_GetFloat("volume") : null;
        }
    }

    public void DeleteVolume()
    {
        AppleMutualPlayerPrefs_DeleteKey("volume");
    }

    public int? PokerTableSeats
    { get {
            int? places = AppleMutualPlayerPrefs_HasValue("places") ? (int?)AppleMutualPlayerPrefs_GetInt("places") : null;
            if (places.HasValue)
            {
                // Converts a stored seat count to a seat code: 5 becomes 1, 9 becomes 2, and any
                // other value, such as 6, passes through unchanged.
                if (places.Value == 5)
                    places= 1;
                else if (places.Value == 9)
                    places=2;
            }
            return places;
        }
    }

    public void DeletePokerTableSeats()
    {
        AppleMutualPlayerPrefs_DeleteKey("places");
    }



    public int? PokerTableSpeed
    {
        get
        {
            int? speed = AppleMutualPlayerPrefs_HasValue("speed") ? (int?)AppleMutualPlayerPrefs_GetInt("speed") : null;
            if (speed.HasValue)
            {
                // Rotates the speed codes: stored 2 becomes 0, 0 becomes 1 and 1 becomes 2. The
                // else-if chain matters, because separate ifs would remap the value just assigned
                // (2 to 0, then 0 to 1, then 1 to 2). Values outside 0 to 2 pass through
                // unchanged.
                if (speed.Value == 2)
                    speed = 0;
                else if (speed.Value == 0)
                    speed = 1;
                else if (speed.Value == 1)
                    speed = 2;
            }
            return speed;
        }
    }

    public void DeletePokerTableSpeed()
    {
        AppleMutualPlayerPrefs_DeleteKey("speed");
    }

    public int? PokerTableFull
    { get {
            return AppleMutualPlayerPrefs_HasValue("full") ? (int?)AppleMutualPlayerPrefs_GetInt("full") : null;
        }
    }

    public void DeletePokerTableFull()
    {
        AppleMutualPlayerPrefs_DeleteKey("full");
    }

    public int? LoginType
    { get {
            // Returns the raw int code; MutualPlayerPrefs.LoginType turns it into an AccountType
            // name and also sets its FirstLaunchWithOldPrefs flag.
            return AppleMutualPlayerPrefs_HasValue("loginType") ? (int?)AppleMutualPlayerPrefs_GetInt("loginType") : null;
        }
    }

    public void DeleteLoginType()
    {
        AppleMutualPlayerPrefs_DeleteKey("loginType");
    }

    public string VRSpeechLanguage
    { get {
            return AppleMutualPlayerPrefs_HasValue("vrLanguage") ? AppleMutualPlayerPrefs_GetString("vrLanguage") : null;
        }
    }

    public void DeleteVRSpeechLanguage()
    {
        AppleMutualPlayerPrefs_DeleteKey("vrLanguage");
    }

    public int? VREnabled
    { get {
            return AppleMutualPlayerPrefs_HasValue("vrEnabled") ? (int?)AppleMutualPlayerPrefs_GetBool("vrEnabled") : null;
        }
    }

    public void DeleteVREnabled()
    {
        AppleMutualPlayerPrefs_DeleteKey("vrEnabled");
    }

    public int? EnableMultiview
    { get {
            return AppleMutualPlayerPrefs_HasValue("multiscreen") ? (int?)AppleMutualPlayerPrefs_GetInt("multiscreen") : null;
        }
    }

    public void DeleteEnableMultiview()
    {
        AppleMutualPlayerPrefs_DeleteKey("multiscreen");
    }

    public int? EnableCardHints
    { get {
            return AppleMutualPlayerPrefs_HasValue("cardHints") ? (int?)AppleMutualPlayerPrefs_GetBool("cardHints") : null;
        }
    }

    public void DeleteEnableCardHints()
    {
        AppleMutualPlayerPrefs_DeleteKey("cardHints");
    }

    public int? EnableGifts
    {
        get {
            int? giftsDisabled = AppleMutualPlayerPrefs_HasValue("giftsDisabled") ? (int?)AppleMutualPlayerPrefs_GetBool("giftsDisabled") : null;
            // The key records that gifts are disabled, so the value is inverted after this null
            // check. A stored 1 gives 0, and any other stored value, including 0 or 2, gives 1.
            if (!giftsDisabled.HasValue) return giftsDisabled;
            if (giftsDisabled == 1)
                giftsDisabled = 0;
            else
                giftsDisabled = 1;
            return giftsDisabled;
        } 
    }

    public void DeleteEnableGifts()
    {
        AppleMutualPlayerPrefs_DeleteKey("giftsDisabled");
    }

    public int? EnableFriendsOnlineStatuses
    {
        get
        {
            // Uses the same inversion as EnableGifts: a stored notificationsDisabled of 1 gives 0,
            // and any other value gives 1.
            int? notificationsDisabled = AppleMutualPlayerPrefs_HasValue("notificationsDisabled") ? (int?)AppleMutualPlayerPrefs_GetBool("notificationsDisabled") : null;
            if (!notificationsDisabled.HasValue) return notificationsDisabled;
            if (notificationsDisabled == 1)
                notificationsDisabled = 0;
            else
                notificationsDisabled = 1;
            return notificationsDisabled;
        }
    }

    public void DeleteEnableFriendsOnlineStatuses()
    {
        AppleMutualPlayerPrefs_DeleteKey("notificationsDisabled");
    }

    public int? PokerTableDifficulty
    {
        get
        {
            // No key is read here, so MutualPlayerPrefs.GetInt keeps its own stored value or
            // returns the caller's default.
            return null;
        }
    }

    public void DeletePokerTableDifficulty()
    {
    }

    public int? PokerDeskCategory
    {
        get
        {
            return null;
        }
    }

    public void DeletePokerDeskCategory()
    {
    }

    public int? PokerTableVIP
    {
        get
        {
            return null;
        }
    }

    public void DeletePokerTableVIP()
    {
    }

    public int? EnableVibration
    {
        get
        {
            // Inverted like EnableGifts: a stored disableVibration of 1 gives 0, and any other
            // value gives 1.
            int? disableVibration = AppleMutualPlayerPrefs_HasValue("disableVibration") ? (int?)AppleMutualPlayerPrefs_GetBool("disableVibration") : null;
            if (!disableVibration.HasValue) return disableVibration;
            if (disableVibration == 1)
                disableVibration = 0;
            else
                disableVibration = 1;
            return disableVibration;
        }
    }

    public void DeleteEnableVibration()
    {
        AppleMutualPlayerPrefs_DeleteKey("disableVibration");
    }

    #endregion
}

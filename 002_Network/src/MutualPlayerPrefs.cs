using System;

public class MutualPlayerPrefs
{
	private const string USE_BONUS_KEY = "UseBonus";
	private const string AUTH_TOKEN_KEY = "AuthToken";
	private const string SFX_VOLUME_KEY = "m_EffectVol";
	private const string LOGIN_KEY = "Login";
	private const string PASSWORD_KEY = "Password";
	private const string POKER_TABLE_SEATS = "POKER_TABLE_SEATS";
	private const string POKER_TABLE_SPEED = "POKER_TABLE_SPEED";
	private const string LOGIN_TYPE_KEY = "LoginType";
	
	private const string SPEECH_LANGUAGE_KEY = "SpeechLanguage";
	private const string ENABLE_SPEECH_KIT_KEY = "EnableSpeechKit";
	private const string ENABLE_MULTIVIEW = "EnableMultiview";
	private const string ENABLE_CARD_HINTS_KEY = "EnableCardHints";
	private const string ENABLE_GIFTS_KEY = "ENABLE_GIFTS";
	private const string ENABLE_FRIENDS_ONLINE_STATUSES_KEY = "EnableFriendsOnlineStatuses";
	private const string FIRST_LAUNCH_WITH_OLD_PREFS = "FirstLaunchWithOldPrefs";
	private const string POKER_TABLE_FULL = "POKER_TABLE_FULL";
	private const string POKER_TABLE_VIP = "POKER_TABLE_VIP";
	private const string POKER_TABLE_DIFFICULTY = "POKER_TABLE_DIFFICULTY";
	private const string POKER_TABLE_CATEGORY = "POKER_DESK_CATEGORY";
	private const string ENABLE_VIBRATION_KEY = "EnableVibration";
	
	#if UNITY_ANDROID
	private static IMutualPlayerPrefs m_PlatformInterface = new AndroidMutualPlayerPrefs();
	#elif UNITY_IOS
	private static IMutualPlayerPrefs m_PlatformInterface = new AppleMutualPlayerPrefs();
	#else
	private static IMutualPlayerPrefs m_PlatformInterface = null;
	#endif

	private delegate int? GetIntDelegate();
	private delegate string GetStringDelegate();
	private delegate float? GetFloatDelegate();
	private delegate void DeleteDelegate();

	public static int GetUseBonus(int _DefaultValue)
	{
		return GetInt(USE_BONUS_KEY, _DefaultValue, delegate() { return BonusEarned; }, DeleteBonusEarned);
	}
	
	public static void SetUseBonus(int _Value)
	{
		PlayerPrefsController.SetInt(USE_BONUS_KEY, _Value);
	}
	
	public static string GetAuthToken(string _Defaultvalue)
	{
		return GetString(AUTH_TOKEN_KEY, _Defaultvalue, delegate() { return AuthToken; }, DeleteAuthToken);
	}
	
	public static void SetAuthToken(string _Value)
	{
		PlayerPrefsController.SetString(AUTH_TOKEN_KEY, _Value);
	}
	
	public static float GetVolume(float _DefaultValue)
	{
		return GetFloat(SFX_VOLUME_KEY, _DefaultValue, delegate() { return Volume; }, DeleteVolume);
	}
	
	public static void SetVolume(float _Value)
	{
		PlayerPrefsController.SetFloat(SFX_VOLUME_KEY, _Value);
	}
	
	public static string GetLogin(string _DefaultValue)
	{
		return GetString(LOGIN_KEY, _DefaultValue, delegate() { return Login; }, DeleteLogin);
	}
	
	public static void SetLogin(string _Value)
	{
		PlayerPrefsController.SetString(LOGIN_KEY, _Value);
	}
	
	public static string GetPassword(string _DefaultValue)
	{
		return GetString(PASSWORD_KEY, _DefaultValue, delegate() { return Password; }, DeletePassword);
	}
	
	public static int GetPokerTableSeats(int _DefaultValue)
	{
		return GetInt(POKER_TABLE_SEATS, _DefaultValue, delegate() { return PokerTableSeats; }, DeletePokerTableSeats);
	}
	
	public static void SetPokerTableSeats(int _Value)
	{
		PlayerPrefsController.SetInt(POKER_TABLE_SEATS, _Value);
	}
	
	public static int GetPokerTableDifficulty(int _DefaultValue)
	{
		return GetInt(POKER_TABLE_DIFFICULTY, _DefaultValue, delegate() { return PokerTableDifficulty; }, DeletePokerTableDifficulty);
	}
	
	public static void SetPokerTableDifficulty(int _Value)
	{
		PlayerPrefsController.SetInt(POKER_TABLE_DIFFICULTY, _Value);
	}
	
	public static int GetPokerDeskCategory(int _DefaultValue)
	{
		return GetInt(POKER_TABLE_CATEGORY, _DefaultValue, delegate() { return PokerDeskCategory; }, DeletePokerDeskCategory);
	}
	
	public static void SetPokerDeskCategory(int _Value)
	{
		PlayerPrefsController.SetInt(POKER_TABLE_CATEGORY, _Value);
	}

	public static int GetPokerTableVIP(int _DefaultValue)
	{
		return GetInt(POKER_TABLE_VIP, _DefaultValue, delegate() { return PokerTableVIP; }, DeletePokerTableVIP);
	}
	
	public static void SetPokerTableVIP(int _Value)
	{
		PlayerPrefsController.SetInt(POKER_TABLE_VIP, _Value);
	}

	public static int GetPokerTableSpeed(int _DefaultValue)
	{
		return GetInt(POKER_TABLE_SPEED, _DefaultValue, delegate() { return PokerTableSpeed; }, DeletePokerTableSpeed);
	}
	
	public static void SetPokerTableSpeed(int _Value)
	{
		PlayerPrefsController.SetInt(POKER_TABLE_SPEED, _Value);
	}

	public static bool UnityPrefsHasLoginType()
	{
		return PlayerPrefsController.HasKey(LOGIN_TYPE_KEY);
	}
	
	public static string GetLoginType(string _DefaultValue)
	{
		return GetString(LOGIN_TYPE_KEY, _DefaultValue, delegate() { return LoginType; }, DeleteLoginType);
	}
	
	public static void SetLoginType(string _Value)
	{
		PlayerPrefsController.SetString(LOGIN_TYPE_KEY, _Value);
	}
	
	public static string GetVRSpeechLanguage(string _DefaultValue)
	{
		return GetString(SPEECH_LANGUAGE_KEY, _DefaultValue, delegate() { return VRSpeechLanguage; }, DeleteVRSpeechLanguage);
	}
	
	public static void SetVRSpeechLanguage(string _Value)
	{
		PlayerPrefsController.SetString(SPEECH_LANGUAGE_KEY, _Value);
	}
	
	public static int GetVREnabled(int _DefaultValue)
	{
		return GetInt(ENABLE_SPEECH_KIT_KEY, _DefaultValue, delegate() { return VREnabled; }, DeleteVREnabled);
	}
	
	public static void SetVREnabled(int _Value)
	{
		PlayerPrefsController.SetInt(ENABLE_SPEECH_KIT_KEY, _Value);
	}
	
	public static int GetEnableMultiview(int _DefaultValue)
	{
		return GetInt(ENABLE_MULTIVIEW, _DefaultValue, delegate() { return EnableMultiview; }, DeleteEnableMultiview);
	}
	
	public static void SetEnableMultiview(int _Value)
	{
		PlayerPrefsController.SetInt(ENABLE_MULTIVIEW, _Value);
	}
	
	public static int GetEnableCardHints(int _DefaultValue)
	{
		return GetInt(ENABLE_CARD_HINTS_KEY, _DefaultValue, delegate() { return EnableCardHints; }, DeleteEnableCardHints);
	}
	
	public static void SetEnableCardHints(int _Value)
	{
		PlayerPrefsController.SetInt(ENABLE_CARD_HINTS_KEY, _Value);
	}
	
	public static int GetEnableGifts(int _DefaultValue)
	{
		return GetInt(ENABLE_GIFTS_KEY, _DefaultValue, delegate() { return EnableGifts; }, DeleteEnableGifts);
	}
	
	public static void SetEnableGifts(int _Value)
	{
		PlayerPrefsController.SetInt(ENABLE_GIFTS_KEY, _Value);
	}

	public static int GetEnableFriendsOnlineStatuses(int _DefaultValue)
	{
		return GetInt(ENABLE_FRIENDS_ONLINE_STATUSES_KEY, _DefaultValue, delegate() { return EnableFriendsOnlineStatuses; }, DeleteEnableFriendsOnlineStatuses);
	}

	public static void SetEnableFriendsOnlineStatuses(int _Value)
	{
		PlayerPrefsController.SetInt(ENABLE_FRIENDS_ONLINE_STATUSES_KEY, _Value);
	}

	public static int GetPokerTableFull(int _DefaultValue)
	{
		return GetInt(POKER_TABLE_FULL, _DefaultValue, delegate() { return PokerTableFull; }, DeletePokerTableFull);
	}

	public static void SetPokerTableFull(int _Value)
	{
		PlayerPrefsController.SetInt(POKER_TABLE_FULL, _Value);
	}

	public static int GetEnableVibration(int _DefaultValue)
	{
		return GetInt(ENABLE_VIBRATION_KEY, _DefaultValue, delegate() { return EnableVibration; }, DeleteEnableVibration);
	}
	
	public static void SetEnableVibration(int _Value)
	{
		PlayerPrefsController.SetInt(ENABLE_VIBRATION_KEY, _Value);
	}

	public static bool GetFirstLaunchWithOldPrefs(bool _DefaultValue)
	{
		return PlayerPrefsController.GetInt(FIRST_LAUNCH_WITH_OLD_PREFS, Convert.ToInt32(_DefaultValue)) == 1;
	}
	
	public static void DeleteFirstLaunchWithOldPrefs()
	{
		PlayerPrefsController.DeleteKey(PASSWORD_KEY);
		PlayerPrefsController.DeleteKey(FIRST_LAUNCH_WITH_OLD_PREFS);
	}

	private static int GetInt(string _Key, int _DefaultValue, GetIntDelegate _Getter, DeleteDelegate _Eraser)
	{
		Print.Log("[MPP] GetInt " + _Key);
		if(PlayerPrefsController.HasKey(_Key) && _Eraser!=null)
		{
			Print.Log("[MPP] has unity key");
			_Eraser();
		}
		int? platformValue = (_Getter!=null)?_Getter():null;
		Print.Log("[MPP] native value: " + (platformValue.HasValue?platformValue.Value.ToString():"null"));
		if(platformValue != null)
		{
			Print.Log("[MPP] override unity value: " + platformValue.Value.ToString());
			PlayerPrefsController.SetInt(_Key, platformValue.Value);
			if(_Eraser!=null) _Eraser();
		}
		return PlayerPrefsController.GetInt(_Key, _DefaultValue);
	}

	private static string GetString(string _Key, string _DefaultValue, GetStringDelegate _Getter, DeleteDelegate _Eraser)
	{
		Print.Log("[MPP] GetString " + _Key);
		if(PlayerPrefsController.HasKey(_Key) && _Eraser!=null)
		{
			Print.Log("[MPP] has unity key");
			_Eraser();
		}
		string platformValue = (_Getter!=null)?_Getter():null;
		Print.Log("[MPP] native value: " + (platformValue != null ? "set" : "null"));
		if(platformValue != null)
		{
			Print.Log("[MPP] override unity value");
			PlayerPrefsController.SetString(_Key, platformValue);
			if(_Eraser!=null) _Eraser();
		}
		return PlayerPrefsController.GetString(_Key, _DefaultValue);
	}

	private static float GetFloat(string _Key, float _DefaultValue, GetFloatDelegate _Getter, DeleteDelegate _Eraser)
	{
		Print.Log("[MPP] GetFloat " + _Key);
		if(PlayerPrefsController.HasKey(_Key) && _Eraser!=null)
		{
			Print.Log("[MPP] has unity key");
			_Eraser();
		}
		float? platformValue = (_Getter!=null)?_Getter():null;
		Print.Log("[MPP] native value: " + (platformValue.HasValue?platformValue.Value.ToString():"null"));
		if(platformValue != null)
		{
			Print.Log("[MPP] override unity value: " + platformValue.Value.ToString());
			PlayerPrefsController.SetFloat(_Key, platformValue.Value);
			if(_Eraser!=null) _Eraser();
		}
		return PlayerPrefsController.GetFloat(_Key, _DefaultValue);
	}

	private static int? BonusEarned 
	{
		get { return m_PlatformInterface != null ? m_PlatformInterface.BonusEarned : null; }
	}
	
	private static void DeleteBonusEarned()
	{
		if (m_PlatformInterface != null)
			m_PlatformInterface.DeleteBonusEarned();
	}

	private static string AuthToken 
	{
		get { return m_PlatformInterface != null ? m_PlatformInterface.AuthToken : null; }
	}
	
	private static void DeleteAuthToken()
	{
		if (m_PlatformInterface != null)
			m_PlatformInterface.DeleteAuthToken();
	}

	private static string Login 
	{
		get { return m_PlatformInterface != null ? m_PlatformInterface.Login : null; }
	}
	
	private static void DeleteLogin()
	{
		if (m_PlatformInterface != null)
			m_PlatformInterface.DeleteLogin();
	}

	private static string Password 
	{
		get { return m_PlatformInterface != null ? m_PlatformInterface.Password : null; }
	}
	
	private static void DeletePassword()
	{
		if (m_PlatformInterface != null)
			m_PlatformInterface.DeletePassword();
	}

	private static float? Volume 
	{
		get { return m_PlatformInterface != null ? m_PlatformInterface.Volume : null; }
	}
	
	private static void DeleteVolume()
	{
		if (m_PlatformInterface != null)
			m_PlatformInterface.DeleteVolume();
	}

	private static int? PokerTableSeats 
	{
		get { return m_PlatformInterface != null ? m_PlatformInterface.PokerTableSeats : null; }
	}
	
	private static void DeletePokerTableSeats()
	{
		if (m_PlatformInterface != null)
			m_PlatformInterface.DeletePokerTableSeats();
	}

	private static int? PokerTableSpeed
	{
		get { return m_PlatformInterface != null ? m_PlatformInterface.PokerTableSpeed : null; }
	}
	
	private static void DeletePokerTableSpeed()
	{
		if (m_PlatformInterface != null)
			m_PlatformInterface.DeletePokerTableSpeed();
	}

	private static int? PokerTableFull
	{
		get { return m_PlatformInterface != null ? m_PlatformInterface.PokerTableFull : null; }
	}
	
	private static void DeletePokerTableFull()
	{
		if (m_PlatformInterface != null)
			m_PlatformInterface.DeletePokerTableFull();
	}

	private static string LoginType 
	{
		get { 
			var tmpType = m_PlatformInterface != null ? m_PlatformInterface.LoginType : null; 
			if(tmpType != null)
			{
				try
				{
					PlayerPrefsController.SetInt(FIRST_LAUNCH_WITH_OLD_PREFS, 1);
					return ((AccountType)tmpType.Value).ToString();
				}
				catch (Exception)
				{
					return null;
				}
			}
			else
			{
				return null;
			}
		}
	}
	
	private static void DeleteLoginType()
	{
		if (m_PlatformInterface != null)
			m_PlatformInterface.DeleteLoginType();
	}

	private static string VRSpeechLanguage 
	{
		get { return m_PlatformInterface != null ? m_PlatformInterface.VRSpeechLanguage : null; }
	}
	
	private static void DeleteVRSpeechLanguage()
	{
		if (m_PlatformInterface != null)
			m_PlatformInterface.DeleteVRSpeechLanguage();
	}

	private static int? VREnabled 
	{
		get { return m_PlatformInterface != null ? m_PlatformInterface.VREnabled : null; }
	}
	
	private static void DeleteVREnabled()
	{
		if (m_PlatformInterface != null)
			m_PlatformInterface.DeleteVREnabled();
	}

	private static int? EnableMultiview 
	{
		get { return m_PlatformInterface != null ? m_PlatformInterface.EnableMultiview : null; }
	}
	
	private static void DeleteEnableMultiview()
	{
		if (m_PlatformInterface != null)
			m_PlatformInterface.DeleteEnableMultiview();
	}

	private static int? EnableCardHints 
	{
		get { return m_PlatformInterface != null ? m_PlatformInterface.EnableCardHints : null; }
	}
	
	private static void DeleteEnableCardHints()
	{
		if (m_PlatformInterface != null)
			m_PlatformInterface.DeleteEnableCardHints();
	}

	private static int? EnableGifts 
	{
		get { return m_PlatformInterface != null ? m_PlatformInterface.EnableGifts : null; }
	}
	
	private static void DeleteEnableGifts()
	{
		if (m_PlatformInterface != null)
			m_PlatformInterface.DeleteEnableGifts();
	}

	private static int? EnableFriendsOnlineStatuses 
	{
		get { return m_PlatformInterface != null ? m_PlatformInterface.EnableFriendsOnlineStatuses : null; }
	}
	
	private static void DeleteEnableFriendsOnlineStatuses()
	{
		if (m_PlatformInterface != null)
			m_PlatformInterface.DeleteEnableFriendsOnlineStatuses();
	}

	private static int? PokerTableDifficulty 
	{
		get { return m_PlatformInterface != null ? m_PlatformInterface.PokerTableDifficulty : null; }
	}
	
	private static void DeletePokerTableDifficulty()
	{
		if (m_PlatformInterface != null)
			m_PlatformInterface.DeletePokerTableDifficulty();
	}

	private static int? PokerDeskCategory 
	{
		get { return m_PlatformInterface != null ? m_PlatformInterface.PokerDeskCategory : null; }
	}
	
	private static void DeletePokerDeskCategory()
	{
		if (m_PlatformInterface != null)
			m_PlatformInterface.DeletePokerDeskCategory();
	}

	private static int? PokerTableVIP 
	{
		get { return m_PlatformInterface != null ? m_PlatformInterface.PokerTableVIP : null; }
	}
	
	private static void DeletePokerTableVIP()
	{
		if (m_PlatformInterface != null)
			m_PlatformInterface.DeletePokerTableVIP();
	}

	private static int? EnableVibration
	{
		get { return m_PlatformInterface != null ? m_PlatformInterface.EnableVibration : null; }
	}
	
	private static void DeleteEnableVibration()
	{
		if (m_PlatformInterface != null)
			m_PlatformInterface.DeleteEnableVibration();
	}
}

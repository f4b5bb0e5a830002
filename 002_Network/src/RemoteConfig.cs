/*
 * Keeps a server-supplied key/value config in a static dictionary and exposes typed settings over
 * it, each falling back to a built-in default. The static constructor seeds the dictionary from
 * JSON cached in PlayerPrefs. Load builds the request URL and starts a coroutine that downloads
 * fresh JSON. ParseConfig then swaps in the new dictionary, caches the raw text and raises
 * OnUpdateConfig. All typed getters go through the string Get, so a missing key, a null value or
 * an unparsable value yields the default. Retries happen only while no usable config is held.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

/// <summary>
/// Dynamic config.
/// </summary>
public class RemoteConfig
{
	/// <summary>
	/// Part of the PlayerPrefs cache key, so changing it points the cache at a new key and leaves
	/// older cached text unused.
	/// </summary>
	const int VERSION = 1;
	private static string REMOTE_CONFIG_KEY { get { return "REMOTE_CONFIG_" + VERSION; } }

	/// <summary>
	/// Seconds to wait before retrying a failed download; MAX_REQUEST_ATTEMPTS limits how many
	/// retries are started.
	/// </summary>
	const float RESEND_TIME = 60.0f;
	const int MAX_REQUEST_ATTEMPTS = 3;

    /// <summary>
    /// Each download increments this, and a finished download applies its result only if no later
    /// download has started since.
    /// </summary>
    static int m_Counter;
	/// <summary>
	/// Set by ParseConfig, even when the new text is rejected and the cached copy is restored.
	/// </summary>
	static bool m_Complete = false;
	static Dictionary<string, object> m_Dict;
    /// <summary>
    /// Shared by every load and only ever incremented; it is counted only for failed downloads made
    /// while no usable config is held.
    /// </summary>
    static int m_RequestAttempts;

    static RemoteConfig()
    {
		m_Complete = false;
		// A missing cache gives "{}", which is an empty dictionary. If the cached text fails to
		// deserialize or is not a JSON object, m_Dict ends up null, through either the as cast or
		// the catch, and every Get treats that as having no keys.
		try {
			m_Dict = MiniJSON.Deserialize(PlayerPrefsController.GetString(REMOTE_CONFIG_KEY, "{}")) as Dictionary<string, object>;
		} catch (System.Exception e) {
			m_Dict = null;
            Print.LogError(e.ToString());
		}
    }

    /// <summary>
    /// Raised after every ParseConfig, including when the download was rejected and the cache was
    /// restored.
    /// </summary>
    public static event System.Action OnUpdateConfig;

    public static bool RouletteBetsLogEnabled
	{
		get { return Get("rc_roulette_bets_log_enabled", false); }
	}

	public static bool Complete { get { return m_Complete; } }

	public static float MinibuttonsMoveTimeout
	{
		get { return Get("rc_minibuttons_move_timeout", 3.0f); }
	}

	/// <summary>
	/// Server subdomain address
	/// </summary>
	public static string DomainName
	{
		get { return Get("rc_site_url", AppConfig.PUBLIC_DOMAIN_NAME); }
	}

	public static string ScreenshotUrl
	{
		get { return Get("rc_screenshot_url", AppConfig.SCREENSHOT_URL); }
	}


	public static int UploadAvatarSize
	{
		get { return Get("rc_upload_avatar_size", 120); }
	}

	public static string SupportEmail
	{
		get { return Get("rc_support_mail", AppConfig.SUPPORT_EMAIL); }
	}

	public static string ServerAltAddress
	{
		get { return Get("rc_cm_alt_address", string.Empty); }
	}

	public static bool ServerAltForce
	{
		get { return Get("rc_cm_force_alt", false); }
	}

	public static string StatisticUrl
	{
		get { return Get("rc_statistic_url", AppConfig.STATISTIC_HOST); }
	}

	
	/// <summary>
	/// In seconds
	/// </summary>
	public static float AdsReturnTime
	{
		get { return Get("rc_ads_return_time", 10.0f); }
	}

	public static string[] FBReadPermissionList
	{
		// A missing or empty value splits into one empty string, not an empty array;
		// FBDeprecatedPermissionList below strips such entries.
		get { return Get("rc_fb_read_permission_list", string.Empty).Split(','); }
	}

	public static string[] FBWritePermissionList
	{
		get { return Get("rc_fb_write_permission_list", string.Empty).Split(','); }
	}

	public static bool DownloadVoiceBundles
	{
		get { return Get("rc_download_voice_bundles", true); }
	}

	/// <summary>
	/// URL to open in browser to buy chips. Name of variable is wrong, but left for compatibility,
	/// do not change!
	/// </summary>
	public static string RouletteStoreUrl
	{
		get { return Get("web_roulette_store_url", string.Empty); }
	}

	public static string AppStoreReviewLink
	{
		get { return Get("rc_appstore_review_link_ios7", "itms-apps://itunes.apple.com/app/id{0}"); }
	}

	public static string MacStoreReviewLink
	{
		get { return Get("rc_macstore_review_link", "macappstore://itunes.apple.com/app/id{0}"); }
	}

	public static string OldVersionUrl
	{
		get { return Get("rc_old_version_url", AppConfig.DOWNLOAD_OLD_VERSION_URL); }
	}

	/// <summary>
	/// Required level for MultiscreenWindow.
	/// </summary>
	public static int MultiscreenLevelRestriction
	{
		get { return Get("rc_multiscreen_level", AppConfig.MULTIVIEW_LEVEL_RESTRICTION); }
	}

	public static string[] FBDeprecatedPermissionList
	{
		get { return Utility.RemoveEmptyStrings(Get("rc_fb_deprecated_permission_list", string.Empty).Split(',')); }
	}

	public static bool SupportStoreOther
	{
		get { return Get("rc_support_store_other", false); }
	}

	public static bool DailyBonusUnavailable
	{
		get { return Get("rc_daily_bonus_unavailable", !AppConfig.SUPPORT_DAILY_BONUS); }
	}

	public static bool LotteryUnavailable
	{
		get { return Get("rc_lottery_unavailable", !AppConfig.SUPPORT_LOTTERY); }
	}
	
	public static bool OffwerwallUnavailable
	{
		get { return Get("rc_offwerwall_unavailable", !AppConfig.SUPPORT_OFFERWALL); }
	}
	
	public static bool VideoOffersUnavailable
	{
		get { return Get("rc_videooffers_unavailable", !AppConfig.SUPPORT_VIDEOOFFERS); }
	}

	/// <summary>
	/// In seconds.
	/// </summary>
	public static int SocialInviteTimeout
	{
		get
		{
			// Default is one day: 24 * 60 * 60 = 86400 seconds.
			return Get("rc_socialinvite_timeout", 24 * 60 * 60);
		}
	}

	public static bool CheckNovicePlayers
	{
		get
		{
			return Get("rc_check_novice_players", true);
		}
	}

	// MAT server-side switch.
	public static bool MATDisabled
	{
		get
		{
			return Get("rc_mat_disabled", false);
		}
	}

	public static int MATLevelTracking
	{
		get
		{
			return Get("rc_mat_level_tracking", 10);
		}
	}
	
	// AppsFlyer server-side switch.
	public static bool AppsFlyerDisabled
	{
		get
		{
			return Get("rc_appsflyer_disabled", false);
		}
	}
	
	public static int AppsFlyerLevelTracking
	{
		get
		{
			return Get("rc_appsflyer_level_tracking", 10);
		}
	}

	public static bool OpenAppStoreLinkInsideApp
	{
		get
		{
			return Get("rc_open_app_store_link_inside", true);
		}
	}

	public static bool LogInstalledApps
	{
		get
		{
			return Get("rc_log_installed_apps", false);
		}
	}

	public static bool DailyQuestsAvaliable
	{
		get
		{
			return Get("rc_dailyquests_available", AppConfig.SUPPORT_DAILYQUESTS);
		}
	}

	public static string ProxyURL
	{
		get
		{
			return Get("rc_proxy_url", "http://203.0.113.10/proxyroute/");
		}
	}

	public static bool HttpPredictionDisabled
	{
		get
		{
			return Get("rc_http_bypass_prediction_disabled", false);
		}
	}

	public static bool IgnoreProxy
	{
		get
		{
			return Get("rc_ignore_proxy", false);
		}
	}

    public static bool SocialLoginRewardEnabled
    {
        get
        {
            return Get("rc_social_login_reward_available", false);
        }
    }

    public static string[] UnsupportedLanguages
    {
        get
        {
            var param = Get("rc_unsupported_languages", string.Empty);
            if ( param == null )
                return new string[0];

            // As with the permission lists, a missing key yields one empty entry.
            string[] items = param.Split(',');
            return items;
        }
    }

    public static List<AccountType> AvaibleLoginTypes
    {
        get
        {
            string config = AppConfig.AVAIBLE_LOGIN_TYPES;
            // Expects comma-separated integer codes, so "1,3" gives two account types. An empty or
            // non-numeric item makes int.Parse throw out of this getter.
            string param = Get("rc_avaible_login_types", config);
            string[] items = param.Split(',');
            AccountType[] atypes = new AccountType[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                atypes[i] = (AccountType)int.Parse(items[i]);
            }
            return new List<AccountType>(atypes);
        }
    }

    public static Project.SendChipsMode SendChipsMode
    {
        get
        {
            // Default is the name of the compiled mode. A value naming no member is logged and
            // gives SendAndBuy, not the compiled default.
            var data = Get("rc_send_chips_mode", AppConfig.SEND_CHIPS_MODE.ToString());
            try
            {
                return (Project.SendChipsMode)Enum.Parse(typeof(Project.SendChipsMode), data);
            }
            catch (System.Exception e)
            {
                Print.LogError("Parse SendChipsMode exception: " + e.Message + ", data: " + data);
                return Project.SendChipsMode.SendAndBuy;
            }
        }
    }

    public static List<MiniButtonDesc> MinibuttonBaseWeights
    {
		get
		{
			// Local fallback weights, used for any button type the server omits.
			var defaultWeights = new Dictionary<MiniButtonType, int>()
			{
				{ MiniButtonType.SignIn, 400 },
				{ MiniButtonType.Tournaments, 80 },
				{ MiniButtonType.Quests, 70 },
				{ MiniButtonType.MoreGames, 60 },
				{ MiniButtonType.Bonus, 50 },
				{ MiniButtonType.Store, 40 },
				{ MiniButtonType.Offerwall, 30 },
				{ MiniButtonType.DailyBonus, 20 },
				{ MiniButtonType.Lottery, 10 },
				{ MiniButtonType.Tutorial, 0 },
			};

			// With the A/B flag set, players below level 10 get a SignIn weight of 0, but only
			// when the server sends no SignIn weight of its own, because remote values are added
			// first and win.
			if (Account.instance.ABTest != null && 
			    Account.instance.ABTest.HideSigninMinibutton && 
			    Account.instance.Info.Level < 10)
			{
				defaultWeights[MiniButtonType.SignIn] = 0;
			}

			// Expects a JSON object that maps button names to weights, such as {"store": 55}.
			// Names match case-insensitively, and values go through ToString before int.Parse, so
			// numbers and numeric strings both work. A bad entry is logged and skipped, then
			// filled from the defaults. Two keys that differ only in case make the second Add
			// throw, so the first one wins.
			Dictionary<string, object> remoteConfigWeights = Get("rc_minibutton_base_weights", new Dictionary<string, object>()) as Dictionary<string, object>;
			Dictionary<MiniButtonType, int> weights = new Dictionary<MiniButtonType, int>();

			foreach (var weight in remoteConfigWeights)
			{
				try
				{
					MiniButtonType type = (MiniButtonType)Enum.Parse(typeof(MiniButtonType), weight.Key, ignoreCase: true);
					weights.Add(type, int.Parse(weight.Value.ToString()));
				}
				catch (Exception e)
				{
					Print.LogError(string.Format("Parse rc_minibutton_base_weights exception. Key: {0}, Message: {1}", weight.Key, e.Message));
				}
			}

			//Update with local values
			foreach (var weight in defaultWeights)
			{
				if (!weights.ContainsKey(weight.Key))
				{
					weights.Add(weight.Key, weight.Value);
				}
			}

			// HD builds drop these two types even if the server gives them weights.
			if (AppConfig.IS_HD)
			{
				weights.Remove(MiniButtonType.Tournaments);
				weights.Remove(MiniButtonType.Quests);
			}

			return weights.Select(_KeyValue => new MiniButtonDesc(_KeyValue.Key, _KeyValue.Value)).ToList();
		}
    }

	public static double RateMinAmount
	{
		get
		{
			// The int literal picks the int overload of Get, so a fractional server value such as
			// 6000.5 fails int.TryParse and returns 6000.
			return Get("rc_irate_minamount", 6000);
		}
	}

	public static float RateWinCoeff
	{
		get
		{
			return Get("rc_irate_koeff", 0.2f);
		}
	}

	public static int RateMaxDays
	{
		get
		{
			return Get("rc_irate_maxdays", 5);
		}
	}

    public static bool AdxBrowserAllowed
    {
        get
        {
            return Get("adx_browser_allowed", true);
        }
    }

	public static int BundleVersion(string _BundleName, int _Default)
	{
		// The key is lowercased after formatting, so bundle "Tables" reads
		// rc_bundle_version_tables.
		return Get(string.Format("rc_bundle_version_{0}", _BundleName).ToLowerInvariant(), _Default);
	}

    public static bool ForcePotrraitAspectItunesView
    {
        get { return Get("rc_force_portrait_itunes", true); }
    }
    public static bool PendingAndBannedAvatarsEnabled
	{
		get { return Get("rc_pending_and_banned_avatars", false); }
	}

	public static bool LogMinibuttonsWeights
	{
		get { return Get("rc_log_minibutton_weights", false); }
	}

	public static bool ShowMoreGamesDescription
	{
		get { return Get("rc_more_games_descriprion", true); }
	}

	public static bool DisableStoreiOS
	{
		get { return Get("rc_disable_store_ios", false); }
	}

	public static bool DisableStoreForGP
	{
		get { return Get("rc_disable_store_gp", false); }
	}

	public static bool DisableStoreForOSX
	{
		get { return Get("rc_disable_store_osx", false); }
	}

	public static bool DisableStoreForAmazon
	{
		get { return Get("rc_disable_store_amazon", false); }
	}

	public static bool DisableStoreForWSA
	{
		get { return Get("rc_disable_store_wsa", false); }
	}

	public static PaymentManager.ErrorHandler StoreErrorHandleriOS
	{
		get { return GetEnum("rc_store_error_handler_ios", PaymentManager.ErrorHandler.Error); }
	}

	public static PaymentManager.ErrorHandler StoreErrorHandlerGP
	{
		get { return GetEnum("rc_store_error_handler_gp", PaymentManager.ErrorHandler.Error); }
	}

	public static PaymentManager.ErrorHandler StoreErrorHandlerOSX
	{
		get { return GetEnum("rc_store_error_handler_osx", PaymentManager.ErrorHandler.Error); }
	}

	public static PaymentManager.ErrorHandler StoreErrorHandlerAmazon
	{
		get { return GetEnum<PaymentManager.ErrorHandler>("rc_store_error_handler_amazon", PaymentManager.ErrorHandler.Error); }
	}

	public static PaymentManager.ErrorHandler StoreErrorHandlerWSA
	{
		get { return GetEnum<PaymentManager.ErrorHandler>("rc_store_error_handler_wsa", PaymentManager.ErrorHandler.Error); }
	}

	/// <summary>
	/// Loads dinamic configuration.
	/// </summary>
	public static void Load(bool? _IsGuest = null) {
		// Appends the common request parameters; the isGuest flag is added only when the caller
		// passes a value.
		string url = string.Format(AppConfig.DEFAULT_HTTP_SCHEME + "base.{0}/poker/automation/rc_settings.php?clientType={1}&{2}", AppConfig.AUTOMATION_DOMAIN_NAME, AppConfig.CLIENT_TYPE, Utility.GetRequestParams(true));

        // realization only for NEW SOCIAL LOGIN
        if (_IsGuest != null)
        {
            url += string.Format("&isGuest={0}", _IsGuest.Value ? "1" : "0");
        }

        // Passes _Initial as false, so a failed download with no usable config is retried.
        GameManager.instance.StartCoroutine (LoadRemoteConfig (url, false));
	}

	/// <summary>
	/// Gets parameter by key. If parameter does not exist, default value will be returned
	/// </summary>
	public static string Get(string _Key, string _Default)
	{
		// A key whose JSON value is null counts as absent.
		if(m_Dict == null || !m_Dict.ContainsKey(_Key) || m_Dict[_Key] == null)
			return _Default;
		return m_Dict[_Key].ToString();
	}

	/// <summary>
	/// Gets parameter by key. If parameter does not exist, default value will be returned
	/// </summary>
	public static float Get(string _Key, float _Default)
	{
		float result = 0.0f;
		// Parses with the invariant culture and NumberStyles.Any, so "0.5" means one half on every
		// device locale; the default goes through the same invariant text.
		if (!float.TryParse(Get(_Key, _Default.ToString(CultureInfo.InvariantCulture)), NumberStyles.Any, CultureInfo.InvariantCulture, out result)) {
			return _Default;
		}

		return result;
	}

	/// <summary>
	/// Gets parameter by key. If parameter does not exist, default value will be returned
	/// </summary>
	public static bool Get(string _Key, bool _Default)
	{
		int val = 0;

		// Only the integer 1 means true, and "0" or "2" give false. A JSON boolean becomes "True"
		// or "False" through ToString, fails int.TryParse and yields the default.
		string toParse = Get(_Key, _Default ? "1" : "0");
		if(!int.TryParse(toParse, out val))
			return _Default;
		
		return val == 1;
	}
	
	/// <summary>
	/// Gets parameter by key. If parameter does not exist, default value will be returned
	/// </summary>
	public static int Get(string _Key, int _Default)
	{
		int result = 0;
		// Fractional text such as "2.5" fails int.TryParse and gives the default.
		if(!int.TryParse(Get(_Key, _Default.ToString()), out result))
			return _Default;
		
		return result;
	}
	
	public static T GetEnum<T>(string _Key, T _Default)
	{
		try
		{
			// Names match case-insensitively, so "error" reads as Error; any exception from
			// Enum.Parse falls back to the default.
			return (T)Enum.Parse(typeof(T), Get(_Key, _Default.ToString()), true);
		}
		catch
		{
			return _Default;
		}
	}

	/// <summary>
	/// Gets parameter by key. If parameter does not exist, default value will be returned
	/// </summary>
	public static object Get(string _Key, object _Default)
	{
		// Returns the deserialized value itself, such as a nested dictionary, for callers that
		// cast it.
		if(m_Dict == null || !m_Dict.ContainsKey(_Key) || m_Dict[_Key] == null)
			return _Default;
		return m_Dict[_Key];
	}

	#region Private
	private static IEnumerator LoadRemoteConfig(string _Request, bool _Initial) {
		// mark request made
		m_Counter++; // update counter up
		// Captured before the request, so a later Load or retry can supersede this one.
		int resultCounter = m_Counter; // remember current value

		HttpManager.Request www = null;
		yield return HttpManager.GETCoroutine(_LogName:    "remote config",
												_URL:        _Request,
												_OnFinish:   (HttpManager.Request result) => { www = result; },
												_IgnoreProxy: false,
												_IgnoreQueue: true);

		// if our config is not valid, we must try to download it
		bool configIsInvalid = (m_Dict == null || m_Dict.Count == 0);
		// A retry happens only for a failed non-initial request while no config is held. If a
		// config is already held, the failure falls through to the else branch, nothing is parsed
		// and the old values stay.
		if (!string.IsNullOrEmpty(www.error) && !_Initial && configIsInvalid) {
			if (m_RequestAttempts < MAX_REQUEST_ATTEMPTS) {
				// wait for some time and repeat request
				yield return new WaitForSeconds(RESEND_TIME);
				// The retry runs as a new coroutine, which increments m_Counter itself and so
				// supersedes this request.
				GameManager.instance.StartCoroutine (LoadRemoteConfig (_Request, false));
				m_RequestAttempts++;
			}
		} else {
			// Skips results from requests overtaken by a newer Load or retry.
			if (resultCounter == m_Counter) {
				if (string.IsNullOrEmpty(www.error)) {
					ParseConfig (www.text);
				}
			}
		}
	}

	private static void ParseConfig(string _Value) {
		// Marked complete before parsing, so Complete becomes true even when the new text is
		// rejected.
		m_Complete = true;
		
		try
		{
			// Non-object JSON gives null without an exception; it is treated as a parse failure and
			// is not saved to the cache.
			m_Dict = MiniJSON.Deserialize(_Value) as Dictionary<string, object>;
			if (m_Dict == null)
				throw new System.FormatException("Remote config is not a JSON object");
			// Caching happens only after a successful parse, so rejected text never replaces the
			// last good cache.
			PlayerPrefsController.SetString(REMOTE_CONFIG_KEY, _Value);
		}
		catch(System.Exception e)
		{
			Print.LogError(e.ToString());
			// Restores the last cached text; when nothing is cached this gives an empty
			// dictionary, not null.
			m_Dict = MiniJSON.Deserialize(PlayerPrefsController.GetString(REMOTE_CONFIG_KEY, "{}")) as Dictionary<string, object>;
		}

		if (OnUpdateConfig != null) {
			OnUpdateConfig ();
		}
	}
	#endregion

}

/*
 * A static, read-only facade over a Project settings object, which is parsed lazily from an XML
 * text resource the first time any value is read. Most properties forward directly to that cached
 * instance. A few are derived: IS_HD is computed once and cached, LOGIN_PARAMS assembles a login
 * argument string from remote config, account and device data, and some properties combine config
 * with device checks or fixed constants. Because the instance is built on first use, the resource
 * must be loadable before any property is read.
 */
using System.Text.RegularExpressions;
using UnityEngine;

public class AppConfig
{
	static Project m_Instance = null;
	/// <summary>
	/// On a missing resource or a parse error it logs, returns null and tries loading again on the
	/// next read.
	/// </summary>
	private static Project Instance
	{
		get
		{
			if(m_Instance == null)
			{
				var asset = Resources.Load(Project.PROJECT_FILE_NAME) as TextAsset;
				if(asset != null)
				{
					try
					{
						var xDoc = System.Xml.Linq.XDocument.Parse(asset.text);
						// Project reads its settings from the PROJECT root element.
						m_Instance = new Project(xDoc.SelectSingleElement("PROJECT"));
					}
					catch(System.Exception ex)
					{
						Print.LogException(ex);
					}
				}
				else
				{
					Print.LogError("Cant load project file");
				}
			}
			return m_Instance;
		}
	}

	public static GameID GAME_ID { get { return Instance.GAME_ID; } }
	public static string CM4_SERVER_HOST { get { return Instance.CM4_SERVER_HOST; } }
	public static string STATISTIC_HOST { get { return Instance.STATISTIC_HOST; } }
	public static string PUBLIC_DOMAIN_NAME { get { return Instance.PUBLIC_DOMAIN_NAME; } }
	public static string SCREENSHOT_URL { get { return Instance.SCREENSHOT_URL; } }
	public static string DOWNLOAD_APP_LINK { get { return Instance.DOWNLOAD_APP_LINK; } }
	public static string LOTTERY_HELP_DOMAIN { get { return Instance.LOTTERY_HELP_DOMAIN; } }
	public static string AUTOMATION_DOMAIN_NAME { get { return Instance.AUTOMATION_DOMAIN_NAME; } }
	public static string STORE_HOST { get { return Instance.STORE_HOST; } }
	public static string SUPPORT_DOMAIN_NAME { get { return Instance.SUPPORT_DOMAIN_NAME; } }
	public static string SUPPORT_EMAIL { get { return Instance.SUPPORT_EMAIL; } }
	public static Project.Replacement[] REPLACE_PRODUCT_ID { get { return Instance.REPLACE_PRODUCT_ID; } }
	public static string CLIPBOARD_NAME { get { return Instance.CLIPBOARD_NAME; } }
	public static string CLIPBOARD_KEY { get { return Instance.CLIPBOARD_KEY; } }

	/// <summary>
	/// Caches the HD decision so the device diagonal is measured only once.
	/// </summary>
	static bool? m_IsHD = null;
	public static bool IS_HD
	{
		get
		{
			if(!m_IsHD.HasValue)
			{
				// Only the three definitions shown assign the cache. Both defers to the physical
				// screen size.
				switch(Instance.SUPPORT_DEFINITION)
				{
					case Project.Definition.HD:
						m_IsHD = true;
						break;

					case Project.Definition.SD:
						m_IsHD = false;
						break;

					case Project.Definition.Both:
						// A diagonal of 8 or more counts as HD, e.g. 10.1 gives true and 7 gives
						// false.
						m_IsHD = HWUtils.getDeviceDiagonal() >= 8f;
						break;
				}
			}
			return m_IsHD.Value;
		}
	}
	public static PSNSettings PSN_SETTINGS { get { return Instance.PSN_SETTINGS; } }
	public static string VERSION { get { return Instance.VERSION; } }
	public static string LOCALIZED_TITLE_NAME { get {
			// An empty TITLE_NAME falls back to the bundle display name. Otherwise the name is
			// localized, with the display name passed as the third argument.
			return string.IsNullOrEmpty(Instance.TITLE_NAME) ? Instance.BUNDLE_ID.DisplayName : Language.Get(Instance.TITLE_NAME, false, Instance.BUNDLE_ID.DisplayName);
		} }
	public static string COMPANY_NAME { get { return Instance.COMPANY_NAME; } }
	public static string COPYRIGHTING { get { return Instance.COPYRIGHTING; } }
	public static string PROJECT_NAME { get { return Instance.PROJECT_NAME; } }
	public static string BUNDLE_ID { get { return Instance.BUNDLE_ID.ID; } }
	public static string ITUNES_APP_ID { get { return Instance.ITUNES_APP_ID; } }
	public static string STATISTIC_PPID { get { return Instance.STATISTIC_PPID; } }
	public static string STATISTIC_SECRET_ID { get { return Instance.STATISTIC_SECRET_ID; } }
	public static string GOOGLE_ANALITICS { get { return Instance.GOOGLE_ANALITICS; } }
	public static string TAPJOY_APP_ID { get { return Instance.TAPJOY_APP_ID; } }
	public static string TAPJOY_APP_SECRET { get { return Instance.TAPJOY_APP_SECRET; } }
	public static string MAT_APP_ID { get { return Instance.MAT_APP_ID; } }
	public static string MAT_APP_SECRET { get { return Instance.MAT_APP_SECRET; } }
	public static string APPSFLYER_DEV_KEY { get { return Instance.APPSFLYER_DEV_KEY; } }
	public static string FLURRY_ID { get { return Instance.FLURRY_ID; } }
	public static string ADVENTIZE_APP_ID { get { return Instance.ADVENTIZE_APP_ID; } }
	public static string ADVENTIZE_APP_SECRET { get { return Instance.ADVENTIZE_APP_SECRET; } }
	public static string TUTORIAL_NAME { get { return Instance.TUTORIAL_NAME; } }
	/// <summary>
	/// For example, PROJECT_NAME "Slots" gives "Slots Club".
	/// </summary>
	public static string CLUB_NAME { get { return PROJECT_NAME + " Club"; } }
	public static string METRICS_URL { get { return Instance.METRICS_URL; } }
	public static string HOCKEY_APP_ID { get { return Instance.HOCKEY_APP_ID; } }
	public static string FYBER_APP_ID { get { return Instance.FYBER_APP_ID; } }
	public static string FYBER_SECURITY_TOKEN { get { return Instance.FYBER_SECURITY_TOKEN; } }
	public static string FYBER_APPLOVIN_KEY { get { return Instance.FYBER_APPLOVIN_KEY; } }
	public static string APPODEAL_APP_KEY { get { return Instance.APPODEAL_APP_KEY; } }
	public static string GOOGLE_PROJECT_NUMBER { get { return Instance.GOOGLE_PROJECT_NUMBER; } }

	public static string CLIENT_TYPE { get { return Instance.CLIENT_TYPE; } }
	public static int REMOTE_TYPE_ID { get { return Instance.REMOTE_TYPE_ID; } }

	public static string DEFAULT_HTTP_SCHEME { get { return Instance.DEFAULT_HTTP_SCHEME; } }

	public static long NEEDED_TOTAL_MEMORY { get { return Instance.NEEDED_TOTAL_MEMORY; } }
	public static string DOWNLOAD_OLD_VERSION_URL { get { return Instance.DOWNLOAD_OLD_VERSION_URL; } }

	/// <summary>
	/// Recomputed on every read from the current graphics device name.
	/// </summary>
	public static bool IS_GPU_SUPPORTED {
		get {
			// Case-insensitively matches names that contain the fixed word in the pattern, then
			// any non-digits, then 205 followed by either the end of the string or a non-digit. So
			// "...205" and "...205 GPU" match but "...2050" does not, and a match reports the GPU
			// as unsupported.
			string pattern = ".*adreno\\D*205(?(\\z)\\z|\\D+.*)";
			string input = UnityEngine.SystemInfo.graphicsDeviceName;
			return !Regex.Match(input, pattern, RegexOptions.IgnoreCase).Success;
		}
	}

	/// <summary>
	/// Any positive NEEDED_TOTAL_MEMORY turns trimming on; zero or a negative value leaves it off.
	/// </summary>
	public static bool IS_MEMORY_TRIM_NEEDED { get { return NEEDED_TOTAL_MEMORY > 0; } }

	/// <summary>
	/// Rebuilt on each read, so it reflects remote config and account state at the moment it is
	/// read.
	/// </summary>
	public static string LOGIN_PARAMS {
		get {

			// Base feature list sent on every login. Optional features are appended
			// comma-separated according to remote config, offer support and game type.
			string appLogic = "messaging,crosslogin,externalgames,authtokens,change_server,sticky_gifts,giftlessevents,claim_bonuses,gift_offer";
			if(!RemoteConfig.DailyBonusUnavailable)
			{
				appLogic += ",daily_marathon";
			}
			if(RemoteConfig.DailyQuestsAvaliable)
			{
				appLogic += ",daily_quests";
			}
			if(OffersManager.IsSupportVideoOffers)
			{
				appLogic += ",videooffers";
			}
			if(!RemoteConfig.LotteryUnavailable)
			{
				appLogic += ",scratchlottery";
			}
			if(IS_POKER)
			{
				appLogic += ",texaspoker";
			}
			if(IS_ROULETTE)
			{
				// Example: a roulette build with daily bonus unavailable, no daily quests, no
				// video offers and lottery unavailable sends just the base list plus
				// ",roulette,earlyspin".
				appLogic += ",roulette,earlyspin";
			}
			if(IS_BLACKJACK)
			{
				appLogic += ",blackjack";
			}

			// Joins space-separated flags, each a letter prefix glued to its value (e.g. "-v30"
			// from PROTOCOL_VERSION). The account magic, device type, UDID list and bundle version
			// are URL-escaped, while language, country, current language and time zone are
			// inserted as is.
			return string.Join(" ", new string[] { "-V" + appLogic
													, string.Format("-A{0}", HWUtils.getBundleIdentifier())
													, string.Format("-Z{0}", WWW.EscapeURL(Account.instance.Magic))
													, string.Format("-v{0}", PROTOCOL_VERSION)
													, string.Format("-q{0}", WWW.EscapeURL(HWUtils.getDeviceType()))
													, string.Format("-U{0}", WWW.EscapeURL(HWUtils.getUDIDList(Account.instance.Magic)))
													, string.Format("-m{0}", WWW.EscapeURL(HWUtils.getBundleVersion()))
													, string.Format("-l{0}_{1}", HWUtils.getLanguageCode(), HWUtils.getCountryCode())
													, string.Format("-L{0}", Language.Current)
													, string.Format("-e{0}", HWUtils.getTimeZone())
													});
		}
	}

	/// <summary>
	/// These three compare against the single configured GameID, so at most one of them is true.
	/// </summary>
	public static bool IS_ROULETTE { get { return Instance.GAME_ID == GameID.ROULETTE; } }
	public static bool IS_POKER { get { return Instance.GAME_ID == GameID.POKER; } }
	public static bool IS_BLACKJACK { get { return Instance.GAME_ID == GameID.BLACKJACK; } }
	public static bool IS_TANGO { get { return Instance.IS_TANGO; } }
	public static bool IS_ODNOKLASSNIKI { get { return Instance.IS_ODNOKLASSNIKI; } }

	public static string PPE_FIN_3_SPINS { get { return Instance.PPE_FIN_3_SPINS; } }
	public static string PPE_WIN_3_SPINS { get { return Instance.PPE_WIN_3_SPINS; } }

	/// <summary>
	/// A non-empty app ID enables this option; both null and empty disable it.
	/// </summary>
	public static bool SUPPORT_FACEBOOK { get { return !string.IsNullOrEmpty(Instance.FACEBOOK_APP_ID); } }

	public static string FACEBOOK_APP_ID { get { return Instance.FACEBOOK_APP_ID; } }
	public static string FACEBOOK_APP_SUFFIX { get { return Instance.FACEBOOK_APP_SUFFIX; } }
	public static string FACEBOOK_APP_SECRET { get { return Instance.FACEBOOK_APP_SECRET; } }

	public static Project.UrlScheme[] URL_SCHEMES { get { return Instance.URL_SCHEMES; } }

	public static string TANGO_APP_ID { get { return Instance.TANGO_APP_ID; } }

	public static string YAHOO_APP_ID { get { return Instance.YAHOO_APP_ID; } }

	public static string AIPIN_QQ_APP_ID { get { return Instance.AIPIN_QQ_APP_ID; } }

	public static string IAPPPAY_APP_ID { get { return Instance.IAPPPAY_APP_ID; } }
	public static string IAPPPAY_APP_KEY { get { return Instance.IAPPPAY_APP_KEY; } }

	public static string ODNOKLASSNIKI_APP_ID { get { return Instance.ODNOKLASSNIKI_APP_ID; } }

	public static string ODNOKLASSNIKI_SCHEME { get { return Instance.ODNOKLASSNIKI_SCHEME; } }

	public static System.Type SPLASH_TYPE { get { return Instance.SPLASH_TYPE; } }

	public static string AVAIBLE_LOGIN_TYPES { get { return Instance.AVAIBLE_LOGIN_TYPES; } }

	public static bool SUPPORT_VIP { get { return Instance.SUPPORT_VIP; } }

	public static bool SUPPORT_MULTIVIEW { get { return MULTIVIEW_MODE != Project.MultiviewMode.Disable; } }

	public static Project.MultiviewMode MULTIVIEW_MODE { get { return Instance.MULTIVIEW_MODE; } }

	public static bool SUPPORT_LOTTERY { get { return Instance.SUPPORT_LOTTERY; } }

	public static Project.SendChipsMode SEND_CHIPS_MODE { get { return Instance.SEND_CHIPS_MODE; } }

	public static bool SUPPORT_SUPPORT { get { return Instance.SUPPORT_SUPPORT; } }

	public static bool SUPPORT_OFFERWALL { get { return Instance.SUPPORT_OFFERWALL; } }

	public static bool SUPPORT_VIDEOOFFERS { get { return Instance.SUPPORT_VIDEOOFFERS; } }

	public static bool SUPPORT_DAILY_BONUS { get { return Instance.SUPPORT_DAILY_BONUS; } }

	public static bool SUPPORT_DAILYQUESTS { get { return Instance.SUPPORT_DAILYQUESTS; } }

	public static RegionSettings REGION_SETTINGS { get { return Instance.REGION_SETTINGS; } }

	public static string PLAYPHONE_APP_SECRET { get { return Instance.PLAYPHONE_APP_SECRET; } }

	public static Project.Bundle[] BUNDLES { get { return Instance.BUNDLES; } }

	public static Project.ContentProvider CONTENT_PROVIDER { get { return Instance.CONTENT_PROVIDER; } }

	public static Project.ContentProvider[] AVAILABLE_CONTENT_PROVIDERS { get { return Instance.AVAILABLE_CONTENT_PROVIDERS; } }

	public static string GCM_SENDER_ID { get { return Instance.GCM_SENDER_ID; } }

	public static SharedPreferenceNames SHARED_PREFERENCE_NAMES { get { return Instance.SHARED_PREFERENCE_NAMES; } }

	public static string CHARTBOOST_APP_ID { get { return Instance.CHARTBOOST_APP_ID; } }

	public static string CHARTBOOST_APP_SIGNATURE { get { return Instance.CHARTBOOST_APP_SIGNATURE; } }

	public static string ADJUST_TOKEN { get { return Instance.ADJUST_TOKEN; } }

	public static string DEFAULT_URL_SCHEME {
		get {
			Project.UrlScheme[] urlSchemes = Instance.URL_SCHEMES;
			if(urlSchemes == null || urlSchemes.Length == 0)
			{
				return string.Empty;
			}
			else
			{
				return urlSchemes[0].Scheme + "://";
			}
		}
	}

	/// <summary>
	/// Built from the remote domain and the account ID, e.g. domain "d" and ID 42 give "d/?uid=42".
	/// </summary>
	public static string SITE_URL { get { return string.Format("{0}/?uid={1}", RemoteConfig.DomainName, Account.instance.ID); } }
	public static string RATE_ME_LINK {
		get {
			string UNITY_STORE_APP_URL = "https://play.google.com/store/apps/details?id={0}";
			if(HWUtils.IsGooglePlayInstalled())
			{
				return string.Format("market://details?id={0}", HWUtils.getBundleIdentifier());
			}
			return string.Format(UNITY_STORE_APP_URL, HWUtils.getBundleIdentifier());
		}
	}
	/// <summary>
	/// Sent to the server as the -v login flag.
	/// </summary>
	public static string PROTOCOL_VERSION { get { return "30"; } }

	public static int UPLOAD_AVATAR_SIZE { get { return RemoteConfig.UploadAvatarSize; } }

	/// <summary>
	/// A fixed limit, unlike the avatar size above, which comes from remote config.
	/// </summary>
	public static int NICK_MAX_LENGTH { get { return 11; } }

	public static int MULTIVIEW_LEVEL_RESTRICTION { get { return Instance.MULTIVIEW_LEVEL_RESTRICTION; } }
	public static bool MULTIVIEW_DEFAULT_STATE { get { return Instance.MULTIVIEW_DEFAULT_STATE; } }
}

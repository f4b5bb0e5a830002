/*
 * Reads every setting out of one XML element in the constructor into properties with private
 * setters, so a Project never changes once built. Plain values come from the GetStrValue,
 * GetBoolValue, GetIntValue, GetLongValue and GetEnumValue helpers with explicit fallbacks. Nested
 * settings go to the RegionSettings, PSNSettings and BundleID parsers, and the four lists run each
 * child through a nested type's static Parse into an array. SPLASH_TYPE uses Assembly.GetType with
 * throwOnError true, so it must be the full name of a type in Project's own assembly, or
 * construction throws.
 */
using System;
using System.Linq;
using System.Xml.Linq;

/// <summary>
/// The project settings file (Resources/Project.xml, root element PROJECT), read once by AppConfig.
/// Each setting is a child element of PROJECT named after the property, its text the value; a
/// missing element gives an empty string, false or 0. Booleans are 1 or 0. The list settings hold
/// one child element per entry, described at each nested type.
/// </summary>
public class Project
{
    /// <summary>
    /// Resources name of the settings file.
    /// </summary>
    public static string PROJECT_FILE_NAME { get { return "Project"; } }

    /// <summary>
    /// Which screen sizes the build supports; Both decides by the device diagonal.
    /// </summary>
    public enum Definition
    {
        /// <summary>
        /// SD also serves as the fallback when SUPPORT_DEFINITION is absent from the file.
        /// </summary>
        SD,
        HD,
        Both,
    }

    /// <summary>
    /// Multiview: off, or on in one of its two layouts.
    /// </summary>
    public enum MultiviewMode
    {
        Disable,
        Mode1,
        Mode2,
    }

    /// <summary>
    /// Whether players may send chips: Hide shows no send-chips button, Send sends only, and
    /// SendAndBuy also offers to buy chips for the gift. Remote config names the mode by its text.
    /// </summary>
    public enum SendChipsMode
    {
        /// <summary>
        /// Config matches members by name, so renaming one changes which text parses to it.
        /// </summary>
        Hide,
        Send,
        SendAndBuy,
    }

    /// <summary>
    /// An asset bundle the build ships: &lt;BUNDLE NAME=".."/&gt; in BUNDLES.
    /// </summary>
    public class Bundle
    {
        /// <summary>
        /// The setter is private and the implicit constructor leaves Name null, so Parse is the
        /// only way to get a filled Bundle; the other nested types follow the same pattern.
        /// </summary>
        public string Name { get; private set; }

        public static Bundle Parse(XElement _Node)
        {
            // Parse only receives elements that SelectElements found in the constructor, so on
            // that path _Node is never null.
            return new Bundle() { Name = _Node.GetStrAttr("NAME") };
        }
    }

    /// <summary>
    /// A content provider sharing the login with the family's other apps: &lt;PROVIDER URI=".."/&gt;.
    /// </summary>
    public class ContentProvider
    {
        public string Uri { get; private set; }

        public static ContentProvider Parse(XElement _Node)
        {
            // ContentProvider serves both the single CONTENT_PROVIDER and each
            // AVAILABLE_CONTENT_PROVIDERS entry.
            return new ContentProvider() { Uri = _Node.GetStrAttr("URI") };
        }
    }

    /// <summary>
    /// A store product ID replaced by another: &lt;REPLACEMENT FROM=".." TO=".."/&gt;.
    /// </summary>
    public class Replacement
    {
        public string From { get; private set; }
        public string To { get; private set; }

        public static Replacement Parse(XElement _Node)
        {
            return new Replacement() { From = _Node.GetStrAttr("FROM"), To = _Node.GetStrAttr("TO") };
        }
    }

    /// <summary>
    /// A URL scheme the app opens with: &lt;URL_SCHEME SCHEME=".."/&gt;; the first is the default.
    /// </summary>
    public class UrlScheme
    {
        public string Scheme { get; private set; }

        public static UrlScheme Parse(XElement _Node)
        {
            // Scheme holds the attribute text as read; no separator is added or removed here.
            return new UrlScheme() { Scheme = _Node.GetStrAttr("SCHEME") };
        }
    }

    public Project(XElement _Node)
    {
        // GAME_ID is the one enum read with no fallback given; the next three fall back to SD,
        // Disable and SendAndBuy.
        GAME_ID = _Node.GetEnumValue<GameID>("GAME_ID");
        // BUNDLE_ID is built by BundleID.Parse from the BUNDLE_ID child element, not from an
        // attribute.
        BUNDLE_ID = BundleID.Parse(_Node.Element("BUNDLE_ID"));
        SUPPORT_DEFINITION = _Node.GetEnumValue<Definition>("SUPPORT_DEFINITION", Definition.SD);
        MULTIVIEW_MODE = _Node.GetEnumValue<MultiviewMode>("MULTIVIEW_MODE", MultiviewMode.Disable);
        // A file without SEND_CHIPS_MODE therefore allows both sending chips and buying chips for
        // the gift, the widest mode, while a missing MULTIVIEW_MODE turns multiview off.
        SEND_CHIPS_MODE = _Node.GetEnumValue<SendChipsMode>("SEND_CHIPS_MODE", SendChipsMode.SendAndBuy);
        NEEDED_TOTAL_MEMORY = _Node.GetLongValue("NEEDED_TOTAL_MEMORY", 0L);
        // Element returns null for a missing child, and that null goes straight to these parsers,
        // so a missing REGION_SETTINGS or PSN_SETTINGS is left for their Parse methods to handle.
        REGION_SETTINGS = RegionSettings.Parse(_Node.Element("REGION_SETTINGS"));
        PSN_SETTINGS = PSNSettings.Parse(_Node.Element("PSN_SETTINGS"));
        // SHARED_PREFERENCE_NAMES is likewise passed as found, possibly null, to the helper below.
        SHARED_PREFERENCE_NAMES = ParseSharedPreferenceNames(_Node.Element("SHARED_PREFERENCE_NAMES"));

        // The splash screen's class by name (UISplashPoker, UISplashHalloween).
        SPLASH_TYPE = typeof(Project).Assembly.GetType(_Node.GetStrValue("SPLASH_TYPE"), true);

        // CONTENT_PROVIDER stays null without its element: no login is shared then.
        XElement provider = _Node.Element("CONTENT_PROVIDER");
        // Only this single provider is tested for presence; AVAILABLE_CONTENT_PROVIDERS below uses
        // the same Parse over a list of PROVIDER children.
        CONTENT_PROVIDER = provider != null ? ContentProvider.Parse(provider) : null;

        // ToArray always yields an array, so these four list properties are never null after
        // construction and are empty when no children match. Select and ToArray keep the order
        // that SelectElements returns, which the URL scheme default relies on.
        BUNDLES = _Node.SelectElements("BUNDLES/BUNDLE").Select(Bundle.Parse).ToArray();
        AVAILABLE_CONTENT_PROVIDERS = _Node.SelectElements("AVAILABLE_CONTENT_PROVIDERS/PROVIDER").Select(ContentProvider.Parse).ToArray();
        // Replacements stay a plain array of From and To pairs, so duplicate From values are
        // neither merged nor rejected here.
        REPLACE_PRODUCT_ID = _Node.SelectElements("REPLACE_PRODUCT_ID/REPLACEMENT").Select(Replacement.Parse).ToArray();
        URL_SCHEMES = _Node.SelectElements("URL_SCHEMES/URL_SCHEME").Select(UrlScheme.Parse).ToArray();

        // Each string setting falls back to string.Empty, never null, so a missing host or key can
        // be tested with an emptiness check alone.
        CM4_SERVER_HOST = _Node.GetStrValue("CM4_SERVER_HOST", string.Empty);
        STATISTIC_HOST = _Node.GetStrValue("STATISTIC_HOST", string.Empty);
        PUBLIC_DOMAIN_NAME = _Node.GetStrValue("PUBLIC_DOMAIN_NAME", string.Empty);
        SCREENSHOT_URL = _Node.GetStrValue("SCREENSHOT_URL", string.Empty);
        DOWNLOAD_APP_LINK = _Node.GetStrValue("DOWNLOAD_APP_LINK", string.Empty);
        LOTTERY_HELP_DOMAIN = _Node.GetStrValue("LOTTERY_HELP_DOMAIN", string.Empty);
        AUTOMATION_DOMAIN_NAME = _Node.GetStrValue("AUTOMATION_DOMAIN_NAME", string.Empty);
        STORE_HOST = _Node.GetStrValue("STORE_HOST", string.Empty);
        SUPPORT_DOMAIN_NAME = _Node.GetStrValue("SUPPORT_DOMAIN_NAME", string.Empty);
        SUPPORT_EMAIL = _Node.GetStrValue("SUPPORT_EMAIL", string.Empty);
        CLIPBOARD_NAME = _Node.GetStrValue("CLIPBOARD_NAME", string.Empty);
        CLIPBOARD_KEY = _Node.GetStrValue("CLIPBOARD_KEY", string.Empty);
        // VERSION is kept as text; nothing here parses or compares it.
        VERSION = _Node.GetStrValue("VERSION", string.Empty);
        TITLE_NAME = _Node.GetStrValue("TITLE_NAME", string.Empty);
        COMPANY_NAME = _Node.GetStrValue("COMPANY_NAME", string.Empty);
        COPYRIGHTING = _Node.GetStrValue("COPYRIGHTING", string.Empty);
        PROJECT_NAME = _Node.GetStrValue("PROJECT_NAME", string.Empty);
        ITUNES_APP_ID = _Node.GetStrValue("ITUNES_APP_ID", string.Empty);
        STATISTIC_PPID = _Node.GetStrValue("STATISTIC_PPID", string.Empty);
        STATISTIC_SECRET_ID = _Node.GetStrValue("STATISTIC_SECRET_ID", string.Empty);
        GOOGLE_ANALITICS = _Node.GetStrValue("GOOGLE_ANALITICS", string.Empty);
        TAPJOY_APP_ID = _Node.GetStrValue("TAPJOY_APP_ID", string.Empty);
        TAPJOY_APP_SECRET = _Node.GetStrValue("TAPJOY_APP_SECRET", string.Empty);
        MAT_APP_ID = _Node.GetStrValue("MAT_APP_ID", string.Empty);
        MAT_APP_SECRET = _Node.GetStrValue("MAT_APP_SECRET", string.Empty);
        APPSFLYER_DEV_KEY = _Node.GetStrValue("APPSFLYER_DEV_KEY", string.Empty);
        FLURRY_ID = _Node.GetStrValue("FLURRY_ID", string.Empty);
        ADVENTIZE_APP_ID = _Node.GetStrValue("ADVENTIZE_APP_ID", string.Empty);
        ADVENTIZE_APP_SECRET = _Node.GetStrValue("ADVENTIZE_APP_SECRET", string.Empty);
        TUTORIAL_NAME = _Node.GetStrValue("TUTORIAL_NAME", string.Empty);
        METRICS_URL = _Node.GetStrValue("METRICS_URL", string.Empty);
        HOCKEY_APP_ID = _Node.GetStrValue("HOCKEY_APP_ID", string.Empty);
        FYBER_APP_ID = _Node.GetStrValue("FYBER_APP_ID", string.Empty);
        FYBER_SECURITY_TOKEN = _Node.GetStrValue("FYBER_SECURITY_TOKEN", string.Empty);
        FYBER_APPLOVIN_KEY = _Node.GetStrValue("FYBER_APPLOVIN_KEY", string.Empty);
        APPODEAL_APP_KEY = _Node.GetStrValue("APPODEAL_APP_KEY", string.Empty);
        GOOGLE_PROJECT_NUMBER = _Node.GetStrValue("GOOGLE_PROJECT_NUMBER", string.Empty);
        CLIENT_TYPE = _Node.GetStrValue("CLIENT_TYPE", string.Empty);
        DEFAULT_HTTP_SCHEME = _Node.GetStrValue("DEFAULT_HTTP_SCHEME", string.Empty);
        DOWNLOAD_OLD_VERSION_URL = _Node.GetStrValue("DOWNLOAD_OLD_VERSION_URL", string.Empty);
        // PPE_FIN_3_SPINS and PPE_WIN_3_SPINS are plain strings like the rest; nothing here reads
        // a number out of them.
        PPE_FIN_3_SPINS = _Node.GetStrValue("PPE_FIN_3_SPINS", string.Empty);
        PPE_WIN_3_SPINS = _Node.GetStrValue("PPE_WIN_3_SPINS", string.Empty);
        FACEBOOK_APP_ID = _Node.GetStrValue("FACEBOOK_APP_ID", string.Empty);
        FACEBOOK_APP_SUFFIX = _Node.GetStrValue("FACEBOOK_APP_SUFFIX", string.Empty);
        FACEBOOK_APP_SECRET = _Node.GetStrValue("FACEBOOK_APP_SECRET", string.Empty);
        TANGO_APP_ID = _Node.GetStrValue("TANGO_APP_ID", string.Empty);
        YAHOO_APP_ID = _Node.GetStrValue("YAHOO_APP_ID", string.Empty);
        AIPIN_QQ_APP_ID = _Node.GetStrValue("AIPIN_QQ_APP_ID", string.Empty);
        IAPPPAY_APP_ID = _Node.GetStrValue("IAPPPAY_APP_ID", string.Empty);
        IAPPPAY_APP_KEY = _Node.GetStrValue("IAPPPAY_APP_KEY", string.Empty);
        ODNOKLASSNIKI_APP_ID = _Node.GetStrValue("ODNOKLASSNIKI_APP_ID", string.Empty);
        ODNOKLASSNIKI_SCHEME = _Node.GetStrValue("ODNOKLASSNIKI_SCHEME", string.Empty);
        // AVAIBLE_LOGIN_TYPES is stored as the raw text and is not split into a list here.
        AVAIBLE_LOGIN_TYPES = _Node.GetStrValue("AVAIBLE_LOGIN_TYPES", string.Empty);
        PLAYPHONE_APP_SECRET = _Node.GetStrValue("PLAYPHONE_APP_SECRET", string.Empty);
        GCM_SENDER_ID = _Node.GetStrValue("GCM_SENDER_ID", string.Empty);
        CHARTBOOST_APP_ID = _Node.GetStrValue("CHARTBOOST_APP_ID", string.Empty);
        CHARTBOOST_APP_SIGNATURE = _Node.GetStrValue("CHARTBOOST_APP_SIGNATURE", string.Empty);
        ADJUST_TOKEN = _Node.GetStrValue("ADJUST_TOKEN", string.Empty);
        // Every flag falls back to false, so a feature is off unless its element is present and
        // reads as true, which in this file means the text 1.
        IS_TANGO = _Node.GetBoolValue("IS_TANGO", false);
        IS_ODNOKLASSNIKI = _Node.GetBoolValue("IS_ODNOKLASSNIKI", false);
        SUPPORT_VIP = _Node.GetBoolValue("SUPPORT_VIP", false);
        SUPPORT_LOTTERY = _Node.GetBoolValue("SUPPORT_LOTTERY", false);
        SUPPORT_SUPPORT = _Node.GetBoolValue("SUPPORT_SUPPORT", false);
        SUPPORT_OFFERWALL = _Node.GetBoolValue("SUPPORT_OFFERWALL", false);
        SUPPORT_VIDEOOFFERS = _Node.GetBoolValue("SUPPORT_VIDEOOFFERS", false);
        SUPPORT_DAILY_BONUS = _Node.GetBoolValue("SUPPORT_DAILY_BONUS", false);
        SUPPORT_DAILYQUESTS = _Node.GetBoolValue("SUPPORT_DAILYQUESTS", false);
        // MULTIVIEW_DEFAULT_STATE is read apart from MULTIVIEW_MODE; nothing here ties the default
        // state to whether the mode is Disable.
        MULTIVIEW_DEFAULT_STATE = _Node.GetBoolValue("MULTIVIEW_DEFAULT_STATE", false);
        // REMOTE_TYPE_ID and MULTIVIEW_LEVEL_RESTRICTION are the only int settings, both 0 when
        // absent; NEEDED_TOTAL_MEMORY above is the only long.
        REMOTE_TYPE_ID = _Node.GetIntValue("REMOTE_TYPE_ID", 0);
        MULTIVIEW_LEVEL_RESTRICTION = _Node.GetIntValue("MULTIVIEW_LEVEL_RESTRICTION", 0);
    }

    /// <summary>
    /// &lt;SHARED_PREFERENCE_NAMES POKERIST=".." LOGIN=".." VIP_MULTIVIEW=".." MULTIVIEW=".." VIP=".." EMPTY=".."/&gt;;
    /// each name left out stays empty.
    /// </summary>
    private static SharedPreferenceNames ParseSharedPreferenceNames(XElement _Node)
    {
        // Each attribute falls back to the value the new SharedPreferenceNames already holds, so a
        // name left out keeps whatever that type starts the field with.
        SharedPreferenceNames names = new SharedPreferenceNames();
        names.POKERIST = _Node.GetStrAttr("POKERIST", names.POKERIST);
        names.LOGIN = _Node.GetStrAttr("LOGIN", names.LOGIN);
        names.VIP_MULTIVIEW = _Node.GetStrAttr("VIP_MULTIVIEW", names.VIP_MULTIVIEW);
        names.MULTIVIEW = _Node.GetStrAttr("MULTIVIEW", names.MULTIVIEW);
        names.VIP = _Node.GetStrAttr("VIP", names.VIP);
        names.EMPTY = _Node.GetStrAttr("EMPTY", names.EMPTY);
        return names;
    }

    /// <summary>
    /// Every property below is assigned only in the constructor. A new setting needs both a
    /// property here and a read line there, or it stays at its type default of null, false or 0.
    /// </summary>
    public GameID GAME_ID { get; private set; }
    public BundleID BUNDLE_ID { get; private set; }
    public Definition SUPPORT_DEFINITION { get; private set; }
    public MultiviewMode MULTIVIEW_MODE { get; private set; }
    public SendChipsMode SEND_CHIPS_MODE { get; private set; }
    /// <summary>
    /// NEEDED_TOTAL_MEMORY is a long read as is; its unit is not stated here.
    /// </summary>
    public long NEEDED_TOTAL_MEMORY { get; private set; }
    public RegionSettings REGION_SETTINGS { get; private set; }
    public PSNSettings PSN_SETTINGS { get; private set; }
    public SharedPreferenceNames SHARED_PREFERENCE_NAMES { get; private set; }
    /// <summary>
    /// Holds a Type, not an instance of the splash screen.
    /// </summary>
    public Type SPLASH_TYPE { get; private set; }
    /// <summary>
    /// This is the only reference property that the constructor's own logic can leave null, when
    /// CONTENT_PROVIDER is absent.
    /// </summary>
    public ContentProvider CONTENT_PROVIDER { get; private set; }
    /// <summary>
    /// The arrays are exposed directly, so a caller can still change their elements even though the
    /// property itself can't be reassigned.
    /// </summary>
    public Bundle[] BUNDLES { get; private set; }
    public ContentProvider[] AVAILABLE_CONTENT_PROVIDERS { get; private set; }
    public Replacement[] REPLACE_PRODUCT_ID { get; private set; }
    /// <summary>
    /// URL_SCHEMES[0] is the default scheme, so reading it needs at least one URL_SCHEME element.
    /// </summary>
    public UrlScheme[] URL_SCHEMES { get; private set; }
    public string CM4_SERVER_HOST { get; private set; }
    public string STATISTIC_HOST { get; private set; }
    public string PUBLIC_DOMAIN_NAME { get; private set; }
    public string SCREENSHOT_URL { get; private set; }
    public string DOWNLOAD_APP_LINK { get; private set; }
    public string LOTTERY_HELP_DOMAIN { get; private set; }
    public string AUTOMATION_DOMAIN_NAME { get; private set; }
    public string STORE_HOST { get; private set; }
    public string SUPPORT_DOMAIN_NAME { get; private set; }
    public string SUPPORT_EMAIL { get; private set; }
    public string CLIPBOARD_NAME { get; private set; }
    public string CLIPBOARD_KEY { get; private set; }
    public string VERSION { get; private set; }
    public string TITLE_NAME { get; private set; }
    public string COMPANY_NAME { get; private set; }
    public string COPYRIGHTING { get; private set; }
    public string PROJECT_NAME { get; private set; }
    public string ITUNES_APP_ID { get; private set; }
    public string STATISTIC_PPID { get; private set; }
    public string STATISTIC_SECRET_ID { get; private set; }
    public string GOOGLE_ANALITICS { get; private set; }
    public string TAPJOY_APP_ID { get; private set; }
    public string TAPJOY_APP_SECRET { get; private set; }
    public string MAT_APP_ID { get; private set; }
    public string MAT_APP_SECRET { get; private set; }
    public string APPSFLYER_DEV_KEY { get; private set; }
    public string FLURRY_ID { get; private set; }
    public string ADVENTIZE_APP_ID { get; private set; }
    public string ADVENTIZE_APP_SECRET { get; private set; }
    public string TUTORIAL_NAME { get; private set; }
    public string METRICS_URL { get; private set; }
    public string HOCKEY_APP_ID { get; private set; }
    public string FYBER_APP_ID { get; private set; }
    public string FYBER_SECURITY_TOKEN { get; private set; }
    public string FYBER_APPLOVIN_KEY { get; private set; }
    public string APPODEAL_APP_KEY { get; private set; }
    public string GOOGLE_PROJECT_NUMBER { get; private set; }
    public string CLIENT_TYPE { get; private set; }
    public string DEFAULT_HTTP_SCHEME { get; private set; }
    public string DOWNLOAD_OLD_VERSION_URL { get; private set; }
    public string PPE_FIN_3_SPINS { get; private set; }
    public string PPE_WIN_3_SPINS { get; private set; }
    public string FACEBOOK_APP_ID { get; private set; }
    public string FACEBOOK_APP_SUFFIX { get; private set; }
    public string FACEBOOK_APP_SECRET { get; private set; }
    public string TANGO_APP_ID { get; private set; }
    public string YAHOO_APP_ID { get; private set; }
    public string AIPIN_QQ_APP_ID { get; private set; }
    public string IAPPPAY_APP_ID { get; private set; }
    public string IAPPPAY_APP_KEY { get; private set; }
    public string ODNOKLASSNIKI_APP_ID { get; private set; }
    public string ODNOKLASSNIKI_SCHEME { get; private set; }
    public string AVAIBLE_LOGIN_TYPES { get; private set; }
    public string PLAYPHONE_APP_SECRET { get; private set; }
    public string GCM_SENDER_ID { get; private set; }
    public string CHARTBOOST_APP_ID { get; private set; }
    public string CHARTBOOST_APP_SIGNATURE { get; private set; }
    public string ADJUST_TOKEN { get; private set; }
    public bool IS_TANGO { get; private set; }
    public bool IS_ODNOKLASSNIKI { get; private set; }
    public bool SUPPORT_VIP { get; private set; }
    public bool SUPPORT_LOTTERY { get; private set; }
    public bool SUPPORT_SUPPORT { get; private set; }
    public bool SUPPORT_OFFERWALL { get; private set; }
    public bool SUPPORT_VIDEOOFFERS { get; private set; }
    public bool SUPPORT_DAILY_BONUS { get; private set; }
    public bool SUPPORT_DAILYQUESTS { get; private set; }
    public bool MULTIVIEW_DEFAULT_STATE { get; private set; }
    public int REMOTE_TYPE_ID { get; private set; }
    public int MULTIVIEW_LEVEL_RESTRICTION { get; private set; }
}

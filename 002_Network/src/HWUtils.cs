using System;
using UnityEngine;

/// <summary>
/// The C# side of the device utilities. Everything the device knows (package, locale, battery,
/// installed apps, the login shared with the family's other apps) is asked of the Java class
/// com.casino.utils.HWUtils, whose static methods carry the same names; preferences files come
/// from the activity's getSharedPreferences.
/// </summary>
public static class HWUtils
{
    private const string JAVA_CLASS = "com.casino.utils.HWUtils";
    private const string UNITY_PLAYER_CLASS = "com.unity3d.player.UnityPlayer";
    /// <summary>
    /// Context.MODE_PRIVATE: the file is this app's own.
    /// </summary>
    private const int MODE_PRIVATE = 0;

    private static AndroidJavaClass m_Utils;

    private static AndroidJavaClass Utils
    {
        get { return m_Utils = m_Utils ?? new AndroidJavaClass(JAVA_CLASS); }
    }

    /// <summary>
    /// The device clock, local time.
    /// </summary>
    public static DateTime getTime()
    {
        return DateTime.Now;
    }

    public static string getBundleIdentifier()
    {
        return Utils.CallStatic<string>("getBundleIdentifier");
    }

    public static string getBundleVersion()
    {
        return Utils.CallStatic<string>("getBundleVersion");
    }

    public static string getBundleDisplayName()
    {
        return Utils.CallStatic<string>("getBundleDisplayName");
    }

    /// <summary>
    /// When the installed package was built, as the device reports it.
    /// </summary>
    public static string getBundleDate()
    {
        return Utils.CallStatic<string>("getBundleDate");
    }

    /// <summary>
    /// The device model, sent at login.
    /// </summary>
    public static string getDeviceType()
    {
        return Utils.CallStatic<string>("getDeviceType");
    }

    /// <summary>
    /// The screen diagonal in inches.
    /// </summary>
    public static float getDeviceDiagonal()
    {
        return Utils.CallStatic<float>("getDeviceDiagonal");
    }

    /// <summary>
    /// The device's identifiers, sent at login; the account's magic salts them.
    /// </summary>
    public static string getUDIDList(string _Magic)
    {
        return Utils.CallStatic<string>("getUDIDList", _Magic);
    }

    public static string getLanguageCode()
    {
        return Utils.CallStatic<string>("getLanguageCode");
    }

    public static string getCountryCode()
    {
        return Utils.CallStatic<string>("getCountryCode");
    }

    public static string getTimeZone()
    {
        return Utils.CallStatic<string>("getTimeZone");
    }

    /// <summary>
    /// The battery charge in percent.
    /// </summary>
    public static int getChargeLevel()
    {
        return Utils.CallStatic<int>("getChargeLevel");
    }

    public static bool IsGooglePlayInstalled()
    {
        return Utils.CallStatic<bool>("isGooglePlayInstalled");
    }

    /// <summary>
    /// Whether an installed app handles the URL (another game of the family, by its scheme).
    /// </summary>
    public static bool canOpenUrl(string _Url)
    {
        return Utils.CallStatic<bool>("canOpenUrl", _Url);
    }

    public static void CopyToClipboard(string _Text)
    {
        Utils.CallStatic("copyToClipboard", _Text);
    }

    /// <summary>
    /// Shares this app's login with the family's other apps through its content provider.
    /// </summary>
    public static void setLastLoginInfo(string _AuthToken, string _LoginType)
    {
        Utils.CallStatic("setLastLoginInfo", _AuthToken, _LoginType);
    }

    /// <summary>
    /// The auth token of the last login made in any app of the family, read from their content
    /// providers.
    /// </summary>
    public static string getLastLoginToken(string[] _Providers)
    {
        return Utils.CallStatic<string>("getLastLoginToken", new object[] { _Providers });
    }

    /// <summary>
    /// The login type ("guest", "normal", "facebook", "odnoklassniki") of the last login made in any
    /// app of the family.
    /// </summary>
    public static string getLastLoginType(string[] _Providers)
    {
        return Utils.CallStatic<string>("getLastLoginType", new object[] { _Providers });
    }

    /// <summary>
    /// The activity's preferences file of this name (android.content.SharedPreferences).
    /// </summary>
    public static AndroidJavaObject GetSharedPreferences(string _Name)
    {
        return CurrentActivity.Call<AndroidJavaObject>("getSharedPreferences", _Name, MODE_PRIVATE);
    }

    /// <summary>
    /// The game's activity (com.unity3d.player.UnityPlayer.currentActivity).
    /// </summary>
    public static AndroidJavaObject CurrentActivity
    {
        get
        {
            using (AndroidJavaClass player = new AndroidJavaClass(UNITY_PLAYER_CLASS))
                return player.GetStatic<AndroidJavaObject>("currentActivity");
        }
    }
}

/*
 * Sends the player to another game's app. Open looks up the game's GameInfo and tries each launch
 * scheme listed in LaunchURL. If one can be opened, it shares login data and opens that URL,
 * adding a play-now query when a desk is given. Otherwise it opens the store URL with campaign and
 * placement query parameters.
 */
using System;
using UrlTools;

/// <summary>
/// логика запуска других приложений
/// </summary>
public class ExternalApp
{
    /// <summary>
    /// куда переходим из нашей игры
    /// </summary>
    public enum Location
    {
        ACHIEVEMENTS,
        FRIEND_ONLINE,
        FRIEND_INVITE,
        FRIEND_STARTS_PLAY,
        MORE_GAMES,
        DAILY_QUESTS,
        FRIENDS_PLAYING,
        TABLES,
        FRIENDS
    }

    public static bool Open(TableInfo _Info, Location? _Location = null)
    {
        return Open(_Info.GameID, _Location, _Info.ServerID, _Info.ID);
    }

    public static string GetOpenLaunchUrl(string[] _Schemes)
    {
        if (_Schemes != null)
        {
            foreach (var scheme in _Schemes)
            {
                if (!string.IsNullOrEmpty(scheme))
                {
                    string url = scheme + "://";

                    if (HWUtils.canOpenUrl(url))
                    {
                        return url;
                    }
                }
            }
        }
        return null;
    }

    public static bool Open(GameID _GameID, Location? _Location = null, string _ServerID = null, ulong _DeskID = ulong.MaxValue)
    {
        GameInfo info = Account.instance.GetInfoByGameID(_GameID);
        if (info == null || !info.Enabled)
            return false;

        string url = string.Empty;

        if (!string.IsNullOrEmpty(info.LaunchURL))
            url = GetOpenLaunchUrl(info.LaunchURL.Split(','));

        Print.Log("Check url to open: " + url);
        if (!string.IsNullOrEmpty(url))
        {
            ShareLoginData();

            // ulong.MaxValue, the default, means no desk was given, so no play-now query is added.
            if (_DeskID != ulong.MaxValue)
            {
                string args = string.Format("?cmd=playnow&server_id={0}&desk_id={1}", _ServerID + string.Empty, _DeskID);
                url = string.Format("{0}{1}", url, args);
            }

            Print.Log("Try to open external app: " + url);
            UrlProcessor.Open(url);
        }
        else
        {
            Print.Log("Open app in store: " + info.AppURL);
            if (PaymentManager.instance.IsStoreInstalled)
            {
                OpenAppUrl(info.AppURL, _Location);
            }
            else
            {
                OpenAppUrl(AppConfig.DOWNLOAD_APP_LINK);
            }
        }
        // Returns true whenever the game is enabled, whichever way it was opened.
        return true;
    }

    public static void ShareLoginData()
    {
        if (AppConfig.CONTENT_PROVIDER == null)
        {
            return;
        }

        string loginType = string.Empty;

        // Login types other than the three listed pass an empty type.
        switch (Account.instance.LoginType)
        {
            case AccountType.Facebook: loginType = "facebook"; break;
            case AccountType.Guest: loginType = "guest"; break;
            case AccountType.Roulette: loginType = "normal"; break;
        }

        HWUtils.setLastLoginInfo(Account.instance.AuthToken, loginType);
    }


    private static void OpenAppUrl(string _AppUrl, Location? _Location = null)
    {
        UriBuilder urlBuilder = new UriBuilder(_AppUrl);

        HttpValueCollection paramsDict = new HttpValueCollection();
        HttpUtility.ParseQueryString(urlBuilder.Query, System.Text.Encoding.UTF8, paramsDict);
        // Existing query parameters are kept. my_campaign becomes the lowercase location name
        // (DAILY_QUESTS gives daily_quests) or empty, and my_placement becomes the bundle
        // identifier.
        paramsDict["my_campaign"] = _Location.HasValue ? _Location.Value.ToString().ToLowerInvariant() : string.Empty;
        paramsDict["my_placement"] = HWUtils.getBundleIdentifier();

        urlBuilder.Query = paramsDict.ToString();
        string actionUrl = urlBuilder.ToString();
        Print.Log("open app url = " + actionUrl);
        UrlProcessor.Open(actionUrl);
    }
}

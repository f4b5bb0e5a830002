/*
 * Turns named game events into single fire-and-forget HTTP GET requests to a statistics host. Each
 * public Log method fixes an event name and flattens its arguments into name/value string pairs,
 * then hands them to Send. Send builds the query string and stops early when no host is
 * configured. The only shared state is the singleton's ClientSessionID, which is read on every
 * send and goes out empty until it is set.
 */
using System.Collections;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// The game's own statistics: each Log call sends one event by HTTP GET to the statistics host
/// (remote config rc_statistic_url, else the project's STATISTIC_HOST) as
/// ?event=&lt;name&gt;&amp;ppid=&lt;project id&gt;&amp;sid=&lt;client session&gt;&amp;&lt;event values&gt;&amp;&lt;request params&gt;.
/// Without a host nothing is sent.
/// </summary>
public class StatisticManager
{
    /// <summary>
    /// The singleton exists only to hold ClientSessionID; the Log methods themselves are static.
    /// </summary>
    public static readonly StatisticManager instance = new StatisticManager();

    /// <summary>
    /// The session the server gave at the last login (SID); sent back with the next login.
    /// </summary>
    public string ClientSessionID { get; set; }

    public static void LogApplicationLoaded(string _Place)
    {
        Send("application_loaded", "place", _Place);
    }

    public static void LogErrorMessage(string _Message)
    {
        Send("error_message", "message", _Message);
    }

    public static void LogUIButtonClick(string _Button)
    {
        Send("ui_button_click", "button", _Button);
    }

    public static void LogUIButtonClick(string _Button, ulong _FriendID, GameID _GameID)
    {
        Send("ui_button_click", "button", _Button, "friend", _FriendID.ToString(), "game", _GameID.ToString());
    }

    public static void LogConnectionStart()
    {
        Send("connection_start");
    }

    public static void LogConnectionStop()
    {
        Send("connection_stop");
    }

    public static void LogTableJoined(bool _Spectate)
    {
        // Flags are sent as "1" or "0", not as True or False, here and in the other boolean
        // events.
        Send("table_joined", "spectate", _Spectate ? "1" : "0");
    }

    public static void LogConnectSocial(bool _Success, string _SocialName)
    {
        Send("connect_social", "success", _Success ? "1" : "0", "social", _SocialName);
    }

    public static void LogFriendsOnlineNotification(ulong _FriendID, GameID _GameID)
    {
        Send("friends_online_notification", "friend", _FriendID.ToString(), "game", _GameID.ToString());
    }

    public static void LogFriendStartedPlayingNotification(ulong _FriendID, GameID _GameID)
    {
        Send("friend_started_playing_notification", "friend", _FriendID.ToString(), "game", _GameID.ToString());
    }

    public static void LogDialogEnableNotificationsShown()
    {
        Send("enable_notifications_shown");
    }

    public static void LogDialogEnableNotificationsOkClicked()
    {
        Send("enable_notifications_ok");
    }

    public static void LogDialogEnableNotificationsCloseClicked(bool _Outside)
    {
        Send("enable_notifications_close", "outside", _Outside ? "1" : "0");
    }

    public static void LogSocialLoginRewardDialogExistsShown()
    {
        Send("social_login_reward_shown");
    }

    public static void LogSocialLoginRewardLoginClicked()
    {
        Send("social_login_reward_login");
    }

    public static void LogSocialLoginRewardCloseClicked()
    {
        Send("social_login_reward_close");
    }

    public static void LogDailyBonus3Show(bool _AutoOpened, IList _Prizes, object _CurrentDayPrize, object _LeftTime)
    {
        // _Prizes must not be null, because its Count is read. The two object arguments are
        // concatenated with an empty string, so a null one is sent as an empty value and anything
        // else as its ToString text.
        Send("daily_bonus3_show", "auto", _AutoOpened ? "1" : "0", "days", _Prizes.Count.ToString(),
             "current", _CurrentDayPrize + string.Empty, "left", _LeftTime + string.Empty);
    }

    public static void LogDailyBonus3Hide(UIDialogMarathonBonus.CloseActionType _Action)
    {
        Send("daily_bonus3_hide", "action", _Action.ToString());
    }

    public static void LogInviteSocialFriend(string _SocialName, SocialFriend _Friend)
    {
        Send("invite_social_friend", "social", _SocialName, "friend", _Friend.Name);
    }

    public static void LogSocialInviteButton(string _SocialName, SocialFriend _Friend)
    {
        Send("social_invite_button", "social", _SocialName, "friend", _Friend.Name);
    }

    public static void LogVideoOfferEvent(VideoProvider.Status _Status, string _ProviderID)
    {
        Send("video_offer", "status", _Status.ToString(), "provider", _ProviderID);
    }

    /// <summary>
    /// The device as it is at this login.
    /// </summary>
    public static void LogDiffData()
    {
        Send("device_data", "device", HWUtils.getDeviceType(), "version", HWUtils.getBundleVersion(),
             "locale", HWUtils.getLanguageCode() + "_" + HWUtils.getCountryCode(), "timezone", HWUtils.getTimeZone());
    }

    /// <summary>
    /// Which of the account's other games are installed, found by their launch URLs.
    /// </summary>
    public static void LogInstalledApps()
    {
        // Games with an empty launch URL are never probed. The names of the games whose URL can be
        // opened are joined with commas, so two found games give "apps=A,B", and none gives
        // "apps=" with an empty value.
        string installed = string.Join(",", Account.instance.Games
            .Where(_Game => !string.IsNullOrEmpty(_Game.LaunchURL) && HWUtils.canOpenUrl(_Game.LaunchURL))
            .Select(_Game => _Game.Name).ToArray());
        Send("installed_apps", "apps", installed);
    }

    /// <summary>
    /// Sends one event; _Values are name and value in turn.
    /// </summary>
    private static void Send(string _Event, params string[] _Values)
    {
        string host = RemoteConfig.StatisticUrl;
        if (string.IsNullOrEmpty(host))
        {
            return;
        }
        StringBuilder request = new StringBuilder(host);
        request.Append("?event=").Append(_Event);
        request.Append("&ppid=").Append(WWW.EscapeURL(AppConfig.STATISTIC_PPID));
        request.Append("&sid=").Append(WWW.EscapeURL(instance.ClientSessionID ?? string.Empty));
        // The loop only takes whole pairs: ("a", "1", "b") sends a=1 and drops the unpaired "b".
        // Names go in as they are and only values are escaped, so names must already be URL-safe.
        // A null value is sent as an empty one.
        for (int i = 0; i + 1 < _Values.Length; i += 2)
        {
            request.Append('&').Append(_Values[i]).Append('=').Append(WWW.EscapeURL(_Values[i + 1] ?? string.Empty));
        }
        // The shared request parameters always come last, after the event's own pairs.
        request.Append('&').Append(Utility.GetRequestParams(false));
        HttpManager.GET("statistic", request.ToString(), null, true, true);
    }
}

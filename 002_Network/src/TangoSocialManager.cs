/*
 * Tango implementation of the friend-list social manager, which works through TangoController. Its
 * calls chain as deferreds. Init requests a phone-state permission and then initializes Tango, and
 * DoLogin runs Init followed by Auth to get a token. GetFriends, GetMyProfile and DoGameLogin wait
 * on the shared Login before making their own requests. The init, auth and profile deferreds are
 * cached in fields and reused, so repeated calls share one request until it is dropped as
 * described at each method. Invite-record keys and server messages use the Tango friend Id rather
 * than the picture URL.
 */
using System;
using System.Collections.Generic;

using System.Linq;

using UnityEngine;

using Promises;

using Network;
using Network.Packets;
using static Network.Packets.Login;

public class TangoSocialManager : FriendListProviderSocialManager
{
    public TangoSocialManager() : base()
    {
    }

    public override double Bonus { get { return 0d; } }

    /// <summary>
    /// This is true while init is pending as well as after it succeeds. It also needs the
    /// controller instance to exist and the app to be reported as installed.
    /// </summary>
    public override bool CanGetFriends
    {
        get
        {
            return TangoController.Instance != null
            && m_Init != null
            && !m_Init.IsFailed
            && TangoController.Instance.GetInstalled();
        }
    }

    public override Deferred<List<SocialFriend>> GetFriends()
    {
        Print.Log("TangoSocialManager.GetFriends");
        // Login must succeed first. The friends request then has 15 seconds before its deferred
        // times out.
        return Login().Then(() =>
            {
                Print.Log("TangoSocialManager.GetFriends getFriends");
                var d = new Deferred<TangoProfile[]>();
                TangoController.Instance.GetFriends(d.Success, d.Fail);
                d.Timeout(15);
                return d;
            }).Then(profiles =>
                    {
                        var d = new Deferred<List<SocialFriend>>();
                        var result = new List<SocialFriend>();
                        foreach (var friend in profiles)
                        {
                            // Null profiles are skipped, and every entry becomes a TangoFriend,
                            // which OnCreateAccount and GetSocialFriendId depend on.
                            if (friend != null) result.Add(new TangoFriend(friend.UserName, friend.ID, friend.Avatar, friend.HasApp));
                        }
                        d.Success(result);
                        return d;
                    });
    }

    public override Promise InviteFriends(string _Redeem, List<SocialFriend> _Friends = null)
    {
        var d = new Deferred<string>();
                
        // Only TangoFriend entries are sent, and others are silently dropped. A null _Friends is
        // treated as an empty list. The redeem code goes as a
        // separate argument, so the text is built with an empty code.
        TangoController.Instance.Invite((_Friends ?? new List<SocialFriend>()).OfType<TangoFriend>().Select(f => f.Id).ToArray(),
            string.Format(Language.Get("FRIENDS_INVITE_DIALOG_EMAIL_TITLE"), AppConfig.LOCALIZED_TITLE_NAME),
            GetInviteSocialText(string.Empty),
            Language.Get("FRIENDS_INVITE_DIALOG_LINK"),
            _Redeem,
            d.Success, d.Fail);
        return d;
    }
    public override UIStyle InviteFriendsStyle
    {
        get { return UIRender.GetStyle("friends_invite_dialog_button_tango"); }
    }
    public override UIStyle InviteFriendsIcon
    {
        get { return UIRender.GetStyle("friends_invite_dialog_button_tango_icon"); }
    }
    public override string InviteFriendsLabel
    {
        get { return "Tango"; }
    }

    public override string SocialName
    {
        get { return "Tango"; }
    }

    protected override Deferred<string> DoLogin()
    {
        return Init().Then(Auth);
    }

    protected override void DoLogout(bool _Quit) { }

    /// <summary>
    /// The login is valid only when auth has already succeeded with a non-empty token. A missing,
    /// pending, failed or cancelled auth reports false.
    /// </summary>
    public override bool IsLoginValid
    {
        get
        {
            string token = null;
            if (m_Auth != null && m_Auth.IsSuccess)
            {
                // The token is read through OnSuccess, and only after m_Auth has already
                // succeeded.
                m_Auth.OnSuccess(_Token => token = _Token);
            }
            return !string.IsNullOrEmpty(token);
        }
    }

    public override AccountType AccountType { get { return AccountType.Tango; } }

    /// <summary>
    /// Starts three independent steps: updating the avatar from the profile, sending the friend ids
    /// to the server and starting the social invite.
    /// </summary>
    public override void OnCreateAccount(ResponseArgs _Response)
    {
        GetMyProfile().OnSuccess(_Profile =>
                                 {
                                    GameManager.instance.UpdateAvatar(_Profile.Avatar);
                                 });
        GetFriends().OnSuccess( _Friends =>
                               {
                                   // The cast holds because GetFriends builds only TangoFriend
                                   // entries.
                                   GameClient.instance.Send(new AddTangoFriends(_Friends.Select(friend => ((TangoFriend)friend).Id).ToArray()));
                               });
        InviteManager.InviteBySocial();
    }

    protected override Deferred<ResponseArgs> DoGameLogin()
    {
        // The stored auth data is reset to an empty token with the Tango type before the new
        // login.
        Account.instance.SetAuthData("", global::AccountType.Tango);
        string token = null;
        TangoProfile profile = null;

        // The steps run in order: profile, then token, then the server request. Both values are
        // captured in locals for the final step.
        return GetMyProfile().OnSuccess(p => profile = p).Then(()=>
            {
                return Auth().OnSuccess(t => token = t);
            }).Then(()=>
            {
                   return LoginManager.LoginConnect(()=>
                                {
                                    var d = new Deferred<ResponseArgs>();
                                    // Without a profile, the game login fails instead of sending
                                    // the request.
                                    if(profile==null)
                                    {
                                        Print.LogError("profile is null");
                                        d.Fail();
                                    }
                                    else
                                    {
                                        GameClient.instance.Send(new LoginTango(AppConfig.TANGO_APP_ID,
                                                                    profile.ID,
                                                                    token,
                                                                    profile.UserName,
                                                                    profile.FirstName,
                                                                    profile.LastName,
                                                                    d.Success, d.Fail, d.Cancel));
                                    }

                                    return d;
                                });
            });

    }

    public override Promise DoInit()
    {
        return Init();
    }

    public override void OpenUrl(string _Url, bool _NewTab)
    {
        Application.OpenURL(_Url);
    }

    /// <summary>
    /// Non-Tango friends get an empty id, which AddInvitedFriendToCache skips, so they are never
    /// recorded.
    /// </summary>
    protected override string GetSocialFriendId(SocialFriend _Friend)
    {
        TangoFriend tangoFriend = _Friend as TangoFriend;
        return tangoFriend == null ? string.Empty : tangoFriend.Id;
    }

    #region
    private Deferred m_Init;
    private Deferred<string> m_Token;
    private Deferred<TangoProfile> m_Profile;
    private Deferred<string> m_Auth;
    private Dictionary<string, DateTime> m_InvitedFriends = null;
    private const string INVITED_FRIENDS_KEY = "TANGO_INVITED_FRIENDS";

    public Promise<TangoProfile> GetMyProfile()
    {
 
        // Calling Login here may itself start a login. A cached profile is failed and dropped
        // whenever the login is not currently successful, so a new profile is fetched.
        if (!Login().IsSuccess 
         && m_Profile != null)
        {
            m_Profile.Fail();
            m_Profile = null;
        }

        if (m_Profile == null)
        {
            m_Profile = Login().Then(() =>
            {
                var d = new Deferred<TangoProfile>();
                TangoController.Instance.GetProfile(d.Success, d.Fail);
                // The profile request times out after 5 seconds.
                d.Timeout(5);
                return d;
            });
        }
        return m_Profile;
    }

    public Promise<bool> GetInstalled()
    {
        return Init().Then(() =>
                    {
                        var d = new Deferred<bool>();
                        d.Success(TangoController.Instance.GetInstalled());
                        return d;
                    });
    }

    public Promise Init()
    {
        // A pending or successful init is reused. Only a missing or failed one is started again.
        if (m_Init == null || m_Init.IsFailed)
        {
            Print.Log("TangoSocialManager.Init");
            m_Init = new Deferred();
            Action init = () =>
            {
                TangoController.Instance.Init(AppConfig.TANGO_APP_ID, AppConfig.DEFAULT_URL_SCHEME, m_Init.Success, m_Init.Fail);
            };
            // Tango is initialized only when no permission is left ungranted, and a null or empty
            // list counts as all granted. Any other result fails init with a localized error.
            AndroidPermissionManager.Instance.RequestPermissions(new []{"android.permission.READ_PHONE_STATE"}, _Ungranted=>
            {
                if(_Ungranted == null || _Ungranted.Length == 0)
                {
                    init();
                }
                else
                {
                    m_Init.Fail(string.Format(Language.Get("ERROR_CANT_LOGIN_TO_SOCIAL_NETWORK"), SocialName));
                }               
            });
        }
        return m_Init;
    }

    private Promise<string> Auth()
    {
        Print.LogError("TangoSocialManager.Auth()");
        // A successful token is kept for the life of the manager. Only a missing, failed or
        // cancelled auth is requested again, with a 5-second timeout.
        if(m_Auth == null || m_Auth.IsFailed || m_Auth.IsCancelled)
        {
            m_Auth = new Deferred<string>();
            TangoController.Instance.Auth(s=>{Print.Log("token =" + s); m_Auth.Success(s);}
                                        , s=>{Print.LogError("Auth: " + s); m_Auth.Fail(s);});
            m_Auth.Timeout(5);
        }
        return m_Auth;
    }
    #endregion
}

public class TangoFriend : SocialFriend
{
    /// <summary>
    /// The Tango user id. It is sent with invites and to the server, and it is used as the
    /// invite-record key.
    /// </summary>
    public readonly string Id;

    public TangoFriend(string _Name, string _Id, string _PictureUrl, bool _InstalledApp = false)
        : base(_Name, _PictureUrl, _InstalledApp)
    {
        Id = _Id;
    }

   
}

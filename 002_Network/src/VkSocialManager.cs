/*
 * Social login and sharing backed by the hosting web page. Init waits for InitCallback, then the
 * page is asked through Application.ExternalCall("CheckState"). The state string that comes back
 * through GetStateCallback is parsed as JSON and cached. The token, viewer id and language are
 * read from that JSON, and the game login sends them in a LoginVk packet through
 * LoginManager.LoginConnect. Each page request creates a Deferred, subscribes its resolvers to the
 * matching private event before calling the page, and unsubscribes once it resolves.
 */
using System;
using Network.Packets;
using System.Collections.Generic;

using Promises;
using UnityEngine;
using LitJson;

public class VkSocialManager : SocialManager, IScreenshotPublisher, IFriendsInviter
{

    /// <summary>
    /// Created once by Init and reused by every later call, whether it has succeeded, timed out or
    /// been cancelled.
    /// </summary>
    Deferred m_Init;
    /// <summary>
    /// Cached parsed page state shared by every parameter lookup. It is rebuilt only when it is
    /// null, or when it has resolved while IsLoginValid is false; IsLoginValid returns true in this
    /// class.
    /// </summary>
    Deferred<JsonData> m_StateJson;

    /// <summary>
    /// The callback methods below raise these events; pending Deferreds subscribe to them only
    /// while they wait.
    /// </summary>
    event Action m_OnInit;
    event Action<string> m_OnGetState;
    event Action m_OnPostScreenshotSuccess;
    event Action m_OnPostScreenshotFail;
    event Action m_OnInviteFriendsSuccess;
    event Action m_OnInviteFriendsFail;

    public override string SocialName { get { return "Vkontakte"; } }

    public override bool IsLoginValid { get { return true; } }
    public override AccountType AccountType { get { return global::AccountType.Vk; } }

    public override double Bonus { get { return 0; } }
    
    public override void OnCreateAccount(Network.Packets.Login.ResponseArgs _Response)
    {
        if (!string.IsNullOrEmpty(_Response.SocNetworkAvatar))
        {
            GameManager.instance.UpdateAvatar(_Response.SocNetworkAvatar);
        }
    }

    /// <summary>
    /// The social login result is the page's auth_key, read from the cached state.
    /// </summary>
    protected override Promises.Deferred<string> DoLogin()
    {
        return GetToken();
    }
    
    protected override Promises.Deferred<Network.Packets.Login.ResponseArgs> DoGameLogin()
    {
        Print.Log("VkSocialManager.DoGameLogin");
        Account.instance.SetAuthData(string.Empty, AccountType.Vk);

        string token = null;
        string id = null;
        string lang = null;

        // The three lambdas store their results in the locals above. The send lambda reads those
        // locals once the combined promise has continued.
        return Deferred.When(new Promise[] { GetToken().OnSuccess(t => token = t),
            GetId().OnSuccess(i => id = i),
            GetLanguage().OnSuccess(l => lang = l)
            }).Then(() => LoginManager.LoginConnect(() =>
            {
                Print.Log("VkSocialManager.DoGameLogin sending login packet");
                
                Deferred<Network.Packets.Login.ResponseArgs> result = new Deferred<Network.Packets.Login.ResponseArgs>();
                
                // The Deferred's resolvers are passed as the packet's callbacks, so the server
                // reply resolves the promise returned to LoginConnect.
                GameClient.instance.Send(new LoginVk(id, token, lang, result.Success, result.Fail, result.Cancel));
                
                return result;
            }));
    }
        
    protected override void DoLogout(bool _Quit)
    {
    }

    /// <summary>
    /// Each callback checks for null because an event with no subscribers is null.
    /// </summary>
    void InitCallback()
    {
        if (m_OnInit != null) m_OnInit();
    }
    void GetStateCallback(string _State)
    {
        if (m_OnGetState != null) m_OnGetState(_State);
    }
    void PostScreenshotSuccessCallback()
    {
        if (m_OnPostScreenshotSuccess != null) m_OnPostScreenshotSuccess();
    }
    void PostScreenshotFailCallback()
    {
        if (m_OnPostScreenshotFail != null) m_OnPostScreenshotFail();
    }
    void InviteFriendsSuccessCallback()
    {
        if (m_OnInviteFriendsSuccess != null) m_OnInviteFriendsSuccess();
    }
    void InviteFriendsFailCallback()
    {
        if (m_OnInviteFriendsFail != null) m_OnInviteFriendsFail();
    }

    #region IScreenshotPublisher

    /// <summary>
    /// Logs in, uploads the texture through ScreenshotManager to get a link, and then asks the page
    /// to post that link with a localized caption. The returned promise resolves through
    /// PostScreenshotSuccessCallback or PostScreenshotFailCallback.
    /// </summary>
    public Promise<string> UploadScreenshot(Texture2D _Screenshot)
    {
        string link = string.Empty;
        
        return Login()
            .Then(() => ScreenshotManager.instance.UploadScreenshot(_Screenshot))
            .OnSuccess((s) => link = s)
            .Then(() =>
            {
                var postScreenshot = new Deferred<string>();

                // The handlers are attached before the page call so a reply that arrives during it
                // is caught. They are removed on resolution so later replies do not reach this
                // Deferred.
                m_OnPostScreenshotFail += postScreenshot.Fail;
                m_OnPostScreenshotSuccess += postScreenshot.Success;
                postScreenshot.OnResolved(() =>
                {
                    m_OnPostScreenshotFail -= postScreenshot.Fail;
                    m_OnPostScreenshotSuccess -= postScreenshot.Success;
                });

                Application.ExternalCall("PostPhoto", link, Language.Get("SCREENSHOT_DIALOG_PERFECT_SCREENSHOT"));
                return postScreenshot;
            });
    }

    public string UploadScreenshotLabel { get { return Language.Get("SCREENSHOT_DIALOG_VK_BUTTON_TEXT"); } }

    #endregion

    #region IFriendsInviter

    public int? InviteLimit
    {
        get { return null; }
    }

    public UIStyle InviteFriendsIcon
    {
        get { return UIRender.GetStyle("friends_invite_dialog_button_vk"); }
    }

    public UIStyle InviteFriendsStyle
    {
        get { return UIRender.GetStyle("friends_invite_dialog_button_fb"); }
    }

    public string InviteFriendsLabel { get { return Language.Get("SCREENSHOT_DIALOG_VK_BUTTON_TEXT"); } }

    public Promise InviteFriends(string _InviteText, List<SocialFriend> _Friend)
    {
        return Login()
            .Then<object>(() =>
            {
                // The Deferred succeeds before the page is called, so the returned promise does
                // not wait for the invite outcome. The invite success and fail events are not
                // subscribed here.
                var deferred = new Deferred();
                deferred.Success();
                Application.ExternalCall("InviteFriends", _InviteText);

                return deferred;
            });
    }

    #endregion

    /// <summary>
    /// Returns the same initialization promise on every call. It succeeds when InitCallback raises
    /// m_OnInit and is cancelled if that takes longer than 5 seconds.
    /// </summary>
    Promise Init()
    {
        if (m_Init == null)
        {
            Print.Log("VkSocialManager.Init");
            m_Init = new Deferred();

            m_OnInit += m_Init.Success;
            m_Init.OnResolved(() => m_OnInit -= m_Init.Success);
            m_Init.Timeout(5.0f);
            m_Init.OnCancel(() => Print.Log("VkSocialManager.Init cancel"));
            m_Init.OnSuccess(() => Print.Log("VkSocialManager.Init success"));
        }
        return m_Init;
    }

    /// <summary>
    /// Chains Init, then the CheckState request, then LitJson parsing of the returned string. The
    /// result is stored in m_StateJson, so concurrent and later callers share one request.
    /// </summary>
    Deferred<JsonData> GetStateWebJson()
    {
        if (m_StateJson == null ||
            (!IsLoginValid && m_StateJson.IsResolved))
        {
            Print.Log("VkSocialManager.GetStateWebJson");


            string stateString = string.Empty;

            m_StateJson = Init()
                .Then(() =>
                {
                    var getStateString = new Deferred<string>();

                    m_OnGetState += getStateString.Success;
                    getStateString.OnResolved(() => m_OnGetState -= getStateString.Success);

                    Application.ExternalCall("CheckState");
                    return getStateString;
                }).OnSuccess(s => stateString = s)
                .Then(() =>
                {
                    var deferred = new Deferred<JsonData>();
                    deferred.Success(JsonMapper.ToObject(stateString));
                    return deferred;
                });

            m_StateJson.OnSuccess(s => Print.Log("VkSocialManager.GetStateWebJson success " + s));
        }
        return m_StateJson;
    }

    /// <summary>
    /// Reads one field of the cached state as a string and fails the returned Deferred when that
    /// string is null or empty.
    /// </summary>
    Deferred<string> GetWebJsonParameter(string _Parameter)
    {
        Print.Log("VkSocialManager.GetWebJsonParameter " + _Parameter);

        return GetStateWebJson()
            .Then(stateJson =>
                {
                    var deferred = new Deferred<string>();

                    var str = stateJson[_Parameter].ToString();
                    if (string.IsNullOrEmpty(str))
                    {
                        deferred.Fail();
                    }
                    else
                    {
                        deferred.Success(str);
                    }

                    return deferred;
                });
    }

    Deferred<string> GetToken()
    {
        return GetWebJsonParameter("auth_key");
    }

    Deferred<string> GetId()
    {
        return GetWebJsonParameter("viewer_id");
    }

    Deferred<string> GetLanguage()
    {
        return GetWebJsonParameter("language");
    }
}

/*
 * Sends friend invitations by SMS, email or the current social network, and loads the invite
 * programs that supply the redeem code sent with each invitation. LoadInviteInfo fetches the
 * program list through HttpManager and parses it into InviteInfo entries. The parameterless
 * InviteBySocial runs that load and then the social invite, choosing a program and showing a
 * processing overlay until the result arrives. The other invite methods wrap a redeem code in
 * localized text and pass it to the platform composer or the social manager.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InviteManager : MonoBehaviour
{
    public static InviteManager instance;    

    static InviteManager()
    {
        PluginUtility.CreateSinglton<InviteManager>();
    }

	// Use this for initialization
	void Awake () 
    {
        instance = this;
	}

    /// <summary>
    /// True when at least one channel can send. IsEmailAvailable returns true, so this is true as
    /// well.
    /// </summary>
    public static bool IsSupport
    {
        get { return IsSMSAvailable || IsEmailAvailable || IsSocialAbailable; }
    }

    public static bool IsSMSAvailable
    {
        get
        {
            return SmsProviderPlugin.IsSMSComposerAvailable();
        }
    }

    public static bool IsEmailAvailable
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Social invites need the active social manager to implement IFriendsInviter.
    /// </summary>
    public static bool IsSocialAbailable
    {
        get
        {
            return SocialManager.Instance is IFriendsInviter;
        }
    }
    
    /// <summary>
    /// Without account info, _Failed runs at once and no request is made. The request passes
    /// _IgnoreProxy false and _IgnoreQueue true, so it may use the proxy and skips the HttpManager
    /// queue limit.
    /// </summary>
    public static void LoadInviteInfo( Action<List<InviteInfo>> _Success, Action _Failed )
    {
        if(Account.instance.Info == null)
        {
            if(_Failed != null)
            {
                _Failed();
            }
            return;
        }

        HttpManager.GET("invite programs list", string.Format("{0}base.{1}/poker/automation/invite_info.php?json=1&{2}",
                                                              AppConfig.DEFAULT_HTTP_SCHEME, 
                                                              AppConfig.AUTOMATION_DOMAIN_NAME, 
                                                              Utility.GetRequestParams(false)), (HttpManager.Request www) => 
        {
            var info = new List<InviteInfo>();

            // An HTTP error skips parsing and leaves info as an empty list, so _Success still
            // runs, with no entries.
            if (string.IsNullOrEmpty(www.error))
            {
                try
                {
                    // Any malformed field (a missing key, a wrong type, a non-numeric progress)
                    // throws into the catch. The whole list is then discarded and failure is
                    // reported.
                    var json = MiniJSON.Deserialize(www.text) as IDictionary;
                    
                    var result = json["result"] as List<object>;
                    if (result != null)
                    {
                        for (int i = 0; i < result.Count; ++i)
                        {
                            var item = result[i] as IDictionary<string, object>;
                            // The name is lowercased before InviteInfo.IsSupport, so matching
                            // ignores the casing the server uses. "max" arrives as a JSON number
                            // and is converted through double to int, while "progress" arrives as
                            // a string and is parsed.
                            var name = ((string)item["name"]).ToLowerInvariant();
                            var desc = (string)item["desc"];
                            var max = (int)Convert.ToDouble(item["max"]);
                            var progress = int.Parse((string)item["progress"]);
                            var txt = (string)item["text"];
                            var redeem = (string)item["redeem"];

                            if (InviteInfo.IsSupport(name))
                            {
                                info.Add(new InviteInfo
                                {
                                    Name = name,
                                    Descr = desc,
                                    DefText = txt,
                                    Max = max,
                                    Progress = progress,
                                    Redeem = redeem,
                                });
                            }
                        }
                    }
                }
                catch(Exception e)
                {
                    Print.LogError(e.ToString() );
                    info = null;
                }
            }

            if(info != null)
            {
                if(_Success != null)
                {
                    _Success(info);
                }
            }
            else if(_Failed != null)
            {
                _Failed();
            }
        }, false, true);
    }

    public static void InviteBySMS( string _Redeem )
    {
        // The SMS text receives the redeem code and the localized title name.
        string txt = Language.Get("FRIENDS_INVITE_DIALOG_SMS_TEXT").StringFormat(_Redeem, AppConfig.LOCALIZED_TITLE_NAME);
        SmsProviderPlugin.ShowSMSComposer(txt);
    }
    
    public static void InviteByEMail(string _Redeem)
    {
        string subject = Language.Get("FRIENDS_INVITE_DIALOG_EMAIL_TITLE").StringFormat(AppConfig.LOCALIZED_TITLE_NAME);
        // The email subject receives the title name and the body receives the redeem code.
        string body = Language.Get("FRIENDS_INVITE_DIALOG_EMAIL_TEXT").StringFormat(_Redeem);
        // Opens the email composer with no preset recipient and an image prepared by Utility.
        EtceteraAndroid.showEmailComposer(string.Empty, subject, body, false, Utility.PrepareImageForEMailInvite());
    }
    
    public static void InviteBySocial(string _Redeem)
    {
        IFriendsInviter social = SocialManager.Instance as IFriendsInviter;
        if (social != null)
        {
            // Managers that provide a friend list get a selection dialog. Any other manager sends
            // the invite through InviteFriends behind a processing overlay.
            if (social is FriendListProviderSocialManager)
            {
                UIDialogFriendListInvite.Instantiate(_Redeem, social as FriendListProviderSocialManager);
            }
            else
            {
                UIProcessing.Instantiate();
                Promises.Promise promise = social.InviteFriends(_Redeem);

                promise.OnSuccess(() =>
                {
                    UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, SocialManager.Instance.SocialName, Language.Get("FRIENDS_DIALOG_GAME_INVITE_SUCCESS"), true, UIDialog.BehaviourType.HideIfHidden);
                });

                promise.OnFail(() =>
                {
                    UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_CANT_LOGIN_TO_SOCIAL_NETWORK").StringFormat(SocialManager.Instance.SocialName), true, UIDialog.BehaviourType.HideIfHidden, false);
                    StatisticManager.LogErrorMessage("ERROR_CANT_LOGIN_TO_SOCIAL_NETWORK");
                });

                // OnResolved removes the overlay whether the promise succeeds or fails.
                promise.OnResolved(() =>
                {
                    UIProcessing.DestroyInstance();
                });
            }
        }
    }
    
    public static void InviteBySocial()
    {
        UIProcessing.Instantiate();
        
        LoadInviteInfo((List<InviteInfo> _Info) =>
                       {
            UIProcessing.DestroyInstance();
            // Picks the first program whose Progress is below Max, and falls back to the first
            // entry if every program is full. Example: with 5/5 then 2/10, the second program is
            // chosen. An empty list gives null, which shows the load error.
            InviteInfo info = _Info.Count > 0 ? _Info[0] : null;
            foreach ( InviteInfo item in _Info )
            {
                if ( item.Progress < item.Max )
                {
                    info = item;
                    break;
                }
            }
            
            if ( info != null )
            {
                InviteManager.InviteBySocial( info.Redeem );
            }
            else
            {
                UIDialogText.Instantiate( "InviteDialog", Language.Get("ERROR"), Language.Get("ERROR_CANT_LOAD_DATA"), true, UIDialog.BehaviourType.HideIfHidden, false);
                StatisticManager.LogErrorMessage( "ERROR_SOCIAL_INVITE" );
            }
        }, () => 
                       {
            UIProcessing.DestroyInstance();
            UIDialogText.Instantiate( "InviteDialog", Language.Get("ERROR"), Language.Get("ERROR_CANT_LOAD_DATA"), true, UIDialog.BehaviourType.HideIfHidden, false);
            StatisticManager.LogErrorMessage( "ERROR_SOCIAL_INVITE" );
        });
    }
}

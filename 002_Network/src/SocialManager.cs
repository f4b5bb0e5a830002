/*
 * Base for a social-network login manager: a Unity component reached through a static Instance.
 * Login shares one deferred across all callers. A pending login is reused, a failed or invalid one
 * is replaced by a fresh DoLogin, and a still-valid success is rechecked through ValidateLogin.
 * GameLogin shares a pending game-server login in the same way, and Logout fails the held login
 * before clearing it. Subclasses supply the network calls and the login-validity check.
 */
using System;
using UnityEngine;


using static Network.Packets.Login;

using Promises;

public abstract class SocialManager : MonoBehaviour
{
    public static SocialManager Instance{ get; set; }

    /// <summary>
    /// The login deferred shared by every caller of Login. Logout fails it and then clears it.
    /// </summary>
    private Deferred<string> m_Login;
    
    /// <summary>
    /// The handler's second argument is an error string. This default reports none, so a valid
    /// earlier login is accepted unchanged.
    /// </summary>
    public virtual void ValidateLogin(Action<string, string> _CompletationHandler)
    {
        if (_CompletationHandler == null) return;
        _CompletationHandler(string.Empty, string.Empty);        
    }

    private Deferred<ResponseArgs> m_GameLogin;

    protected Promise<string> Login()
    {
        // For a success that is still valid, a new deferred replaces the old one at once. Later
        // callers wait on the new one while the earlier login is rechecked.
        if (m_Login != null && m_Login.IsResolved && m_Login.IsSuccess && IsLoginValid)
        {
            var Prev = m_Login;
            var Next = new Deferred<string>();
            m_Login = Next;
            Prev.OnResolved(() =>
            {
                ValidateLogin((s, e) =>
                {
                    // Next may already be resolved by this point, for example by Logout, in which
                    // case the late result is ignored.
                    if (Next.IsResolved) return;
                    // A non-empty error from validation starts a fresh DoLogin and forwards its
                    // outcome. Otherwise Next copies the state of the earlier login.
                    if (!String.IsNullOrEmpty(e))
                    {
                        DoLogin().OnSuccess(() => Next.Success())
                                 .OnFail(r => Next.Fail())
                                 .OnCancel(() => Next.Cancel());
                    }
                    else if (Prev.IsCancelled) Next.Cancel();
                    else if (Prev.IsFailed) Next.Fail(e);
                    else if (Prev.IsSuccess) Next.Success();
                });
            });
            return Next;
        }
        if (m_Login != null)
        {
            // A finished failure or cancellation, or a success whose login is no longer valid, is
            // discarded so that a new login starts below. A pending login is kept and shared.
            if ((m_Login.IsResolved && !m_Login.IsSuccess) ||
                (m_Login.IsSuccess && !IsLoginValid))
            {
                m_Login = null;
            }
        }
        if (m_Login == null)
        {
            Print.LogError("New login attempt");
            m_Login = DoLogin();
            // The connect outcome is logged only when there was no valid login before this
            // attempt.
            if (!IsLoginValid)
            {
                m_Login.OnSuccess(() => LogConnect(true));
                m_Login.OnCancel(() => LogConnect(false));
                m_Login.OnFail(() => LogConnect(false)); 
            }           
        }
        return m_Login;
    }

    protected void Login(Action _Success, Action _Failed, Action _Cancelled)
    {
        var p = Login();
        p.OnSuccess(_Success);
        p.OnFail(_Failed);
        p.OnCancel(_Cancelled);
    }

    protected string GetInviteSocialText(string _Redeem)
    {
        // The key gets a suffix for each game. When no game flag is set, the bare prefix is looked
        // up.
        string text = "FRIENDS_INVITE_DIALOG_FACEBOOK_TEXT_";
        if (AppConfig.IS_POKER)
            text += "POKERIST";
        else if (AppConfig.IS_ROULETTE)
            text += "ROULETTIST";
        else if (AppConfig.IS_BLACKJACK)
            text += "BLACKJACK";
        
        return Utility.StringFormat(Language.Get(text), _Redeem, AppConfig.LOCALIZED_TITLE_NAME);
    }

    private void LogConnect(bool _Success)
    {
        StatisticManager.LogConnectSocial(_Success, SocialManager.Instance.SocialName);
    }

    #region Implementation
    public abstract string SocialName
    {
        get;
    }

    public abstract bool IsLoginValid
    {
        get;
    }

    public abstract double Bonus
    {
        get;
    }

    public abstract AccountType AccountType
    {
        get;
    }

    public abstract void OnCreateAccount(ResponseArgs _Response);

    protected abstract Deferred<string> DoLogin();

    protected abstract Deferred<ResponseArgs> DoGameLogin();

    protected abstract void DoLogout(bool _Quit);

    #endregion

    public Promise<ResponseArgs> GameLogin()
    {
        // A pending game login is shared. A new one starts only when none exists or the last one
        // has finished.
        if (m_GameLogin == null || m_GameLogin.IsResolved)
        {
            m_GameLogin = DoGameLogin();
            return m_GameLogin;
        }
        return m_GameLogin;
    }

    public void Logout(bool _Quit = true)
    {
        // Failing the held login first resolves anyone who is still waiting on it.
        if (m_Login != null) { m_Login.Fail(); }
        m_Login = null;
        DoLogout(_Quit);
    }

    public virtual void OpenUrl(string _Url, bool _NewTab)
    {
        Application.OpenURL(_Url);
    }

    /// <summary>
    /// Leaves the current (guest) session for this social network: the saved token is dropped, the
    /// login type becomes this manager's, and a fresh login screen is opened, whose automatic
    /// workflow then logs in through the social network.
    /// </summary>
    public void ReloginWithSocial()
    {
        Account.instance.SetAuthData(string.Empty, AccountType);
        MenuLogin.Instantiate(true, false);
    }
}

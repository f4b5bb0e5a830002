/*
 * Yahoo login for a game launched with a web token. The social login step succeeds at once, and
 * the game login sends LoginManager's WebToken in a LoginYahoo packet. If there is no token, it
 * fails with a localized error.
 */
using Network.Packets;
using Promises;
using UnityEngine;
using LitJson;

public class YahooSocialManager : SocialManager
{
    public override string SocialName { get { return "Yahoo"; } }
    public override bool IsLoginValid { get { return true; } }
    public override AccountType AccountType { get { return global::AccountType.Yahoo; } }
    public override double Bonus { get { return 0; } }
    public override void OnCreateAccount(Network.Packets.Login.ResponseArgs _Response)
    {
        if (!string.IsNullOrEmpty(_Response.SocNetworkAvatar))
        {
            GameManager.instance.UpdateAvatar(_Response.SocNetworkAvatar);
        }
    }

    /// <summary>
    /// Nothing is requested from the network here; the Deferred succeeds at once with no token.
    /// </summary>
    protected override Deferred<string> DoLogin()
    {
        var result = new Deferred<string>();
        result.Success();

        return result;
    }

    protected override Deferred<Network.Packets.Login.ResponseArgs> DoGameLogin()
    {
        Print.Log("YahooSocialManager.DoGameLogin");
        Account.instance.SetAuthData(string.Empty, AccountType.Yahoo);

        // Game login depends on a WebToken already held by LoginManager; this class never fetches
        // one itself.
        if (!string.IsNullOrEmpty(LoginManager.Instance.WebToken))
        {
            return DoLogin().Then(() => LoginManager.LoginConnect(() =>
            {
                Print.Log("YahooSocialManager.DoGameLogin sending login packet");

                var result = new Deferred<Network.Packets.Login.ResponseArgs>();

                // The packet's reply callbacks forward to the Deferred, so the server response
                // resolves the promise handed to LoginConnect.
                GameClient.instance.Send(new LoginYahoo(
                LoginManager.Instance.WebToken,
                _ => result.Success(_),
                _ => result.Fail(_),
                () => result.Cancel()
                ));

                return result;
            }));
        }
        else
        {
            Print.Log("YahooSocialManager.DoGameLogin empty yahoo token");
            // With no token, no connection is attempted; an already-failed Deferred carrying the
            // localized error is returned.
            var deferred = new Deferred<Network.Packets.Login.ResponseArgs>();
            deferred.Fail(Language.Get("ERROR_CANT_CONNECT_TO_SERVER"));
            return deferred;
        }

    }

    protected override void DoLogout(bool _Quit)
    {
    }
}

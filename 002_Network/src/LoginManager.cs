/*
 * Drives connection to the game server and login through promises. Each public login method
 * chooses a login packet and hands a sender function to LoginConnect. LoginConnect keeps one
 * shared static deferred for the login in progress and cancels any earlier unfinished one.
 * WaitForConnect then subscribes to connection events before GameClient connects, and once
 * connected WaitForLogin sends the packet. That packet either resolves the shared deferred,
 * follows a server-change answer by reconnecting, or leads to the retry dialog when the connection
 * drops. On success the account records the login and its auth token; on failure the client
 * disconnects and auto login is turned off.
 */
using UnityEngine;
using System.Collections;
using Network;
using Network.Packets;
using Network.Events;
using System;
using Promises;

/// <summary>
/// <para><c>LoginManager</c> controls workflow of server connection and authentication.<br/>
/// If there is no network error, intended workflow is:
/// <list type="number">
/// <item><description>Connecting to Game Server also raises connection events.</description></item>
/// <item><description>After connecting, LoginManager will send Login, LoginGuest or LoginToken (If authentication token was acquired) and awaits answer.</description></item>
/// </list>
/// </para>
/// <para>
/// If LoginResult is CHANGE_SERVER(3) defined in LoginResult, LoginManager will connect to received server as ServerID.<br/>
/// If the connection fails or is lost, a retry dialog is shown.
/// </para>
/// </summary>
public class LoginManager : MonoBehaviour {

	/// <summary>
	/// Created on first access to Instance when not yet set.
	/// </summary>
	private static LoginManager m_Instance;
    
    /// <summary>
    /// Resolved once SocialManager.Instance exists; SocialLogin waits on it.
    /// </summary>
    private static Deferred m_SocialReady = new Deferred();
    /// <summary>
    /// Holds the login in progress and is shared by LoginConnect, WaitForConnect and WaitForLogin;
    /// cancelling it also cancels the connect wait and the login packet attempt registered on it.
    /// </summary>
    private static Deferred<Network.Packets.Login.ResponseArgs> m_GameLoginCommon = null;
    /// <summary>The cancel reason of a login replaced by a newer one.</summary>
    public const string LOGIN_REPLACED = "LOGIN_REPLACED";
    private Deferred<WebPlatform> m_GetWebPlatform = null;

    public static LoginManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = Utility.CreateObject<LoginManager>(null, "LoginManager");
            }

            return m_Instance;
        }
    }

    public string WebToken { get; set; }

    private void Start()
    {
        StartCoroutine(CheckSocialManager());
    }

    /// <summary>
    /// Polls at each frame end until SocialManager.Instance is set, so SocialLogin calls made
    /// earlier are held instead of running against a null manager.
    /// </summary>
    private IEnumerator CheckSocialManager()
    {
        while (SocialManager.Instance == null)
        {
            yield return new WaitForEndOfFrame();
        }
        Print.Log("LoginManager got social manager ready");
        m_SocialReady.Success();
    }

    public LoginWorkflow Workflow
    {
        // Fixed to OnlyAuto; the other enum values are never returned here.
        get { return LoginWorkflow.OnlyAuto; }
    }

    public enum LoginWorkflow
    {
        Manual,
        OnlyAuto,
        Auto
    }
	/// <summary>
	/// Defers SocialManager.Instance.GameLogin until m_SocialReady resolves.
	/// </summary>
	public Promise<Network.Packets.Login.ResponseArgs> SocialLogin() {
        return m_SocialReady
            .Then(() =>
            {
                return SocialManager.Instance.GameLogin();
            });
	}

	public Promise<Network.Packets.Login.ResponseArgs> GuestLogin() {
		// Clears any stored auth token before a guest login, so a later AutoLogin will not take
		// the token path until the server sends a new one.
		Account.instance.SetAuthData(string.Empty, AccountType.Guest);
		return LoginConnect(() =>
		{
			Deferred<Network.Packets.Login.ResponseArgs> gameClientLoginAttempt = new Deferred<Network.Packets.Login.ResponseArgs>();
			GameClient.instance.Send(new LoginGuest(Utility.GetGuestUserName(), gameClientLoginAttempt.Success, gameClientLoginAttempt.Fail, gameClientLoginAttempt.Cancel));
			return gameClientLoginAttempt;
		});
	}

	public Promise<Network.Packets.Login.ResponseArgs> PokerLogin(String _Login, String _Password)
    {
		Account.instance.SetAuthData(string.Empty, AccountType.Roulette);
        var promise = LoginConnect(()=>
		{
			Deferred<Network.Packets.Login.ResponseArgs> gameClientLoginAttempt = new Deferred<Network.Packets.Login.ResponseArgs>();
			GameClient.instance.Send(new Network.Packets.Login(_Login, _Password,(_Response) =>
			{
                gameClientLoginAttempt.Success(_Response);
			},gameClientLoginAttempt.Fail, gameClientLoginAttempt.Cancel));
            return gameClientLoginAttempt;
		});
        // The login name is stored only after the whole LoginConnect chain succeeds, so a failed
        // or replaced attempt leaves Account.instance.Login unchanged.
        promise.OnSuccess(() =>
        {
            Account.instance.Login = _Login;
        });
		return promise;
	}
	
	public Promise<Network.Packets.Login.ResponseArgs> AutoLogin() {
		Print.Log("LoginManager.AutoLogin");
		// With the social app not installed, guest login is used even if a token is stored;
		// otherwise a stored auth token comes before social login, and guest login is the
		// fallback.
		return (SocialManager.Instance as TangoSocialManager).GetInstalled().Then(_Installed => {
            if (!_Installed)
                return GuestLogin();

            if (!string.IsNullOrEmpty(Account.instance.AuthToken))
            {
                Print.Log("LoginManager uses AuthToken");
                return AuthTokenLogin();
            }
            else if (_Installed && Account.instance.LoginType == AccountType.Tango)
            {
                Print.Log("LoginManager uses social login");
                return SocialLogin();
            }
            else
            {
                Print.Log("LoginManager uses guest login");
                return GuestLogin();
            }
        });
	}
	
	private Promise<Network.Packets.Login.ResponseArgs> AuthTokenLogin() {
		Promise<Network.Packets.Login.ResponseArgs> promise = LoginConnect(()=>
		{
            Print.Log("LoginManager.AuthTokenLogin");
            Deferred<Network.Packets.Login.ResponseArgs> gameClientLoginAttempt = new Deferred<Network.Packets.Login.ResponseArgs>();
            GameClient.instance.Send(new LoginToken(Account.instance.AuthToken,gameClientLoginAttempt.Success,gameClientLoginAttempt.Fail,gameClientLoginAttempt.Cancel));
            // A rejected token is discarded while the login type is kept, so the next AutoLogin
            // falls through to social or guest login.
            gameClientLoginAttempt.OnFail(() =>
            {
                Account.instance.SetAuthData(string.Empty, Account.instance.LoginType);
            });
            gameClientLoginAttempt
                .OnSuccess(() => Print.Log("Auth token login success"))
                .OnFail(()=>Print.Log("Auth token login failed"))
                .OnCancel(()=>Print.Log("Auth token login cancelled"));
			return gameClientLoginAttempt;
		});
		promise.OnSuccess(()=>
                     Print.Log("AuthTokenLogin success!"));
        return promise;
    }
	
	public static Promise<Network.Packets.Login.ResponseArgs> LoginConnect(Func<Deferred<Network.Packets.Login.ResponseArgs>> _SendLoginPacket) {
		// The new deferred is stored before the old one is cancelled and before WaitForConnect
		// runs, because WaitForConnect and WaitForLogin attach to whatever m_GameLoginCommon holds
		// at call time; cancelling with LOGIN_REPLACED lets the old attempt's cancel handler skip
		// the disconnect and retry dialog.
		var previousLogin = m_GameLoginCommon;
		m_GameLoginCommon = new Deferred<Network.Packets.Login.ResponseArgs>();
		if (previousLogin != null && !previousLogin.IsResolved)
			previousLogin.Cancel(LOGIN_REPLACED);
		// Subscribes to connection events before Connect, so an event raised at once is not
		// missed.
		WaitForConnect(_SendLoginPacket);
		
		GameClient.instance.Connect(true);

        // Runs only when the shared login fails: it drops the connection and pending requests,
        // reports LOGIN_ERROR with the error text (empty when null) and turns off auto login.
        Action<string> onError = (_Error) => {
            GameClient.instance.Disconnect(false, false);
            GameClient.instance.ClearRequests(true);
            MetricsManager.instance.Send(MetricsEventType.LOGIN_ERROR, new System.Collections.Generic.Dictionary<string, string>( ){ { "text" , (_Error != null) ? _Error : string.Empty } });
            Account.AutoLogin = false;
        };

		m_GameLoginCommon.OnFail(onError);
		m_GameLoginCommon.OnSuccess(()=>Print.Log("gameLoginCommon success!"));
        Network.Packets.Login.ResponseArgs args = null;
		// The response is captured by OnSuccess because the Then callback takes no argument;
		// DoLogin and the login counter run before callers receive the same response through a new
		// resolved deferred.
		return m_GameLoginCommon
			.OnSuccess((a)=>args=a)
			.Then(() => {
                Account.instance.DoLogin(args);
                Account.instance.IncreaseLoginCounter();
				var ready = new Deferred<Network.Packets.Login.ResponseArgs>();
				ready.Success(args);
				return ready;
		});
	}
	
	private static void WaitForLogin(Func<Deferred<Network.Packets.Login.ResponseArgs>> _SendLoginPacket) {
		Print.Log ("LoginManager.WaitForLogin");
		// The sender both sends the packet and returns the deferred that its response callbacks
		// resolve.
		var gameClientLoginAttempt = _SendLoginPacket();
		m_GameLoginCommon.OnCancel(gameClientLoginAttempt.Cancel);

        bool isDisconnected = false;
        DisconnectedFromServerEventHandler dcHandler = null;
        // A drop during login marks this attempt so that its later failure does not fail the whole
        // login, and offers a retry that reconnects and resends the same packet through
        // WaitForConnect.
        dcHandler = () =>
        {
            isDisconnected = true;
            GameClient.instance.ClearRequests(false);

                ShowErrorRetryDialog(() =>
                {
                    EventSink.DisconnectedFromServer -= dcHandler;
                    WaitForConnect(_SendLoginPacket);
                    GameClient.instance.Connect(true);
                });
        };
        EventSink.DisconnectedFromServer += dcHandler;

        // The drop handler is removed once the attempt resolves, or when the user retries after a
        // drop.
        gameClientLoginAttempt.OnResolved(() => { EventSink.DisconnectedFromServer-=dcHandler; });

		gameClientLoginAttempt.OnSuccess((_Response) => 
		                                 {
                                             // For a server change the same sender is reused after
                                             // connecting to the given ServerID, so the shared
                                             // deferred stays pending across servers.
                                             if (_Response.Value == (int)LoginResult.CHANGE_SERVER)
                                             {
                                                 WaitForConnect(_SendLoginPacket);
                                                 GameClient.instance.ChangeServer(_Response.ServerID, false, true);
                                             }
			                                 else {
				                                 m_GameLoginCommon.Success(_Response);
                                                 Account.instance.SetAuthData(_Response.AuthToken, Account.instance.LoginType);
			                                 }
		});
        gameClientLoginAttempt.OnFail((s) =>
        {
            // After a drop the retry dialog owns recovery, so the failure is not passed on.
            if (!isDisconnected)
            {
                m_GameLoginCommon.Fail(s);
            }
        });
        gameClientLoginAttempt.OnCancel((s) =>
        {
            // A cancel that is not caused by a drop or by a newer login is handled like a drop:
            // the client disconnects and the retry dialog opens.
            if (!isDisconnected && s != LOGIN_REPLACED)
            {
                GameClient.instance.Disconnect(false, false);
                dcHandler();
            }
        });
	} 
	
	private static void WaitForConnect(Func<Deferred<Network.Packets.Login.ResponseArgs>> _SendLoginPacket) {
		Print.Log ("LoginManager.WaitForConnect");
		var connectToServer = new Deferred<string>();
		// Cancelling the login also resolves this connect wait, which removes its event handlers.
		m_GameLoginCommon.OnCancel(connectToServer.Cancel);

		int connectionAttempts = 0;
		// The counter is incremented before the check, so every failure opens the retry dialog;
		// retrying resets it and connects again.
		ConnectionFailedEventHandler failHandler = () => {
			connectionAttempts++;
			if(connectionAttempts >= 1)
			{
				ShowErrorRetryDialog(() =>
				{
					connectionAttempts = 0;
					GameClient.instance.Connect(true);
				});
			}
			else
				GameClient.instance.Connect(true);

		};
		// A disconnect before the connection succeeds counts as a failed connection.
		DisconnectedFromServerEventHandler dcHandler = () => failHandler();

		EventSink.ConnectionSuccess += connectToServer.Success;
		EventSink.ConnectionFailed += failHandler;
		EventSink.DisconnectedFromServer += dcHandler;

		// Handlers are removed on success and on cancel alike, so a later connection or drop no
		// longer reaches this wait.
		connectToServer.OnResolved(() =>
		{
			EventSink.ConnectionSuccess -= connectToServer.Success;
			EventSink.ConnectionFailed -= failHandler;
			EventSink.DisconnectedFromServer -= dcHandler;
		});

        connectToServer
            .OnSuccess(() => {
                // Records the connection with the last known account UID before the login packet
                // is sent.
                MetricsManager.instance.Send(MetricsEventType.CONNECTED, new System.Collections.Generic.Dictionary< string , string >(){ { "desired_uid" , Account.LastUID.ToString() } });
            })
            .OnSuccess(()=> {
			    WaitForLogin(_SendLoginPacket);
		});
	}
	
	private static void ShowErrorRetryDialog(Action _Retry) {
		// The dialog either retries with the given action or quits the application.
		UIDialogDisconnected.Instantiate(_Retry, Application.Quit);
	}
}

/*
 * Keeps the client connected and logged in. Handlers added to EventSink in Start react to
 * connection events. A successful connect sends a LoginToken with the stored auth token. A
 * successful login loads quest, shop and account data from the response and resends queued
 * requests. Failed connects, disconnects, and failed or cancelled logins all go through
 * CantConnectOrLogin, which drops the connection and schedules one delayed Connect coroutine, or
 * shows a dialog after repeated failures. m_Blocked spans the time from a disconnect to the next
 * successful login.
 */
using System.Collections;
using Network;
using Network.Packets;

/// <summary>
/// Singleton класс для управления соединением с сервером. 
/// </summary>
[UnityEngine.AddComponentMenu("Scripts/Common/Connector")]
public class Connector : UnityEngine.MonoBehaviour
{

    public const int RECONNECT_TIMEOUT_AFTER_DISCONNECT = 2; // Время в секундах до первой попытки установить коннект после дисконнекта с сервера
    public const int RECONNECT_TIMEOUT_REPEAT = 2; // Время в секундах до второй/третий/... попытки установить коннект 
    public const int RECONNECT_ATTEMPTS = 1; // Максимальное количество попыток коннекта перед показом ошибки
    public const int DISCONNECT_BACKGROUND_TIMEOUT = 30; // Время в секундах до дисконнекта, если клиент свернут
    private const float FORCE_RELOGIN_TIMEOUT = 30 * 60.0f; // Время в секундах после перехода приложения в фоновый режим, в течение которого не нужно делать релогин

    /// <summary>
    /// Синглтон
    /// </summary>
    public static Connector instance;

    /// <summary>
    /// Блокировка после дисконнекта. До того, как будет соединение 
    /// не выполняется игровая логика
    /// </summary>
    private bool m_Blocked;

    /// <summary>
    /// Признак блокировки клиента
    /// </summary>
    public bool Blocked { get { return m_Blocked; } }

    /// <summary>
    /// Количество попыток коннекта с последнего дисконнекта
    /// </summary>
    private int m_Attempts;

    /// <summary>
    /// Holds realtimeSinceStartup at the last OnApplicationPause call. Unity calls it both when
    /// pausing and when resuming, so the value is overwritten each time.
    /// </summary>
    private float m_PauseTime;

    /// <summary>
    /// Handle of the pending Reconnect coroutine, or null when none is waiting. Reconnect clears it
    /// right after calling Connect, so a later failure can schedule another attempt.
    /// </summary>
    private UnityEngine.Coroutine m_Invoke;

    private void Awake()
    {
        // Each Awake overwrites the static reference, and DontDestroyOnLoad keeps this object
        // alive across scene loads.
        instance = this;

        DontDestroyOnLoad(this);
    }

    private void Start()
    {
        EventSink.ConnectionSuccess += EventSink_ConnectionSuccess;
        EventSink.ConnectionFailed += EventSink_ConnectionFailed;
        EventSink.DisconnectedFromServer += EventSink_DisconnectedFromServer;
        EventSink.Reconnect += EventSink_Reconnect;
    }

    private void OnDisable()
    {
        Print.Log("Connector destroy " + GetInstanceID());

        EventSink.ConnectionSuccess -= EventSink_ConnectionSuccess;
        EventSink.ConnectionFailed -= EventSink_ConnectionFailed;
        EventSink.DisconnectedFromServer -= EventSink_DisconnectedFromServer;
        EventSink.Reconnect -= EventSink_Reconnect;

        // If the component goes away while blocked, the waiting overlay created on disconnect is
        // destroyed here.
        if (m_Blocked)
        {
            UIProcessing.DestroyInstance();
        }
    }

    // Update is called once per frame
    private void Update() { }

    private void OnDestroy()
    {
    }

    private void OnApplicationPause(bool _Pause)
    {
        m_PauseTime = UnityEngine.Time.realtimeSinceStartup;
    }

    private void HWUtils_UpdateFromBackground()
    {
        if (this == null || GameClient.instance == null)
        {
            return;
        }

        // Example: paused at 100 s and checked at 145 s gives 45 s, over the 30 s limit, so a
        // connected client is disconnected.
        if (UnityEngine.Time.realtimeSinceStartup - m_PauseTime > DISCONNECT_BACKGROUND_TIMEOUT && GameClient.instance.IsConnected)
        {
            DisconnectWithFireEvent();
        }
    }

    private void EventSink_ConnectionSuccess()
    {
        // Unity makes a destroyed component compare equal to null. Handlers and login callbacks
        // that fire after destruction therefore return here without touching state.
        if (this == null)
        {
            return;
        }
        Print.Log("Connector: EventSink_ConnectionSuccess");
        GameClient.instance.Send(new LoginToken(Account.instance.AuthToken, OnLoginSuccess, OnLoginFailed, OnLoginCancelled));
    }

    private void EventSink_Reconnect(ReconnectEventArgs _Args)
    {
        if (this == null)
        {
            return;
        }
        GameClient.instance.ChangeServer(_Args.ServerID, true, false);
    }

    private void EventSink_ConnectionFailed()
    {
        if (this == null)
        {
            return;
        }
        Print.LogError("Connector: EventSink_ConnectionFailed");
        CantConnectOrLogin();
    }

    private void EventSink_DisconnectedFromServer()
    {
        if (this == null)
        {
            return;
        }
        Print.LogError("Connector: EventSink_DisconnectedFromServer");

        // Only the first disconnect of a blocked period shows the overlay and raises the false
        // connection state. Later disconnects in the same period only retry.
        if (!m_Blocked)
        {
            Print.Log("Connection state = FALSE");
            UIProcessing.Instantiate(Language.Get("GENERAL_CONNECT_TO_SERVER"));
            EventSink.InvokeConnectionState(new ConnectionStateEventArgs(false));
        }

        m_Blocked = true;
        CantConnectOrLogin();
    }

    private void OnLoginSuccess(Login.ResponseArgs _Response)
    {
        if (this == null)
        {
            return;
        }

        // ChangeServer is called with the ServerID from the response and the method stops, leaving
        // m_Attempts and m_Blocked unchanged.
        if (_Response.Value == 3/*LoginStatus.INVALID_SERVER*/)
        {
            GameClient.instance.ChangeServer(_Response.ServerID, false, true);
            return;
        }

        // A completed login resets the failure count, so the dialog threshold in
        // CantConnectOrLogin counts only consecutive failures.
        m_Attempts = 0;

        Account.instance.SetAuthData(_Response.AuthToken, Account.instance.LoginType);

        DailyQuestManager.Init(_Response.Quests);

        ShopManager.instance.Init(_Response.ShopGroups, _Response.SellCoeff);

        Account.instance.Info.LotteryTicketsNum = _Response.Player.LotteryTicketsNum;
        Account.instance.MaxLotteryWin = _Response.MaxLotteryWin;
        Account.instance.ABTest = _Response.ABTest;

        // Leaving the blocked state removes the overlay and raises the true connection state with
        // the response tables. Requests are resent in both branches.
        if (m_Blocked)
        {

            Print.Log("Connection state = TRUE");
            UIProcessing.DestroyInstance();
            GameClient.instance.ResendRequests();
            EventSink.InvokeConnectionState(new ConnectionStateEventArgs(true, _Response.Tables));
        }
        else
        {
            GameClient.instance.ResendRequests();
        }

        m_Blocked = false;

        EventManager.instance.GetUserEvents();
        MetricsManager.instance.Send(MetricsEventType.LOGIN, new System.Collections.Generic.Dictionary<string, string>()
        {
            {"uid", Account.LastUID.ToString()}
        });
    }

    private void OnLoginFailed(string _Error)
    {
        if (this == null)
        {
            return;
        }
        Print.Log("[Connector] Login failed");
        CantConnectOrLogin();
        MetricsManager.instance.Send(MetricsEventType.LOGIN_ERROR, null);
    }

    private void OnLoginCancelled()
    {
        if (this == null)
        {
            return;
        }

        Print.Log("[Connector] Login cancelled");
        CantConnectOrLogin();
    }


    private void CantConnectOrLogin()
    {
        // The connection is closed and pending requests are cleared before any retry is scheduled.
        GameClient.instance.Disconnect(false, false);
        GameClient.instance.ClearRequests(false);

        CancelInvoke("Disconnect");

        // The post-increment compares the old count with RECONNECT_ATTEMPTS (1). The first and
        // second failures (0 and 1 are not above 1) retry automatically. The third (2) resets the
        // count and shows the dialog, whose retry reconnects with server resolution and whose
        // other action quits the app.
        if (m_Attempts++ > RECONNECT_ATTEMPTS)
        {
            m_Attempts = 0;

            UIDialogDisconnected.Instantiate(() => TryDisconnectAfterRepeat(true), UnityEngine.Application.Quit);
        }
        else
        {
            TryDisconnectAfterRepeat(false);
        }
    }

    private void TryDisconnectAfterRepeat(bool _ResolveServer)
    {
        Print.LogWarning("Invoke for reconnect");
        // While a reconnect coroutine is pending, further requests are dropped, including their
        // _ResolveServer value.
        if (m_Invoke == null)
        {
            m_Invoke = StartCoroutine(Reconnect(_ResolveServer));
        }
    }

    private IEnumerator Reconnect(bool _ResolveServer)
    {
        // The outcome of Connect arrives later through the EventSink handlers, not through this
        // coroutine.
        yield return new UnityEngine.WaitForSeconds(RECONNECT_TIMEOUT_AFTER_DISCONNECT);

        Print.LogWarning("Connector: Reconnect");
        GameClient.instance.Connect(_ResolveServer);

        m_Invoke = null;
    }

    private void DisconnectWithFireEvent()
    {
        if (TableManager.instance == null)
        {
            return;
        }

        if (GameClient.instance == null)
        {
            return;
        }

        // Disconnects only when the client is connected and no table view is shown. A missing
        // TableManager or GameClient instance skips this.
        if (GameClient.instance.IsConnected && !TableManager.instance.HasTableView())
        {
            GameClient.instance.DisconnectWithFireEvent(true);
        }
    }
}

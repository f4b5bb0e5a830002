using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Network;
using Network.Packets;
using UnityEngine;

/// <summary>
/// The client's link to the game server: one TCP connection to the host and port of the settings
/// (AppConfig.CM4_SERVER_HOST, "host:port"), through which every server ID is reached.
/// <para>Wire format. Client to server: each packet's Data as one UTF-8 line ending in "\n" (free
/// text in commands is URL-escaped, so a command never holds a line break). Server to client: one
/// XML document per UTF-8 line, rooted at R. A reply to a request echoes the request's -x number in
/// the X attribute of its inner R node: &lt;R&gt;&lt;R X="5" CODE="OK"/&gt;&lt;P&gt;...&lt;/P&gt;&lt;/R&gt;. Any
/// other document is a push: a desk notification when the inner R has DESKID (handed to
/// NetUtils.ProcessDesk), otherwise each child of P is one of EVENT (a user event, handed to
/// NetUtils.ProcessEvent), RECONNECT SERVERID, CROSSLOGIN, BALANCE AMOUNT FREEAMOUNT or another push
/// (ParsePush).</para>
/// <para>The socket is read on a thread of its own, which only splits and parses the lines; every
/// reply, push and connection event is handed to the main thread and dispatched in Update.</para>
/// </summary>
public class GameClient : MonoBehaviour
{
    /// <summary>
    /// Seconds a request may wait for its reply on a live link before it is cancelled.
    /// </summary>
    public const float REQUEST_TIMEOUT = 30f;

    public static GameClient instance;

    /// <summary>
    /// Requests waiting for their reply, by ID. A request's SendTime is the game time it last went
    /// out on a live link, or -1 while it waits for a link (then it cannot time out).
    /// </summary>
    private readonly Dictionary<int, Packet> m_Requests = new Dictionary<int, Packet>();

    /// <summary>
    /// Work handed over from the socket thread, run in Update. Each item carries the number of the
    /// link it came from, so items of a link that was closed since are dropped.
    /// </summary>
    private readonly Queue<KeyValuePair<int, Action>> m_MainThread = new Queue<KeyValuePair<int, Action>>();

    /// <summary>
    /// Counts the links opened; the current link is the one with this number.
    /// </summary>
    private int m_Link;

    private TcpClient m_Socket;
    private Stream m_Stream;
    private bool m_Connected;
    private string m_ServerID;

    public bool IsConnected
    {
        get { return m_Connected; }
    }

    /// <summary>
    /// The server the link is on: the one named by the last ChangeServer, or the SERVERID of the last
    /// login reply. Null after a connect that resolves the server anew, until the login answers.
    /// </summary>
    public string ConnectedServerID
    {
        get { return m_ServerID; }
    }

    private void Awake()
    {
        instance = this;
        DontDestroyOnLoad(this);
    }

    private void OnDestroy()
    {
        Close();
    }

    /// <summary>
    /// Connects to the server of the last link. Parameterless so that Invoke("Connect", t) finds it.
    /// </summary>
    public void Connect()
    {
        Connect(false);
    }

    /// <summary>
    /// Drops any link silently and opens a new one; EventSink.ConnectionSuccess or ConnectionFailed
    /// follows in a later Update. With _ResolveServer the server chosen before is forgotten and the
    /// login reply names the new one.
    /// </summary>
    public void Connect(bool _ResolveServer)
    {
        Close();
        if (_ResolveServer)
        {
            m_ServerID = null;
        }
        string address = AppConfig.CM4_SERVER_HOST;
        int colon = address.LastIndexOf(':');
        string host = address.Substring(0, colon);
        int port = int.Parse(address.Substring(colon + 1));
        int link = ++m_Link;
        TcpClient socket = new TcpClient();
        m_Socket = socket;
        Print.Log(string.Format("GameClient: connecting to {0}:{1}", host, port));
        Thread thread = new Thread(() => ReadLink(link, socket, host, port));
        thread.IsBackground = true;
        thread.Name = "GameClient";
        thread.Start();
    }

    /// <summary>
    /// Closes the link without raising DisconnectedFromServer. With _Quit the server is told first
    /// with QUIT (QUIT -r1 when _Reconnect: the client comes back on another link).
    /// </summary>
    public void Disconnect(bool _Quit, bool _Reconnect = false)
    {
        if (_Quit && m_Connected)
        {
            Send(new Quit(_Reconnect));
        }
        Close();
    }

    /// <summary>
    /// Closes the link and raises DisconnectedFromServer, as a lost link would.
    /// </summary>
    public void DisconnectWithFireEvent(bool _Quit)
    {
        Disconnect(_Quit);
        EventSink.InvokeDisconnectedFromServer();
    }

    /// <summary>
    /// Moves to the server _ServerID: closes the link as Disconnect(_Quit, _Reconnect) does and
    /// connects again; the connection events of the new link follow.
    /// </summary>
    public void ChangeServer(string _ServerID, bool _Quit, bool _Reconnect)
    {
        Print.Log(string.Format("GameClient: change server from '{0}' to '{1}'", m_ServerID, _ServerID));
        Disconnect(_Quit, _Reconnect);
        m_ServerID = _ServerID;
        Connect(false);
    }

    /// <summary>
    /// Writes the packet on the link. A request is kept until its reply, timeout or clearing, also
    /// while there is no link, so that ResendRequests can send it later.
    /// </summary>
    public void Send(Packet _Packet)
    {
        _Packet.OnSendPacket();
        _Packet.SendTime = -1;
        if (_Packet.IsRequest)
        {
            m_Requests[_Packet.ID] = _Packet;
        }
        if (m_Connected)
        {
            Write(_Packet);
        }
        else if (!_Packet.IsRequest)
        {
            Print.LogWarning("GameClient: not connected, dropped " + _Packet.Data);
        }
    }

    /// <summary>
    /// Sends again, with the same -x, every kept request that may be resent and is not out on the
    /// current link.
    /// </summary>
    public void ResendRequests()
    {
        if (!m_Connected)
        {
            return;
        }
        foreach (Packet packet in SortedRequests())
        {
            if (packet.Resend && packet.SendTime < 0)
            {
                Write(packet);
            }
        }
    }

    /// <summary>
    /// Drops the kept requests that may not be resent (with _All, every kept request) and cancels
    /// them.
    /// </summary>
    public void ClearRequests(bool _All)
    {
        foreach (Packet packet in TakeRequests(_Packet => _All || !_Packet.Resend))
        {
            packet.InvokeCancel();
        }
    }

    private void Update()
    {
        while (true)
        {
            KeyValuePair<int, Action> item;
            lock (m_MainThread)
            {
                if (m_MainThread.Count == 0)
                {
                    break;
                }
                item = m_MainThread.Dequeue();
            }
            if (item.Key != m_Link)
            {
                continue;
            }
            try
            {
                item.Value();
            }
            catch (Exception exception)
            {
                Print.LogException(exception);
            }
        }
        CancelTimedOut();
    }

    private void CancelTimedOut()
    {
        if (m_Requests.Count == 0)
        {
            return;
        }
        float now = Time.unscaledTime;
        foreach (Packet packet in TakeRequests(_Packet => _Packet.SendTime >= 0 && now - _Packet.SendTime > REQUEST_TIMEOUT))
        {
            Print.LogWarning("GameClient: request timed out: " + packet.Data);
            packet.InvokeCancel();
        }
    }

    private List<Packet> SortedRequests()
    {
        List<Packet> packets = new List<Packet>(m_Requests.Values);
        SortByID(packets);
        return packets;
    }

    /// <summary>
    /// Removes the kept requests that _Match picks and returns them in ID order, so that they can be
    /// cancelled once they are no longer kept.
    /// </summary>
    private List<Packet> TakeRequests(Predicate<Packet> _Match)
    {
        List<Packet> taken = new List<Packet>();
        foreach (Packet packet in m_Requests.Values)
        {
            if (_Match(packet))
            {
                taken.Add(packet);
            }
        }
        SortByID(taken);
        foreach (Packet packet in taken)
        {
            m_Requests.Remove(packet.ID);
        }
        return taken;
    }

    private static void SortByID(List<Packet> _Packets)
    {
        _Packets.Sort((a, b) => a.ID.CompareTo(b.ID));
    }

    private void Write(Packet _Packet)
    {
        byte[] line = Encoding.UTF8.GetBytes(_Packet.Data + "\n");
        try
        {
            m_Stream.Write(line, 0, line.Length);
            _Packet.SendTime = Time.unscaledTime;
        }
        catch (Exception exception)
        {
            Print.LogWarning("GameClient: write failed: " + exception.Message);
            LinkLost();
        }
    }

    /// <summary>
    /// Closes the current link, if any, without an event. Kept requests are no longer out.
    /// </summary>
    private void Close()
    {
        m_Link++;
        m_Connected = false;
        m_Stream = null;
        if (m_Socket != null)
        {
            m_Socket.Close();
            m_Socket = null;
        }
        foreach (Packet packet in m_Requests.Values)
        {
            packet.SendTime = -1;
        }
    }

    private void LinkLost()
    {
        Print.LogWarning("GameClient: disconnected from server");
        Close();
        EventSink.InvokeDisconnectedFromServer();
    }

    private void Post(int _Link, Action _Action)
    {
        lock (m_MainThread)
        {
            m_MainThread.Enqueue(new KeyValuePair<int, Action>(_Link, _Action));
        }
    }

    /// <summary>
    /// The socket thread of one link: connects, then reads documents until the link ends.
    /// </summary>
    private void ReadLink(int _Link, TcpClient _Socket, string _Host, int _Port)
    {
        StreamReader reader;
        try
        {
            _Socket.Connect(_Host, _Port);
            NetworkStream stream = _Socket.GetStream();
            reader = new StreamReader(stream, new UTF8Encoding(false));
            Post(_Link, () =>
            {
                m_Stream = stream;
                m_Connected = true;
                Print.Log("GameClient: connected");
                EventSink.InvokeConnectionSuccess();
            });
        }
        catch (Exception exception)
        {
            Post(_Link, () =>
            {
                Print.LogWarning("GameClient: connect failed: " + exception.Message);
                Close();
                EventSink.InvokeConnectionFailed();
            });
            return;
        }
        try
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                try
                {
                    XDocument document = XDocument.Parse(line);
                    long time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                    Post(_Link, () => Dispatch(time, document));
                }
                catch (Exception exception)
                {
                    Print.LogError("GameClient: bad message from server: " + exception.Message + ": " + line);
                }
            }
        }
        catch (Exception)
        {
            // The link was closed by this side (Close) or broke.
        }
        Post(_Link, LinkLost);
    }

    /// <summary>
    /// Hands one document from the server to the request it answers or to the push handlers.
    /// </summary>
    private void Dispatch(long _Time, XDocument _Document)
    {
        XElement head = _Document.SelectSingleElement("/R/R");
        int id;
        Packet packet;
        if (head != null && int.TryParse(head.GetStrAttr("X", string.Empty), out id) && m_Requests.TryGetValue(id, out packet))
        {
            m_Requests.Remove(id);
            packet.ResponseParser(_Document);
            packet.Resolved = true;
            NoteServerID(_Document);
            packet.ResponseHandler();
            return;
        }
        if (head != null && head.Attribute("DESKID") != null)
        {
            Action action = NetUtils.ProcessDesk(_Time, _Document);
            if (action != null)
            {
                action();
            }
            return;
        }
        XElement payload = _Document.SelectSingleElement("/R/P");
        if (payload == null)
        {
            Print.LogWarning("GameClient: unmatched message: " + _Document.ToString(SaveOptions.DisableFormatting));
            return;
        }
        foreach (XElement push in payload.Elements())
        {
            switch (push.Name.LocalName)
            {
                case "EVENT":
                    NetUtils.ProcessEvent(false, push);
                    break;
                case "RECONNECT":
                    EventSink.InvokeReconnect(new ReconnectEventArgs(push.GetStrAttr("SERVERID")));
                    break;
                case "CROSSLOGIN":
                    EventSink.InvokeCrosslogin();
                    break;
                case "BALANCE":
                    EventSink.InvokeBalanceUpdate(new BalanceUpdateEventsArgs(push.GetDoubleAttr("AMOUNT"), push.GetDoubleAttr("FREEAMOUNT")));
                    break;
                default:
                    Action action = ParsePush(push);
                    if (action != null)
                    {
                        action();
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Builds the event of a live push (a child of P; its wire form is in the README) and returns
    /// the work that raises it, so a malformed push throws before anything runs. An unknown push is
    /// logged and gives null.
    /// </summary>
    public static Action ParsePush(XElement _Push)
    {
        switch (_Push.Name.LocalName)
        {
            case "BUDDYSTATUS":
                {
                    FriendStatusChangedEventArgs args = new FriendStatusChangedEventArgs(_Push.GetULongAttr("ID"), _Push.GetBoolAttr("ONLINE"), (GameID)_Push.GetIntAttr("GID", (int)AppConfig.GAME_ID));
                    return () => EventSink.InvokeFriendStatusChanged(args);
                }
            case "BUDDYPLAYING":
                {
                    BuddyStartedPlayingEventArgs args = new BuddyStartedPlayingEventArgs(_Push.GetULongAttr("ID"), _Push.GetStrAttr("NICK", string.Empty), _Push.GetStrAttr("AVATAR", string.Empty), (GameID)_Push.GetIntAttr("GID", (int)AppConfig.GAME_ID));
                    return () => EventSink.InvokeBuddyStartedPlaying(args);
                }
            case "BUDDIESPLAYING":
                {
                    List<ulong> ids = new List<ulong>();
                    foreach (XElement buddy in _Push.Elements("BDY"))
                    {
                        ids.Add(buddy.GetULongAttr("ID"));
                    }
                    BuddiesPlayingGameEventArgs args = new BuddiesPlayingGameEventArgs(ids, _Push.GetIntAttr("TOTAL", ids.Count), (GameID)_Push.GetIntAttr("GID", (int)AppConfig.GAME_ID));
                    return () => EventSink.InvokeBuddiesPlayingGame(args);
                }
            case "BROADCAST":
                {
                    BroadcastEventArgs args = new BroadcastEventArgs(false, WWW.UnEscapeURL(_Push.GetStrAttr("TEXT")));
                    return () => EventSink.InvokeBroadcast(args);
                }
            case "SERVERMESSAGE":
                {
                    ServerMessageEventArgs args = new ServerMessageEventArgs(false, WWW.UnEscapeURL(_Push.GetStrAttr("TITLE", string.Empty)), WWW.UnEscapeURL(_Push.GetStrAttr("TEXT")), _Push.GetBoolAttr("WARNING", false));
                    return () => EventSink.InvokeServerMessage(args);
                }
            case "LEVEL":
                {
                    LevelEarnedEventArgs args = new LevelEarnedEventArgs(false, _Push.GetIntAttr("VALUE"));
                    return () => EventSink.InvokeLevelEarned(args);
                }
            case "ACHIEVEMENT":
                {
                    AchievementGotEventArgs args = new AchievementGotEventArgs(false, NetUtils.ParseAchievement(_Push));
                    return () => EventSink.InvokeAchievementGot(args);
                }
            case "GIFT":
                {
                    GiftReceivedEventArgs args = new GiftReceivedEventArgs(false, _Push.GetStrAttr("TYPEID"), _Push.GetULongAttr("FROM", 0uL), _Push.GetStrAttr("NICK", string.Empty), _Push.GetStrAttr("AVATAR", string.Empty), _Push.GetBoolAttr("BONUS", false));
                    return () => EventSink.InvokeGiftReceived(args);
                }
            case "GIFTOFFER":
                {
                    GiftOfferEventArgs args = new GiftOfferEventArgs(false, _Push.GetULongAttr("ID"), _Push.GetStrAttr("TYPEID"), _Push.GetULongAttr("FROM", 0uL), _Push.GetStrAttr("NICK", string.Empty), _Push.GetStrAttr("AVATAR", string.Empty));
                    return () => EventSink.InvokeGiftOffer(args);
                }
            case "INVITE":
                {
                    GameInviteEventArgs args = new GameInviteEventArgs(false, TableInfo.Parse(_Push.Element("DESK"), AppConfig.GAME_ID), PlayerInfo.Parse(_Push.Element("PLAYER"), GameID.INVALID));
                    return () => EventSink.InvokeGameInvite(args);
                }
            case "PROFILE":
                {
                    ProfileUpdateEventsArgs args = new ProfileUpdateEventsArgs(PlayerInfo.Parse(_Push.Element("PLAYER"), GameID.INVALID));
                    return () => EventSink.InvokeProfileUpdate(args);
                }
            case "QUEST":
                {
                    QuestUpdatedEventArgs args = new QuestUpdatedEventArgs(false, NetUtils.ParseQuest(_Push));
                    return () => EventSink.InvokeQuestUpdated(args);
                }
        }
        Print.LogWarning("GameClient: unknown push " + _Push.Name.LocalName);
        return null;
    }

    /// <summary>
    /// A login reply (CODE with SERVERID) names the server the session is on, unless it sends the
    /// client elsewhere (VALUE 3), which ChangeServer then records.
    /// </summary>
    private void NoteServerID(XDocument _Reply)
    {
        XElement code = _Reply.SelectSingleElement("/R/P/CODE");
        if (code != null && code.Attribute("SERVERID") != null && code.GetIntAttr("VALUE", 1) != (int)Network.Events.LoginResult.CHANGE_SERVER)
        {
            string serverID = code.GetStrAttr("SERVERID");
            if (!string.IsNullOrEmpty(serverID))
            {
                m_ServerID = serverID;
            }
        }
    }
}

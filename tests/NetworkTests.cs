using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Network;
using Network.Packets;
using Promises;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The game client's link to its server (GameClient, EventSink, NetUtils): each test plays the
    /// server itself on the settings' address, one line per command and one XML document per line,
    /// answering from the stand-in server's reply file where it needs real replies. The main thread
    /// is driven with PlayerLoop.Frame.
    /// </summary>
    public class NetworkTests : IDisposable
    {
        private readonly TcpListener m_Listener;
        private readonly GameClient m_Client;
        private TcpClient m_Peer;
        private StreamReader m_In;
        private Stream m_Out;

        public NetworkTests()
        {
            m_Listener = new TcpListener(IPAddress.Loopback, TestHost.GameServerPort);
            m_Listener.Start();
            m_Client = new GameObject("GameClient").AddComponent<GameClient>();
        }

        public void Dispose()
        {
            m_Client.Disconnect(false);
            UnityEngine.Object.DestroyImmediate(m_Client.gameObject);
            m_Peer?.Close();
            m_Listener.Stop();
        }

        [Fact]
        public void LoginGuestRoundTripParsesTheStandInReply()
        {
            Connect();
            Login.ResponseArgs response = null;
            string error = null;
            LoginGuest packet = new LoginGuest("Guest", _Args => response = _Args, _Error => error = _Error ?? "failed", () => error = "cancelled");
            m_Client.Send(packet);

            string command = ReadCommand();
            Assert.StartsWith("LOGINGUEST -nGuest ", command);
            Assert.EndsWith(" -x" + packet.ID, command);
            Write(TestHost.StandInReply("LOGINGUEST", packet.ID));

            Pump(() => response != null || error != null);
            Assert.Null(error);
            Assert.Equal(1001UL, response.Player.ID);
            Assert.Equal("tok-1001", response.AuthToken);
            Assert.Equal(1, response.Value);
            Assert.Equal("s1", m_Client.ConnectedServerID);
        }

        [Fact]
        public void UserEventPushGoesThroughProcessEventToEventSink()
        {
            Connect();
            EarnedChipsEventArgs earned = null;
            Action<EarnedChipsEventArgs> handler = _Args => earned = _Args;
            EventSink.EarnedChips += handler;
            try
            {
                Write("<R><R/><P><EVENT ID=\"9\" TYPE=\"transaction\" DATE=\"1700000000000\"><TRANSACTION TYPE=\"earned\" AMOUNT=\"1000\" COMMENT=\"bonus\"/></EVENT></P></R>");
                Pump(() => earned != null);
            }
            finally
            {
                EventSink.EarnedChips -= handler;
            }
            Assert.Equal(9UL, earned.ID);
            Assert.Equal(1000L, earned.Amount);
            Assert.False(earned.Offline);

            // An event type the client does not know is deleted on the server.
            Write("<R><R/><P><EVENT ID=\"10\" TYPE=\"nosuchtype\"/></P></R>");
            // The push is handled in a frame, which sends the delete.
            Pump(() => m_Peer.Available > 0);
            Assert.StartsWith("DELETEUSEREVENT -n10 -x", ReadCommand());
        }

        [Fact]
        public void RepliesFindTheirRequestsByXInAnyOrder()
        {
            Connect();
            int okA = 0, okB = 0;
            string failedB = null;
            Packet a = new Packet("FIRST", () => okA++, (Action<string>)(_Error => Assert.Fail("A failed")));
            Packet b = new Packet("SECOND", () => okB++, (Action<string>)(_Error => failedB = _Error));
            m_Client.Send(a);
            m_Client.Send(b);
            Assert.Equal(a.Data, ReadCommand());
            Assert.Equal(b.Data, ReadCommand());

            Write(string.Format("<R><R X=\"{0}\" CODE=\"ERROR\" MSG=\"no such thing\"/></R>", b.ID));
            Write("<R><R X=\"999999\" CODE=\"OK\"/></R>");
            Write(string.Format("<R><R X=\"{0}\" CODE=\"OK\"/></R>", a.ID));
            Write(string.Format("<R><R X=\"{0}\" CODE=\"OK\"/></R>", a.ID));
            Pump(() => okA > 0 && failedB != null);
            TestHost.RunUntil(() => false, 10, 0.01f);

            Assert.Equal(1, okA);
            Assert.Equal(0, okB);
            Assert.Equal("no such thing", failedB);
        }

        [Fact]
        public void AfterALostLinkClearDropsOnlyUnresendableAndResendRepeatsTheRest()
        {
            Connect();
            bool lost = false;
            DisconnectedFromServerEventHandler handler = () => lost = true;
            EventSink.DisconnectedFromServer += handler;
            int cancelledKeep = 0, cancelledDrop = 0;
            Packet keep = new Packet("KEEP", () => { }, (Action<string>)null, () => cancelledKeep++, true);
            Packet drop = new Packet("DROP", () => { }, (Action<string>)null, () => cancelledDrop++, false);
            try
            {
                m_Client.Send(keep);
                m_Client.Send(drop);
                ReadCommand();
                ReadCommand();
                m_Peer.Close();
                Pump(() => lost);
            }
            finally
            {
                EventSink.DisconnectedFromServer -= handler;
            }
            Assert.False(m_Client.IsConnected);

            m_Client.ClearRequests(false);
            Assert.Equal(1, cancelledDrop);
            Assert.Equal(0, cancelledKeep);

            Connect();
            m_Client.ResendRequests();
            Assert.Equal(keep.Data, ReadCommand());

            m_Client.ClearRequests(true);
            Assert.Equal(1, cancelledKeep);
            Assert.Equal(1, cancelledDrop);
        }

        [Fact]
        public void TimedOutRequestIsCancelledAndItsLateReplyIgnored()
        {
            Connect();
            int succeeded = 0, cancelled = 0;
            Packet packet = new Packet("SLOW", () => succeeded++, (Action<string>)null, () => cancelled++);
            m_Client.Send(packet);
            ReadCommand();

            PlayerLoop.Frame(GameClient.REQUEST_TIMEOUT / 2);
            Assert.Equal(0, cancelled);
            PlayerLoop.Frame(GameClient.REQUEST_TIMEOUT / 2 + 1f);
            Assert.Equal(1, cancelled);

            Write(string.Format("<R><R X=\"{0}\" CODE=\"OK\"/></R>", packet.ID));
            TestHost.RunUntil(() => false, 20, 0.01f);
            Assert.Equal(0, succeeded);
        }

        [Fact]
        public void OnlyALinkLostOrDroppedWithFireEventRaisesDisconnected()
        {
            int disconnected = 0, failed = 0;
            DisconnectedFromServerEventHandler onDisconnected = () => disconnected++;
            ConnectionFailedEventHandler onFailed = () => failed++;
            EventSink.DisconnectedFromServer += onDisconnected;
            EventSink.ConnectionFailed += onFailed;
            try
            {
                Connect();
                m_Client.Disconnect(false, false);
                TestHost.RunUntil(() => false, 20, 0.01f);
                Assert.Equal(0, disconnected);

                Connect();
                m_Client.DisconnectWithFireEvent(true);
                Assert.Equal("QUIT", ReadCommand());
                Assert.Equal(1, disconnected);

                m_Listener.Stop();
                m_Client.Connect(true);
                Pump(() => failed > 0);
                Assert.False(m_Client.IsConnected);
                Assert.Equal(1, disconnected);
            }
            finally
            {
                EventSink.DisconnectedFromServer -= onDisconnected;
                EventSink.ConnectionFailed -= onFailed;
            }
        }

        [Fact]
        public void DeferredSettlesOnceInOrderAndThenFollowsTheInnerPromise()
        {
            List<string> order = new List<string>();
            Deferred<string> login = new Deferred<string>();
            Deferred<string> attempt = new Deferred<string>();
            // As LoginManager passes them: a Deferred's Cancel method group.
            login.OnCancel(attempt.Cancel);
            string value = null;
            int length = 0;
            login.OnSuccess(_Value => { value = _Value; order.Add("value"); })
                .Then(() => { order.Add("then"); Deferred<int> inner = new Deferred<int>(); inner.Success(value.Length); return inner; })
                .OnSuccess(_Length => length = _Length);
            login.OnResolved(() => order.Add("resolved"));
            login.Success("abc");
            login.Fail("too late");
            Assert.True(login.IsSuccess);
            Assert.Equal(new[] { "value", "then", "resolved" }, order);
            Assert.Equal(3, length);
            Assert.False(attempt.IsResolved);

            Deferred<string> other = new Deferred<string>();
            other.OnCancel(attempt.Cancel);
            other.Cancel("gone");
            Assert.True(attempt.IsCancelled);

            string reason = null;
            Deferred<string> failing = new Deferred<string>();
            failing.Then(() => new Deferred<int>()).OnFail(_Reason => reason = _Reason);
            failing.Fail("refused");
            Assert.Equal("refused", reason);
        }

        /// <summary>
        /// Connects the client and takes its connection as the server.
        /// </summary>
        private void Connect()
        {
            bool connected = false;
            Action handler = () => connected = true;
            EventSink.ConnectionSuccess += handler;
            try
            {
                m_Client.Connect(true);
                m_Peer?.Close();
                m_Peer = m_Listener.AcceptTcpClient();
                m_Peer.ReceiveTimeout = 5000;
                m_In = new StreamReader(m_Peer.GetStream(), new UTF8Encoding(false));
                m_Out = m_Peer.GetStream();
                Pump(() => connected);
            }
            finally
            {
                EventSink.ConnectionSuccess -= handler;
            }
            Assert.True(m_Client.IsConnected);
        }

        private string ReadCommand()
        {
            return m_In.ReadLine();
        }

        private void Write(string _Document)
        {
            byte[] line = Encoding.UTF8.GetBytes(_Document + "\n");
            m_Out.Write(line, 0, line.Length);
        }

        /// <summary>
        /// Runs short frames until _Done holds, at most a thousand.
        /// </summary>
        private static void Pump(Func<bool> _Done)
        {
            Assert.True(TestHost.RunUntil(_Done, 1000, 0.01f), "timed out waiting for the client");
        }
    }
}

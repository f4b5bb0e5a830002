/*
 * Each test plays the game server through FakeGameServer: it reads the command lines the client
 * writes, writes XML reply or push documents back, and then runs frames with TestHost.RunUntil or
 * PlayerLoop.Frame so the client's main-thread handling takes place. The first tests drive
 * GameClient directly with Packet objects. They cover matching replies to requests by their X
 * attribute, timeouts, clearing and resending after a lost link, and which disconnects raise
 * events, and one test covers Deferred on its own. The later tests boot the first scene through
 * BootedGame, whose worker thread answers every request, so that login, reconnect, update,
 * cross-login, exit and retry flows can be followed through the UI.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
        /// <summary>
        /// One GameClient component per test, on its own GameObject. BootedGame installs it as
        /// GameClient.instance, so the booted game talks over the same link the tests inspect.
        /// </summary>
        private readonly GameClient m_Client;
        /// <summary>
        /// The server end of the link. Direct tests call Connect before talking to it, while
        /// BootedGame's worker thread uses Accept instead.
        /// </summary>
        private readonly FakeGameServer m_Server;

        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts with a fresh client and
        /// server.
        /// </summary>
        public NetworkTests()
        {
            m_Client = new GameObject("GameClient").AddComponent<GameClient>();
            m_Server = new FakeGameServer(false);
        }

        public void Dispose()
        {
            // The client is disconnected before its GameObject is destroyed and the server is
            // disposed, so no link outlives the test.
            m_Client.Disconnect(false);
            UnityEngine.Object.DestroyImmediate(m_Client.gameObject);
            m_Server.Dispose();
        }

        [Fact]
        public void LoginGuestRoundTripParsesTheStandInReply()
        {
            // The server is connected before the send, so the command reaches m_Server.
            m_Server.Connect();
            Login.ResponseArgs response = null;
            string error = null;
            // Failure with a null message still records "failed" and cancellation records
            // "cancelled", so the Pump below ends on any outcome and Assert.Null(error) tells
            // success apart from the other two.
            LoginGuest packet = new LoginGuest("Guest", _Args => response = _Args, _Error => error = _Error ?? "failed", () => error = "cancelled");
            m_Client.Send(packet);

            // The command carries the name after -n and ends with -x and the packet's ID, which
            // the reply must repeat for the client to match it.
            string command = ReadCommand();
            Assert.StartsWith("LOGINGUEST -nGuest ", command);
            Assert.EndsWith(" -x" + packet.ID, command);
            // The reply document from TestHost.StandInReply for LOGINGUEST, carrying the same ID
            // as X.
            m_Server.Write(TestHost.StandInReply("LOGINGUEST", packet.ID));

            Pump(() => response != null || error != null);
            Assert.Null(error);
            // The player ID, token and value come from that reply document.
            Assert.Equal(1001UL, response.Player.ID);
            Assert.Equal("tok-1001", response.AuthToken);
            Assert.Equal(1, response.Value);
            // The login reply also sets the server ID that the client reports as connected.
            Assert.Equal("s1", m_Client.ConnectedServerID);
        }

        [Fact]
        public void UserEventPushGoesThroughProcessEventToEventSink()
        {
            m_Server.Connect();
            EarnedChipsEventArgs earned = null;
            Action<EarnedChipsEventArgs> handler = _Args => earned = _Args;
            // The handler is removed in finally so a failed wait does not leave it on the static
            // EventSink for later tests.
            EventSink.EarnedChips += handler;
            try
            {
                // The push has an empty R element, then a P holding an EVENT whose earned
                // TRANSACTION becomes EarnedChipsEventArgs with ID 9 and Amount 1000 from its
                // attributes. It has no X, so it matches no request.
                m_Server.Write("<R><R/><P><EVENT ID=\"9\" TYPE=\"transaction\" DATE=\"1700000000000\"><TRANSACTION TYPE=\"earned\" AMOUNT=\"1000\" COMMENT=\"bonus\"/></EVENT></P></R>");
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
            m_Server.Write("<R><R/><P><EVENT ID=\"10\" TYPE=\"nosuchtype\"/></P></R>");
            // The push is handled in a frame, which sends the delete.
            Pump(() => m_Server.Peer.Available > 0);
            // The delete names the unknown event's ID, 10, after -n.
            Assert.StartsWith("DELETEUSEREVENT -n10 -x", ReadCommand());
        }

        [Fact]
        public void RepliesFindTheirRequestsByXInAnyOrder()
        {
            m_Server.Connect();
            int okA = 0, okB = 0;
            string failedB = null;
            // A success only counts, and any failure of a fails the test.
            Packet a = new Packet("FIRST", () => okA++, (Action<string>)(_Error => Assert.Fail("A failed")));
            Packet b = new Packet("SECOND", () => okB++, (Action<string>)(_Error => failedB = _Error));
            m_Client.Send(a);
            m_Client.Send(b);
            // Commands arrive in send order, each equal to its packet's Data.
            Assert.Equal(a.Data, ReadCommand());
            Assert.Equal(b.Data, ReadCommand());

            // Replies arrive out of order: b's ERROR, a reply whose X (999999) matches no request,
            // then a's OK twice. b should fail with the MSG text, the unknown X should be ignored,
            // and a should succeed once, because the first OK removes the request before the
            // duplicate arrives.
            m_Server.Write(string.Format("<R><R X=\"{0}\" CODE=\"ERROR\" MSG=\"no such thing\"/></R>", b.ID));
            m_Server.Write("<R><R X=\"999999\" CODE=\"OK\"/></R>");
            m_Server.Write(string.Format("<R><R X=\"{0}\" CODE=\"OK\"/></R>", a.ID));
            m_Server.Write(string.Format("<R><R X=\"{0}\" CODE=\"OK\"/></R>", a.ID));
            Pump(() => okA > 0 && failedB != null);
            // The condition is never true, so exactly ten frames run, giving a late duplicate
            // callback the chance to show up in the counts.
            TestHost.RunUntil(() => false, 10, 0.01f);

            Assert.Equal(1, okA);
            Assert.Equal(0, okB);
            Assert.Equal("no such thing", failedB);
        }

        [Fact]
        public void AfterALostLinkClearDropsOnlyUnresendableAndResendRepeatsTheRest()
        {
            m_Server.Connect();
            bool lost = false;
            DisconnectedFromServerEventHandler handler = () => lost = true;
            EventSink.DisconnectedFromServer += handler;
            int cancelledKeep = 0, cancelledDrop = 0;
            // keep passes true as the last argument and drop passes false; the later assertions
            // expect only keep to survive ClearRequests(false).
            Packet keep = new Packet("KEEP", () => { }, (Action<string>)null, () => cancelledKeep++, true);
            Packet drop = new Packet("DROP", () => { }, (Action<string>)null, () => cancelledDrop++, false);
            try
            {
                m_Client.Send(keep);
                m_Client.Send(drop);
                ReadCommand();
                ReadCommand();
                // Closing the peer's end is seen by the client as a lost link, and Pump waits for
                // DisconnectedFromServer.
                m_Server.Peer.Close();
                Pump(() => lost);
            }
            finally
            {
                EventSink.DisconnectedFromServer -= handler;
            }
            Assert.False(m_Client.IsConnected);

            // ClearRequests(false) cancels drop once and leaves keep pending with its cancel
            // callback unrun.
            m_Client.ClearRequests(false);
            Assert.Equal(1, cancelledDrop);
            Assert.Equal(0, cancelledKeep);

            m_Server.Connect();
            // After the reconnect, ResendRequests writes keep's command again with identical Data,
            // and nothing is sent for drop.
            m_Client.ResendRequests();
            Assert.Equal(keep.Data, ReadCommand());

            // ClearRequests(true) cancels what is left, which is keep. drop, already gone, is not
            // cancelled a second time.
            m_Client.ClearRequests(true);
            Assert.Equal(1, cancelledKeep);
            Assert.Equal(1, cancelledDrop);
        }

        [Fact]
        public void TimedOutRequestIsCancelledAndItsLateReplyIgnored()
        {
            m_Server.Connect();
            int succeeded = 0, cancelled = 0;
            Packet packet = new Packet("SLOW", () => succeeded++, (Action<string>)null, () => cancelled++);
            m_Client.Send(packet);
            ReadCommand();

            // The two frame deltas add up to REQUEST_TIMEOUT + 1 second. After half of the timeout
            // nothing is cancelled, and once the total passes the timeout the request is cancelled
            // exactly once.
            PlayerLoop.Frame(GameClient.REQUEST_TIMEOUT / 2);
            Assert.Equal(0, cancelled);
            PlayerLoop.Frame(GameClient.REQUEST_TIMEOUT / 2 + 1f);
            Assert.Equal(1, cancelled);

            // A reply with the timed-out request's X arrives late; after twenty frames succeeded
            // is still 0.
            m_Server.Write(string.Format("<R><R X=\"{0}\" CODE=\"OK\"/></R>", packet.ID));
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
                m_Server.Connect();
                // A Disconnect with these arguments raises no DisconnectedFromServer event, even
                // after twenty frames.
                m_Client.Disconnect(false, false);
                TestHost.RunUntil(() => false, 20, 0.01f);
                Assert.Equal(0, disconnected);

                m_Server.Connect();
                // DisconnectWithFireEvent writes QUIT and has raised the event once by the time
                // that command has been read, with no frames run.
                m_Client.DisconnectWithFireEvent(true);
                Assert.Equal("QUIT", ReadCommand());
                Assert.Equal(1, disconnected);

                // With the server disposed, Connect fails: ConnectionFailed fires while
                // disconnected stays at 1, so a failed connect is not reported as a lost link.
                m_Server.Dispose();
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
            // The inner Deferred returned from Then is already settled with value.Length, and the
            // last OnSuccess follows it, receiving 3 for "abc".
            login.OnSuccess(_Value => { value = _Value; order.Add("value"); })
                .Then(() => { order.Add("then"); Deferred<int> inner = new Deferred<int>(); inner.Success(value.Length); return inner; })
                .OnSuccess(_Length => length = _Length);
            login.OnResolved(() => order.Add("resolved"));
            // The first settlement wins: the Fail that follows is ignored, IsSuccess stays true,
            // and the callbacks ran once in registration order.
            login.Success("abc");
            login.Fail("too late");
            Assert.True(login.IsSuccess);
            Assert.Equal(new[] { "value", "then", "resolved" }, order);
            Assert.Equal(3, length);
            // attempt is untouched because login succeeded rather than being cancelled.
            Assert.False(attempt.IsResolved);

            Deferred<string> other = new Deferred<string>();
            other.OnCancel(attempt.Cancel);
            // Cancelling other runs attempt.Cancel through the handler, so attempt ends up
            // cancelled.
            other.Cancel("gone");
            Assert.True(attempt.IsCancelled);

            string reason = null;
            Deferred<string> failing = new Deferred<string>();
            // The Then callback never runs when failing fails; the reason passes straight through
            // to the chained OnFail.
            failing.Then(() => new Deferred<int>()).OnFail(_Reason => reason = _Reason);
            failing.Fail("refused");
            Assert.Equal("refused", reason);
        }

        [Fact]
        public void GameStartLogsInAsGuestWithoutTangoAndOpensTheMainMenu()
        {
            // The first scene starts the game; with no Tango app it logs in as guest.
            using (BootedGame game = new BootedGame(this))
            {
                Assert.True(game.WaitForMainMenu(), "the main menu did not open");
                // The boot itself sent a guest login, as recorded by Serve.
                Assert.Contains(game.Commands(), _Command => _Command.StartsWith("LOGINGUEST -n"));
                Assert.Equal(AccountStatus.Logged, Account.instance.Status);
                // ID 1001, login "guest1001" and token "tok-1001" all come from the LOGINGUEST
                // reply document.
                Assert.Equal(1001UL, Account.instance.ID);
                Assert.Equal(AccountType.Guest, Account.instance.LoginType);
                Assert.Equal("guest1001", Account.instance.Login);
                Assert.Equal("tok-1001", Account.instance.AuthToken);
                Assert.NotNull(Connector.instance);
            }
        }

        [Fact]
        public void LostLinkShowsTheOverlayThenReconnectsWithTheAuthToken()
        {
            // The connector reconnects by itself and logs in again with the token of the reply.
            using (BootedGame game = new BootedGame(this))
            {
                Assert.True(game.WaitForMainMenu(), "the main menu did not open");
                // Closing the peer blocks the Connector and shows a UIProcessing overlay. Serve
                // then accepts the reconnect, and the new login sends the saved token after -t.
                m_Server.Peer.Close();
                Assert.True(TestHost.RunUntil(() => Connector.instance.Blocked, 100, 0.05f));
                Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<UIProcessing>());
                Assert.True(TestHost.RunUntil(() => !Connector.instance.Blocked, 200, 0.05f), "no reconnect");
                Assert.Contains(game.Commands(), _Command => _Command.StartsWith("LOGINTOKEN -ttok-1001 "));
                Assert.True(m_Client.IsConnected);
                Assert.Empty(UnityEngine.Object.FindObjectsOfType<UIProcessing>());
            }
        }

        [Fact]
        public void NewerClientOnTheServerBringsTheUpdateDialogWhichOpensItsAddress()
        {
            // A login reply naming an update path.
            string url = "http://127.0.0.1:8080/update";
            // Only the LOGINGUEST reply is changed, by filling its UPDATE_URL attribute. Other
            // commands return null so Serve falls back to its usual reply.
            Func<string, string, string> answer = (_Command, _X) =>
                _Command.StartsWith("LOGINGUEST") ? TestHost.StandInReply("LOGINGUEST", _X).Replace("UPDATE_URL=\"\"", "UPDATE_URL=\"" + url + "\"") : null;
            List<string> log = new List<string>();
            // The collected log lets the test check the "Application.OpenURL: " line that the
            // Update button produces in this setup.
            Application.LogCallback onLog = (_Text, _Stack, _Type) => log.Add(_Text);
            Application.logMessageReceived += onLog;
            using (BootedGame game = new BootedGame(this, answer))
            {
                try
                {
                    Assert.True(game.WaitForMainMenu(), "the main menu did not open");
                    // The dialog text is LOGIN_NEW_VERSION_TEXT formatted with the localized title
                    // name.
                    Assert.True(TestHost.Shows(Utility.StringFormat(Language.Get("LOGIN_NEW_VERSION_TEXT"), AppConfig.LOCALIZED_TITLE_NAME)));
                    Button(Language.Get("UPDATE")).Action();
                    Assert.Contains("Application.OpenURL: " + url, log);
                    // After the button is used, the update dialog closes within fifty frames.
                    Assert.True(TestHost.RunUntil(() => !TestHost.Shows(Language.Get("LOGIN_NEW_VERSION_TITLE")), 50));
                }
                finally
                {
                    Application.logMessageReceived -= onLog;
                }
            }
        }

        [Fact]
        public void CrossLoginShowsTheLoginScreenWithADialogWhoseButtonLogsInAgain()
        {
            // The server's CROSSLOGIN push.
            using (BootedGame game = new BootedGame(this))
            {
                Assert.True(game.WaitForMainMenu(), "the main menu did not open");
                // After the CROSSLOGIN push the account is logged out (ID ulong.MaxValue), the
                // login view fills TopLeft, and the link is closed.
                game.Push("<R><R/><P><CROSSLOGIN/></P></R>");
                Assert.True(TestHost.RunUntil(() => TestHost.Shows(Language.Get("MESSAGES_EVENT_CROSSLOGIN_TITLE")), 100));
                Assert.Equal(ulong.MaxValue, Account.instance.ID);
                Assert.IsType<MenuLogin>(MultiviewManager.instance.GetViewInSlot(MultiviewSlot.TopLeft));
                Assert.False(m_Client.IsConnected);

                // The dialog's button starts a second login, so two LOGINGUEST commands are
                // recorded.
                Button(Language.Get("MESSAGES_EVENT_CROSSLOGIN_BUTTON")).Action();
                Assert.True(game.WaitForMainMenu(), "no second login");
                Assert.Equal(2, game.Commands().Count(_Command => _Command.StartsWith("LOGINGUEST")));
            }
        }

        [Fact]
        public void ExitFromGameAsksThenLogsOutToTheLoginScreen()
        {
            // The menu bar's sign button.
            using (BootedGame game = new BootedGame(this))
            {
                Assert.True(game.WaitForMainMenu(), "the main menu did not open");
                // One frame after TryExitFromGame the guest exit dialog is showing, and its button
                // logs out to the login view.
                MenuUtils.TryExitFromGame();
                PlayerLoop.Frame(0.02f);
                Assert.True(TestHost.Shows(Language.Get("DIALOG_EXIT_TITLE_FROM_GUEST")));
                Button(Language.Get("DIALOG_EXIT_BUTTON_FROM_GUEST")).Action();
                Assert.Equal(ulong.MaxValue, Account.instance.ID);
                Assert.IsType<MenuLogin>(MultiviewManager.instance.GetViewInSlot(MultiviewSlot.TopLeft));
                // The login screen logs in by itself (the workflow is OnlyAuto).
                Assert.True(game.WaitForMainMenu(), "no login after the exit");
            }
        }

        [Fact]
        public void RefusedLoginOffersTheGuestButtonWhichLogsInAsGuest()
        {
            // The guest login through its button: in the OnlyAuto workflow a failed login brings the CROSSLOGIN
            // dialog with the server's message and a guest login.
            int logins = 0;
            // ++logins runs only for LOGINGUEST, because && stops at a failed StartsWith. Only the
            // first guest login gets the ERROR reply; later ones return null and get the usual
            // reply.
            Func<string, string, string> answer = (_Command, _X) =>
                _Command.StartsWith("LOGINGUEST") && ++logins == 1 ? string.Format("<R><R X=\"{0}\" CODE=\"ERROR\" MSG=\"Server is full\"/></R>", _X) : null;
            using (BootedGame game = new BootedGame(this, answer))
            {
                Assert.True(TestHost.RunUntil(() => TestHost.Shows("Server is full"), 200, 0.05f), "no error dialog");
                Assert.True(TestHost.Shows(Language.Get("MESSAGES_EVENT_CROSSLOGIN_TITLE")));
                Button(Language.Get("LOGIN_GUEST")).Action();
                Assert.True(game.WaitForMainMenu(), "the guest login did not open the main menu");
                // Exactly two guest logins were sent: the refused one and the one from the button.
                Assert.Equal(2, logins);
                Assert.False(TestHost.Shows("Server is full"));
                Assert.Equal(AccountType.Guest, Account.instance.LoginType);
            }
        }

        [Fact]
        public void LoginStartedWhileAnotherIsPendingLogsInWithoutTheRetryDialog()
        {
            // The first guest login gets no reply; a second one replaces it.
            int logins = 0;
            // The first guest login is answered with an X that matches no request, so it stays
            // pending.
            Func<string, string, string> answer = (_Command, _X) =>
                _Command.StartsWith("LOGINGUEST") && ++logins == 1 ? "<R><R X=\"99999\" CODE=\"OK\"/></R>" : null;
            using (BootedGame game = new BootedGame(this, answer))
            {
                Assert.True(TestHost.RunUntil(() => logins == 1, 200, 0.05f), "no first login");
                // The login screen's guest button.
                typeof(MenuLogin).GetMethod("GuestLogin", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(MultiviewManager.instance.GetViewInSlot(MultiviewSlot.TopLeft), null);
                Assert.True(game.WaitForMainMenu(), "the second login did not open the main menu");
                // The replacing login neither opens the disconnected dialog nor the cross-login
                // dialog.
                Assert.Empty(UnityEngine.Object.FindObjectsOfType<UIDialogDisconnected>());
                Assert.False(TestHost.Shows(Language.Get("MESSAGES_EVENT_CROSSLOGIN_TITLE")));
            }
        }

        /// <summary>
        /// Returns the last match that FindObjectsOfType gives for the text; Last throws
        /// InvalidOperationException when no button has that text.
        /// </summary>
        private static UIButton Button(string _Text) => UnityEngine.Object.FindObjectsOfType<UIButton>().Last(_Button => _Button.Text == _Text);

        /// <summary>
        /// The first scene's objects as the stand-in player builds them, with this class's server
        /// playing the game server in the background (every request answered with the stand-in
        /// server's reply; _Answer may give another reply document for a command and its -x).
        /// </summary>
        internal sealed class BootedGame : IDisposable
        {
            private readonly NetworkTests m_Test;
            private readonly List<GameObject> m_Objects = new List<GameObject>();
            private readonly List<string> m_Commands = new List<string>();
            private readonly Func<string, string, string> m_Answer;
            /// <summary>
            /// Bytes of every event history file captured before the boot, written back in Dispose.
            /// </summary>
            private readonly Dictionary<string, byte[]> m_History;
            /// <summary>
            /// Volatile because Serve reads it on a worker thread while Dispose clears it on the
            /// test thread.
            /// </summary>
            private volatile bool m_Serving = true;
            /// <summary>
            /// The worker running Serve; Dispose waits up to five seconds for it.
            /// </summary>
            private readonly System.Threading.Tasks.Task m_Serve;

            public BootedGame(NetworkTests _Test, Func<string, string, string> _Answer = null)
            {
                m_Test = _Test;
                m_Answer = _Answer ?? ((_Command, _X) => null);
                // Serve starts before the scene objects exist, so the server is already accepting
                // when the game connects.
                m_Serve = System.Threading.Tasks.Task.Run(Serve);
                m_History = EventHistoryFiles().ToDictionary(_File => _File, File.ReadAllBytes);
                TestHost.NewSingletons();
                // With an orthographic size of 360 (half of 720) and the camera at (640, 360), one
                // world unit is one screen pixel and the view covers 0 to 1280 by 0 to 720.
                Screen.width = 1280;
                Screen.height = 720;
                Add("LogManager", typeof(LogManager));
                GameObject uiCamera = Add("UICamera", typeof(Camera));
                Camera camera = uiCamera.GetComponent<Camera>();
                camera.orthographic = true;
                camera.orthographicSize = 360f;
                uiCamera.transform.position = new Vector3(640f, 360f, -10f);
                uiCamera.AddComponent<UICamera>();
                Add("UIRender", typeof(UIRender), typeof(UIPool));
                Add("DialogManager", typeof(DialogManager));
                Add("MultiviewManager", typeof(MultiviewManager));
                Add("EventManager", TestHost.EventManagerType);
                SocialManager.Instance = Add("SocialManager", typeof(TangoSocialManager)).GetComponent<TangoSocialManager>();
                // The client is installed before GameManager is added, so the game uses m_Client.
                GameClient.instance = _Test.m_Client;
                // GameManager is added last, after every manager and the client it uses are in
                // place.
                Add("GameManager", typeof(GameManager));
            }

            private GameObject Add(string _Name, params Type[] _Components)
            {
                GameObject go = new GameObject(_Name);
                foreach (Type component in _Components)
                    go.AddComponent(component);
                m_Objects.Add(go);
                return go;
            }

            /// <summary>Writes a push document to the client and lets a few frames handle it.</summary>
            public void Push(string _Document)
            {
                m_Test.m_Server.Write(_Document);
                TestHost.RunUntil(() => false, 10);
            }

            public string[] Commands()
            {
                // Serve appends to m_Commands from its worker thread, so the test reads a copy
                // taken under the same lock.
                lock (m_Commands) return m_Commands.ToArray();
            }

            public bool WaitForMainMenu()
            {
                // Waits up to 600 frames of 0.05 s for a logged-in account with MenuMain in
                // TopLeft.
                return TestHost.RunUntil(() => Account.instance.Status == AccountStatus.Logged && MultiviewManager.instance.GetViewInSlot(MultiviewSlot.TopLeft) is MenuMain, 600, 0.05f);
            }

            private void Serve()
            {
                while (m_Serving)
                {
                    // Accept is retried every 5 ms while no client is linked, so a reconnect after
                    // a lost link is accepted again.
                    if (!m_Test.m_Server.Accept())
                    {
                        System.Threading.Thread.Sleep(5);
                        continue;
                    }
                    // An IOException from a closed link ends the inner loop, and the outer loop
                    // goes back to accepting.
                    try
                    {
                        string x, command;
                        // Next returns null when the stream ends. Commands without -x are recorded
                        // but get no reply.
                        while (m_Serving && (command = m_Test.m_Server.Next(out x)) != null)
                        {
                            lock (m_Commands) m_Commands.Add(x == null ? command : command + " -x" + x);
                            if (x == null)
                                continue;
                            string reply = m_Answer(command, x);
                            // StandInReply is keyed by the command's first word. When it throws
                            // InvalidOperationException, a bare OK repeating X is sent instead.
                            try { reply = reply ?? TestHost.StandInReply(command.Split(' ')[0], x); }
                            catch (InvalidOperationException) { reply = string.Format("<R><R X=\"{0}\" CODE=\"OK\"/></R>", x); }
                            m_Test.m_Server.Write(reply);
                        }
                    }
                    catch (IOException)
                    {
                    }
                }
            }

            public void Dispose()
            {
                // The account is reset first. Then serving stops and the peer is closed, so Serve
                // leaves Next and its task can end.
                MenuMain.DestroyInstance();
                Account.instance.DoLogout();
                Account.instance.Status = AccountStatus.Disconnect;
                m_Serving = false;
                m_Test.m_Server.Peer?.Close();
                m_Serve.Wait(5000);
                // The Connector and the top-left view are not in m_Objects, so their objects are
                // destroyed here separately.
                foreach (MonoBehaviour manager in new MonoBehaviour[] { Connector.instance, MultiviewManager.instance.GetViewInSlot(MultiviewSlot.TopLeft) as MonoBehaviour })
                    if (manager != null)
                        UnityEngine.Object.DestroyImmediate(manager.gameObject);
                foreach (GameObject go in m_Objects)
                    UnityEngine.Object.DestroyImmediate(go);
                SocialManager.Instance = null;
                // One frame runs after the teardown, before the event history files are restored.
                PlayerLoop.Frame(0.02f);
                // The event history the session saved on the device goes back to what it was.
                foreach (string file in EventHistoryFiles())
                    if (!m_History.ContainsKey(file))
                        File.Delete(file);
                // Files saved before the boot are written back with their old bytes after the new
                // ones have been deleted.
                foreach (KeyValuePair<string, byte[]> file in m_History)
                    File.WriteAllBytes(file.Key, file.Value);
            }

            private static string[] EventHistoryFiles()
            {
                // Returns an empty array when the persistent data directory does not exist, so a
                // missing directory means nothing is saved or restored.
                return Directory.Exists(Application.persistentDataPath) ? Directory.GetFiles(Application.persistentDataPath, "event_*.xml", SearchOption.AllDirectories) : new string[0];
            }
        }

        /// <summary>The next command line as the client wrote it, -x included.</summary>
        private string ReadCommand()
        {
            string x;
            // Next splits off the -x value; a command without one, such as QUIT, comes back
            // unchanged.
            string command = m_Server.Next(out x);
            return x == null ? command : command + " -x" + x;
        }

        /// <summary>
        /// Runs short frames until _Done holds, at most a thousand.
        /// </summary>
        private static void Pump(Func<bool> _Done)
        {
            // At most 1000 frames of 0.01 s each, failing the test if _Done never holds.
            Assert.True(TestHost.RunUntil(_Done, 1000, 0.01f), "timed out waiting for the client");
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The lobby, friends, messages and profile screens (issue 6): each test opens a screen the way
    /// the first commit's code opens it, on a 1280x720 UI mapped one to one onto world units, and
    /// plays the game server on the settings' port, answering with the stand-in server's replies.
    /// </summary>
    public class LobbyTests : IDisposable
    {
        private readonly GameObject m_Camera;
        private readonly GameObject m_Render;
        private readonly UINode m_Root;
        private readonly PlayerInfo m_Account;

        public LobbyTests()
        {
            Screen.width = 1280;
            Screen.height = 720;
            m_Camera = new GameObject("ui_camera");
            Camera camera = m_Camera.AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 360f;
            m_Camera.transform.position = new Vector3(640f, 360f, -10f);
            m_Camera.AddComponent<UICamera>();
            m_Render = new GameObject("ui_render");
            m_Render.AddComponent<UIRender>();
            m_Root = UITools.CreateObject<UINode>(null, "root");
            UIRender.RegisterGroup(m_Root, UICamera.viewPort, UIPriority.Normal);
            m_Account = Account.instance.Info;
            Account.instance.Info = new PlayerInfo { ID = 1001, Nick = "Guest1001", Amount = 5000 };
            PlayerLoop.Frame(0.02f);
        }

        public void Dispose()
        {
            Account.instance.Info = m_Account;
            UIRender.UnregisterGroup(m_Root);
            m_Root.gameObject.SetActive(false);
            GameObject.DestroyImmediate(m_Render);
            GameObject.DestroyImmediate(m_Camera);
            PlayerLoop.Frame(0.02f);
        }

        /// <summary>
        /// The game server on the settings' port: reads the client's command lines and answers a
        /// request with the stand-in server's reply for its verb.
        /// </summary>
        private sealed class Server : IDisposable
        {
            private readonly TcpListener m_Listener;
            private readonly TcpClient m_Client;
            private readonly StreamReader m_Reader;
            private readonly StreamWriter m_Writer;

            public Server()
            {
                string address = AppConfig.CM4_SERVER_HOST;
                m_Listener = new TcpListener(IPAddress.Loopback, int.Parse(address.Substring(address.LastIndexOf(':') + 1)));
                m_Listener.Start();
                if (GameClient.instance == null)
                    new GameObject("GameClient").AddComponent<GameClient>();
                GameClient.instance.Connect(true);
                m_Client = m_Listener.AcceptTcpClient();
                m_Client.ReceiveTimeout = 5000;
                m_Reader = new StreamReader(m_Client.GetStream(), new UTF8Encoding(false));
                m_Writer = new StreamWriter(m_Client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true };
                Frames(() => GameClient.instance.IsConnected);
            }

            /// <summary>The next command without its -x; the request number goes to _X.</summary>
            public string Next(out string _X)
            {
                string line = m_Reader.ReadLine();
                int x = line.LastIndexOf(" -x", StringComparison.Ordinal);
                _X = x < 0 ? null : line.Substring(x + 3);
                return x < 0 ? line : line.Substring(0, x);
            }

            /// <summary>Answers request _X with the stand-in server's first reply to _Verb.</summary>
            public void Answer(string _X, string _Verb, [CallerFilePath] string _SourceFile = null)
            {
                string file = Path.Combine(Path.GetDirectoryName(_SourceFile), "..", "stubs", "GameServer", "replies", "default.xml");
                XElement command = XDocument.Load(file).Root.Elements("COMMAND").First(c => (string)c.Attribute("VERB") == _Verb);
                XElement reply = new XElement(command.Element("REPLY").Element("R"));
                reply.Element("R").SetAttributeValue("X", _X);
                Send(reply.ToString(SaveOptions.DisableFormatting));
            }

            public void Error(string _X, string _Message)
            {
                Send(string.Format("<R><R X=\"{0}\" CODE=\"ERROR\" MSG=\"{1}\"/></R>", _X, _Message));
            }

            private void Send(string _Document)
            {
                m_Writer.WriteLine(_Document);
                System.Threading.Thread.Sleep(50);
                Frames(() => false, 5);
            }

            public void Dispose()
            {
                GameClient.instance.Disconnect(false);
                m_Client.Close();
                m_Listener.Stop();
            }
        }

        private static void Frames(Func<bool> _Done, int _Max = 200)
        {
            for (int i = 0; i < _Max && !_Done(); i++)
            {
                PlayerLoop.Frame(0.02f);
                System.Threading.Thread.Sleep(5);
            }
        }

        private T[] Find<T>() where T : Component
        {
            return m_Root.GetComponentsInChildren<T>(true);
        }

        [Fact]
        public void TableLobbyOpensInTheBottomViewAndAsksForTheCategorysTables()
        {
            // J15 (the main menu's Lobby button, also the "desks" link) and J17: the table lobby,
            // in the bottom left view with multiview on, else in the single view.
            bool created = MultiviewManager.instance == null;
            MultiviewManager manager = created ? UITools.CreateObject<MultiviewManager>(null, "multiview") : MultiviewManager.instance;
            if (manager.LockButton == null)
                manager.Init();
            try
            {
                using (Server server = new Server())
                {
                    MenuLobby.Instantiate();
                    Frames(() => false, 40);
                    MultiviewSlot slot = Account.instance.EnableMultiview ? MultiviewSlot.BottomLeft : MultiviewSlot.TopLeft;
                    MenuLobby lobby = Assert.IsType<MenuLobby>(manager.GetViewInSlot(slot));
                    string x;
                    Assert.Equal("BLACKJACK_SHOWTABLES -c" + Account.instance.GetDeskCategoryID(GameID.BLACKJACK), server.Next(out x));
                    MenuLobby.Instantiate();
                    Assert.Same(lobby, manager.GetViewInSlot(slot));
                    Assert.NotNull(lobby.LobbyController);
                    Assert.False(lobby.LobbyController.ShowCreatePrivateTables);
                }
            }
            finally
            {
                MenuLobby.DestroyInstance();
                if (created)
                    GameObject.DestroyImmediate(manager.gameObject);
            }
        }

        [Fact]
        public void FriendsScreenSearchPageListsStrangersAndFindsPeopleByNickOrId()
        {
            // J45, J44: the friends screen opened on Search asks for strangers and lists them.
            using (Server server = new Server())
            {
                UIFriends.Create(m_Root, "friends", new Rect(0f, 0f, 1200f, 600f), UIFriends.PageType.Search, null, null, false);
                string x;
                Assert.Equal("GETSTRANGERS", server.Next(out x));
                server.Answer(x, "GETSTRANGERS");
                Assert.Equal(new[] { "Carol", "Dave" }, Find<UIPlayersListItem>().Select(i => i.Player.Nick).ToArray());

                // A number looks a player up by ID, anything else by nick (escaped).
                ArrayList found = null;
                UIFriendsSearch.Find("3005", 7, true, (_Items, _QueryID, _Reset) => found = _Items);
                Assert.Equal("FINDUSERS -u3005 -l20", server.Next(out x));
                server.Answer(x, "FINDUSERS");
                Assert.Equal("Erin", ((PlayerInfo)found[0]).Nick);

                UIFriendsSearch.Find("bo b", 8, true, (_Items, _QueryID, _Reset) => found = _Items);
                Assert.Equal("FINDUSERS -q" + WWW.EscapeURL("bo b") + " -l20", server.Next(out x));
                server.Error(x, "no such player");
                Assert.Empty(found);
            }
        }

        [Fact]
        public void FriendsPageFollowsTheRefreshedBuddyListAndShowsTheFirstFriend()
        {
            // J38, J45: the Friends page shows FriendManager's list, refreshed from GETBUDDYLIST.
            using (Server server = new Server())
            {
                // The refresh also drops messages of removed friends from the event manager.
                // It is destroyed after, else it takes the server events of later tests.
                GameObject events = new GameObject("EventManager");
                events.AddComponent(typeof(FriendManager).Assembly.GetType("EventManager"));
                UIFriends.Create(m_Root, "friends", new Rect(0f, 0f, 1200f, 600f), UIFriends.PageType.Friends, null, null, false);
                FriendManager.instance.RefreshFriends(false);
                string x;
                Assert.Equal("GETBUDDYLIST", server.Next(out x));
                server.Answer(x, "GETBUDDYLIST");
                GameObject.DestroyImmediate(events);
                Assert.Equal(new[] { "Bob" }, Find<UIPlayersListItem>().Select(i => i.Player.Nick).ToArray());
                Assert.Equal("Bob", Find<UIPlayerProfileCompact>().Single().Player.Nick);
            }
        }

        [Fact]
        public void PlayersListShowsOnlyTheAnswerToTheLatestQuery()
        {
            List<UIObjectsList.ResponseDelegate> pending = new List<UIObjectsList.ResponseDelegate>();
            List<int> ids = new List<int>();
            UIPlayersList list = UIPlayersList.Create(m_Root, "list", new Rect(0f, 0f, 400f, 600f),
                (_Query, _QueryID, _Reset, _Response) => { ids.Add(_QueryID); pending.Add(_Response); },
                (_Group, _Style, _Item, _Index) => UIPlayersListItem.Create(_Group, "player", new Rect(0f, 0f, 400f, 75f), (PlayerInfo)_Item, _Style, PlayerInfo.PropertyFlag.Nick),
                null, "table_cell_dark_lite", "empty");
            list.Search("a", true);
            list.Search("b", true);
            pending[1](new ArrayList { new PlayerInfo { ID = 2, Nick = "B" } }, ids[1], true);
            pending[0](new ArrayList { new PlayerInfo { ID = 1, Nick = "A" } }, ids[0], true);
            Assert.Equal(new[] { "B" }, Find<UIPlayersListItem>().Select(i => i.Player.Nick).ToArray());
            Assert.Equal("b", list.LastQuery);
        }

        [Fact]
        public void MessagesPageFetchesThreadsCountsUnreadAndRemovesThread()
        {
            // J50: the Messages page of the signals screen asks for the threads; the newest one is
            // shown, so its messages are read.
            using (Server server = new Server())
            {
                UISignals.Create(m_Root, "signals", new Rect(0f, 0f, 1200f, 600f), UISignals.PageType.Messages, null, null, UITabbedWindow.ViewMode.Window, false);
                string x;
                Assert.Equal("GETMESSAGETHREADS", server.Next(out x));
                server.Answer(x, "GETMESSAGETHREADS");
                Assert.Equal(new[] { "Bob" }, Find<UIPlayersListItem>().Select(i => i.Player.Nick).ToArray());
                Assert.Equal(0, UIMessages.UnreadCount);
                Assert.Contains(Find<UIText>(), t => t.Text == "Hi there");

                UIButton remove = Find<UIButton>().First(b => b.name == "button_remove");
                remove.Action();
                Assert.Equal("REMOVEMESSAGETHREAD -t700", server.Next(out x));
                Assert.Equal("GETMESSAGETHREADS", server.Next(out x));
            }
        }

        [Fact]
        public void ResetPasswordRefusesABadAddressAndPostsAGoodOneToTheSupportHost()
        {
            // J12: the forgotten-password dialog's content.
            bool closed = false;
            UIDialogResetPassword content = UITools.CreateObject<UIDialogResetPassword>(m_Root, "reset");
            content.Create(new Rect(0f, 0f, 600f, 300f), () => closed = true);
            UITextField email = content.GetComponentInChildren<UITextField>();
            UIButton send = content.GetComponentsInChildren<UIButton>(true).Single(b => b.name == "button_send");
            UIText error = content.GetComponentsInChildren<UIText>(true).Single(t => t.name == "error");

            email.Text = "no-address";
            send.Action();
            Assert.Equal(Language.Get("RESET_PASSWORD_BAD_EMAIL"), error.Text);

            string path = null, body = null;
            using (HttpListener host = new HttpListener())
            {
                host.Prefixes.Add(new Uri(UIDialogResetPassword.ResetUrl).GetLeftPart(UriPartial.Authority) + "/");
                host.Start();
                System.Threading.Tasks.Task serve = System.Threading.Tasks.Task.Run(() =>
                {
                    HttpListenerContext context = host.GetContext();
                    path = context.Request.Url.AbsolutePath;
                    body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    context.Response.AddHeader("P-Magic-Token", "i-am-here");
                    context.Response.StatusCode = 500;
                    context.Response.Close();
                });
                email.Text = " player@example.com ";
                send.Action();
                Frames(() => error.Text.Length > 0, 300);
                serve.Wait(1000);
            }
            Assert.Equal(new Uri(UIDialogResetPassword.ResetUrl).AbsolutePath, path);
            Assert.Contains("email=" + WWW.EscapeURL("player@example.com"), body);
            Assert.Equal(Language.Get("RESET_PASSWORD_FAILED"), error.Text);
            Assert.False(closed);
        }

        [Fact]
        public void LobbyFriendStripPutsOnlineFriendsFirstThenFriendsThenNewStrangers()
        {
            // J15: the lobby's friend strip.
            PlayerInfo online = new PlayerInfo { ID = 1, Online = true };
            PlayerInfo offline = new PlayerInfo { ID = 2 };
            PlayerInfo online2 = new PlayerInfo { ID = 3, Online = true };
            PlayerInfo stranger = new PlayerInfo { ID = 4 };
            PlayerInfo strangerFriend = new PlayerInfo { ID = 2 };
            var cells = UIMenuFriendList.Fill(new List<PlayerInfo> { offline, online, online2 }, new[] { strangerFriend, stranger });
            Assert.Equal(new ulong[] { 1, 3, 2, 4 }, cells.Select(c => c.Value.ID).ToArray());
            Assert.Equal(new[] { UIMenuFriendList.CellKind.OnlineFriend, UIMenuFriendList.CellKind.OnlineFriend, UIMenuFriendList.CellKind.Friend, UIMenuFriendList.CellKind.Stranger },
                cells.Select(c => c.Key).ToArray());
            Assert.Equal(2, UIMenuFriendList.Fill(new List<PlayerInfo> { offline, online, online2 }, new[] { stranger }, 2).Count);
        }

        [Fact]
        public void OnlineCounterAsksOncePerPeriodAndShowsTheCount()
        {
            using (Server server = new Server())
            {
                UIOnlineCounter counter = UIOnlineCounter.Create(m_Root, "online", new Rect(0f, 0f, 200f, 40f));
                Frames(() => false, 2);
                string x;
                Assert.Equal("GETONLINECOUNT", server.Next(out x));
                server.Answer(x, "GETONLINECOUNT");
                Assert.Equal(1234, counter.Count);

                // No second request before the period is over; one right after it.
                GameClient.instance.Send(new Network.Packet("MARK", () => { }, (Action<string>)(_E => { })));
                Assert.StartsWith("MARK", server.Next(out x));
                PlayerLoop.Frame(UIOnlineCounter.UPDATE_PERIOD + 1f);
                Assert.Equal("GETONLINECOUNT", server.Next(out x));
            }
        }

        [Fact]
        public void ProfileSectionsFetchAchievementsAndGiftsOfThePlayer()
        {
            // J41: a profile card's sections ask for what the player info lacks.
            using (Server server = new Server())
            {
                PlayerInfo bob = new PlayerInfo { ID = 2002, Nick = "Bob" };
                UIPlayerAchievement.Create(m_Root, "achievements", new Rect(0f, 0f, 400f, 0f), bob, 62f);
                string x;
                Assert.Equal("GETACHIEVEMENTS -p2002", server.Next(out x));
                server.Answer(x, "GETACHIEVEMENTS");
                Assert.Equal("First win", bob.Achievements.Single().Name);

                UIPlayerProperty.Create(m_Root, "property", new Rect(0f, 0f, 400f, 0f), bob, null, UIPlayerProperty.Flag.Online, 62f, null);
                Assert.Equal("GETGIFTS -u2002 -n0 -c" + UIPlayerProperty.PAGE_SIZE, server.Next(out x));
                server.Answer(x, "GETGIFTS");
                Assert.Equal(1, bob.PropertiesQty);
                Assert.Equal("rose", bob.Properties.Single().TypeID);
            }
        }

        [Fact]
        public void OwnStatusIsSavedAndFailedSaveRestoresTheOldText()
        {
            // J69: the player's own status line is editable and saved with SETSTATUS.
            Account.instance.Info.Status = "old";
            using (Server server = new Server())
            {
                UIPlayerStatus status = UIPlayerStatus.Create(m_Root, "status", new Rect(0f, 0f, 600f, 44f), Account.instance.Info, 100f, true);
                UITextField field = status.GetComponentInChildren<UITextField>();
                Assert.Equal("old", field.Text);
                field.Text = "at the table";
                status.Save(field.Text);
                string x;
                Assert.Equal("SETSTATUS -s" + WWW.EscapeURL("at the table"), server.Next(out x));
                server.Answer(x, "SETSTATUS");
                Assert.Equal("at the table", Account.instance.Info.Status);

                field.Text = "rejected";
                status.Save(field.Text);
                server.Next(out x);
                server.Error(x, "bad status");
                Assert.Equal("at the table", field.Text);
                Assert.Equal("at the table", Account.instance.Info.Status);
            }

            // Another player's status is only shown.
            UIPlayerStatus other = UIPlayerStatus.Create(m_Root, "other", new Rect(0f, 0f, 600f, 44f), new PlayerInfo { ID = 7, Status = "hi" }, 100f, true);
            Assert.Null(other.GetComponentInChildren<UITextField>());
            Assert.Equal("hi", other.Text);
        }

        [Fact]
        public void MultiviewGridLocksThroughItsLockButtonAndFlashesALockedCell()
        {
            // J20: the multiview manager builds its cells and the lock; the lock tells only real
            // changes.
            bool created = MultiviewManager.instance == null;
            MultiviewManager manager = created ? UITools.CreateObject<MultiviewManager>(null, "multiview") : MultiviewManager.instance;
            if (manager.LockButton == null)
                manager.Init();
            List<bool> changes = new List<bool>();
            Action<bool> handler = changes.Add;
            manager.OnMultiviewLockedChanged += handler;
            try
            {
                Assert.False(manager.Locked);
                Assert.False(manager.LockButton.Visible);
                manager.LockButton.ScreenLocked = true;
                manager.LockButton.ScreenLocked = true;
                Assert.True(manager.Locked);
                manager.ResetLockButton();
                Assert.False(manager.Locked);
                Assert.Equal(new[] { true, false }, changes.ToArray());

                UIMultiviewBucket cell = manager.GetComponentsInChildren<UIMultiviewBucket>(true).First();
                cell.Spell();
                UIImage flash = cell.GetComponentsInChildren<UIImage>(true).Single(i => i.name == "spell");
                Assert.True(flash.gameObject.activeSelf);
                PlayerLoop.Frame(UIMultiviewBucket.SPELL_TIME + 0.1f);
                PlayerLoop.Frame(0.02f);
                Assert.False(flash.gameObject.activeSelf);
            }
            finally
            {
                manager.OnMultiviewLockedChanged -= handler;
                if (created)
                    GameObject.DestroyImmediate(manager.gameObject);
            }
        }

        [Fact]
        public void InvitePickerKeepsToTheLimitAndSkipsFriendsWhoPlay()
        {
            // J43: picking social friends to invite.
            List<SocialFriend> friends = new List<SocialFriend> { new SocialFriend("A", "a"), new SocialFriend("B", "b", true), new SocialFriend("C", "c"), new SocialFriend("D", "d") };
            List<SocialFriend> invited = null;
            UIFriendListInvite picker = UIFriendListInvite.Create(m_Root, "invite", new Rect(0f, 0f, 600f, 500f), friends, _Picked => invited = _Picked, 2);
            Assert.Equal(3, picker.GetComponentsInChildren<UIToggle>(true).Length);
            picker.PickAll();
            Assert.Equal(new[] { "A", "C" }, picker.Picked.Select(f => f.Name).ToArray());
            picker.Pick(friends[0], false);
            picker.Pick(friends[3], true);
            picker.GetComponentsInChildren<UIButton>(true).First(b => b.name == "button_invite").Action();
            Assert.Equal(new[] { "C", "D" }, invited.Select(f => f.Name).ToArray());
        }
    }
}

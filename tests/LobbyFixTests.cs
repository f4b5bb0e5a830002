using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Lobby banners, the table lobby, friends' tables, More games, the profile's nick and location,
    /// and the free-chips videos: each test opens the screen as the game does, taps
    /// through the engine's input and plays the game server on the settings' port.
    /// </summary>
    public class LobbyFixTests : IDisposable
    {
        private readonly UiScene m_Ui = new UiScene();
        private readonly PlayerInfo m_Account;
        private readonly List<string> m_Log = new List<string>();

        public LobbyFixTests()
        {
            Input.SetMouse(Vector3.zero, false);
            m_Account = Account.instance.Info;
            Account.instance.Info = new PlayerInfo { ID = 1001, Nick = "Guest1001", Amount = 5000, RealAmount = 5000 };
            m_Ui.RenderObject.GetComponent<UIRender>().Init();
            Application.logMessageReceived += OnLog;
            PlayerLoop.Frame(0.02f);
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            foreach (UIDialogModal dialog in UnityEngine.Object.FindObjectsOfType<UIDialogModal>())
                dialog.Remove(true);
            UIProcessing.DestroyInstance();
            Account.instance.Info = m_Account;
            m_Ui.Dispose();
        }

        private void OnLog(string _Text, string _Stack, LogType _Type)
        {
            lock (m_Log) m_Log.Add(_Text);
        }

        private bool Logged(string _Start)
        {
            lock (m_Log) return m_Log.Any(_Line => _Line.StartsWith(_Start));
        }

        /// <summary>The first active node named _Name that covers some of the screen.</summary>
        private static UINode Node(string _Name)
        {
            return UnityEngine.Object.FindObjectsOfType<UINode>().FirstOrDefault(_Node => _Node.name == _Name && _Node.gameObject.activeInHierarchy && _Node.RectInWCS.width > 0f);
        }

        /// <summary>A finger's tap at the middle of the node named _Name, through the engine's input.</summary>
        private static void Tap(string _Name)
        {
            Release(_Name);
            TestHost.RunUntil(() => false, 3);
        }

        /// <summary>
        /// The finger down on the node named _Name for two frames, then up for one; tells whether
        /// the node took the touch.
        /// </summary>
        private static bool Release(string _Name)
        {
            UINode node = null;
            Assert.True(TestHost.RunUntil(() => (node = Node(_Name)) != null, 300), _Name + " is not shown");
            Rect rect = node.RectInWCS;
            Vector3 point = UICamera.instance.GetComponent<Camera>().WorldToScreenPoint(new Vector3(rect.center.x, rect.center.y, 0f));
            Input.SetMouse(point, true);
            PlayerLoop.Frame(0.02f);
            bool taken = UIRender.HotControl == node.UniqueID;
            PlayerLoop.Frame(0.02f);
            Input.SetMouse(point, false);
            PlayerLoop.Frame(0.02f);
            return taken;
        }

        /// <summary>The next command of _Verb, once the frames of a lobby refresh's wait have run.</summary>
        private static string Next(FakeGameServer _Server, string _Verb, out string _X)
        {
            TestHost.RunUntil(() => false, 40);
            return _Server.Next(_Verb, out _X);
        }

        /// <summary>Runs _Test with the multiview manager and a dialog manager, then closes the lobby screens.</summary>
        private static void InLobby(Action _Test)
        {
            bool created;
            MultiviewManager manager = TestHost.OpenMultiviewManager(out created);
            GameObject dialogs = DialogManager.instance == null ? new GameObject("DialogManager") : null;
            if (dialogs != null)
                dialogs.AddComponent<DialogManager>();
            GameObject events = TestHost.NewEventManager();
            try
            {
                _Test();
            }
            finally
            {
                MenuLobby.DestroyInstance();
                MenuMain.DestroyInstance();
                PlayerLoop.Frame(0.02f);
                GameObject.DestroyImmediate(events);
                if (dialogs != null)
                    GameObject.DestroyImmediate(dialogs);
                if (created)
                    GameObject.DestroyImmediate(manager.gameObject);
            }
        }

        [Fact]
        public void LobbyBannersFillTheirPlacesAndATapOpensTheLink()
        {
            // The host answers by place ("lobby_center" for the place lobby_center_rect);
            // each banner covers its place only, and its link takes the tap.
            byte[] png = File.ReadAllBytes(Path.Combine(TestHost.RepositoryRoot(), "stubs", "GameServer", "www", "poker", "automation", "banner.png"));
            string banners = "[{\"place_id\":\"lobby_center\",\"image\":\"http://127.0.0.1:8080/poker/automation/b.png\",\"url\":\"pil://cmd/desks\"}," +
                "{\"place_id\":\"lobby_friends\",\"image\":\"http://127.0.0.1:8080/poker/automation/b.png\"}]";
            InLobby(() =>
            {
                using (WebHost host = new WebHost("http://127.0.0.1:8080/poker/automation/", _Path => _Path.Contains("banners.php") ? Encoding.UTF8.GetBytes(banners) : png))
                using (FakeGameServer server = new FakeGameServer())
                {
                    MenuMain.Instantiate();
                    Next(server, "GETSTRANGERS", out string x);
                    server.Answer(x, "GETSTRANGERS");
                    Assert.True(TestHost.RunUntil(() => Node("banner_lobby_center") != null && Node("banner_lobby_friends") != null, 300), "no banners");
                    string places = WWW.UnEscapeURL(host.Requests.First(_Request => _Request.Contains("banners.php")));
                    foreach (string place in new[] { "lobby_center", "lobby_friends" })
                    {
                        Rect rect = Node("banner_" + place).RectInLCS;
                        Assert.Contains(string.Format("{0}_rect:{1}x{2}", place, (int)rect.width, (int)rect.height), places);
                    }
                    Assert.True(AdvertisingManager.instance.AdIsValid(AdvertisingManager.AdLocation.LOBBY, "lobby_center"));

                    Tap("banner_lobby_center");
                    Assert.StartsWith("BLACKJACK_SHOWTABLES", Next(server, "BLACKJACK_SHOWTABLES", out x));
                }
            });
        }

        [Fact]
        public void TableLobbyAsksForThePlayersCategoryAndJoinsOrWatchesThePickedTable()
        {
            // A device with no category asks for the highest one the chips allow (the login's
            // category 1); a picked table is shown with play and view.
            System.Xml.Linq.XElement tables = System.Xml.Linq.XDocument.Load(Path.Combine(TestHost.RepositoryRoot(), "stubs", "GameServer", "replies", "lobby.xml")).Root.Element("COMMAND").Element("REPLY").Element("R");
            Func<string, string, string> answer = (_Command, _X) =>
            {
                if (_Command.StartsWith("BLACKJACK_SHOWTABLES"))
                    return tables.ToString(System.Xml.Linq.SaveOptions.DisableFormatting).Replace("{c}", _Command.Substring(_Command.IndexOf("-c") + 2)).Replace("CODE=", "X=\"" + _X + "\" CODE=");
                return _Command.StartsWith("BLACKJACK_") ? string.Format("<R><R X=\"{0}\" CODE=\"ERROR\"/></R>", _X) : null;
            };
            Account.instance.SetDeskCategoryID(GameID.BLACKJACK, Category.INVALID_ID);
            using (NetworkTests network = new NetworkTests())
            using (NetworkTests.BootedGame game = new NetworkTests.BootedGame(network, answer))
            {
                Assert.True(game.WaitForMainMenu(), "the main menu did not open");
                MenuLobby.Instantiate();
                Assert.True(TestHost.RunUntil(() => Node("table_1") != null, 300), "no tables");
                Assert.All(game.Commands().Where(_Command => _Command.StartsWith("BLACKJACK_SHOWTABLES")), _Command => Assert.StartsWith("BLACKJACK_SHOWTABLES -c1 ", _Command));
                Assert.Null(Node("viewButton"));

                Tap("table_1");
                Tap("viewButton");
                Assert.Contains(game.Commands(), _Command => _Command.StartsWith("BLACKJACK_OBSERVE -d56 "));
                foreach (UIDialogModal dialog in UnityEngine.Object.FindObjectsOfType<UIDialogModal>())
                    dialog.Remove(true);
                Tap("playButton");
                Assert.Contains(game.Commands(), _Command => _Command.StartsWith("BLACKJACK_JOIN -d56 -p1 -m1000 "));
                MenuLobby.DestroyInstance();
            }
        }

        [Fact]
        public void HdMainMenuTableListAsksForThePlayersCategory()
        {
            // On a tablet: the HD main menu's table list, with no category stored, asks for the
            // highest one the 5000 chips allow (category 1).
            System.Reflection.FieldInfo hd = typeof(AppConfig).GetField("m_IsHD", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            object before = hd.GetValue(null);
            Hashtable categories = Account.instance.BlackjackCategories;
            hd.SetValue(null, true);
            Account.instance.BlackjackCategories = new Hashtable { { 1, new BlackjackCategory(System.Xml.Linq.XElement.Parse("<CATEGORY ID=\"1\"><CHIPS><CHIP AMOUNT=\"10\"/></CHIPS><BUYIN MIN=\"100\" MAX=\"1000\"/><BETS MIN=\"10\" TOTAL=\"500\"/></CATEGORY>")) } };
            Account.instance.SetDeskCategoryID(GameID.BLACKJACK, Category.INVALID_ID);
            try
            {
                InLobby(() =>
                {
                    using (FakeGameServer server = new FakeGameServer())
                    {
                        MenuMain.Instantiate();
                        Assert.Equal("BLACKJACK_SHOWTABLES -c1", Next(server, "BLACKJACK_SHOWTABLES", out string x));
                    }
                });
            }
            finally
            {
                hd.SetValue(null, before);
                Account.instance.BlackjackCategories = categories;
            }
        }

        [Fact]
        public void NewCategoryNoticeShowsItsTablesInTheOpenLobby()
        {
            // With the table lobby open, the new category notice's button asks for the tables
            // of the category it announces.
            InLobby(() =>
            {
                using (FakeGameServer server = new FakeGameServer())
                {
                    MenuLobby.Instantiate();
                    Next(server, "BLACKJACK_SHOWTABLES", out string x);
                    EventSink.InvokeNewTableCategoryAvailabe(new NewTableCategoryAvailableEventArgs(3));
                    Tap("button1");
                    Assert.Equal("BLACKJACK_SHOWTABLES -c3", Next(server, "BLACKJACK_SHOWTABLES", out x));
                }
            });
        }

        [Fact]
        public void FriendsTabTakesTheTapAndTheFilterListsTheFriendsAtTables()
        {
            // The friends tab of the table lobby looks up where the friends sit, lists those
            // tables, and the friends filter shows the friends and picks their tables; the all tab goes back.
            using (NetworkTests network = new NetworkTests())
            using (NetworkTests.BootedGame game = new NetworkTests.BootedGame(network))
            {
                Assert.True(game.WaitForMainMenu(), "the main menu did not open");
                MenuLobby.Instantiate();
                Assert.True(TestHost.RunUntil(() => game.Commands().Any(_Command => _Command.StartsWith("BLACKJACK_SHOWTABLES")) && FriendManager.instance.Friends.Any(), 300), string.Join(" ", game.Commands()));
                Assert.Null(Node("friends_filter"));

                Tap("tab_friends");
                Assert.True(TestHost.RunUntil(() => Node("friend_2002") != null, 300), "no friends filter");
                Assert.Contains(game.Commands(), _Command => _Command.StartsWith("SEARCHUSER -f1 "));
                Assert.Equal(55UL, UnityEngine.Object.FindObjectsOfType<UICommonTableGridRow>().Single().TableInfo.ID);
                Tap("friend_2002");
                Assert.Equal(2002UL, MenuLobbyController().SelectedPlayer.ID);
                // The friend picks that friend's table as a row tap does: it shows with its play button.
                Assert.NotNull(Node("playButton"));

                Tap("tab_all");
                Assert.False(MenuLobbyController().ShowFriends);
                Assert.Null(Node("friends_filter"));
                MenuLobby.DestroyInstance();
            }
        }

        private static UILobbyController MenuLobbyController()
        {
            return UnityEngine.Object.FindObjectOfType<MenuLobby>().LobbyController;
        }

        [Fact]
        public void ProfileEditNameSetsTheTypedNickAndTheLocationButtonTakesTheTap()
        {
            // Edit name opens the nick field; the nick typed (the field's text) is sent on
            // Done (the field's StopEditing; the stand-in keyboard cannot type). The location
            // button of the profile's list takes the tap (its action asks the device).
            using (NetworkTests network = new NetworkTests())
            using (NetworkTests.BootedGame game = new NetworkTests.BootedGame(network))
            {
                Assert.True(game.WaitForMainMenu(), "the main menu did not open");
                MenuProfile.Instantiate();
                Release("button_edit_name");
                UITextField field = UnityEngine.Object.FindObjectsOfType<UITextField>().Single(_Field => _Field.IsEditing);
                field.Text = "Ace";
                field.StopEditing();
                Assert.True(TestHost.RunUntil(() => game.Commands().Any(_Command => _Command.StartsWith("SETNICK -nAce ")), 300), "no SETNICK");
                Assert.Equal("Ace", Account.instance.Info.Nick);

                Assert.True(Release("location"), "the location button did not take the tap");
            }
        }

        [Fact]
        public void MoreGamesOpensTheStoreLinkAndFreeChipsVideosCarryTheProvidersParameters()
        {
            // A sibling game not on the device opens its store page (the device has Google Play). After login the
            // free-chips item of the store data, found after a tier without video settings, has Tapjoy asked with its own parameters.
            string store = "[{\"id\":\"gold_chips\",\"cost\":50,\"coins\":true}," + File.ReadAllText(Path.Combine(TestHost.RepositoryRoot(), "stubs", "GameServer", "www", "poker", "automation", "store_tiers.php")).Substring(1);
            using (WebHost host = new WebHost("http://127.0.0.1:8080/poker/automation/", _Path => _Path.Contains("store_tiers.php") ? store : string.Empty))
            using (NetworkTests network = new NetworkTests())
            using (NetworkTests.BootedGame game = new NetworkTests.BootedGame(network))
            {
                Assert.True(game.WaitForMainMenu(), "the main menu did not open");
                Assert.True(TestHost.RunUntil(() => Logged("TapjoyEvent.Send free_chips_video (chips)"), 300), "no video request");

                UrlProcessor.Open("pil://cmd/moregames");
                TestHost.RunUntil(() => false, 40);
                Tap("game_poker");
                Assert.True(TestHost.RunUntil(() => Logged("Application.OpenURL: "), 300), "no store link");
                lock (m_Log) Assert.Contains(m_Log, _Line => _Line == "Application.OpenURL: market://details/?id=game.poker&my_campaign=&my_placement=" + HWUtils.getBundleIdentifier());
            }
        }

        [Fact]
        public void GuestKeepsOneNamePerDevice()
        {
            // A login resent (e.g. after a change-server reply) sends the same guest name.
            Assert.Equal(Utility.GetGuestUserName(), Utility.GetGuestUserName());
        }
    }
}





/*
 * Checks the jobs the shipped Project.xml settings switch on, driving the UI and network code
 * until they talk to the server or to a local WebHost. The constructor builds a UI scene with a
 * MultiviewManager, a DialogManager and, only when none exists yet, an event manager. It also
 * swaps in a known account: ID 1001 with chips, real amount and one lottery ticket. Dispose
 * removes dialogs and the settings and tournaments screens, detaches every view, then restores the
 * multiview flag and the account. Each test opens its own FakeGameServer or WebHost in a using
 * block, so its listeners close before Dispose runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The jobs the shipped settings, strings, skins and data files switch on, each run
    /// through the first commit's code with 002_Network/src/Resources/Project.xml as it ships.
    /// </summary>
    public class SettingsTests : IDisposable
    {
        private readonly UiScene m_Ui = new UiScene();
        private readonly PlayerInfo m_Account;
        /// <summary>
        /// The account's multiview flag from before the test, which several tests turn on; Dispose
        /// restores it.
        /// </summary>
        private readonly bool m_Multiview;
        /// <summary>
        /// The multiview manager on this scene, whose slots the tests read to find which view
        /// opened where.
        /// </summary>
        private readonly MultiviewManager m_Views;

        public SettingsTests()
        {
            m_Ui.RenderObject.GetComponent<UIRender>().Init();
            m_Views = m_Ui.Add("multiview").AddComponent<MultiviewManager>();
            // Initialised before any screen is attached to a slot.
            m_Views.Init();
            m_Ui.Add("dialogs").AddComponent<DialogManager>();
            // Adds an event manager only when none exists, so the scene never holds two of them.
            if (UnityEngine.Object.FindObjectOfType(TestHost.EventManagerType) == null)
                m_Ui.Add(TestHost.NewEventManager());
            m_Account = Account.instance.Info;
            m_Multiview = Account.instance.EnableMultiview;
            Account.instance.Info = new PlayerInfo { ID = 1001, Nick = "Guest1001", Amount = 5000, RealAmount = 5000, LotteryTicketsNum = 1 };
            // One frame lets the new components start before a test runs.
            PlayerLoop.Frame(0.02f);
        }

        public void Dispose()
        {
            foreach (UIDialogModal dialog in UnityEngine.Object.FindObjectsOfType<UIDialogModal>())
                dialog.Remove(true);
            MenuSettings.DestroyInstance();
            MenuTournaments.DestroyInstance();
            // Views are detached before the flag and account are restored, so no screen keeps
            // running against the test account.
            m_Views.DetachAllViews();
            Account.instance.EnableMultiview = m_Multiview;
            Account.instance.Info = m_Account;
            m_Ui.Dispose();
        }

        /// <summary>
        /// Finds the first button by its GameObject name; Enumerable.First throws when none
        /// matches, failing the test at that step.
        /// </summary>
        private static UIButton Button(string _Name) => UnityEngine.Object.FindObjectsOfType<UIButton>().First(b => b.name == _Name);

        [Fact]
        public void TournamentsOpenBesideEmptySlotsWithMultiviewOn()
        {
            // The tournaments screen via MultiviewManager's default views: slots left empty by a detached view hold null.
            Account.instance.EnableMultiview = true;
            // Opening in TopRight and then detaching that view leaves TopRight holding null.
            MenuTournaments.Instantiate(false, MultiviewSlot.TopRight);
            m_Views.DetachViewFromSlot(MultiviewSlot.TopRight);
            MenuTournaments.DestroyInstance();
            PlayerLoop.Frame(0.02f);

            // With no slot given, the screen opens in one of the default views beside the emptied
            // slot, and the test expects BottomLeft.
            MenuTournaments.Instantiate();
            Assert.IsType<MenuTournaments>(m_Views.GetViewInSlot(MultiviewSlot.BottomLeft));
        }

        [Fact]
        public void SecondTableOpensBesideTheFirstWithMultiviewOn()
        {
            // A table opens in the view the player is in; the first one stays in its own.
            Account.instance.EnableMultiview = true;
            // Hooks the program's scene-loaded handler so the table scene is set up as in the app;
            // it is removed in finally even if an assert fails.
            SceneManager.sceneLoaded += Program.OnSceneLoaded;
            try
            {
                using (FakeGameServer server = new FakeGameServer())
                {
                    Blackjack first = Observe(server, 55, MultiviewSlot.TopLeft);
                    // The tournaments screen takes BottomRight, so the second table must open in
                    // that view while the first stays in TopLeft.
                    MenuTournaments.Instantiate(true, MultiviewSlot.BottomRight);
                    Blackjack second = Observe(server, 56, MultiviewSlot.BottomRight);
                    Assert.NotSame(first, second);
                    Assert.Same(first, m_Views.GetViewInSlot(MultiviewSlot.TopLeft));
                }
            }
            finally
            {
                SceneManager.sceneLoaded -= Program.OnSceneLoaded;
                m_Views.DetachAllViews();
                // The table scene is unloaded and listening is stopped for both desks, so nothing
                // from these tables reaches later tests.
                SceneManager.UnloadScene(SceneTableLoader.SCENE_NAME);
                EventBuffer.FinishListenTable(55);
                EventBuffer.FinishListenTable(56);
            }
        }

        /// <summary>Observes desk _Desk as the lobby does; returns the table the slot _Slot then shows.</summary>
        private Blackjack Observe(FakeGameServer _Server, ulong _Desk, MultiviewSlot _Slot)
        {
            // Starts observing with a bare desk; the reply below brings the full desk with chips,
            // buy-in and bet limits.
            TableManager.instance.Observe(new BlackjackTableInfo(XElement.Parse("<DESK ID=\"" + _Desk + "\" PLACES=\"3\"/>")), null);
            string x;
            _Server.Next("BLACKJACK_OBSERVE", out x);
            _Server.Reply(x, "OK", "<DESK ID=\"" + _Desk + "\" PLACES=\"3\"><CATEGORY><CHIPS><CHIP AMOUNT=\"10\"/></CHIPS><BUYIN MIN=\"100\" MAX=\"1000\"/>" +
                "<BETS MIN=\"10\" TOTAL=\"500\"/></CATEGORY><PLAYERS/></DESK>");
            Blackjack table = null;
            // Waits until the slot shows a Blackjack table whose session is on this desk's ID, and
            // keeps that table for the return value.
            Assert.True(TestHost.RunUntil(() => (table = m_Views.GetViewInSlot(_Slot) as Blackjack) != null && table.Session != null && table.Session.Table.ID == _Desk));
            return table;
        }

        [Fact]
        public void StrangersProfileOffersTheComplaintWhichIsSent()
        {
            // With support on, a stranger's profile has the complaint button; its dialog posts the report.
            using (WebHost support = new WebHost("http://127.0.0.1:8080/support/", _Path => string.Empty))
            using (FakeGameServer server = new FakeGameServer())
            {
                // Carol is not in the friend list, which is what makes her a stranger here.
                PlayerInfo carol = new PlayerInfo { ID = 3003, Nick = "Carol", Avatar = "3003" };
                UIPlayerProfileCompact.Create(m_Ui.Root, "profile", new Rect(0f, 0f, 800f, 400f), carol);
                Button("button_complain").Action();
                Assert.True(TestHost.RunUntil(() => UnityEngine.Object.FindObjectsOfType<UIButton>().Any(b => b.name == "complain_button")));
                Button("complain_button").Action();
                // The complaint is posted to the report path of the local support host, and the
                // first request body carries Carol's ID as disturber_id.
                Assert.True(TestHost.RunUntil(() => support.Count("/support/client/report/avatar") > 0));
                Assert.Contains("disturber_id=3003", support.Bodies[0]);
            }
        }

        [Fact]
        public void InvitePageListsTheOffersTheHostServes()
        {
            // The offers of the stand-in host's invite_info.php become the page's buttons.
            string served = File.ReadAllText(Path.Combine(TestHost.RepositoryRoot(), "stubs", "GameServer", "www", "poker", "automation", "invite_info.php"));
            using (WebHost host = WebHost.Automation(served))
            {
                UIFriendsInvite.Create(m_Ui.Root, "invite", new Rect(0f, 0f, 800f, 500f));
                // Waits for the offers to load, then checks the chips offer's text.
                Assert.True(TestHost.RunUntil(() => m_Ui.Find<UIButton>().Any(b => b.name == "offer_gold")));
                Assert.Equal("Invite 5 friends", m_Ui.Find<UIButton>().First(b => b.name == "offer_chips").Text);
            }
        }

        [Fact]
        public void DailyLotteryWinOffersItsTicket()
        {
            // With the lottery on, the win's button opens the lottery ticket.
            using (FakeGameServer server = new FakeGameServer())
            {
                // Raises the lottery event straight through EventSink, with 2500 as the win and
                // the event's localised text.
                EventSink.InvokeEverydayLottery(new EverydayLotteryEventArgs(false, DateTime.Now, 0ul, 2500, Language.Get("MESSAGES_EVENT_EVERY_DAY_LOTTERY_TEXT")));
                // The play button shows the upper-cased LOTTERY_PLAY_MOTE text.
                string play = Language.Get("LOTTERY_PLAY_MOTE").ToUpperInvariant();
                Assert.True(TestHost.RunUntil(() => UnityEngine.Object.FindObjectsOfType<UIButton>().Any(b => b.Text == play)));
                UnityEngine.Object.FindObjectsOfType<UIButton>().First(b => b.Text == play).Action();
                string x;
                server.Next("SEELOTTERYTICKET", out x);
                // Answers the ticket request; the ticket is open once its scratch button appears.
                server.Answer(x, "SEELOTTERYTICKET");
                Assert.True(TestHost.RunUntil(() => UnityEngine.Object.FindObjectsOfType<UIButton>().Any(b => b.name == "scratch")));
            }
        }

        [Fact]
        public void SettingsOfferThePushTabWhichLoadsTheServersFlags()
        {
            // With a GCM sender the settings have the Push tab.
            using (FakeGameServer server = new FakeGameServer())
            {
                MenuSettings.Instantiate();
                // The Push tab is found by its localised caption.
                UIButton tab = UnityEngine.Object.FindObjectsOfType<UIButton>().First(b => b.Text == Language.Get("SETTINGS_PUSH_PAGE"));
                tab.Action();
                // Opening the tab sends GETSETTINGS as the next command; AnswerNext answers it and
                // returns the command.
                Assert.Equal("GETSETTINGS", server.AnswerNext());
            }
        }

        [Fact]
        public void PricesInTheUsersCurrencyFollowItsFormat()
        {
            // ISO-4217 gives the currency's separators and symbol.
            CurrencyInfo euro = new CurrencyInfo("{\"user_currency\":\"EUR\",\"usd_exchange\":0.5,\"usd_exchange_inverse\":2.0}");
            Assert.Equal("EUR", euro.UserCurrency);
            // Example: 1234 USD × usd_exchange_inverse 2.0 gives 2468, written with a dot for
            // thousands, a comma for decimals and the symbol after; the 0.5 rate would give 617
            // instead.
            Assert.Equal("2.468,00 €", euro.UsdPriceToString(1234.0));
            // A whole-number rate comes as a JSON integer.
            Assert.Equal("2.468,00 €", new CurrencyInfo("{\"user_currency\":\"EUR\",\"usd_exchange\":0.5,\"usd_exchange_inverse\":2}").UsdPriceToString(1234.0));
        }

        [Fact]
        public void StartRunsTheSdksMetricsAndCrashLogTheSettingsName()
        {
            // The start and the guest login with the shipped keys.
            List<string> log = new List<string>();
            // store_tiers.php is served for the store path, because the video request waits for
            // the free item in the store data.
            string tiers = File.ReadAllText(Path.Combine(TestHost.RepositoryRoot(), "stubs", "GameServer", "www", "poker", "automation", "store_tiers.php"));
            Application.LogCallback onLog = (_Text, _Stack, _Type) => { lock (log) log.Add(_Text); };
            Application.logMessageReceived += onLog;
            // The print switch is saved here and restored in finally.
            bool printing = Print.Enabled;
            try
            {
                using (WebHost metrics = new WebHost("http://127.0.0.1:8080/metrics/", _Path => string.Empty))
                using (WebHost store = new WebHost("http://127.0.0.1:8080/poker/automation/", _Path => _Path.Contains("store_tiers.php") ? tiers : string.Empty))
                using (NetworkTests network = new NetworkTests())
                using (NetworkTests.BootedGame game = new NetworkTests.BootedGame(network))
                {
                    // The log the settings turn on (LogManager, which the start scene enables).
                    Print.Enabled = true;
                    Assert.True(game.WaitForMainMenu(), "the main menu did not open");
                    // Waits up to 300 for a LOGIN metric, then asserts it, so a timeout fails here
                    // with a clear step.
                    TestHost.RunUntil(() => metrics.Count("type=LOGIN") > 0, 300);
                    Assert.True(metrics.Count("type=LOGIN") > 0);
                    // The video requests wait for the store data's free item.
                    TestHost.RunUntil(() => { lock (log) return log.Contains("Request Appodeal video"); }, 300);
                    string[] lines;
                    // Takes a snapshot under the lock, so later log lines cannot change the list
                    // while the asserts read it.
                    lock (log) lines = log.ToArray();
                    Assert.Contains("[ExceptionManager] Init", lines);
                    Assert.Contains("ChartBoostManager.Init", lines);
                    Assert.Contains(lines, _Line => _Line.Contains("GoogleAnalyticsManager") && _Line.Contains("init"));
                    Assert.Contains("Request Appodeal video", lines);
                    // The login line carries the guest's account ID, 1001.
                    Assert.Contains("MobileAppTracker.login 1001", lines);
                }
            }
            finally
            {
                Application.logMessageReceived -= onLog;
                Print.Enabled = printing;
                // Uninitialises the offers manager only if the boot created it.
                OffersManager.instance?.Uninitialize();
            }
        }
    }
}

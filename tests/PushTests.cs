/*
 * Drives live server pushes end to end. Each test writes a push through FakeGameServer and runs
 * frames until the handlers' UI shows the expected text. Where that UI offers an action, the test
 * taps it and checks the command the client sends back. The constructor swaps in a known account
 * (ID 1001) and a new event manager, and it creates a DialogManager only when none exists. Dispose
 * undoes this: it clears the friends, removes open dialogs and runs one frame before it destroys
 * the event manager and restores the account.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using hater;

namespace Game.Tests
{
    /// <summary>
    /// Live pushes: the game server writes a push, GameClient parses it and raises its
    /// EventSink event, and the first commit's handlers (EventManager, FriendManager, Account,
    /// DailyQuestManager, the menu bar) show it on a 1280x720 UI.
    /// </summary>
    public class PushTests : IDisposable
    {
        private readonly UiScene m_Ui = new UiScene();
        /// <summary>
        /// The account Info in place before the test, put back at the end of Dispose.
        /// </summary>
        private readonly PlayerInfo m_Account;
        /// <summary>
        /// Set only when this class created the DialogManager, so Dispose destroys only one it made
        /// itself and leaves an existing one alone.
        /// </summary>
        private readonly GameObject m_Dialogs;
        private readonly GameObject m_Events;
        /// <summary>
        /// Receives the client's commands and writes pushes; it is created last in the constructor
        /// and disposed first in Dispose.
        /// </summary>
        private readonly FakeGameServer m_Server;

        public PushTests()
        {
            // Saved before it is replaced. The ID 1001 set next is also the folder under
            // PersistentDataPath that the event history files are read from.
            m_Account = Account.instance.Info;
            Account.instance.Info = new PlayerInfo { ID = 1001, Nick = "Guest1001", Amount = 5000 };
            // The renderer is initialised before any UI is created on it.
            m_Ui.RenderObject.GetComponent<UIRender>().Init();
            if (DialogManager.instance == null)
                (m_Dialogs = new GameObject("DialogManager")).AddComponent<DialogManager>();
            m_Events = TestHost.NewEventManager();
            // Clears notification state left by earlier tests so Shows only finds notices raised
            // here.
            UINotification.Reset();
            m_Server = new FakeGameServer();
        }

        public void Dispose()
        {
            m_Server.Dispose();
            FriendManager.instance.Friends.Clear();
            UINotification.Reset();
            // Open modals are removed immediately, and one frame is run before the event manager
            // they may belong to is destroyed.
            foreach (UIDialogModal dialog in UnityEngine.Object.FindObjectsOfType<UIDialogModal>())
                dialog.Remove(true);
            PlayerLoop.Frame(0.02f);
            GameObject.DestroyImmediate(m_Events);
            if (m_Dialogs != null)
                GameObject.DestroyImmediate(m_Dialogs);
            Account.instance.Info = m_Account;
            m_Ui.Dispose();
        }

        /// <summary>Writes a push holding _Children in its P and runs the frames that handle it.</summary>
        private void Push(string _Children)
        {
            // Several pushes can share one P element, as the gift, level and broadcast tests do.
            m_Server.Send("<R><R/><P>" + _Children + "</P></R>");
        }

        /// <summary>Runs frames (as the event manager shows one event a second) until some text holds _Text.</summary>
        private static bool Shows(string _Text)
        {
            // RunUntil gets 200 and 0.1f, a longer step than the 0.02f frames used elsewhere, so
            // that the wait also covers the one-a-second pacing of queued events; texts that are
            // null are skipped.
            return TestHost.RunUntil(() => UnityEngine.Object.FindObjectsOfType<UIText>().Any(t => t.Text != null && t.Text.Contains(_Text)), 200, 0.1f);
        }

        /// <summary>Bob (2002), offline, and Ann (2003), online, are the friends.</summary>
        private static void LoadFriends()
        {
            // Cleared first so friends left by another test do not change the strip's order or the
            // lookups by ID.
            FriendManager.instance.Friends.Clear();
            // Bob is offline (Online is left false), so before any push Ann, who is online, sorts
            // first.
            FriendManager.instance.Friends.Add(new PlayerInfo { ID = 2002, Nick = "Bob", OnlineGID = GameID.BLACKJACK });
            FriendManager.instance.Friends.Add(new PlayerInfo { ID = 2003, Nick = "Ann", Online = true, OnlineGID = GameID.BLACKJACK });
        }

        [Fact]
        public void FriendPushesShowTheOnlineAndStartedPlayingNotices()
        {
            // A friend coming online and one starting to play each show their notice.
            PropertyInfo games = typeof(Account).GetProperty("Games");
            object loggedIn = games.GetValue(Account.instance);
            games.SetValue(Account.instance, new[] { new GameInfo { ID = GameID.BLACKJACK, Enabled = true, Title = "Blackjack" } });
            try
            {
                LoadFriends();
                // The push carries only the ID, so the nick in the online notice must come from
                // the friend list loaded above.
                Push("<BUDDYSTATUS ID=\"2002\" ONLINE=\"1\" GID=\"2\"/>");
                Assert.True(Shows(Utility.StringFormat(Language.Get("NOTIFICATION_MESSAGE_ONLINE"), "Bob")));
                // Resets the notice state so the next Shows waits for the playing notice rather
                // than matching the online one.
                UINotification.Reset();
                Push("<BUDDYPLAYING ID=\"2003\" NICK=\"Ann\" AVATAR=\"\" GID=\"2\"/>");
                Assert.True(Shows(Utility.StringFormat(Language.Get("NOTIFICATION_PLAYER_BEGIN_PLAY_IN_GAME"), "Ann", "Blackjack")));
            }
            finally
            {
                games.SetValue(Account.instance, loggedIn);
            }
        }

        [Fact]
        public void FriendStripPutsAFriendWhoCameOnlineFirst()
        {
            // A status change alone re-sorts the lobby's friend strip.
            LoadFriends();
            // The strip is built from FriendManager's list as it stands, with Ann first.
            UIMenuFriendList strip = UIMenuFriendList.Create(m_Ui.Root, "friends", Vector2.zero, 100f, 2, 1, null, null, null);
            Func<string> first = () => strip.GetComponentsInChildren<UIPlayerAvatar>(true).First().Player.Nick;
            Assert.Equal("Ann", first());
            // No list call is made, so the strip re-sorts on the status push alone.
            Push("<BUDDYSTATUS ID=\"2002\" ONLINE=\"1\" GID=\"2\"/>");
            Assert.Equal("Bob", first());
        }

        [Fact]
        public void InvitePushOpensTheTableOnPlay()
        {
            // An invite to a friend's table shows its notice and is kept in the history; Play observes that table.
            TestHost.EventManagerType.GetMethod("Initialize").Invoke(m_Events.GetComponent(TestHost.EventManagerType), new object[] { false });
            m_Server.Next("GETUSEREVENTS", out string x);
            m_Server.Reply(x, "OK", "<EVENTS/>");
            Push("<INVITE><PLAYER ID=\"2002\" NICK=\"Bob\" GID=\"2\"/><DESK ID=\"56\" GID=\"2\" PLACES=\"3\"><PLAYERS><PLAYER ID=\"2002\" NICK=\"Bob\" D_PLACE=\"1\"/></PLAYERS></DESK></INVITE>");
            Assert.True(Shows(Utility.StringFormat(Language.Get("NOTIFICATION_MESSAGE_INVITE_PLAY_TO_PLAY_WITH"), "Bob")));
            // The invite is written to event_other.xml in the account's folder, and that history
            // names the table info type.
            Assert.Contains("BlackjackTableInfo", File.ReadAllText(HWPath.Combine(HWPath.Combine(HWPath.PersistentDataPath, "1001"), "event_other.xml")));
            // The Play button shows the upper-cased text of NOTIFICATION_MESSAGE_PLAY.
            UnityEngine.Object.FindObjectsOfType<UIButton>().First(b => b.Text == Language.Get("NOTIFICATION_MESSAGE_PLAY").ToUpperInvariant()).Action();
            // The observe command carries the DESK ID from the invite. Answering ERROR means the
            // server does not accept the observe request.
            Assert.Equal("BLACKJACK_OBSERVE -d56", m_Server.Next("BLACKJACK_OBSERVE", out x));
            m_Server.Reply(x, "ERROR");
        }

        [Fact]
        public void BroadcastAndServerNoticePushesShowTheirText()
        {
            // TEXT values are percent-encoded and are expected on screen decoded. The server
            // message is shown first, and its button_0 is tapped before the broadcast is looked
            // for.
            Push("<SERVERMESSAGE TITLE=\"Maintenance\" TEXT=\"Restart%20at%203\" WARNING=\"1\"/><BROADCAST TEXT=\"Double%20chips\"/>");
            Assert.True(Shows("Restart at 3"));
            UnityEngine.Object.FindObjectsOfType<UIButton>().First(b => b.name == "button_0").Action();
            Assert.True(Shows("Double chips"));
        }

        [Fact]
        public void LevelAndAchievementPushesShowTheirNotices()
        {
            // The account takes the level; each shows its notice.
            Push("<LEVEL VALUE=\"5\"/><ACHIEVEMENT ID=\"44\" NAME=\"First%20hand\" ICONID=\"11\" DESCRIPTION=\"Play\" LEVEL=\"1\" DESIREDLEVEL=\"1\" ACHIEVED=\"1\"/>");
            // The level is checked right after Push, without waiting, so it is already set when
            // Push returns.
            Assert.Equal(5, Account.instance.Info.Level);
            Assert.True(Shows(Utility.StringFormat(Language.Get("NOTIFICATION_MESSAGE_LEVEL_EARNED_TEXT"), 5)));
            // Reset so the achievement's name is looked for as a notice of its own.
            UINotification.Reset();
            Assert.True(Shows("First hand"));
        }

        [Fact]
        public void GiftPushShowsAndAcceptingTheOfferSendsItsCommand()
        {
            // A received gift shows the sender; accepting an offer sends ACCEPT_GIFT.
            ShopManager.instance.Init(new[] { new ShopClass { ID = "flowers", Items = new[] { new ShopItem { TypeID = "rose", Name = "Rose" } } } }, 0.5f);
            Push("<GIFT TYPEID=\"rose\" FROM=\"2002\" NICK=\"Bob\"/><GIFTOFFER ID=\"77\" TYPEID=\"rose\" FROM=\"0\"/>");
            Assert.True(Shows(Utility.StringFormat(Language.Get("NOTIFICATION_GIFT_USER"), "Bob")));
            UINotification.Reset();
            Assert.True(Shows(Language.Get("NOTIFICATION_GIFT_OFFER_TEXT")));
            UnityEngine.Object.FindObjectsOfType<UIButton>().First(b => b.name == "action_button").Action();
            // The offer's ID 77 becomes -o77. Next without a name takes the next command, so
            // accepting must be the first command sent after the pushes.
            Assert.Equal("ACCEPT_GIFT -o77 -a1", m_Server.Next(out string x));
        }

        [Fact]
        public void QuestPushUpdatesTheQuestRow()
        {
            // The quests page follows pushed progress.
            DailyQuestManager.Init(new[] { new QuestInfo { ID = 1, Name = "Play", CurrentProgress = 1, RequiredProgress = 3 } });
            UIDailyQuests.Create(m_Ui.Root, "quests", new Rect(0f, 0f, 800f, 600f), null);
            Push("<QUEST ID=\"1\" CURRENT=\"2\" REQUIRED=\"3\"/>");
            // The row's text is named quest_ plus the quest ID and shows CURRENT / REQUIRED.
            Assert.Contains("2 / 3", m_Ui.Find<UIText>().Single(t => t.name == "quest_1").Text);
        }

        [Fact]
        public void LostbonusAndH2pEventsShowAreDeletedAndKeptInTheHistory()
        {
            // As in the invite test, the stored events are loaded empty first so the history files
            // hold only the events pushed here.
            TestHost.EventManagerType.GetMethod("Initialize").Invoke(m_Events.GetComponent(TestHost.EventManagerType), new object[] { false });
            m_Server.Next("GETUSEREVENTS", out string x);
            m_Server.Reply(x, "OK", "<EVENTS/>");
            // Each string closes the TYPE attribute and adds more attributes. For example, the
            // first one yields TYPE="lostbonus" COMMENT="Back" AMOUNT="500". Its last four
            // characters, "Back" or "Help", are the comment that must appear on screen.
            foreach (string kind in new[] { "lostbonus\" COMMENT=\"Back", "h2p\" COUNT=\"1\" MAXCOUNT=\"3\" COMMENT=\"Help" })
            {
                Push("<EVENT ID=\"601\" TYPE=\"transaction\"><TRANSACTION TYPE=\"" + kind + "\" AMOUNT=\"500\"/></EVENT>");
                Assert.True(Shows(kind.Substring(kind.Length - 4)));
                // Once shown, the event is deleted on the server by its ID 601, and that request
                // is answered OK.
                Assert.Equal("DELETEUSEREVENT -n601", m_Server.Next("DELETEUSEREVENT", out x));
                m_Server.Reply(x, "OK");
                // The notice's action button is tapped before the next kind is pushed with the
                // same event ID.
                UnityEngine.Object.FindObjectsOfType<UIButton>().First(b => b.name == "action_button").Action();
            }
            // Both events end up in event_chips.xml, each recorded under its event args type name.
            string history = File.ReadAllText(HWPath.Combine(HWPath.Combine(HWPath.PersistentDataPath, "1001"), "event_chips.xml"));
            Assert.Contains("LossbonusEventArgs", history);
            Assert.Contains("PlayerHelpEventArgs", history);
        }

        [Fact]
        public void MessagePushShowsItsBubbleUnderTheHDMenuBarAndTheReplyIsPosted()
        {
            // The HD menu bar pops up the bubble; the typed reply (the bubble's response) is posted.
            UIMenuBarHD.Instantiate();
            try
            {
                // The bar is built once, in its own rect (its buttons are tapped there).
                Assert.Equal(UIMenuBarHD.ViewHeight, UnityEngine.Object.FindObjectsOfType<UIButton>().Single(b => b.name == "button_quests").RectInWCS.height);
                Push("<EVENT ID=\"603\" TYPE=\"message\"><MSG ID=\"8001\" TID=\"700\" PID=\"2002\" TEXT=\"Join%20me%3F\"/></EVENT>");
                Assert.True(Shows("Join me?"));
                UIMessage bubble = UIMessage.instance;
                // The private reply text is set and PostMessage is invoked through reflection, in
                // place of typing and sending in the bubble.
                typeof(UIMessage).GetField("m_Response", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(bubble, "On my way");
                typeof(UIMessage).GetMethod("PostMessage", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(bubble, null);
                // The message's PID 2002 becomes -p, and the reply is URL-escaped after -s.
                Assert.Equal("POSTMESSAGE -p2002 -s" + WWW.EscapeURL("On my way"), m_Server.Next("POSTMESSAGE", out string x));
            }
            finally
            {
                UIMenuBarHD.DestroyInstance();
            }
        }
    }
}

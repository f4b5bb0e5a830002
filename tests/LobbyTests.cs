/*
 * Drives the lobby, social and dialog screens end to end against FakeGameServer. Next returns each
 * command line the client sends, with an id that Answer, Reply or Error uses to respond. Posts to
 * the support host go to a WebHost instead. Each test builds real UI under UiScene's root and
 * plays as a fresh guest installed by the constructor. Multiview and dialog managers are made only
 * when absent, and only those the test made are destroyed. TestHost.RunUntil and PlayerLoop.Frame
 * advance frames so coroutines and timed effects run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using hater;

namespace Game.Tests
{
    /// <summary>
    /// The lobby, friends, messages and profile screens: each test opens a screen the way
    /// the first commit's code opens it, on a 1280x720 UI mapped one to one onto world units, and
    /// plays the game server on the settings' port, answering with the stand-in server's replies.
    /// </summary>
    public class LobbyTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own UI scene and Dispose
        /// removes it afterwards.
        /// </summary>
        private readonly UiScene m_Ui = new UiScene();
        /// <summary>
        /// The account info in place before the test, put back in Dispose.
        /// </summary>
        private readonly PlayerInfo m_Account;

        public LobbyTests()
        {
            m_Account = Account.instance.Info;
            // Each test plays as a fresh guest with ID 1001 and 5000 chips. Commands built from
            // the account, such as the status save, use this info.
            Account.instance.Info = new PlayerInfo { ID = 1001, Nick = "Guest1001", Amount = 5000 };
            PlayerLoop.Frame(0.02f);
        }

        public void Dispose()
        {
            Account.instance.Info = m_Account;
            m_Ui.Dispose();
        }

        [Fact]
        public void TableLobbyOpensInTheBottomViewAndAsksForTheCategorysTables()
        {
            // The main menu's Lobby button (also the "desks" link): the table lobby,
            // in the bottom left view with multiview on, else in the single view.
            bool created;
            // created is true only when this call made the manager. The finally block destroys it
            // only then, so a manager that was already there survives.
            MultiviewManager manager = TestHost.OpenMultiviewManager(out created);
            try
            {
                using (FakeGameServer server = new FakeGameServer())
                {
                    MenuLobby.Instantiate();
                    // The condition is never true, so this simply runs all 40 frames, giving the
                    // lobby time to open and send its first request.
                    TestHost.RunUntil(() => false, 40);
                    // The slot follows the account's multiview setting, matching where the lobby
                    // places itself.
                    MultiviewSlot slot = Account.instance.EnableMultiview ? MultiviewSlot.BottomLeft : MultiviewSlot.TopLeft;
                    MenuLobby lobby = Assert.IsType<MenuLobby>(manager.GetViewInSlot(slot));
                    string x;
                    // The tables request names the account's blackjack desk category. x receives
                    // the request's id and is not used further.
                    Assert.Equal("BLACKJACK_SHOWTABLES -c" + Account.instance.GetDeskCategoryID(GameID.BLACKJACK), server.Next(out x));
                    // A second call must reuse the open lobby instead of adding another view.
                    MenuLobby.Instantiate();
                    Assert.Same(lobby, manager.GetViewInSlot(slot));
                    Assert.NotNull(lobby.LobbyController);
                    Assert.False(lobby.LobbyController.ShowCreatePrivateTables);
                }
            }
            finally
            {
                // DestroyInstance clears the static lobby instance, so the next test's Instantiate
                // builds a new one.
                MenuLobby.DestroyInstance();
                if (created)
                    GameObject.DestroyImmediate(manager.gameObject);
            }
        }

        [Fact]
        public void FriendsScreenSearchPageListsStrangersAndFindsPeopleByNickOrId()
        {
            // The friends screen opened on Search asks for strangers and lists them.
            using (FakeGameServer server = new FakeGameServer())
            {
                // Created on the Search page, the screen sends its first request at once.
                UIFriends.Create(m_Ui.Root, "friends", new Rect(0f, 0f, 1200f, 600f), UIFriends.PageType.Search, null, null, false);
                string x;
                Assert.Equal("GETSTRANGERS", server.Next(out x));
                server.Answer(x, "GETSTRANGERS");
                Assert.Equal(new[] { "Carol", "Dave" }, m_Ui.Find<UIPlayersListItem>().Select(i => i.Player.Nick).ToArray());

                // A number looks a player up by ID, anything else by nick (escaped).
                ArrayList found = null;
                // An all-digit query is sent as a user id (-u), with the limit of 20 added. The 7
                // is the query id handed back to the callback.
                UIFriendsSearch.Find("3005", 7, true, (_Items, _QueryID, _Reset) => found = _Items);
                Assert.Equal("FINDUSERS -u3005 -l20", server.Next(out x));
                server.Answer(x, "FINDUSERS");
                Assert.Equal("Erin", ((PlayerInfo)found[0]).Nick);

                // Any other text, here one with a space, goes as an escaped nick query (-q).
                UIFriendsSearch.Find("bo b", 8, true, (_Items, _QueryID, _Reset) => found = _Items);
                Assert.Equal("FINDUSERS -q" + WWW.EscapeURL("bo b") + " -l20", server.Next(out x));
                // An error reply still calls back, with an empty list rather than null, as the
                // next assertion requires.
                server.Error(x, "no such player");
                Assert.Empty(found);
            }
        }

        [Fact]
        public void FriendsPageFollowsTheRefreshedBuddyListAndShowsTheFirstFriend()
        {
            // The Friends page shows FriendManager's list, refreshed from GETBUDDYLIST.
            using (FakeGameServer server = new FakeGameServer())
            {
                // The refresh also drops messages of removed friends from the event manager.
                // It is destroyed after, else it takes the server events of later tests.
                GameObject events = TestHost.NewEventManager();
                // The page follows FriendManager's list instead of asking the server itself, so
                // the refresh is started directly.
                UIFriends.Create(m_Ui.Root, "friends", new Rect(0f, 0f, 1200f, 600f), UIFriends.PageType.Friends, null, null, false);
                FriendManager.instance.RefreshFriends(false);
                string x;
                Assert.Equal("GETBUDDYLIST", server.Next(out x));
                server.Answer(x, "GETBUDDYLIST");
                GameObject.DestroyImmediate(events);
                Assert.Equal(new[] { "Bob" }, m_Ui.Find<UIPlayersListItem>().Select(i => i.Player.Nick).ToArray());
                // The compact profile beside the list shows the first friend of the list.
                Assert.Equal("Bob", m_Ui.Find<UIPlayerProfileCompact>().Single().Player.Nick);
            }
        }

        [Fact]
        public void PlayersListShowsOnlyTheAnswerToTheLatestQuery()
        {
            List<UIObjectsList.ResponseDelegate> pending = new List<UIObjectsList.ResponseDelegate>();
            List<int> ids = new List<int>();
            // The query delegate does not answer. It records each query id and response callback
            // so the test can answer in any order.
            UIPlayersList list = UIPlayersList.Create(m_Ui.Root, "list", new Rect(0f, 0f, 400f, 600f),
                (_Query, _QueryID, _Reset, _Response) => { ids.Add(_QueryID); pending.Add(_Response); },
                (_Group, _Style, _Item, _Index) => UIPlayersListItem.Create(_Group, "player", new Rect(0f, 0f, 400f, 75f), (PlayerInfo)_Item, _Style, PlayerInfo.PropertyFlag.Nick),
                null, "table_cell_dark_lite", "empty");
            list.Search("a", true);
            list.Search("b", true);
            // The second query is answered first and the first one after it. The late answer
            // carries an older query id and is dropped, so only B is listed.
            pending[1](new ArrayList { new PlayerInfo { ID = 2, Nick = "B" } }, ids[1], true);
            pending[0](new ArrayList { new PlayerInfo { ID = 1, Nick = "A" } }, ids[0], true);
            Assert.Equal(new[] { "B" }, m_Ui.Find<UIPlayersListItem>().Select(i => i.Player.Nick).ToArray());
            // LastQuery is the text of the latest search, not of the latest answer.
            Assert.Equal("b", list.LastQuery);
        }

        [Fact]
        public void MessagesPageFetchesThreadsCountsUnreadAndRemovesThread()
        {
            // The Messages page of the signals screen asks for the threads; the newest one is
            // shown, so its messages are read.
            using (FakeGameServer server = new FakeGameServer())
            {
                // Created on the Messages page, the screen sends GETMESSAGETHREADS straight away.
                UISignals.Create(m_Ui.Root, "signals", new Rect(0f, 0f, 1200f, 600f), UISignals.PageType.Messages, null, null, UITabbedWindow.ViewMode.Window, false);
                string x;
                Assert.Equal("GETMESSAGETHREADS", server.Next(out x));
                server.Answer(x, "GETMESSAGETHREADS");
                Assert.Equal(new[] { "Bob" }, m_Ui.Find<UIPlayersListItem>().Select(i => i.Player.Nick).ToArray());
                // The newest thread is opened on arrival, so its messages count as read and none
                // remain unread.
                Assert.Equal(0, UIMessages.UnreadCount);
                Assert.Contains(m_Ui.Find<UIText>(), t => t.Text == "Hi there");

                UIButton remove = m_Ui.Find<UIButton>().First(b => b.name == "button_remove");
                // Action runs the button's handler as a click does.
                remove.Action();
                // Removing sends the thread id taken from the prepared reply, then fetches the
                // threads again.
                Assert.Equal("REMOVEMESSAGETHREAD -t700", server.Next(out x));
                Assert.Equal("GETMESSAGETHREADS", server.Next(out x));
            }
        }

        [Fact]
        public void ResetPasswordRefusesABadAddressAndPostsAGoodOneToTheSupportHost()
        {
            // The forgotten-password dialog's content.
            bool closed = false;
            UIDialogResetPassword content = UITools.CreateObject<UIDialogResetPassword>(m_Ui.Root, "reset");
            content.Create(new Rect(0f, 0f, 600f, 300f), () => closed = true);
            UITextField email = content.GetComponentInChildren<UITextField>();
            UIButton send = content.GetComponentsInChildren<UIButton>(true).Single(b => b.name == "button_send");
            UIText error = content.GetComponentsInChildren<UIText>(true).Single(t => t.name == "error");

            // A malformed address is refused locally: the error text is set and nothing is posted,
            // since no host runs yet.
            email.Text = "no-address";
            send.Action();
            Assert.Equal(Language.Get("RESET_PASSWORD_BAD_EMAIL"), error.Text);

            // With the third argument every answer fails, so the dialog must show the failure text
            // and stay open.
            using (WebHost host = new WebHost("http://127.0.0.1:8080/support/", _Path => string.Empty, 500))
            {
                // The spaces around the address are trimmed before posting, as the body check
                // below shows.
                email.Text = " player@example.com ";
                send.Action();
                // This waits until the request has ended and an error text was written.
                TestHost.RunUntil(() => error.Text.Length > 0, 300);
                Assert.Equal(new Uri(UIDialogResetPassword.ResetUrl).AbsolutePath, host.Requests[0]);
                Assert.Contains("email=" + WWW.EscapeURL("player@example.com"), host.Bodies[0]);
            }
            Assert.Equal(Language.Get("RESET_PASSWORD_FAILED"), error.Text);
            // The dialog's close callback never ran.
            Assert.False(closed);
        }

        [Fact]
        public void LobbyFriendStripPutsOnlineFriendsFirstThenFriendsThenNewStrangers()
        {
            // The lobby's friend strip.
            PlayerInfo online = new PlayerInfo { ID = 1, Online = true };
            PlayerInfo offline = new PlayerInfo { ID = 2 };
            PlayerInfo online2 = new PlayerInfo { ID = 3, Online = true };
            PlayerInfo stranger = new PlayerInfo { ID = 4 };
            PlayerInfo strangerFriend = new PlayerInfo { ID = 2 };
            // Online friends come first in list order (IDs 1 and 3), then the offline friend (2),
            // then strangers. The stranger with ID 2 is already a friend, so only ID 4 is added,
            // giving 1, 3, 2, 4.
            var cells = UIMenuFriendList.Fill(new List<PlayerInfo> { offline, online, online2 }, new[] { strangerFriend, stranger });
            Assert.Equal(new ulong[] { 1, 3, 2, 4 }, cells.Select(c => c.Value.ID).ToArray());
            Assert.Equal(new[] { UIMenuFriendList.CellKind.OnlineFriend, UIMenuFriendList.CellKind.OnlineFriend, UIMenuFriendList.CellKind.Friend, UIMenuFriendList.CellKind.Stranger },
                cells.Select(c => c.Key).ToArray());
            // The third argument caps the cells; with 2, only the two online friends remain.
            Assert.Equal(2, UIMenuFriendList.Fill(new List<PlayerInfo> { offline, online, online2 }, new[] { stranger }, 2).Count);
        }

        [Fact]
        public void OnlineCounterAsksOncePerPeriodAndShowsTheCount()
        {
            using (FakeGameServer server = new FakeGameServer())
            {
                UIOnlineCounter counter = UIOnlineCounter.Create(m_Ui.Root, "online", new Rect(0f, 0f, 200f, 40f));
                // Two frames let the counter send its first request.
                TestHost.RunUntil(() => false, 2);
                string x;
                Assert.Equal("GETONLINECOUNT", server.Next(out x));
                server.Answer(x, "GETONLINECOUNT");
                // The count is read from the prepared reply.
                Assert.Equal(1234, counter.Count);

                // No second request before the period is over; one right after it.
                GameClient.instance.Send(new Network.Packet("MARK", () => { }, (Action<string>)(_E => { })));
                Assert.StartsWith("MARK", server.Next(out x));
                // A frame longer than UPDATE_PERIOD makes the counter ask again.
                PlayerLoop.Frame(UIOnlineCounter.UPDATE_PERIOD + 1f);
                Assert.Equal("GETONLINECOUNT", server.Next(out x));
            }
        }

        [Fact]
        public void ProfileSectionsFetchAchievementsAndGiftsOfThePlayer()
        {
            // A profile card's sections ask for what the player info lacks.
            using (FakeGameServer server = new FakeGameServer())
            {
                PlayerInfo bob = new PlayerInfo { ID = 2002, Nick = "Bob" };
                // The player info has no achievements yet, so the section asks for them by player
                // id and fills the info from the reply.
                UIPlayerAchievement.Create(m_Ui.Root, "achievements", new Rect(0f, 0f, 400f, 0f), bob, 62f);
                string x;
                Assert.Equal("GETACHIEVEMENTS -p2002", server.Next(out x));
                server.Answer(x, "GETACHIEVEMENTS");
                Assert.Equal("First win", bob.Achievements.Single().Name);

                UIPlayerProperty.Create(m_Ui.Root, "property", new Rect(0f, 0f, 400f, 0f), bob, null, UIPlayerProperty.Flag.Online, 62f, null);
                // The gifts section asks for the first page: offset 0 and PAGE_SIZE items.
                Assert.Equal("GETGIFTS -u2002 -n0 -c" + UIPlayerProperty.PAGE_SIZE, server.Next(out x));
                server.Answer(x, "GETGIFTS");
                // The reply sets both the total count and the list of gift types.
                Assert.Equal(1, bob.PropertiesQty);
                Assert.Equal("rose", bob.Properties.Single().TypeID);
            }
        }

        [Fact]
        public void OwnStatusIsSavedAndFailedSaveRestoresTheOldText()
        {
            // The player's own status line is editable and saved with SETSTATUS.
            Account.instance.Info.Status = "old";
            using (FakeGameServer server = new FakeGameServer())
            {
                // The account's own info with the editable flag gives a text field that starts
                // with the stored status.
                UIPlayerStatus status = UIPlayerStatus.Create(m_Ui.Root, "status", new Rect(0f, 0f, 600f, 44f), Account.instance.Info, 100f, true);
                UITextField field = status.GetComponentInChildren<UITextField>();
                Assert.Equal("old", field.Text);
                field.Text = "at the table";
                status.Save(field.Text);
                string x;
                Assert.Equal("SETSTATUS -s" + WWW.EscapeURL("at the table"), server.Next(out x));
                server.Answer(x, "SETSTATUS");
                // The account's status changes only after the server's OK.
                Assert.Equal("at the table", Account.instance.Info.Status);

                field.Text = "rejected";
                status.Save(field.Text);
                server.Next(out x);
                // On an error, the field goes back to the last saved text and the account keeps
                // it.
                server.Error(x, "bad status");
                Assert.Equal("at the table", field.Text);
                Assert.Equal("at the table", Account.instance.Info.Status);
            }

            // Another player's status is only shown.
            UIPlayerStatus other = UIPlayerStatus.Create(m_Ui.Root, "other", new Rect(0f, 0f, 600f, 44f), new PlayerInfo { ID = 7, Status = "hi" }, 100f, true);
            // For an info that is not the account's, no text field is made, even with the editable
            // flag set.
            Assert.Null(other.GetComponentInChildren<UITextField>());
            Assert.Equal("hi", other.Text);
        }

        [Fact]
        public void MultiviewGridLocksThroughItsLockButtonAndFlashesALockedCell()
        {
            // The multiview manager builds its cells and the lock; the lock tells only real
            // changes.
            bool created;
            MultiviewManager manager = TestHost.OpenMultiviewManager(out created);
            List<bool> changes = new List<bool>();
            Action<bool> handler = changes.Add;
            // The handler collects every value the lock event raises.
            manager.OnMultiviewLockedChanged += handler;
            try
            {
                Assert.False(manager.Locked);
                // The lock button starts hidden and the grid unlocked.
                Assert.False(manager.LockButton.Visible);
                manager.LockButton.ScreenLocked = true;
                // Setting the same value twice raises one change only, so the list ends as true
                // then false.
                manager.LockButton.ScreenLocked = true;
                Assert.True(manager.Locked);
                // ResetLockButton unlocks and raises the false change.
                manager.ResetLockButton();
                Assert.False(manager.Locked);
                Assert.Equal(new[] { true, false }, changes.ToArray());

                UIMultiviewBucket cell = manager.GetComponentsInChildren<UIMultiviewBucket>(true).First();
                // Spell shows the cell's "spell" image.
                cell.Spell();
                UIImage flash = cell.GetComponentsInChildren<UIImage>(true).Single(i => i.name == "spell");
                Assert.True(flash.gameObject.activeSelf);
                PlayerLoop.Frame(UIMultiviewBucket.SPELL_TIME + 0.1f);
                // The image is hidden again after a frame longer than SPELL_TIME and one more
                // short frame.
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
            // Picking social friends to invite.
            List<SocialFriend> friends = new List<SocialFriend> { new SocialFriend("A", "a"), new SocialFriend("B", "b", true), new SocialFriend("C", "c"), new SocialFriend("D", "d") };
            List<SocialFriend> invited = null;
            // The third SocialFriend argument marks a friend who already plays, and such friends
            // get no toggle, so four friends give three toggles. The last argument, 2, is the pick
            // limit.
            UIFriendListInvite picker = UIFriendListInvite.Create(m_Ui.Root, "invite", new Rect(0f, 0f, 600f, 500f), friends, _Picked => invited = _Picked, 2);
            Assert.Equal(3, picker.GetComponentsInChildren<UIToggle>(true).Length);
            picker.PickAll();
            // PickAll stops at the limit, taking the first eligible friends: A and C, skipping B.
            Assert.Equal(new[] { "A", "C" }, picker.Picked.Select(f => f.Name).ToArray());
            picker.Pick(friends[0], false);
            // Unpicking A frees a place, so D can be picked, and the invite button hands C and D
            // to the callback.
            picker.Pick(friends[3], true);
            picker.GetComponentsInChildren<UIButton>(true).First(b => b.name == "button_invite").Action();
            Assert.Equal(new[] { "C", "D" }, invited.Select(f => f.Name).ToArray());
        }

        /// <summary>
        /// Finds the named button also on inactive objects; First throws if the dialog has none.
        /// </summary>
        private static UIButton InDialog(UIDialogModal _Dialog, string _Name) => _Dialog.GetComponentsInChildren<UIButton>(true).First(b => b.name == _Name);

        /// <summary>
        /// The dialog manager the program makes at start (null if one is there already), with the
        /// skin loaded.
        /// </summary>
        private GameObject OpenDialogManager()
        {
            // The render is initialized on every call, so the skin is loaded even when a manager
            // already exists.
            m_Ui.RenderObject.GetComponent<UIRender>().Init();
            // A null return tells CloseDialogs not to destroy a manager this test did not make.
            if (DialogManager.instance != null)
                return null;
            GameObject manager = new GameObject("DialogManager");
            manager.AddComponent<DialogManager>();
            return manager;
        }

        /// <summary>Removes the dialogs a test left open and the dialog manager it made.</summary>
        private static void CloseDialogs(GameObject _Manager)
        {
            // Every open modal dialog is removed, then the static processing overlay instance is
            // destroyed.
            foreach (UIDialogModal dialog in UnityEngine.Object.FindObjectsOfType<UIDialogModal>())
                dialog.Remove(true);
            UIProcessing.DestroyInstance();
            // One frame lets the removals finish before the manager goes.
            PlayerLoop.Frame(0.02f);
            if (_Manager != null)
                GameObject.DestroyImmediate(_Manager);
        }

        [Fact]
        public void BuddyDialogsAddAFriendWithConfirmationAndRemoveOneThenRefreshTheList()
        {
            // The profile's add and remove friend dialogs.
            PlayerInfo bob = new PlayerInfo { ID = 2002, Nick = "Bob" };
            GameObject dialogs = OpenDialogManager();
            try
            {
                using (FakeGameServer server = new FakeGameServer())
                {
                    UIDialogModal add = UIDialogBuddyAdd.Instantiate(bob);
                    // The confirmation shows the language text formatted with the player's nick.
                    Assert.True(TestHost.Shows(Utility.StringFormat(Language.Get("FRIENDS_DIALOG_ADD_TEXT"), "Bob")));
                    // The dialog's "button" confirms and sends the add.
                    InDialog(add, "button").Action();
                    string x;
                    Assert.Equal("ADDBUDDY -u2002", server.Next(out x));
                    // The OK reply carries a CODE element whose value picks the text shown, here
                    // PACKET_CODE_ADD_BUDDY_1.
                    server.Reply(x, "OK", "<CODE VALUE=\"1\"/>");
                    Assert.True(TestHost.Shows(Language.Get("PACKET_CODE_ADD_BUDDY_1")));

                    // The refresh after a removal drops the removed friends' messages from the
                    // event manager.
                    GameObject events = TestHost.NewEventManager();
                    // Confirming the remove dialog sends the removal.
                    InDialog(UIDialogBuddyRemove.Instantiate(bob), "button").Action();
                    Assert.Equal("REMOVEBUDDY -p2002", server.Next(out x));
                    server.Reply(x, "OK");
                    // A successful removal is followed by a buddy-list refresh, answered here with
                    // an empty list.
                    Assert.Equal("GETBUDDYLIST", server.Next(out x));
                    server.Reply(x, "OK", "<BLST/>");
                    GameObject.DestroyImmediate(events);
                }
            }
            finally
            {
                CloseDialogs(dialogs);
            }
        }

        [Fact]
        public void SendChipsTransfersWithinTheDailyLimitAndRefusesWhenItIsSpent()
        {
            // The send-chips dialog asks for the limit, then transfers the slider's amount.
            Account.instance.Info.RealAmount = Account.instance.Info.Amount = 50000;
            PlayerInfo bob = new PlayerInfo { ID = 2002, Nick = "Bob" };
            GameObject dialogs = OpenDialogManager();
            try
            {
                using (FakeGameServer server = new FakeGameServer())
                {
                    UIDialogChipsSend.Instantiate(bob);
                    string x;
                    Assert.Equal("GETTRANSFERLIMIT", server.Next(out x));
                    // The limit reply caps the transfer at 20000.
                    server.Reply(x, "OK", "<LIMIT VALUE=\"20000\"/>");
                    UIChips chips = UnityEngine.Object.FindObjectsOfType<UIChips>().Single();
                    chips.GetComponentsInChildren<UIButton>(true).First(b => b.name == "button_confirm").Action();
                    string transfer = server.Next(out x);
                    Assert.StartsWith("TRANSFER -u2002 -m", transfer);
                    // The amount follows the -m flag. It is read back instead of fixed because it
                    // comes from the slider's position.
                    long amount = long.Parse(transfer.Substring("TRANSFER -u2002 -m".Length));
                    Assert.InRange(amount, 1000L, 20000L);
                    server.Reply(x, "OK");
                    // After the OK, the receiver's info shows the transferred amount as
                    // RealAmount.
                    Assert.Equal(amount, bob.RealAmount);

                    UIDialogChipsSend.Instantiate(bob);
                    server.Next(out x);
                    // With a limit of 0 nothing can be sent, and the dialog shows the daily-limit
                    // error.
                    server.Reply(x, "OK", "<LIMIT VALUE=\"0\"/>");
                    Assert.True(TestHost.Shows(Language.Get("ERROR_EXCEEDED_DAILY_SENDING_LIMIT")));
                }
            }
            finally
            {
                CloseDialogs(dialogs);
            }
        }

        [Fact]
        public void ComplaintPostsTheReportToTheSupportHostAndClosesTheDialog()
        {
            // Reporting a player's status.
            PlayerInfo bob = new PlayerInfo { ID = 2002, Nick = "Bob", Status = "rude" };
            GameObject dialogs = OpenDialogManager();
            try
            {
                using (WebHost host = new WebHost("http://127.0.0.1:8080/support/", _Path => "ok"))
                using (FakeGameServer server = new FakeGameServer())
                {
                    UIDialogComplain.Instantiate(bob);
                    // The dialog is picked by its object name among all open modal dialogs.
                    UIDialogModal dialog = UnityEngine.Object.FindObjectsOfType<UIDialogModal>().Single(d => d.name == "DialogComplain");
                    // The second of the dialog's complain buttons posts the status report.
                    dialog.GetComponentsInChildren<UIButton>(true).Where(b => b.name == "complain_button").ElementAt(1).Action();
                    // The processing overlay shows while the post runs and is gone when it ends.
                    Assert.False(UIProcessing.instance.IsNULL());
                    TestHost.RunUntil(() => UIProcessing.instance.IsNULL());
                    Assert.Equal("/support/client/report/status", host.Requests.Single());
                    // The form body carries the reported player's id and status text.
                    Assert.Contains("disturber_id=2002", host.Bodies[0]);
                    Assert.Contains("disturber_status=rude", host.Bodies[0]);
                    TestHost.RunUntil(() => !dialog.IsNotNULL(), 50);
                    // The dialog may be destroyed or only deactivated; either counts as closed.
                    Assert.False(dialog.IsNotNULL() && dialog.gameObject.activeInHierarchy);
                    // ComplaintManager records the complaint by player id and kind.
                    Assert.True(ComplaintManager.instance.HasComplaint(2002, ComplaintManager.ComplaintType.Status));
                }
            }
            finally
            {
                // ComplaintManager is uninitialized in finally, so this runs even when an
                // assertion fails.
                ComplaintManager.instance.Uninitialize();
                CloseDialogs(dialogs);
            }
        }

        [Fact]
        public void EventInboxFetchesTheUsersEventsFilesThemByKindAndShowsOne()
        {
            // The event manager asks for the user's events; a chips transaction goes to the
            // chips history and is shown as a modal notification.
            Type type = TestHost.EventManagerType;
            // The event manager's type is known only as a Type, so its members are reached through
            // reflection.
            GameObject events = TestHost.NewEventManager();
            Component manager = events.GetComponent(type);
            GameObject dialogs = OpenDialogManager();
            try
            {
                using (FakeGameServer server = new FakeGameServer())
                {
                    PlayerLoop.Frame(0.02f);
                    // Initialize(false) makes the manager ask for the user's events. AnswerNext
                    // answers the next command with its prepared reply and returns the command.
                    type.GetMethod("Initialize").Invoke(manager, new object[] { false });
                    Assert.Equal("GETUSEREVENTS", server.AnswerNext());
                    // History maps each ServerEventType to a group whose List holds the received
                    // events; the chips transaction is filed under Chips.
                    object chips = ((IDictionary)type.GetProperty("History").GetValue(manager))[ServerEventType.Chips];
                    IList list = (IList)chips.GetType().GetProperty("List").GetValue(chips);
                    Assert.Equal(501UL, ((ServerEventArgs)list[0]).ID);
                    // The notification shows the earned-chips text in upper case.
                    Assert.True(TestHost.RunUntil(() => TestHost.Shows(Language.Get("NOTIFICATION_EARNED_CHIPS").ToUpperInvariant()), 100));
                }
            }
            finally
            {
                GameObject.DestroyImmediate(events);
                CloseDialogs(dialogs);
            }
        }

        [Fact]
        public void SocialLoginRewardDialogShowsTheServersBonus()
        {
            // The dialog asks for the social-login bonus and shows its amount.
            GameObject dialogs = OpenDialogManager();
            try
            {
                using (FakeGameServer server = new FakeGameServer())
                {
                    UIDialogSocialLoginReward.Instantiate();
                    string x;
                    Assert.Equal("SEEFACEBOOKREGBONUS", server.Next(out x));
                    // The bonus element's value is the amount shown in the dialog's flag text.
                    server.Reply(x, "OK", "<FB_REG_BONUS VALUE=\"25000\"/>");
                    UIText flag = UnityEngine.Object.FindObjectsOfType<UIText>().Single(t => t.name == "flag_text");
                    // Comparing with ToDisplayCurrencyString keeps the check independent of the
                    // currency format.
                    Assert.Contains(Utility.ToDisplayCurrencyString(25000), flag.Text);
                }
            }
            finally
            {
                CloseDialogs(dialogs);
            }
        }

        [Fact]
        public void MainMenuOpensInTheTopLeftViewWithTheProfileAndTheFriendStrip()
        {
            // The main menu (SD layout) in the top left view; a second call reuses it.
            TestHost.NewSingletons();
            bool created;
            MultiviewManager manager = TestHost.OpenMultiviewManager(out created);
            GameObject dialogs = OpenDialogManager();
            try
            {
                using (FakeGameServer server = new FakeGameServer())
                {
                    MenuMain.Instantiate();
                    // The friend strip fills its free cells with strangers.
                    Assert.Equal("GETSTRANGERS", server.Next("GETSTRANGERS", out string x));
                    server.Answer(x, "GETSTRANGERS");
                    MenuMainSD menu = Assert.IsType<MenuMainSD>(manager.GetViewInSlot(MultiviewSlot.TopLeft));
                    Assert.Equal(Account.instance.Info, menu.GetComponentsInChildren<UIPlayerProfileCompact>(true).Single().Player);
                    UIMenuFriendList strip = menu.GetComponentsInChildren<UIMenuFriendList>(true).Single();
                    ulong[] shown = strip.GetComponentsInChildren<UIPlayerAvatar>(true).Select(a => a.Player.ID).ToArray();
                    // The strangers from the prepared reply appear as avatars in the strip.
                    Assert.Contains(3003UL, shown);
                    Assert.Contains(3004UL, shown);
                    MenuMain.Instantiate();
                    // A second call reuses the open menu in the same slot.
                    Assert.Same(menu, manager.GetViewInSlot(MultiviewSlot.TopLeft));
                }
            }
            finally
            {
                MenuMain.DestroyInstance();
                CloseDialogs(dialogs);
                if (created)
                    GameObject.DestroyImmediate(manager.gameObject);
            }
        }

        [Fact]
        public void FriendsTabAsksWhereTheFriendsSitAndShowsThoseTables()
        {
            // The table lobby's Friends tab looks up the friends' tables (SEARCHUSER -f1).
            bool created;
            MultiviewManager manager = TestHost.OpenMultiviewManager(out created);
            GameObject events = TestHost.NewEventManager();
            try
            {
                using (FakeGameServer server = new FakeGameServer())
                {
                    // Friends are loaded first so the Friends tab has someone whose tables it can
                    // look up.
                    FriendManager.instance.RefreshFriends(false);
                    server.Next("GETBUDDYLIST", out string x);
                    server.Answer(x, "GETBUDDYLIST");
                    MenuLobby.Instantiate();
                    TestHost.RunUntil(() => false, 40);
                    MultiviewSlot slot = Account.instance.EnableMultiview ? MultiviewSlot.BottomLeft : MultiviewSlot.TopLeft;
                    MenuLobby lobby = Assert.IsType<MenuLobby>(manager.GetViewInSlot(slot));
                    server.Next("BLACKJACK_SHOWTABLES", out x);
                    // An empty DESKS reply leaves the lobby without tables before the tab switch.
                    server.Reply(x, "OK", "<DESKS/>");

                    lobby.GetComponentsInChildren<UIButton>(true).First(b => b.name == "tab_friends").Action();
                    // These frames let the tab switch send its search.
                    TestHost.RunUntil(() => false, 40);
                    Assert.Equal("SEARCHUSER -f1", server.Next("SEARCHUSER", out x));
                    server.Answer(x, "SEARCHUSER");
                    Assert.True(lobby.LobbyController.ShowFriends);
                    // The prepared SEARCHUSER reply gives one table, shown as one grid row.
                    Assert.Single(lobby.GetComponentsInChildren<UICommonTableGridRow>(true));

                    // The buddy list is refreshed again and answered with an empty list before
                    // cleanup.
                    FriendManager.instance.RefreshFriends(false);
                    server.Next("GETBUDDYLIST", out x);
                    server.Reply(x, "OK", "<BLST/>");
                }
            }
            finally
            {
                GameObject.DestroyImmediate(events);
                MenuLobby.DestroyInstance();
                if (created)
                    GameObject.DestroyImmediate(manager.gameObject);
            }
        }

        [Fact]
        public void IncomingMessagePopsUpOneBubbleWithTheSendersText()
        {
            // An unread message from another player pops up a bubble; a newer one replaces it,
            // the player's own message shows none.
            GameObject dialogs = OpenDialogManager();
            try
            {
                Message hello = new Message { ID = 1, PlayerID = 2002, Text = "Hello", Date = DateTime.Now };
                // The first message from another player creates the bubble, kept in
                // UIMessage.instance.
                UIMessage.ReceiveMessage(Account.instance.DialogHolder, "message", new Vector2(600f, 80f), UIMessage.Side.Top, new MessageReceiveEventArgs(false, 41, hello));
                UIMessage first = UIMessage.instance;
                Assert.Contains(first.GetComponentsInChildren<UIText>(true), t => t.name == "text" && t.Text.Contains("Hello"));

                Message again = new Message { ID = 2, PlayerID = 2002, Text = "Still there?", Date = DateTime.Now };
                UIMessage.ReceiveMessage(Account.instance.DialogHolder, "message", new Vector2(600f, 80f), UIMessage.Side.Top, new MessageReceiveEventArgs(false, 42, again));
                // A newer message replaces the bubble, and one frame lets the old one be
                // destroyed.
                PlayerLoop.Frame(0.02f);
                Assert.False(first.IsNotNULL());
                Assert.Contains(UIMessage.instance.GetComponentsInChildren<UIText>(true), t => t.name == "text" && t.Text.Contains("Still there?"));

                UIMessage shown = UIMessage.instance;
                Message own = new Message { ID = 3, PlayerID = Account.instance.ID, Text = "Mine", Date = DateTime.Now };
                // A message whose PlayerID is the account's own creates no bubble, so the instance
                // stays the same.
                UIMessage.ReceiveMessage(Account.instance.DialogHolder, "message", new Vector2(600f, 80f), UIMessage.Side.Top, new MessageReceiveEventArgs(false, 43, own));
                Assert.Same(shown, UIMessage.instance);
            }
            finally
            {
                // Any bubble still open is removed before the dialogs close.
                if (UIMessage.instance.IsNotNULL())
                    UIMessage.instance.Remove();
                CloseDialogs(dialogs);
            }
        }

        [Fact]
        public void BalanceReachingAHigherTableCategoryAnnouncesItOnce()
        {
            // A balance update that opens a category above the highest played one raises a
            // notification and records the category, so the same unlock is not told twice.
            Func<int, int, BlackjackCategory> category = (_ID, _MaxBuyin) => new BlackjackCategory(System.Xml.Linq.XElement.Parse(string.Format(
                "<CATEGORY ID=\"{0}\"><CHIPS><CHIP AMOUNT=\"10\"/></CHIPS><BUYIN MIN=\"10\" MAX=\"{1}\"/><BETS MIN=\"10\" TOTAL=\"500\"/></CATEGORY>", _ID, _MaxBuyin)));
            // The account's categories and highest played category are saved here and put back in
            // finally, since the test replaces both.
            Hashtable categories = Account.instance.BlackjackCategories;
            int played = Account.instance.GetMaxPlayedDeskCategoryID(GameID.BLACKJACK);
            // Two categories with buy-in maxima of 100 and 1000 are set, and only category 1
            // counts as played.
            Account.instance.BlackjackCategories = new Hashtable { { 1, category(1, 100) }, { 2, category(2, 1000) } };
            Account.instance.SetMaxPlayedDeskCategoryID(GameID.BLACKJACK, 1);
            bool created;
            MultiviewManager manager = TestHost.OpenMultiviewManager(out created);
            GameObject events = TestHost.NewEventManager();
            GameObject dialogs = OpenDialogManager();
            List<int> unlocked = new List<int>();
            Action<NewTableCategoryAvailableEventArgs> count = _Args => unlocked.Add(_Args.TableCategoryID);
            EventSink.NewTableCategoryAvaialbe += count;
            try
            {
                PlayerLoop.Frame(0.02f);
                // A balance of 1e9 reaches category 2, above the highest played one, so it becomes
                // the highest played and a notification view appears.
                EventSink.InvokeBalanceUpdate(new BalanceUpdateEventsArgs(1e9, 0));
                Assert.Equal(2, Account.instance.GetMaxPlayedDeskCategoryID(GameID.BLACKJACK));
                Assert.True(TestHost.RunUntil(() => UnityEngine.Object.FindObjectsOfType<UINotificationView>().Any(), 100));

                // A larger balance opens nothing above 2, and 2 is already recorded, so the unlock
                // event has fired once in all.
                EventSink.InvokeBalanceUpdate(new BalanceUpdateEventsArgs(2e9, 0));
                Assert.Equal(new[] { 2 }, unlocked);
            }
            finally
            {
                EventSink.NewTableCategoryAvaialbe -= count;
                GameObject.DestroyImmediate(events);
                // Banners left by the unlock are removed before the dialogs close.
                foreach (UINotification banner in UnityEngine.Object.FindObjectsOfType<UINotification>())
                    banner.Remove();
                CloseDialogs(dialogs);
                Account.instance.BlackjackCategories = categories;
                Account.instance.SetMaxPlayedDeskCategoryID(GameID.BLACKJACK, played);
                if (created)
                    GameObject.DestroyImmediate(manager.gameObject);
            }
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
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
        private readonly UiScene m_Ui = new UiScene();
        private readonly PlayerInfo m_Account;

        public LobbyTests()
        {
            m_Account = Account.instance.Info;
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
            // J15 (the main menu's Lobby button, also the "desks" link) and J17: the table lobby,
            // in the bottom left view with multiview on, else in the single view.
            bool created;
            MultiviewManager manager = TestHost.OpenMultiviewManager(out created);
            try
            {
                using (FakeGameServer server = new FakeGameServer())
                {
                    MenuLobby.Instantiate();
                    TestHost.RunUntil(() => false, 40);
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
            using (FakeGameServer server = new FakeGameServer())
            {
                UIFriends.Create(m_Ui.Root, "friends", new Rect(0f, 0f, 1200f, 600f), UIFriends.PageType.Search, null, null, false);
                string x;
                Assert.Equal("GETSTRANGERS", server.Next(out x));
                server.Answer(x, "GETSTRANGERS");
                Assert.Equal(new[] { "Carol", "Dave" }, m_Ui.Find<UIPlayersListItem>().Select(i => i.Player.Nick).ToArray());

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
            using (FakeGameServer server = new FakeGameServer())
            {
                // The refresh also drops messages of removed friends from the event manager.
                // It is destroyed after, else it takes the server events of later tests.
                GameObject events = new GameObject("EventManager");
                events.AddComponent(typeof(FriendManager).Assembly.GetType("EventManager"));
                UIFriends.Create(m_Ui.Root, "friends", new Rect(0f, 0f, 1200f, 600f), UIFriends.PageType.Friends, null, null, false);
                FriendManager.instance.RefreshFriends(false);
                string x;
                Assert.Equal("GETBUDDYLIST", server.Next(out x));
                server.Answer(x, "GETBUDDYLIST");
                GameObject.DestroyImmediate(events);
                Assert.Equal(new[] { "Bob" }, m_Ui.Find<UIPlayersListItem>().Select(i => i.Player.Nick).ToArray());
                Assert.Equal("Bob", m_Ui.Find<UIPlayerProfileCompact>().Single().Player.Nick);
            }
        }

        [Fact]
        public void PlayersListShowsOnlyTheAnswerToTheLatestQuery()
        {
            List<UIObjectsList.ResponseDelegate> pending = new List<UIObjectsList.ResponseDelegate>();
            List<int> ids = new List<int>();
            UIPlayersList list = UIPlayersList.Create(m_Ui.Root, "list", new Rect(0f, 0f, 400f, 600f),
                (_Query, _QueryID, _Reset, _Response) => { ids.Add(_QueryID); pending.Add(_Response); },
                (_Group, _Style, _Item, _Index) => UIPlayersListItem.Create(_Group, "player", new Rect(0f, 0f, 400f, 75f), (PlayerInfo)_Item, _Style, PlayerInfo.PropertyFlag.Nick),
                null, "table_cell_dark_lite", "empty");
            list.Search("a", true);
            list.Search("b", true);
            pending[1](new ArrayList { new PlayerInfo { ID = 2, Nick = "B" } }, ids[1], true);
            pending[0](new ArrayList { new PlayerInfo { ID = 1, Nick = "A" } }, ids[0], true);
            Assert.Equal(new[] { "B" }, m_Ui.Find<UIPlayersListItem>().Select(i => i.Player.Nick).ToArray());
            Assert.Equal("b", list.LastQuery);
        }

        [Fact]
        public void MessagesPageFetchesThreadsCountsUnreadAndRemovesThread()
        {
            // J50: the Messages page of the signals screen asks for the threads; the newest one is
            // shown, so its messages are read.
            using (FakeGameServer server = new FakeGameServer())
            {
                UISignals.Create(m_Ui.Root, "signals", new Rect(0f, 0f, 1200f, 600f), UISignals.PageType.Messages, null, null, UITabbedWindow.ViewMode.Window, false);
                string x;
                Assert.Equal("GETMESSAGETHREADS", server.Next(out x));
                server.Answer(x, "GETMESSAGETHREADS");
                Assert.Equal(new[] { "Bob" }, m_Ui.Find<UIPlayersListItem>().Select(i => i.Player.Nick).ToArray());
                Assert.Equal(0, UIMessages.UnreadCount);
                Assert.Contains(m_Ui.Find<UIText>(), t => t.Text == "Hi there");

                UIButton remove = m_Ui.Find<UIButton>().First(b => b.name == "button_remove");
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
            UIDialogResetPassword content = UITools.CreateObject<UIDialogResetPassword>(m_Ui.Root, "reset");
            content.Create(new Rect(0f, 0f, 600f, 300f), () => closed = true);
            UITextField email = content.GetComponentInChildren<UITextField>();
            UIButton send = content.GetComponentsInChildren<UIButton>(true).Single(b => b.name == "button_send");
            UIText error = content.GetComponentsInChildren<UIText>(true).Single(t => t.name == "error");

            email.Text = "no-address";
            send.Action();
            Assert.Equal(Language.Get("RESET_PASSWORD_BAD_EMAIL"), error.Text);

            using (WebHost host = new WebHost(new Uri(UIDialogResetPassword.ResetUrl).GetLeftPart(UriPartial.Authority) + "/", _Path => string.Empty, 500))
            {
                email.Text = " player@example.com ";
                send.Action();
                TestHost.RunUntil(() => error.Text.Length > 0, 300);
                Assert.Equal(new Uri(UIDialogResetPassword.ResetUrl).AbsolutePath, host.Requests[0]);
                Assert.Contains("email=" + WWW.EscapeURL("player@example.com"), host.Bodies[0]);
            }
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
            using (FakeGameServer server = new FakeGameServer())
            {
                UIOnlineCounter counter = UIOnlineCounter.Create(m_Ui.Root, "online", new Rect(0f, 0f, 200f, 40f));
                TestHost.RunUntil(() => false, 2);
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
            using (FakeGameServer server = new FakeGameServer())
            {
                PlayerInfo bob = new PlayerInfo { ID = 2002, Nick = "Bob" };
                UIPlayerAchievement.Create(m_Ui.Root, "achievements", new Rect(0f, 0f, 400f, 0f), bob, 62f);
                string x;
                Assert.Equal("GETACHIEVEMENTS -p2002", server.Next(out x));
                server.Answer(x, "GETACHIEVEMENTS");
                Assert.Equal("First win", bob.Achievements.Single().Name);

                UIPlayerProperty.Create(m_Ui.Root, "property", new Rect(0f, 0f, 400f, 0f), bob, null, UIPlayerProperty.Flag.Online, 62f, null);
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
            using (FakeGameServer server = new FakeGameServer())
            {
                UIPlayerStatus status = UIPlayerStatus.Create(m_Ui.Root, "status", new Rect(0f, 0f, 600f, 44f), Account.instance.Info, 100f, true);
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
            UIPlayerStatus other = UIPlayerStatus.Create(m_Ui.Root, "other", new Rect(0f, 0f, 600f, 44f), new PlayerInfo { ID = 7, Status = "hi" }, 100f, true);
            Assert.Null(other.GetComponentInChildren<UITextField>());
            Assert.Equal("hi", other.Text);
        }

        [Fact]
        public void MultiviewGridLocksThroughItsLockButtonAndFlashesALockedCell()
        {
            // J20: the multiview manager builds its cells and the lock; the lock tells only real
            // changes.
            bool created;
            MultiviewManager manager = TestHost.OpenMultiviewManager(out created);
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
            UIFriendListInvite picker = UIFriendListInvite.Create(m_Ui.Root, "invite", new Rect(0f, 0f, 600f, 500f), friends, _Picked => invited = _Picked, 2);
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

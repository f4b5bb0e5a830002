using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Network;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Blackjack tables: the desk events as NetUtils.ProcessDesk hands them to BlackjackNetUtils
    /// and EventBuffer to the table, the rules they rest on (hand states, scores, bet
    /// limits, chip splitting), and the join / observe / play-now / leave commands that
    /// TableManager sends.
    /// </summary>
    public class TablesTests
    {
        private const ulong DESK = 55;

        internal static string Desk(string _Event, int _Gid = 2)
        {
            return string.Format("<R><R DESKID=\"{0}\" GID=\"{1}\"/><P>{2}</P></R>", DESK, _Gid, _Event);
        }

        /// <summary>
        /// Runs desk notifications the way GameClient does (ProcessDesk, then the returned work)
        /// and plays the table's queue as the table does, one event per Update.
        /// </summary>
        private static List<GameEventArgs> Play(params string[] _Events)
        {
            List<GameEventArgs> played = new List<GameEventArgs>();
            Action<BlackjackEventArgs> onTable = e => played.Add(e);
            Action<BlackjackPlayerBetEventArgs> onBet = e => played.Add(e);
            EventBuffer.BeginListenTable(DESK);
            BlackjackEventArgs.Received += onTable;
            EventSink.BlackjackPlayerBet += onBet;
            try
            {
                foreach (string ev in _Events)
                    NetUtils.ProcessDesk(0, XDocument.Parse(Desk(ev)))();
                while (EventBuffer.Update(DESK))
                {
                }
            }
            finally
            {
                BlackjackEventArgs.Received -= onTable;
                EventSink.BlackjackPlayerBet -= onBet;
                EventBuffer.FinishListenTable(DESK);
            }
            return played;
        }

        [Fact]
        public void DeskEventsReachTheTableInOrder()
        {
            List<GameEventArgs> played = Play(
                "<EVENT TYPE=\"round\" ROUND=\"BETS\" DEAL=\"7\" COUNTDOWN=\"15\" TIMEOUT=\"20\"/>",
                "<EVENT TYPE=\"ACTIONS\" PLACE=\"0\" HAND=\"1\" DEAL=\"7\" ACTIONS=\"Hit, Stand,Double\" COUNTDOWN=\"9\" TIMEOUT=\"20\"/>",
                "<EVENT TYPE=\"BET\" PLACE=\"2\" HAND=\"1\" DEAL=\"7\" AMOUNT=\"50\" D_AMOUNT=\"450\" CONFIRMED=\"1\"/>",
                "<EVENT TYPE=\"CARD\" PLACE=\"3\" HAND=\"1\" DEAL=\"7\"/>",
                "<EVENT TYPE=\"CARD\" PLACE=\"0\" HAND=\"1\" DEAL=\"7\" STATE=\"BUSTED\"><CARD SUITE=\"2\" VALUE=\"10\"/></EVENT>",
                "<EVENT TYPE=\"SPLIT\" PLACE=\"1\" HAND=\"1\" HAND1=\"1\" HAND2=\"2\" AMOUNT=\"25\"><CARD SUITE=\"0\" VALUE=\"5\"/><CARD SUITE=\"1\" VALUE=\"14\"/></EVENT>",
                "<EVENT TYPE=\"INSURANCE\" PLACE=\"1\" HAND=\"2\" AMOUNT=\"13\"/>",
                "<EVENT TYPE=\"OPEN\" STATE=\"BLACKJACK\"><CARD SUITE=\"3\" VALUE=\"13\"/></EVENT>",
                "<EVENT TYPE=\"RESULT\" DEAL=\"7\"><HAND PLACE=\"0\" NUMBER=\"1\" RESULT=\"LOSE\" D_AMOUNT=\"950\"/><HAND PLACE=\"1\" NUMBER=\"2\" RESULT=\"WIN\" WIN=\"50\" D_AMOUNT=\"1025\"/></EVENT>",
                "<EVENT TYPE=\"JOIN\"><PLAYER ID=\"2002\" NICK=\"Bob\" D_PLACE=\"2\" D_AMOUNT=\"500\"><HANDS><HAND NUMBER=\"2\" AMOUNT=\"5\"/><HAND NUMBER=\"1\" AMOUNT=\"10\"/></HANDS></PLAYER></EVENT>",
                "<EVENT TYPE=\"LEAVE\" PID=\"2002\" PLACE=\"2\"/>",
                "<EVENT TYPE=\"STATE\"><DESK ID=\"55\" PLACES=\"3\" ROUND=\"INSURANCE\" DEAL=\"8\"><CATEGORY ID=\"1\"><CHIPS><CHIP AMOUNT=\"10\"/></CHIPS><BUYIN MIN=\"100\" MAX=\"1000\"/><BETS MIN=\"10\" TOTAL=\"500\"/></CATEGORY><DEALER><CARD SUITE=\"1\" VALUE=\"14\"/></DEALER></DESK></EVENT>");

            Assert.Equal(12, played.Count);
            Assert.All(played, e => Assert.Equal(DESK, e.TableID));
            BlackjackEventArgs[] e2 = played.OfType<BlackjackEventArgs>().ToArray();

            Assert.Equal(BlackjackEventArgs.Kind.Round, e2[0].Type);
            Assert.Equal(BlackjackTableInfo.RoundType.Bets, e2[0].Round);
            Assert.Equal(7, e2[0].DealID);
            Assert.Equal(15f, e2[0].Countdown);

            Assert.Equal(BlackjackPlayerAction.Hit | BlackjackPlayerAction.Stand | BlackjackPlayerAction.Double, e2[1].Actions);
            Assert.Equal(9f, e2[1].Countdown);

            BlackjackPlayerBetEventArgs bet = (BlackjackPlayerBetEventArgs)played[2];
            Assert.Equal(2, bet.PlaceID);
            Assert.Equal(50, bet.Amount);
            Assert.Equal(450, bet.DAmount);
            Assert.True(bet.Confirmed);

            // The dealer's closed card has no CARD node.
            Assert.Equal(BlackjackBaseDealerAnimator.DEALER_CARD_INDEX, e2[2].Place);
            Assert.Null(e2[2].Card);
            Assert.Equal(new CardInfo(CardSuite.Hearts, CardValue.Ten), e2[3].Card);
            Assert.Equal(BlackjackHandState.BUST, e2[3].State);

            Assert.Equal(new[] { 1, 2 }, new[] { e2[4].Hand1, e2[4].Hand2 });
            Assert.Equal(CardValue.Ace, e2[4].Cards[1].Value);
            Assert.Equal(13, e2[5].Amount);
            Assert.Equal(BlackjackHandState.BJ, e2[6].State);

            Assert.Equal(new[] { BlackjackHandState.LOSE, BlackjackHandState.WIN }, e2[7].Results.Select(r => r.State));
            Assert.Equal(50, e2[7].Results[1].Win);
            Assert.Equal(1025, e2[7].Results[1].DAmount);

            // The joining player's hands come sorted by number.
            Assert.Equal(2, e2[8].Place);
            Assert.Equal(new[] { 1, 2 }, BlackjackHandInfo.GetIds(e2[8].Player.Hands));
            Assert.Equal(2002ul, e2[9].PlayerID);
            Assert.Equal(BlackjackTableInfo.RoundType.Insurance, e2[10].Table.Round);
            Assert.Equal(8, e2[10].Table.DealID);
            Assert.Equal(CardValue.Ace, e2[10].Table.DealerCards[0].Value);
        }

        [Fact]
        public void BalanceEventUpdatesTheAccountBalance()
        {
            BalanceUpdateEventsArgs balance = null;
            BalanceUpdateEventHandler onBalance = e => balance = e;
            EventSink.BalanceUpdate += onBalance;
            try
            {
                Play("<EVENT TYPE=\"BALANCE\" AMOUNT=\"5050\" FREEAMOUNT=\"4000\"/>");
            }
            finally
            {
                EventSink.BalanceUpdate -= onBalance;
            }
            Assert.Equal(5050, balance.Amount);
            Assert.Equal(4000, balance.FreeAmount);
        }

        [Fact]
        public void BadOrForeignDeskEventsAreRejected()
        {
            // Only blackjack desks have events; an unknown kind queues nothing.
            Assert.Null(NetUtils.ProcessDesk(0, XDocument.Parse(Desk("<EVENT TYPE=\"ROUND\" ROUND=\"BETS\"/>", 3))));
            Assert.Null(NetUtils.ProcessDesk(0, XDocument.Parse(Desk("<EVENT TYPE=\"SURPRISE\"/>"))));
            // Malformed events throw before anything is queued.
            Assert.ThrowsAny<Exception>(() => NetUtils.ProcessDesk(0, XDocument.Parse(Desk("<EVENT TYPE=\"SPLIT\" PLACE=\"0\" HAND1=\"1\" HAND2=\"2\"><CARD SUITE=\"0\" VALUE=\"5\"/></EVENT>"))));
            Assert.ThrowsAny<Exception>(() => NetUtils.ProcessDesk(0, XDocument.Parse(Desk("<EVENT TYPE=\"ACTIONS\" PLACE=\"0\" ACTIONS=\"Fold\"/>"))));
            Assert.ThrowsAny<Exception>(() => NetUtils.ProcessDesk(0, XDocument.Parse(Desk("<EVENT TYPE=\"OPEN\"/>"))));
            Assert.Equal(BlackjackTableInfo.RoundType.None, BlackjackNetUtils.ParseRound("LATER"));
        }

        [Theory]
        [InlineData("777", BlackjackHandState.SEVENS)]
        [InlineData("busted", BlackjackHandState.PLAYING)]
        public void HandStateComesFromTheWireName(string _State, BlackjackHandState _Expected)
        {
            BlackjackHandInfo hand = new BlackjackHandInfo(XElement.Parse(
                "<HAND NUMBER=\"2\" AMOUNT=\"40\" STATE=\"" + _State + "\"><CARD SUITE=\"0\" VALUE=\"7\"/></HAND>"));
            Assert.Equal(_Expected, hand.State);
            Assert.Equal(2, hand.Number);
            Assert.Equal(40, hand.Amount);
            // A hand without cards has no state yet.
            Assert.Equal(BlackjackHandState.NONE, new BlackjackHandInfo(XElement.Parse("<HAND STATE=\"" + _State + "\"/>")).State);
        }

        [Theory]
        [InlineData("", 0)]
        [InlineData("7/17", 14, 6)]
        [InlineData("21", 14, 13)]
        [InlineData("13", 14, 6, 6)]
        [InlineData("2/12", 14, 14)]
        public void HandScoreCountsAcesAndPictures(string _Expected, params int[] _Values)
        {
            // 0 stands for the dealer's closed card, which does not count.
            List<CardInfo> cards = _Values.Select(v => v == 0 ? null : new CardInfo(CardSuite.Clubs, (CardValue)v)).ToList();
            Assert.Equal(_Expected, GUIHandStatus.ScoreText(cards, false));
        }

        [Fact]
        public void SoftHandShowsOneTotalOnceHard()
        {
            CardInfo[] cards = { new CardInfo(CardSuite.Clubs, CardValue.Ace), new CardInfo(CardSuite.Spades, CardValue.Six), null };
            Assert.Equal("17", GUIHandStatus.ScoreText(cards, true));
        }

        /// <summary>
        /// A table for the chip rules: its session's desk has the category the login offers.
        /// </summary>
        private static Blackjack TableWithCategory(string _Chips)
        {
            Blackjack table = new GameObject("table").AddComponent<Blackjack>();
            BlackjackTableInfo desk = new BlackjackTableInfo(XElement.Parse(
                "<DESK ID=\"55\"><CATEGORY><CHIPS>" + _Chips + "</CHIPS><BUYIN MIN=\"100\" MAX=\"1000\"/><BETS MIN=\"10\" TOTAL=\"500\"/></CATEGORY></DESK>"));
            // The first step of Init takes the session; the scene's objects come after it.
            table.Init(new Session(desk, true, null), _ => { }).MoveNext();
            return table;
        }

        [Fact]
        public void CategoryGivesBetLimitsAndChipNominals()
        {
            Blackjack table = TableWithCategory("<CHIP AMOUNT=\"100\"/><CHIP AMOUNT=\"0\"/><CHIP AMOUNT=\"10\"/><CHIP AMOUNT=\"25\"/>");
            BlackjackCategory category = ((BlackjackTableInfo)table.Session.Table).Category;
            Assert.Equal(10, category.MinBet);
            Assert.Equal(500, category.Total);
            Assert.Equal(100, table.Session.Table.Buyin.MinBuyin);

            // Nominals ascend from Red; a zero chip is dropped.
            Assert.Equal(new long[] { 10, 25, 100 }, table.ChipCategories());
            Assert.Equal(10, table.GetChipCostByType(ChipType.Red));
            Assert.Equal(100, table.GetChipCostByType(ChipType.Blue));
            Assert.Equal(0, table.GetChipCostByType(ChipType.Purple));
            Assert.Equal(ChipType.Green, table.GetChipTypeByCost(25));
            Assert.Equal(ChipType.none, table.GetChipTypeByCost(30));
        }

        [Fact]
        public void ChipMathSplitsAnAmountIntoTheTableChips()
        {
            Blackjack table = TableWithCategory("<CHIP AMOUNT=\"10\"/><CHIP AMOUNT=\"25\"/><CHIP AMOUNT=\"50\"/><CHIP AMOUNT=\"100\"/><CHIP AMOUNT=\"500\"/>");
            List<ChipType> chips = ChipMath.ChangeChips(table, 685, true);
            Assert.Equal(685, ChipMath.GetChipsAmount(table, chips));
            Assert.DoesNotContain(ChipType.none, chips);
            // Largest chips first: 500 + 100 + 50 + 25 + 10.
            Assert.Equal(new[] { ChipType.Purple, ChipType.Yellow, ChipType.Blue, ChipType.Green, ChipType.Red }, chips);
            // Below the smallest chip one chip is still shown; the chip limit cuts the stack short.
            Assert.Equal(new[] { ChipType.Red }, ChipMath.ChangeChips(table, 3, true));
            Assert.Equal(new[] { ChipType.Green, ChipType.Red }, ChipMath.ChangeChips(table, 40, true, 2));
            // A quarter of the worth of four relative chips takes one of them.
            List<Chip> relative = Enumerable.Range(0, 4).Select(_ => new GameObject("chip").AddComponent<Chip>()).ToList();
            relative.ForEach(_Chip => _Chip.Type = ChipType.Yellow);
            Assert.Equal(new[] { ChipType.Yellow }, ChipMath.ChangeChipsRelative(table, relative, 100, 8));
            relative.ForEach(_Chip => GameObject.DestroyImmediate(_Chip.gameObject));
        }

        [Fact]
        public void TableManagerSendsJoinObserveAndLeave()
        {
            PlayerInfo account = Account.instance.Info;
            Account.instance.Info = new PlayerInfo { ID = 1001, RealAmount = 5000 };
            TableManager manager = new GameObject("TableManager").AddComponent<TableManager>();
            BlackjackTableInfo desk = new BlackjackTableInfo(XElement.Parse(
                "<DESK ID=\"55\" PLACES=\"3\" MINAMOUNT=\"100\" MAXAMOUNT=\"1000\"><PLAYERS><PLAYER ID=\"2002\" D_PLACE=\"0\"/></PLAYERS></DESK>"));
            using (FakeGameServer server = new FakeGameServer())
            {
                string x;
                // Play Now: the server picks the desk, the player joins its first free seat
                // (1-based on the wire) with the balance capped by the maximum buy-in.
                manager.PlayNow(null);
                Assert.Equal("BLACKJACK_PLAYNOW", server.Next("BLACKJACK_PLAYNOW", out x));
                server.Reply(x, "OK", "<DESK ID=\"55\" PLACES=\"3\" MINAMOUNT=\"100\" MAXAMOUNT=\"1000\"><PLAYERS><PLAYER ID=\"2002\" D_PLACE=\"0\"/></PLAYERS></DESK>");
                Assert.Equal("BLACKJACK_JOIN -d55 -p2 -m1000", server.Next("BLACKJACK_JOIN", out x));
                server.Reply(x, "ERROR");

                manager.Observe(desk);
                Assert.Equal("BLACKJACK_OBSERVE -d55", server.Next("BLACKJACK_OBSERVE", out x));
                server.Reply(x, "ERROR");

                // An observer only leaves; a seated player stands up first.
                manager.Leave(desk, null);
                Assert.Equal("BLACKJACK_LEAVE -d55", server.Next("BLACKJACK_LEAVE", out x));
                if (x != null)
                    server.Reply(x, "OK");
                bool left = false;
                desk.Players = new PlayerInfo[] { new BlackjackPlayerInfo { ID = 1001, Place = 1 } };
                Assert.Equal(1, TableManager.FindPlace(desk));
                manager.Leave(desk, () => left = true);
                Assert.Equal("BLACKJACK_STANDUP -d55", server.Next("BLACKJACK_STANDUP", out x));
                server.Reply(x, "OK");
                Assert.Equal("BLACKJACK_LEAVE -d55", server.Next("BLACKJACK_LEAVE", out x));
                if (x != null)
                    server.Reply(x, "OK");
                Assert.True(left || x == null);
            }
            UnityEngine.Object.Destroy(manager.gameObject);
            Account.instance.Info = account;
        }

        /// <summary>
        /// A blackjack round as `Player --tap button_playnow --tap chip_50 --tap blackjack_deal --tap blackjack_hit
        /// --tap blackjack_stand` plays it against replies/blackjack.xml, won, or lost with lose.xml
        /// after it: the Table scene is built by the stand-in player's handler, the desk events come
        /// through GameClient, the finger taps.
        /// </summary>
        [Theory]
        [InlineData(null, 5050, 100, 1050)]
        [InlineData("lose.xml", 4950, 0, 950)]
        public void PlayNowJoinsTheTableAndPlaysARound(string _Replies, double _Balance, double _Win, double _Seat)
        {
            PlayNow((table, join, tap) =>
            {
                // The first free seat, 1-based, with the balance capped by the maximum buy-in.
                Assert.Equal("BLACKJACK_JOIN -d55 -p1 -m1000", join);
                PlayerManualBlackjack player = table.ManualPlayer;
                Assert.Equal("BLACKJACK_CREATEBET -d55 -p1 -m50 -D1", tap("chip_50", "BLACKJACK_CREATEBET"));
                Assert.Equal(950, player.BjInfo.DAmount);
                // The bet's chip shows its value.
                Assert.Contains(UnityEngine.Object.FindObjectsOfType<Chip>(), _Chip => !_Chip.InStore && _Chip.Label != null && _Chip.Label.GetComponent<TextMesh>().text == "<color=white>50</color>");
                Assert.Equal("BLACKJACK_CONFIRMBET -d55 -p1 -m50 -D1", tap("blackjack_deal", "BLACKJACK_CONFIRMBET"));
                Assert.Equal("BLACKJACK_HIT -d55 -p1 -h1 -D1", tap("blackjack_hit", "BLACKJACK_HIT"));
                Assert.True(TestHost.RunUntil(() => player.BjInfo.Hands[0].Cards.Count == 3));
                Assert.Equal(new[] { CardValue.Ten, CardValue.Six, CardValue.Four }, player.BjInfo.Hands[0].Cards.Select(c => c.Value));
                Assert.Equal("BLACKJACK_STAND -d55 -p1 -h1 -D1", tap("blackjack_stand", "BLACKJACK_STAND"));
                // 20 against the dealer's bust: the seat won 100 on its 50 and the account was paid
                // (against his 21 it lost the 50).
                Assert.True(TestHost.RunUntil(() => Account.instance.Info.Amount == _Balance));
                Assert.Equal(_Win, player.LastWin);
                Assert.Equal(_Seat, player.BjInfo.DAmount);
                // The next round's bar, and the dealer ends paying out or taking the lost chips to his tray.
                Assert.Equal("BLACKJACK_CREATEBET -d55 -p1 -m50 -D2", tap("chip_50", "BLACKJACK_CREATEBET"));
                Assert.True(TestHost.RunUntil(() => table.DealerAnimator.GetComponents<BlackjackActionsPool>().All(p => p.IsEmpty), 500));
            }, _Replies);
        }

        /// <summary>
        /// Logs the guest 1001 in (5000 chips) and plays Play Now at desk 55 against replies/blackjack.xml
        /// (and _Replies after it), with the Table scene the stand-in player builds and the finger; _Round
        /// gets the seated table, the JOIN command and tap (taps a button, then answers the command it
        /// sends and returns it).
        /// </summary>
        internal static void PlayNow(Action<Blackjack, string, Func<string, string, string>> _Round, string _Replies = null)
        {
            XElement replies = XDocument.Load(Path.Combine(TestHost.RepositoryRoot(), "stubs", "GameServer", "replies", "blackjack.xml")).Root;
            // _Replies' verbs go first, so they replace blackjack.xml's as the server's later --replies do.
            if (_Replies != null)
                replies.AddFirst(XDocument.Load(Path.Combine(TestHost.RepositoryRoot(), "stubs", "GameServer", "replies", _Replies)).Root.Elements());
            PlayerInfo account = Account.instance.Info;
            Account.instance.Info = new PlayerInfo { ID = 1001, Nick = "Guest1001", RealAmount = 5000 };
            UiScene ui = new UiScene();
            ui.RenderObject.GetComponent<UIRender>().Init();
            bool created;
            MultiviewManager views = TestHost.OpenMultiviewManager(out created);
            // The first scene's objects the table uses: the event manager (internal) and the finger.
            GameObject events = UnityEngine.Object.FindObjectOfType(TestHost.EventManagerType) == null ? TestHost.NewEventManager() : null;
            GameObject finger = new GameObject("Finger");
            finger.AddComponent<Finger>();
            SceneManager.sceneLoaded += Program.OnSceneLoaded;
            try
            {
                using (FakeGameServer server = new FakeGameServer())
                {
                    // The next command of _Verb, answered with its stand-in reply and pushes ({d}: the desk).
                    Func<string, string> answer = _Verb =>
                    {
                        string x;
                        string command = server.Next(_Verb, out x);
                        XElement reply = replies.Elements("COMMAND").First(c => (string)c.Attribute("VERB") == _Verb).Element("REPLY");
                        foreach (XElement doc in reply.Elements("R").Select(r => new XElement(r)).Concat(reply.Elements("PUSH").Select(p => p.Element("R"))))
                        {
                            if (doc.Element("R").Attribute("CODE") != null)
                                doc.Element("R").SetAttributeValue("X", x);
                            server.Send(doc.ToString(SaveOptions.DisableFormatting).Replace("{d}", DESK.ToString()));
                        }
                        return command;
                    };
                    Func<string, string, string> tap = (_Button, _Verb) =>
                    {
                        Finger.Taps.Enqueue(_Button);
                        Assert.True(TestHost.RunUntil(() => Finger.Taps.Count == 0, 500), _Button + " was not shown");
                        TestHost.RunUntil(() => false, 4);
                        return answer(_Verb);
                    };

                    // The guest login names the server the session is on (the desks' SERVERID).
                    string login;
                    GameClient.instance.Send(new Network.Packets.LoginGuest("Guest1001", null, null, null));
                    server.Next("LOGINGUEST", out login);
                    server.Answer(login, "LOGINGUEST");
                    TableManager.instance.PlayNow(null);
                    answer("BLACKJACK_PLAYNOW");
                    string join = answer("BLACKJACK_JOIN");
                    Blackjack table = null;
                    Assert.True(TestHost.RunUntil(() => (table = views.GetViewInSlot(MultiviewSlot.TopLeft) as Blackjack) != null && table.ManualPlayer != null));
                    _Round(table, join, tap);
                }
            }
            finally
            {
                SceneManager.sceneLoaded -= Program.OnSceneLoaded;
                Finger.Taps.Clear();
                views.DetachViewFromSlot(MultiviewSlot.TopLeft);
                SceneManager.UnloadScene(SceneTableLoader.SCENE_NAME);
                EventBuffer.FinishListenTable(DESK);
                UnityEngine.Object.Destroy(finger);
                if (events != null)
                    UnityEngine.Object.Destroy(events);
                if (created)
                    GameObject.DestroyImmediate(views.gameObject);
                ui.Dispose();
                Account.instance.Info = account;
            }
        }

        /// <summary>
        /// Opens desk 55, where Bob sits at place 2, as the lobby does: Play seats the account
        /// (1001) at place 0 with nothing on the table, Observe watches. TableManager's request,
        /// the server's OK, then the player's Table scene; returns the table in the top left view.
        /// </summary>
        internal static Blackjack OpenTable(MultiviewManager _Views, FakeGameServer _Server, bool _Play, Action _Return = null)
        {
            BlackjackTableInfo desk = new BlackjackTableInfo(XElement.Parse("<DESK ID=\"55\" PLACES=\"3\"/>"));
            if (_Play)
                TableManager.instance.Play(desk, 0, _Return);
            else
                TableManager.instance.Observe(desk, _Return);
            string x;
            _Server.Next(_Play ? "BLACKJACK_JOIN" : "BLACKJACK_OBSERVE", out x);
            _Server.Reply(x, "OK", "<DESK ID=\"55\" PLACES=\"3\"><CATEGORY><CHIPS><CHIP AMOUNT=\"10\"/><CHIP AMOUNT=\"25\"/><CHIP AMOUNT=\"50\"/>" +
                "<CHIP AMOUNT=\"100\"/><CHIP AMOUNT=\"500\"/></CHIPS><BUYIN MIN=\"100\" MAX=\"1000\"/><BETS MIN=\"10\" TOTAL=\"500\"/></CATEGORY><PLAYERS>" +
                (_Play ? "<PLAYER ID=\"1001\" NICK=\"Me\" D_PLACE=\"0\" D_AMOUNT=\"0\"/>" : string.Empty) +
                "<PLAYER ID=\"2002\" NICK=\"Bob\" D_PLACE=\"2\" D_AMOUNT=\"500\"/></PLAYERS></DESK>");
            Blackjack table = null;
            Assert.True(TestHost.RunUntil(() => (table = _Views.GetViewInSlot(MultiviewSlot.TopLeft) as Blackjack) != null && table.Players.Length == (_Play ? 2 : 1)));
            return table;
        }

        /// <summary>
        /// Runs _Test with the account 1001 (balance _Balance), a UI with the program's skin,
        /// multiview and dialog managers, the Table scene as the player builds it and the game
        /// server; closes the table and dialogs afterwards.
        /// </summary>
        internal static void AtTable(double _Balance, Action<MultiviewManager, FakeGameServer> _Test)
        {
            PlayerInfo account = Account.instance.Info;
            Account.instance.Info = new PlayerInfo { ID = 1001, Nick = "Me", RealAmount = _Balance, Amount = _Balance };
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += Program.OnSceneLoaded;
            using (UiScene ui = new UiScene())
            {
                ui.RenderObject.GetComponent<UIRender>().Init();
                bool created;
                MultiviewManager views = TestHost.OpenMultiviewManager(out created);
                GameObject dialogs = DialogManager.instance == null ? new GameObject("DialogManager") : null;
                if (dialogs != null)
                    dialogs.AddComponent<DialogManager>();
                try
                {
                    using (FakeGameServer server = new FakeGameServer())
                        _Test(views, server);
                }
                finally
                {
                    UnityEngine.SceneManagement.SceneManager.sceneLoaded -= Program.OnSceneLoaded;
                    views.DetachAllViews();
                    // A quit to the menu built the shared main menu; a later MenuMain.Instantiate would only reattach it.
                    MenuMain.DestroyInstance();
                    foreach (UIDialogModal dialog in UnityEngine.Object.FindObjectsOfType<UIDialogModal>())
                        dialog.Remove(true);
                    PlayerLoop.Frame(0.02f);
                    if (dialogs != null)
                        GameObject.DestroyImmediate(dialogs);
                    if (created)
                        GameObject.DestroyImmediate(views.gameObject);
                    Account.instance.Info = account;
                }
            }
        }

        [Fact]
        public void BuyInAtTheTablePaysInAndShowsTheInfo()
        {
            // A seated player whose balance is just the minimum buy-in pays it in at once.
            AtTable(100, (views, server) =>
            {
                Blackjack table = OpenTable(views, server, true);
                string x;
                table.ShowDialogChipsBuyInGame();
                Assert.Equal("BLACKJACK_PAYINTABLE -d55 -m100", server.Next("BLACKJACK_PAYINTABLE", out x));
                Assert.True(TestHost.Shows(Language.Get("DIALOG_CHIPS_ADDINGAME_INFO")));
                Assert.False(table.DidBuyInThisRound);
                server.Reply(x, "OK");
                Assert.True(table.DidBuyInThisRound);
            });
        }

        [Fact]
        public void QuitToMenuTakesTheTableOutOfItsViewAndReturns()
        {
            // Leaving without confirmation detaches the view, unloads the Table scene and
            // runs the session's return, once.
            AtTable(0, (views, server) =>
            {
                int returned = 0;
                Blackjack table = OpenTable(views, server, false, () => returned++);
                table.QuitToMenu(false, false);
                PlayerLoop.Frame(0.02f);
                Assert.Null(views.GetViewInSlot(MultiviewSlot.TopLeft));
                Assert.Equal(1, returned);
                Assert.False(UnityEngine.SceneManagement.SceneManager.GetSceneByName(SceneTableLoader.SCENE_NAME).isLoaded);
                table.QuitToMenu(false, false);
                Assert.Equal(1, returned);
            });
        }

        [Fact]
        public void DeskChatReachesTheTableUnlessObserversAreMuted()
        {
            // Desk chat -> EventBuffer -> the table's queue -> the messages its balloon view takes.
            AtTable(0, (views, server) =>
            {
                Blackjack table = OpenTable(views, server, false);
                string chat = "<CHAT><MESSAGE TEXT=\"hi%20all\" NICK=\"Ann\" PID=\"3003\"/></CHAT>";
                NetUtils.ProcessDesk(0, XDocument.Parse(Desk(chat)))();
                TestHost.RunUntil(() => false, 3);
                ChatText text = table.DequeueChatMessage(_Text => _Text.PlayerID == 3003);
                Assert.Equal("hi all", text.Text);
                Assert.Equal("Ann", text.Nick);

                table.ObserversMuted = true;
                NetUtils.ProcessDesk(0, XDocument.Parse(Desk(chat)))();
                TestHost.RunUntil(() => false, 3);
                Assert.Null(table.DequeueChatMessage(_Text => _Text.PlayerID == 3003));
            });
        }

        [Fact]
        public void TableInviteNotificationObservesTheTable()
        {
            // An invite to a friend's table shows a notification whose Play button observes it.
            AtTable(0, (views, server) =>
            {
                UINotification.Reset();
                BlackjackTableInfo desk = new BlackjackTableInfo(XElement.Parse(
                    "<DESK ID=\"55\" PLACES=\"3\"><PLAYERS><PLAYER ID=\"2002\" NICK=\"Bob\" D_PLACE=\"0\"/></PLAYERS></DESK>"));
                UINode view = new GameInviteEventArgs(false, desk, new PlayerInfo { ID = 2002, Nick = "Bob" })
                    .CreateView(null, new Rect(0f, 0f, 600f, 200f), UIContentStyle.Dialog);
                view.GetComponentsInChildren<UIButton>(true).First(b => b.Text == Language.Get("NOTIFICATION_MESSAGE_PLAY").ToUpperInvariant()).Action();
                string x;
                Assert.Equal("BLACKJACK_OBSERVE -d55", server.Next("BLACKJACK_OBSERVE", out x));
                server.Reply(x, "ERROR");
                UINotification.Reset();
            });
        }

        [Fact]
        public void SeatedPlayersBetIsMirroredOnTheirSeat()
        {
            // On an observed table another player's BET event sets that seat's balance and
            // hand and starts moving its chips to the betting spot.
            AtTable(0, (views, server) =>
            {
                Blackjack table = OpenTable(views, server, false);
                PlayerHostBlackjack bob = Assert.IsType<PlayerHostBlackjack>(table.Players[0]);
                foreach (string ev in new[] {
                    "<EVENT TYPE=\"ROUND\" ROUND=\"BETS\" DEAL=\"1\" COUNTDOWN=\"15\" TIMEOUT=\"15\"/>",
                    "<EVENT TYPE=\"ACTIONS\" PLACE=\"2\" HAND=\"1\" DEAL=\"1\" ACTIONS=\"Bet\" COUNTDOWN=\"15\" TIMEOUT=\"15\"/>",
                    "<EVENT TYPE=\"BET\" PLACE=\"2\" HAND=\"1\" DEAL=\"1\" AMOUNT=\"50\" D_AMOUNT=\"450\" CONFIRMED=\"1\"/>" })
                    NetUtils.ProcessDesk(0, XDocument.Parse(Desk(ev)))();
                Assert.True(TestHost.RunUntil(() => bob.Money == 450, 50));
                Assert.Equal(50, bob.BjInfo.Hands.Single().Amount);
                // The tray's 20 chips of the 500 cover the 450 too: the bet's end adds none.
                bob.UpdateStackValue();
                Assert.Equal(20, table.TableSetup.PlayerPlaces[bob.PlaceIndex].TrayPlace.GetComponentsInChildren<Chip>().Count(_Chip => !_Chip.InStore));
                // The seat's hands carry the chips over (the stand-in engine plays no clip
                // events, so the flight itself does not end here).
                Assert.False(table.DealerAnimator.ChipAnimationsAreDone());
            });
        }

        [Fact]
        public void PokerVipFilterNeedsVipAndIsKeptInThePrefs()
        {
            // The lobby's VIP filter; only a VIP account (where the build supports VIP) may
            // show VIP desks, and the choice is stored for the next start.
            PlayerInfo account = Account.instance.Info;
            try
            {
                Account.instance.Info = new PlayerInfo { ID = 1001, Vip = false };
                Assert.False(Account.instance.TrySetPokerTableVIP(PokerTableVIP.ShowVIP));
                Assert.True(Account.instance.TrySetPokerTableVIP(PokerTableVIP.DoNotShowVIP));
                Assert.Equal((int)PokerTableVIP.DoNotShowVIP, MutualPlayerPrefs.GetPokerTableVIP(-1));

                Account.instance.Info.Vip = true;
                Assert.Equal(AppConfig.SUPPORT_VIP, Account.instance.TrySetPokerTableVIP(PokerTableVIP.ShowVIP));
                PokerTableVIP stored = AppConfig.SUPPORT_VIP ? PokerTableVIP.ShowVIP : PokerTableVIP.DoNotShowVIP;
                Assert.Equal(stored, Account.instance.PokerTableVIP);
                Assert.Equal((int)stored, MutualPlayerPrefs.GetPokerTableVIP(-1));
            }
            finally
            {
                Account.instance.TrySetPokerTableVIP(PokerTableVIP.DoNotShowVIP);
                Account.instance.Info = account;
            }
        }

        [Theory]
        [InlineData(new[] { 5 }, 5, 350)]
        [InlineData(new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 }, 12, 20)]
        [InlineData(new[] { 5, 8 }, 0, 0)]
        public void RouletteCellPaysByHowManyNumbersItCovers(int[] _Numbers, int _Won, double _Expected)
        {
            // A betting cell's types hash when it starts; a won number pays the stake times
            // (36 - n) / n, any other pays nothing.
            Cell cell = new GameObject("cell").AddComponent<Cell>();
            cell.m_Types = _Numbers.Select(Cell.IntToType).ToArray();
            PlayerLoop.Frame(0.02f);
            Assert.Equal(_Expected, cell.CountWin(10, Cell.StringToType(_Won.ToString())));
            GameObject.DestroyImmediate(cell.gameObject);
        }
    }
}

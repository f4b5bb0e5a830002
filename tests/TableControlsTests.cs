using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The blackjack table's control bar (GUIBlackjackControlBar on GUIBlackjackControlBarAnimatorHD
    /// and the raise slider), played with the finger against stubs/GameServer/replies/blackjack-controls.xml,
    /// its menu's leave, and the min/max bet sign.
    /// </summary>
    public class TableControlsTests
    {
        private static readonly XElement s_Replies = XDocument.Load(Path.Combine(TestHost.RepositoryRoot(), "stubs", "GameServer", "replies", "blackjack-controls.xml")).Root;

        /// <summary>Sends the pushes of reply _Index to _Verb in the reply file ({m}: _M).</summary>
        private static void Push(FakeGameServer _Server, string _Verb, int _Index = 0, string _M = "")
        {
            XElement reply = s_Replies.Elements("COMMAND").First(c => (string)c.Attribute("VERB") == _Verb).Elements("REPLY").ElementAt(_Index);
            foreach (XElement push in reply.Elements("PUSH"))
                _Server.Send(push.Element("R").ToString(SaveOptions.DisableFormatting).Replace("{d}", "55").Replace("{m}", _M));
        }

        /// <summary>
        /// The finger taps _Button; returns the command of _Verb it sent, after pushing the reply
        /// file's answer to it (no _Verb: nothing is sent).
        /// </summary>
        private static string Tap(FakeGameServer _Server, string _Button, string _Verb = null, int _Index = 0, string _M = "")
        {
            Finger.Taps.Enqueue(_Button);
            Assert.True(TestHost.RunUntil(() => Finger.Taps.Count == 0, 500), _Button + " was not shown");
            TestHost.RunUntil(() => false, 4);
            if (_Verb == null)
                return null;
            string x;
            string command = _Server.Next(_Verb, out x);
            Push(_Server, _Verb, _Index, _M);
            return command;
        }

        /// <summary>
        /// Runs _Test at desk 55 with the account seated at place 0 with 1000 (as the reply file's
        /// join), in the betting round, with the finger and the event manager.
        /// </summary>
        private static void Seated(Action<MultiviewManager, Blackjack, FakeGameServer> _Test)
        {
            TablesTests.AtTable(5000, (views, server) =>
            {
                GameObject events = UnityEngine.Object.FindObjectOfType(TestHost.EventManagerType) == null ? TestHost.NewEventManager() : null;
                GameObject finger = new GameObject("Finger");
                finger.AddComponent<Finger>();
                try
                {
                    Blackjack table = TablesTests.OpenTable(views, server, true);
                    server.Send(TablesTests.Desk("<EVENT TYPE=\"JOIN\"><PLAYER ID=\"1001\" NICK=\"Me\" D_PLACE=\"0\" D_AMOUNT=\"1000\"/></EVENT>"));
                    Push(server, "BLACKJACK_JOIN");
                    Assert.True(TestHost.RunUntil(() => table.ManualPlayer != null && table.ManualPlayer.HasAction(BlackjackPlayerAction.Bet)));
                    _Test(views, table, server);
                }
                finally
                {
                    Finger.Taps.Clear();
                    UnityEngine.Object.Destroy(finger);
                    if (events != null)
                        UnityEngine.Object.Destroy(events);
                }
            });
        }

        [Fact]
        public void ChipAndSliderBetsInsuranceSplitAndDoubleArePaidPerHand()
        {
            // The bar's buttons send each decision; the split hands keep the insurance, the
            // double's BET gives the hand its stake and the seat its money, and the seat's win is
            // that of both hands.
            Seated((views, table, server) =>
            {
                PlayerManualBlackjack me = table.ManualPlayer;
                Assert.Equal("BLACKJACK_CREATEBET -d55 -p1 -m50 -D1", Tap(server, "chip_50", "BLACKJACK_CREATEBET"));
                Assert.Equal("BLACKJACK_CONFIRMBET -d55 -p1 -m50 -D1", Tap(server, "blackjack_deal", "BLACKJACK_CONFIRMBET"));
                Assert.Equal("BLACKJACK_INSURE -d55 -p1 -D1 -i1", Tap(server, "blackjack_insurance_yes", "BLACKJACK_INSURE"));
                Assert.Equal("BLACKJACK_SPLIT -d55 -p1 -h1 -D1", Tap(server, "blackjack_split", "BLACKJACK_SPLIT"));
                Assert.True(TestHost.RunUntil(() => me.BjInfo.Hands.Length == 2));
                // The dealer parts the eights onto the new hands 2 and 3 and deals each a card.
                Func<int, int> cards = _Hand => UnityEngine.Object.FindObjectsOfType<Card>().Count(c => c.Static && c.PlacedHand != null && c.PlacedHand.PlaceIndex == 0 && c.PlacedHand.HandId == _Hand);
                Assert.True(TestHost.RunUntil(() => cards(2) == 2 && cards(3) == 2, 500), "split cards " + cards(2) + cards(3));
                Assert.Equal(new[] { 25d, 0d }, me.BjInfo.Hands.Select(h => h.Insurance));
                Assert.Equal(875, me.Money);

                Assert.Equal("BLACKJACK_DOUBLEDOWN -d55 -p1 -h2 -D1", Tap(server, "blackjack_double", "BLACKJACK_DOUBLEDOWN"));
                Assert.True(TestHost.RunUntil(() => me.BjInfo.Hands[0].Amount == 100));
                Assert.Equal(825, me.Money);
                Assert.Equal("BLACKJACK_STAND -d55 -p1 -h3 -D1", Tap(server, "blackjack_stand", "BLACKJACK_STAND"));
                Assert.True(TestHost.RunUntil(() => me.LastWin == 300));
                Assert.Equal(1125, me.BjInfo.DAmount);
                // The dealer takes the winning chips to each hand, a stack at a time: the seat is paid.
                Assert.True(TestHost.RunUntil(() => me.Money == 1125, 1000), "money " + me.Money);

                // The next deal's bet with the slider: a press opens it at the minimum, the release bets.
                Account.instance.RaiseTutorialSeen = true;
                Assert.True(TestHost.RunUntil(() => me.HasAction(BlackjackPlayerAction.Bet), 500));
                Assert.Equal("BLACKJACK_CONFIRMBET -d55 -p1 -m10 -D2", Tap(server, "blackjack_raise", "BLACKJACK_CONFIRMBET", 1, "10"));
                Assert.Equal(1115, me.BjInfo.DAmount);
            });
        }

        [Fact]
        public void HdTableKeepsItsBarOnTheScreen()
        {
            // On a tablet (HD): the table fills the screen from the top, above the multiview's
            // slot under the top bar, so the bar's bottom row stays on the screen.
            FieldInfo hd = typeof(AppConfig).GetField("m_IsHD", BindingFlags.Static | BindingFlags.NonPublic);
            object before = hd.GetValue(null);
            hd.SetValue(null, true);
            try
            {
                Seated((views, table, server) =>
                {
                    Assert.Equal(0f, table.RectInWCS.y);
                    Rect deal = table.ControlBar.GetComponentsInChildren<UINode>().First(_Node => _Node.name == "ControlButton4").RectInWCS;
                    Assert.True(deal.yMax <= UICamera.viewPort.yMax, deal.ToString());
                });
            }
            finally
            {
                hd.SetValue(null, before);
            }
        }

        [Fact]
        public void AutoInsuranceToggleInsuresOnceOffered()
        {
            // While the seat waits, its auto toggles set the deferred actions; the insurance
            // offered later is then taken without a tap.
            Seated((views, table, server) =>
            {
                server.Send(TablesTests.Desk("<EVENT TYPE=\"ACTIONS\" PLACE=\"0\" HAND=\"1\" DEAL=\"1\" ACTIONS=\"\"/>"));
                Tap(server, "blackjack_auto_insurance");
                Assert.Equal(BlackjackDeferedAction.Insurance, table.ManualPlayer.DeferredAction);
                server.Send(TablesTests.Desk("<EVENT TYPE=\"ROUND\" ROUND=\"INSURANCE\" DEAL=\"1\"/>"));
                server.Send(TablesTests.Desk("<EVENT TYPE=\"ACTIONS\" PLACE=\"0\" HAND=\"1\" DEAL=\"1\" ACTIONS=\"Insurance\"/>"));
                TestHost.RunUntil(() => false, 20);
                string x;
                Assert.Equal("BLACKJACK_INSURE -d55 -p1 -D1 -i1", server.Next("BLACKJACK_INSURE", out x));
            });
        }

        [Fact]
        public void MenuLeaveAsksThenLeavesTheTable()
        {
            // The menu's leave asks first; yes stands up and takes the table out of its view.
            Seated((views, table, server) =>
            {
                Tap(server, "blackjack_menu");
                Tap(server, "blackjack_leave");
                Assert.True(TestHost.Shows(Language.Get("DIALOG_LEAVE_TABLE_TEXT")));
                Assert.Same(table, views.GetViewInSlot(MultiviewSlot.TopLeft));
                Assert.StartsWith("BLACKJACK_STANDUP -d55", Tap(server, "button_1", "BLACKJACK_STANDUP"));
                Assert.IsAssignableFrom<MenuMain>(views.GetViewInSlot(MultiviewSlot.TopLeft));
            });
        }

        [Fact]
        public void LeavingWhileTheChipFliesPutsItBackInTheStore()
        {
            // Leaving with the bet's chip still in the hands' flight: the Table scene's teardown stops the
            // hand's bet animation, which hands its chip back to the store before the store goes.
            string error = null;
            Application.LogCallback onLog = (_Text, _Stack, _Type) => { if (_Type == LogType.Exception) error = _Text + _Stack; };
            Seated((views, table, server) =>
            {
                Finger.Taps.Enqueue("chip_50");
                Assert.True(TestHost.RunUntil(() => table.DealerAnimator.HandHasAnimations(table.ManualPlayer, 1)));
                Application.logMessageReceived += onLog;
                try
                {
                    table.QuitToMenu(false, false);
                    PlayerLoop.Frame(0.02f);
                }
                finally
                {
                    Application.logMessageReceived -= onLog;
                }
                Assert.Null(error);
            });
        }

        /// <summary>Reads the sign's labels when its composition is switched on to be rendered.</summary>
        private class SignLabels : MonoBehaviour
        {
            public static string[] Texts;

            private void OnEnable()
            {
                Texts = GetComponentsInChildren<TextMesh>().Select(_Label => _Label.text).ToArray();
            }
        }

        [Fact]
        public void BetSignShowsTheTableLimits()
        {
            // The table renders the category's minimum bet and total onto the sign.
            Action<Scene, LoadSceneMode> onLoaded = (_Scene, _Mode) =>
            {
                BetDeskInfoBlackjack sign = UnityEngine.Object.FindObjectOfType<BetDeskInfoBlackjack>();
                GameObject prefab = (GameObject)typeof(BetDeskInfo).GetField("m_CameraPrefab", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(sign);
                prefab.transform.Find("DeskInfoObjects").gameObject.AddComponent<SignLabels>();
            };
            SignLabels.Texts = null;
            TablesTests.AtTable(0, (views, server) =>
            {
                SceneManager.sceneLoaded += onLoaded;
                try
                {
                    TablesTests.OpenTable(views, server, false);
                }
                finally
                {
                    SceneManager.sceneLoaded -= onLoaded;
                }
            });
            Assert.Equal(new[] { string.Format(Language.Get("GAME_BETDESK_MAX_PARAMS"), Utility.ToDisplayCurrencyString(500, true, false, false, true)),
                string.Format(Language.Get("GAME_BETDESK_MIN_PARAMS"), Utility.ToDisplayCurrencyString(10, true, false, false, true)),
                Language.Get("GAME_BETDESK_TITLE") }, SignLabels.Texts);
        }
    }
}

/*
 * Drives a blackjack table opened through TablesTests.AtTable and OpenTable. Desk messages are
 * pushed in as XML through NetUtils.ProcessDesk, seats are found by player ID, and the client's
 * commands are read from the server with Next, which also hands back the request id that Reply
 * answers. Buttons are looked up by name under a given component, inactive ones included, so a
 * control can be found before it is shown.
 */
using System.Linq;
using System.Xml.Linq;
using Network;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The blackjack seats (GUIPlayerViewBlackjack) as the table makes them at the join: the chat
    /// balloon of a seat and the table's chat, typed or spoken, gifts given at the desk and sent from a seat's
    /// profile, buying chips into the game from the own seat's profile.
    /// </summary>
    public class TableSeatsTests
    {
        private static void Push(string _Desk)
        {
            // ProcessDesk returns an action, which is invoked at once so the desk update applies
            // before the test goes on.
            NetUtils.ProcessDesk(0, XDocument.Parse(TablesTests.Desk(_Desk)))();
        }

        private static GUIPlayerViewBlackjack Seat(Blackjack _Table, ulong _PlayerID)
        {
            // Single throws unless exactly one seat holds the player.
            return _Table.GetComponentsInChildren<GUIPlayerViewBlackjack>().Single(_View => _View.Player.Info.ID == _PlayerID);
        }

        private static UIButton Button(Component _Under, string _Name)
        {
            return _Under.GetComponentsInChildren<UIButton>(true).First(_Button => _Button.name == _Name);
        }

        [Fact]
        public void SeatBalloonShowsItsChatAndTheChatSendsChatAdd()
        {
            TablesTests.AtTable(0, (views, server) =>
            {
                Blackjack table = TablesTests.OpenTable(views, server, true);
                // The text arrives URL-escaped, and the balloon shows it decoded.
                Push("<CHAT><MESSAGE TEXT=\"Hello%20Guest\" NICK=\"Bob\" PID=\"2002\"/></CHAT>");
                GUIPlayerChatView[] balloons = table.GetComponentsInChildren<GUIPlayerChatView>();
                // Allows up to 20 rounds for a balloon to open.
                Assert.True(TestHost.RunUntil(() => balloons.Any(_Balloon => _Balloon.Active), 20));
                GUIPlayerChatView balloon = balloons.Single(_Balloon => _Balloon.Active);
                Assert.Contains(balloon.GetComponentsInChildren<UIText>(), _Text => _Text.Text == "Hello Guest");
                // It is Bob's balloon, over his seat.
                float middle = balloon.RectInWCS.center.x;
                // The active balloon is closer to Bob's seat (2002) than to the own seat (1001).
                Assert.True(Mathf.Abs(middle - Seat(table, 2002).RectInWCS.center.x) < Mathf.Abs(middle - Seat(table, 1001).RectInWCS.center.x));

                // Reply prefills the chat field with Bob's nick.
                Button(balloon, "reply").Action();
                UITextField field = Object.FindObjectsOfType<UIChat>().Single().GetComponentInChildren<UITextField>();
                Assert.Equal("Bob, ", field.Text);
                field.Text = "Bob, hi";
                // Done on the keyboard.
                field.StopEditing();
                string x;
                // The message is sent URL-escaped; x receives the request id, which is unused
                // here.
                Assert.Equal("CHATADD -d55 -m" + WWW.EscapeURL("Bob, hi"), server.Next("CHATADD", out x));
            });
        }

        [Fact]
        public void ChatsVoiceInputSendsWhatWasRecognised()
        {
            TablesTests.AtTable(0, (views, server) =>
            {
                Blackjack table = TablesTests.OpenTable(views, server, false);
                table.OpenChat(null);
                Button(Object.FindObjectsOfType<UIChat>().Single(), "button_speech").Action();
                // The recognized text is fed straight in, as the speech manager would report it.
                SpeechManager.instance.OnRecognitionResult("hello all");
                // It is sent by itself once its countdown has run.
                TestHost.RunUntil(() => false, 60, 0.1f);
                string x;
                Assert.Equal("CHATADD -d55 -m" + WWW.EscapeURL("hello all"), server.Next("CHATADD", out x));
            });
        }

        [Fact]
        public void DeskGiftShowsAtTheSeatAndASeatsProfileSendsOne()
        {
            ShopClass[] shop = ShopManager.instance.Classes;
            GameObject game = new GameObject("GameManager");
            // The GameManager exists but is disabled, so Unity does not call its updates.
            game.AddComponent<GameManager>().enabled = false;
            // A shop with one rose, used both by the desk gift and by the profile's gift list.
            ShopManager.instance.Init(new[] { new ShopClass { ID = "1", Items = new[] { new ShopItem { TypeID = "rose", Name = "Rose", Cost = 100 } } } }, 0.5f);
            // The finally block restores the shop and removes the GameManager even when an
            // assertion fails.
            try
            {
                TablesTests.AtTable(1000, (views, server) =>
                {
                    Blackjack table = TablesTests.OpenTable(views, server, true);
                    Push("<GIFT TYPEID=\"rose\" FROM=\"2002\" TO=\"1001\"/>");
                    GUIPlayerViewBlackjack mine = Seat(table, 1001);
                    Assert.True(TestHost.RunUntil(() => mine.Player.Gift != null, 20));
                    Assert.Equal("rose", mine.Player.Gift.TypeID);
                    // The table's gift-view lookup for 1001 returns the seat's own view.
                    Assert.Same(mine.GiftView, table.GetGiftView(1001));
                    Assert.True(mine.GiftView.transform.Find("view/current_gift_container").gameObject.activeSelf);

                    Button(Seat(table, 2002), "show_profile").Action();
                    Button(Object.FindObjectsOfType<UIPlayerProfile>().Single(), "defgift").Action();
                    TestHost.RunUntil(() => false, 3);
                    // Picks the rose in the gift list, then confirms in the notification.
                    Button(Object.FindObjectsOfType<UIStoreItemList>().Single(), "icon").Action();
                    Button(Object.FindObjectsOfType<UIDialogNotificationContent>().Single(), "action_button").Action();
                    string x;
                    Assert.Equal("GIFT -grose -u2002", server.Next("GIFT", out x));
                    // The server's OK carries the gift, which then shows at Bob's seat.
                    server.Reply(x, "OK", "<GIFT ID=\"g2\" TYPEID=\"rose\" FROMID=\"1001\"/>");
                    Assert.Equal("rose", Seat(table, 2002).Player.Gift.TypeID);
                });
            }
            finally
            {
                ShopManager.instance.Init(shop, 0.5f);
                Object.Destroy(game);
            }
        }

        [Fact]
        public void OwnSeatsProfileBuysChipsIntoTheGame()
        {
            TablesTests.AtTable(100, (views, server) =>
            {
                Blackjack table = TablesTests.OpenTable(views, server, true);
                Button(Seat(table, 1001), "show_profile").Action();
                Button(Object.FindObjectsOfType<UIPlayerProfile>().Single(), "button_action_0_1").Action();
                string x;
                // The buy-in sends the amount 100 with the desk.
                Assert.Equal("BLACKJACK_PAYINTABLE -d55 -m100", server.Next("BLACKJACK_PAYINTABLE", out x));
                // Answered OK so the request completes inside AtTable.
                server.Reply(x, "OK");
            });
        }
    }
}

using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The table's 3D presentation on the placeholder animations of the stand-in player's Table scene,
    /// the daily bonus dialog on its prefab, and the engine stand-in's Animator and
    /// Destroy that they run on.
    /// </summary>
    public class EngineAnimationTests
    {
        /// <summary>
        /// The table's presentation as the README's start plays it (replies/blackjack.xml, the finger's taps): the cards
        /// reach each place and the dealer, the hands show their scores and the bet its label, Clear
        /// is offered once a chip is down, an achievement shows once the seat's cards are dealt, and
        /// the win reaches the seat's money.
        /// </summary>
        [Fact]
        public void RoundIsPresentedOnTheTable()
        {
            TablesTests.PlayNow((table, join, tap) =>
            {
                tap("chip_50", "BLACKJACK_CREATEBET");
                // Clear shows on the bar once the hands have put the chip down.
                Assert.True(TestHost.RunUntil(() => table.ControlBar.GetComponentsInChildren<UIButton>().Any(b => b.name == "blackjack_clear"), 200), "no Clear");
                tap("blackjack_deal", "BLACKJACK_CONFIRMBET");
                // An achievement earned while the seat's cards are being dealt waits for them.
                AchievementGotEventArgs achievement = new AchievementGotEventArgs(false, new Achievement { ID = 1, Name = "First win", Icon = 11 }) { ID = 7 };
                TestHost.EventManagerType.GetMethod("EnqueueEvent").Invoke(UnityEngine.Object.FindObjectOfType(TestHost.EventManagerType), new object[] { achievement });
                Assert.True(CardsAt(0) < 2);
                Assert.True(TestHost.RunUntil(() => achievement.Submit, 300), "the achievement did not show");
                Assert.Equal(2, CardsAt(0));
                tap("blackjack_hit", "BLACKJACK_HIT");
                // 10, 6 and 4 at the seat, K and 7 at Bob's, 9 and the closed card at the dealer.
                Assert.True(TestHost.RunUntil(() => CardsAt(0) == 3 && CardsAt(2) == 2 && CardsAt(3) == 2, 500), "cards " + CardsAt(0) + CardsAt(2) + CardsAt(3));
                Assert.Contains("20", Badges());
                Assert.Contains("17", Badges());
                Assert.Contains("9", Badges());
                Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<GUIStackValue>().Count(v => v.Alpha == 1f && v.GetComponentInChildren<UIText>().Text == "$50"));
                tap("blackjack_stand", "BLACKJACK_STAND");
                // The win of 100 is carried to the seat's money once the payout has been played.
                Assert.Equal(950, table.ManualPlayer.Money);
                Assert.True(TestHost.RunUntil(() => table.ManualPlayer.Money == 1050, 1000), "the payout did not reach the seat");
            });
        }

        /// <summary>
        /// The daily bonus against replies/dailybonus.xml: the dialog opens on its sound store prefab, shows the
        /// days' prizes and claims today's; the claim's reply wins the 1000 chips.
        /// </summary>
        [Fact]
        public void DailyBonusDialogClaimsTheBonus()
        {
            XElement replies = XDocument.Load(Path.Combine(TestHost.RepositoryRoot(), "stubs", "GameServer", "replies", "dailybonus.xml")).Root;
            Func<string, XElement> reply = _Verb => new XElement(replies.Elements("COMMAND").First(c => (string)c.Attribute("VERB") == _Verb).Element("REPLY").Element("R"));
            DailyBonusInfo before = Account.instance.DailyBonusInfo;
            Account.instance.DailyBonusInfo = new DailyBonusInfo(reply("LOGINGUEST").Descendants("DAILY_BONUS").Single());
            Placeholders.AddResources();
            using (UiScene ui = new UiScene())
            {
                ui.RenderObject.GetComponent<UIRender>().Init();
                GameObject dialogs = DialogManager.instance == null ? new GameObject("DialogManager") : null;
                if (dialogs != null)
                    dialogs.AddComponent<DialogManager>();
                try
                {
                    using (FakeGameServer server = new FakeGameServer())
                    {
                        UIDialogMarathonBonus.Instantiate(false);
                        string x;
                        server.Next("SEEDAILYBONUS", out x);
                        XElement see = reply("SEEDAILYBONUS");
                        see.Element("R").SetAttributeValue("X", x);
                        server.Send(see.ToString(SaveOptions.DisableFormatting));
                        Assert.True(TestHost.Shows("1000"));
                        Assert.Equal("CLAIMDAILYBONUS -r0", server.Next(out x));
                        XElement claim = reply("CLAIMDAILYBONUS");
                        claim.Element("R").SetAttributeValue("X", x);
                        server.Send(claim.ToString(SaveOptions.DisableFormatting));
                        Assert.True(TestHost.RunUntil(() => !Account.instance.DailyBonusInfo.IsAvailable, 50));
                        Assert.Equal(1000, Account.instance.DailyBonusInfo.Winner.Quantity);
                    }
                }
                finally
                {
                    foreach (UIDialogModal dialog in UnityEngine.Object.FindObjectsOfType<UIDialogModal>())
                        dialog.Remove(true);
                    PlayerLoop.Frame(0.02f);
                    if (dialogs != null)
                        GameObject.DestroyImmediate(dialogs);
                    Account.instance.DailyBonusInfo = before;
                }
            }
        }

        /// <summary>The cards lying at a place (3: the dealer's).</summary>
        private static int CardsAt(int _Place)
        {
            return UnityEngine.Object.FindObjectsOfType<Card>().Count(c => c.gameObject.activeInHierarchy && c.Static && c.PlacedHand != null && c.PlacedHand.PlaceIndex == _Place);
        }

        /// <summary>The texts of the shown score badges.</summary>
        private static string[] Badges()
        {
            return UnityEngine.Object.FindObjectsOfType<GUICardStatus>().Select(b => b.GetComponentInChildren<TextMesh>().text).ToArray();
        }
    }
}

/*
 * Drives the store and the screens around it (gifts, daily bonus, quests, lottery, settings, deep
 * links and lobby ads) against a web host made from one canned reply and a FakeGameServer whose
 * AnswerNext returns the next command the client sent. The constructor saves the current account,
 * gives every test fresh singletons, and puts in a guest account (ID 1001, 5000 chips, 3 lottery
 * tickets). Dispose undoes this: it shuts billing, destroys the store, quest and settings menus,
 * deletes the device catalogue and puts the saved account back. Screens load asynchronously, so
 * most checks come after frame loops through TestHost.RunUntil.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Network.Packets;
using Prime31;
using UnityEngine;
using Xunit;
using hater;

namespace Game.Tests
{
    /// <summary>
    /// Store, payments, bonuses, quests, lottery, settings and ads. Screens are built on a
    /// 1280x720 UI mapped one to one onto world units; the test plays the game server on the
    /// settings' port (answering with the stand-in server's replies) and the automation web host
    /// on 127.0.0.1:8080. The billing stand-in answers unpaid unless a test sets Payment.TestPays.
    /// </summary>
    public class StoreTests : IDisposable
    {
        /// <summary>
        /// Three tiers in the host's order. chips_1 is real money with its own price text, chips_2
        /// is real money with a badge but no price text, and gold_chips costs 50 coins. The store
        /// tests rely on this order and on chips_2 being absent from the device catalogue.
        /// </summary>
        private const string TIERS = "[{\"id\":\"chips_1\",\"title\":\"Small\",\"amount\":1000000,\"cost\":1.99,\"price\":\"$1.99\"}," +
            "{\"id\":\"chips_2\",\"title\":\"Big\",\"amount\":9000000,\"cost\":9.99,\"badge\":\"BestPrice\"}," +
            "{\"id\":\"gold_chips\",\"title\":\"For coins\",\"amount\":6000000,\"cost\":50,\"coins\":true,\"price\":\"50 coins\"}]";

        /// <summary>
        /// Scene with the UI camera and root that every screen in these tests is placed under; it
        /// is disposed last.
        /// </summary>
        private readonly UiScene m_Ui = new UiScene();
        /// <summary>
        /// The account in place before the test, kept because the constructor replaces
        /// Account.instance.Info.
        /// </summary>
        private readonly PlayerInfo m_Account;

        public StoreTests()
        {
            // Fresh singletons, so billing, menus and managers from an earlier test carry no state
            // into this one.
            TestHost.NewSingletons();
            m_Ui.RenderObject.GetComponent<UIRender>().Init();
            m_Ui.Add("multiview").AddComponent<MultiviewManager>().Init();
            m_Account = Account.instance.Info;
            // The lottery test expects these 3 tickets to drop to 2 after one scratch, and the
            // gift test sets Vip on this object; a new PlayerInfo per test keeps that flag from
            // leaking.
            Account.instance.Info = new PlayerInfo { ID = 1001, Nick = "Guest1001", Amount = 5000, LotteryTicketsNum = 3 };
            // One frame lets the scene start before the test acts.
            PlayerLoop.Frame(0.02f);
        }

        public void Dispose()
        {
            // Runs even when the test never initialized billing.
            PaymentManager.instance.Uninitialize();
            MenuStore.DestroyInstance();
            MenuQuests.DestroyInstance();
            MenuSettings.DestroyInstance();
            // File.Delete does not throw when the file is missing, so tests that never wrote the
            // catalogue still tear down.
            File.Delete(DeviceSettings);
            // The saved account goes back before the scene is disposed.
            Account.instance.Info = m_Account;
            m_Ui.Dispose();
        }

        /// <summary>
        /// Enumerable.First throws when no button has the name, so a call to Button also asserts
        /// that the control exists.
        /// </summary>
        private UIButton Button(string _Name) => m_Ui.Find<UIButton>().First(b => b.name == _Name);

        /// <summary>The settings file of the device the tests run on (its Play store's catalogue).</summary>
        private static string DeviceSettings => Path.Combine(Environment.GetEnvironmentVariable("UNITY_DEVICE_ROOT"), "device.xml");

        [Fact]
        public void StoreListsOnlyTiersGooglePlayConfirmsAtItsLocalPricesAndFramesTheSelectedOne()
        {
            // The store opens on the chips page, which loads the tiers from the host and Google Play confirms
            // the real-money ones the device's catalogue sells with its localized price; a tier it does not sell is dropped,
            // tiers for coins are kept. No video provider is set up, so no free-chips banner.
            // The Google Play tier's buy button is cancelled unpaid: the game's failure dialog, nothing posted.
            File.WriteAllText(DeviceSettings, "<DEVICE><PRODUCT ID=\"chips_1\" PRICE=\"1.99\" LOCALIZED_PRICE=\"1,99 €\" CURRENCY=\"EUR\"/></DEVICE>");
            // The host serves the TIERS list to the store's tier request.
            using (WebHost host = WebHost.Automation(TIERS))
            {
                // Billing starts before the store opens, so it can check the tiers against the
                // catalogue just written.
                PaymentManager.instance.Initialize();
                // Opens on the chips page with chips_1 preselected; this is the tier that gets the
                // one selected frame checked below.
                MenuStore.Instantiate(UIStore.PageType.Chips, StoreItem.SelectItemByID("chips_1"));
                UIStore store = UnityEngine.Object.FindObjectsOfType<UIStore>().Single();
                // SetParent with worldPositionStays false places the store in the root's space,
                // the one-to-one layout the assertions measure.
                store.transform.SetParent(m_Ui.Root.transform, false);
                // Tier views appear only after the host's reply has been parsed and confirmed,
                // some frames later.
                TestHost.RunUntil(() => m_Ui.Find<UIStoreTierView>().Length > 0);

                // Only the prefix is checked; more query parameters follow the last ampersand.
                Assert.StartsWith("/poker/automation/store_tiers.php?page=chips&platform=android&", host.Requests[0]);
                string[] buttons = m_Ui.Find<UIButton>().Where(b => b.name == "buy").Select(b => b.Text).ToArray();
                // Two buttons, not three: chips_2 is real money but not in the device catalogue,
                // so it is dropped, while the coins tier needs no catalogue entry.
                Assert.Equal(2, buttons.Length);
                // The catalogue's localized "1,99 €" replaces the host's "$1.99".
                Assert.Contains(buttons, t => t.Contains("1,99 €"));
                Assert.Contains(buttons, t => t.Contains("50 coins"));
                // Exactly one selected frame, on the chips_1 tier passed to Instantiate.
                Assert.Single(m_Ui.Find<UIImage>(), i => i.name == "selected");
                Assert.Empty(m_Ui.Find<UIOfferBanner>());
                Assert.False(OffersManager.HasOffers(StoreItem.ItemType.Chips));
                Assert.Equal(0, UIStore.UnreadCount);

                // A DialogManager is added only when none exists, so the failure dialog has one to
                // show in.
                if (DialogManager.instance == null)
                    m_Ui.Add("dialogs").AddComponent<DialogManager>();
                // Payment.TestPays is not set, so billing reports this purchase unpaid.
                m_Ui.Find<UIButton>().First(b => b.name == "buy" && b.Text.Contains("1,99 €")).Action();
                // RunUntil returns false if the dialog has not shown within the bound of 50, and
                // the assert message names that case.
                Assert.True(TestHost.RunUntil(() => TestHost.Shows(Language.Get("STORE_PURCHASE_FAILED")), 50), "no failure dialog");
                // No processing overlay remains after the failure.
                Assert.True(UIProcessing.instance.IsNULL());
                // An unpaid purchase is never sent for validation.
                Assert.Equal(0, host.Count("pay_android.php"));

                // A list little wider than one tier keeps the default spacing after the first.
                UIStoreItemList narrow = UIStoreItemList.Create(m_Ui.Root, "narrow", new Rect(0f, 0f, 300f, 100f));
                // Three items 260 wide in a 300-wide list. page_1 starts at 260 + 5 = 265, which
                // is the first item's width plus the default spacing. The populate callback fills
                // nothing.
                narrow.Populate(3, _Index => 260f, _Index => 100f, (_Item, _Index) => { });
                Assert.Equal(265f, narrow.Movable.GetComponentsInChildren<UINode>().Single(n => n.name == "page_1").Rect.x);
            }
        }

        [Fact]
        public void StoreItemPanelPicksTheFirstTierReachingTheAmountForItsBuyButton()
        {
            // Store tier selection through the first commit's UIStoreItem: 5,000,000 chips is
            // reached first by the coins tier, as the confirmed list keeps the host's order.
            using (WebHost host = WebHost.Automation(TIERS))
            {
                PaymentManager.instance.Initialize();
                // The single button is created as button_0, the name the assertion below looks up.
                UIContentButton[] buttons = { new UIContentButton { Text = "Buy", Type = UIContentButton.ButtonType.Positive } };
                // SelectItemByAmount picks the first tier in the loaded list whose amount reaches
                // 5,000,000.
                UIStoreItem.Create(m_Ui.Root, "item", new Rect(0f, 0f, 600f, 500f), buttons, "Title", null, StoreItem.SelectItemByAmount(5000000), PaymentManager.instance.ChipsItemsRequest);
                TestHost.RunUntil(() => m_Ui.Find<UIStoreTierView>().Length > 0);

                // The coins tier (6,000,000) wins. chips_2 (9,000,000) comes earlier in the host's
                // order, so it is not in the list searched, and chips_1 (1,000,000) falls short.
                Assert.EndsWith(" 50 coins", Button("button_0").Text);
            }
        }

        [Fact]
        public void OnlyATestPaidRealMoneyPurchaseIsValidatedThenConsumed()
        {
            // A purchase the test pays is sent to pay_android.php and consumed once the host
            // says OK (an unpaid one is cancelled; see the store test above).
            using (WebHost host = WebHost.Automation("{\"status\":\"OK\"}"))
            {
                PaymentManager.instance.Initialize();
                // Built directly, so this test needs no tier list from the host.
                PaymentManager.StoreTier tier = new PaymentManager.StoreTier(string.Empty, "Small", "$1.99", "chips_1", 1000000, StoreItem.BadgeType.None, StoreItem.ItemType.Chips, 0, 1.99, false, null);

                // Makes billing pay this purchase; without it the purchase is cancelled unpaid.
                Payment.TestPays = true;
                PaymentManager.instance.Purchase(tier);
                TestHost.RunUntil(() => host.Count("pay_android.php") > 0);
                // The second wait lets validation and consumption finish before the counts are
                // read.
                TestHost.RunUntil(() => UIProcessing.instance.IsNULL());
                Assert.Equal(1, host.Count("pay_android.php"));
                // The body is URL-escaped, so it is unescaped before looking for the product id.
                Assert.Contains("chips_1", WWW.UnEscapeURL(host.Bodies.Last()));
                // Owned lists the purchases billing still holds; empty means the paid purchase was
                // consumed after the host's OK.
                Assert.Empty(Owned());
                Assert.True(UIProcessing.instance.IsNULL());

                // A paid purchase never validated is validated once billing comes up again.
                PaymentManager.instance.Uninitialize();
                // Set again before paying through Payment directly.
                Payment.TestPays = true;
                // Pays for chips_1 through the billing layer itself, bypassing PaymentManager,
                // with pid=1001 as the payload.
                Payment.makePayment("chips_1", "pid=1001");
                // One paid purchase is left owned and unconsumed.
                Assert.Single(Owned());
                // Starting billing again picks up the pending purchase and validates it.
                PaymentManager.instance.Initialize();
                TestHost.RunUntil(() => host.Count("pay_android.php") > 1);
                // A condition that never holds only lets 20 more rounds pass, so a duplicate
                // validation would show in the count.
                TestHost.RunUntil(() => false, 20);
                Assert.Equal(2, host.Count("pay_android.php"));
                // The recovered purchase's body ends with an empty targetUid.
                Assert.EndsWith("targetUid=", host.Bodies[1]);
                Assert.Empty(Owned());
            }
        }

        /// <summary>
        /// Returns the purchases billing reports as owned. The handler is attached only for the
        /// duration of requestPurchases, so the result stays null unless RequestPurchasesSuccess is
        /// raised before that call returns. Removing the handler afterwards keeps later calls from
        /// writing into a finished result.
        /// </summary>
        private static List<Purchase> Owned()
        {
            List<Purchase> owned = null;
            Action<List<Purchase>> handler = _List => owned = _List;
            Payment.RequestPurchasesSuccess += handler;
            Payment.requestPurchases();
            Payment.RequestPurchasesSuccess -= handler;
            return owned;
        }

        [Fact]
        public void EditorStorePricesTiersFromItsRubleTableAndSellsAtOnce()
        {
            // The editor store converts dollar costs with its own currency table; tiers
            // for coins keep their text.
            using (WebHost host = WebHost.Automation(TIERS))
            {
                // The editor store is a component, so it is added to a scene object and
                // initialized by hand.
                EditorPaymentManager editor = m_Ui.Add("editor_store").AddComponent<EditorPaymentManager>();
                editor.Initialize();
                List<PaymentManager.StoreTier> tiers = null;
                // Any error fails the test at once through Assert.Fail.
                editor.RequestStoreTiers(editor.ChipsItemsRequest, new Rect(), _Tiers => tiers = _Tiers, _Error => Assert.Fail(_Error));
                TestHost.RunUntil(() => tiers != null);

                // The expected price is computed with the same currency table, so the test checks
                // that this table is used rather than any exact figure.
                CurrencyInfo rub = new CurrencyInfo("{\"user_currency\":\"RUB\",\"currency_exchange\":0.3022965,\"currency_exchange_inverse\":3.3080105129,\"usd_exchange\":0.03022965,\"usd_exchange_inverse\":33.0801051286,\"currency_offset\":100}");
                // All three tiers come back, chips_2 included, because no device catalogue is
                // checked here.
                Assert.Equal(3, tiers.Count);
                // chips_2 has no price text in TIERS, so its price is derived from its 9.99 cost.
                Assert.Equal(rub.UsdPriceToString(9.99), tiers[1].Price);
                // The coins tier keeps the host's text, unconverted.
                Assert.Equal("50 coins", tiers[2].Price);

                // The editor purchase completes without waiting on any host, so no processing
                // overlay remains.
                editor.Purchase(tiers[0]);
                Assert.True(UIProcessing.instance.IsNULL());
            }
        }

        [Fact]
        public void GiftShopShowsVisibleGiftsLatelyBoughtFirstAndPricesThemInTheirCurrency()
        {
            // Gifts and currency formatting: chips gifts cost chips (nothing for a VIP account),
            // VIP gifts cost coins; property is told apart through the shop.
            ShopItem rose = new ShopItem { TypeID = "1", Name = "Rose", Cost = 1000 };
            // A VIP gift, priced in coins.
            ShopItem car = new ShopItem { TypeID = "2", Name = "Car", Cost = 5, IsVIP = true };
            // A property item, kept apart from gifts by its class.
            ShopItem house = new ShopItem { TypeID = "3", Name = "House", Cost = 90000, IsProperty = true };
            // The hidden class h and its item 4 must appear in no list.
            ShopManager.instance.Init(new[]
            {
                new ShopClass { ID = "g", Items = new[] { rose, car } },
                new ShopClass { ID = "h", IsHidden = true, Items = new[] { new ShopItem { TypeID = "4" } } },
                new ShopClass { ID = "p", IsProperty = true, Items = new[] { house } }
            }, 0.5f);
            // Marks the car as lately bought, which moves it ahead of the rose.
            ShopManager.instance.AddToPopular("2");

            // The car comes first through AddToPopular, then the rose. The house is property and
            // item 4 is hidden, so neither is listed.
            Assert.Equal(new[] { "2", "1" }, UIDialogShop.GetItems(ShopClassType.Gift).Select(i => i.TypeID).ToArray());
            Assert.Equal(new[] { "3" }, UIDialogShop.GetItems(ShopClassType.Property).Select(i => i.TypeID).ToArray());
            // IsProperty looks the TypeID up in the shop: 3 is in the property class, 9 is in no
            // class.
            Assert.True(new Property { TypeID = "3" }.IsProperty);
            Assert.False(new Property { TypeID = "9" }.IsProperty);

            // 1000 chips times 3 = 3000 chips.
            Assert.Equal(Utility.ToDisplayCurrencyString(3000), rose.GetCost(3));
            // 5 coins times 2 = 10, placed into the coins price text.
            Assert.Equal(Utility.StringFormat(Language.Get("STORE_COINS_PRICE"), 10L), car.GetCost(2));
            Account.instance.Info.Vip = true;
            // A VIP account pays nothing for a chips gift.
            Assert.Equal(Utility.ToDisplayCurrencyString(0), rose.GetCost(3));
            // Property still costs its full 90000 chips for a VIP.
            Assert.Equal(Utility.ToDisplayCurrencyString(90000), house.GetCost(1));
        }

        /// <summary>
        /// Builds daily-bonus info with three levels whose prizes carry the icons c1 to c3. A
        /// negative time till available marks the bonus as already open, and expiry is fixed at
        /// 86,400,000 ms.
        /// </summary>
        private static DailyBonusInfo Bonus(double _MillisTillAvailable, int _CurrentLevel)
        {
            return new DailyBonusInfo(XElement.Parse(string.Format(
                "<DAILY_BONUS MILLIS_TILL_AVAILABLE=\"{0}\" MILLIS_TILL_EXPIRED=\"86400000\" MAX_LEVEL=\"3\" CURRENT_LEVEL=\"{1}\">" +
                "<PRIZES LEVEL=\"1\"><PRIZE HAPPENED=\"0\" BORDER=\"0\" QUANTITY=\"1\" TYPE=\"chips\" ICON_ID=\"c1\" CAPTION_BIG=\"1000\"/></PRIZES>" +
                "<PRIZES LEVEL=\"2\"><PRIZE HAPPENED=\"0\" BORDER=\"0\" QUANTITY=\"1\" TYPE=\"chips\" ICON_ID=\"c2\" CAPTION_BIG=\"2000\"/></PRIZES>" +
                "<PRIZES LEVEL=\"3\"><PRIZE HAPPENED=\"0\" BORDER=\"0\" QUANTITY=\"1\" TYPE=\"chips\" ICON_ID=\"c3\" CAPTION_BIG=\"3000\"/></PRIZES></DAILY_BONUS>", _MillisTillAvailable, _CurrentLevel)));
        }

        [Fact]
        public void DailyBonusOpensByItselfOncePerOpenBonusAndNotAfterItsClaim()
        {
            // Daily-bonus timing.
            MarathonDailyBonus bonus = Account.instance.MarathonDailyBonus;
            // 3,600,000 ms is 3600 s, so LeftTime reads just under 3600 once a little time has
            // passed.
            Account.instance.DailyBonusInfo = Bonus(3600000, 2);
            bonus.Init();
            Assert.False(bonus.CanShow);
            Assert.InRange(bonus.LeftTime, 3590, 3600);

            Account.instance.DailyBonusInfo = Bonus(-1000, 2);
            // Open since -1000 ms; at level 2, today's prize is c2.
            Assert.True(bonus.CanShow);
            Assert.Equal("c2", bonus.CurrentDayPrize.Id);
            // Once it has opened by itself, it does not open again for the same open bonus.
            bonus.ShownWhenAvailable = true;
            Assert.False(bonus.CanShow);

            // Init clears the shown flag, so the bonus can show again.
            bonus.Init();
            Assert.True(bonus.CanShow);
            // Claiming stores the claim time, and CanShow is false from then on.
            bonus.SaveClaimTime();
            Assert.False(bonus.CanShow);
            // The claim is kept across a restart: the stale info still shows nothing.
            bonus.Init();
            Assert.False(bonus.CanShow);

            // The day cards: collected days, today, and the wait for the next day once claimed.
            DailyBonusInfo open = Bonus(-1000, 2);
            // One card per level, read at level 2.
            MarathonBonusItem[] days = open.Prizes.Select(p => new MarathonBonusItem(open, p)).ToArray();
            Assert.Equal(new[] { true, false, false }, days.Select(d => d.IsPrevious).ToArray());
            Assert.Equal(new[] { false, true, false }, days.Select(d => d.IsCurrent).ToArray());
            // While the bonus is open, no card has a wait.
            Assert.All(days, d => Assert.Equal(0d, d.LeftTime));

            // Claimed: level 3 is next, available in 7,200,000 ms, which is 7200 s.
            DailyBonusInfo claimed = Bonus(7200000, 3);
            MarathonBonusItem next = new MarathonBonusItem(claimed, claimed.Prizes[2]);
            Assert.False(next.IsCurrent);
            Assert.InRange(next.LeftTime, 7190d, 7200d);
            // Day numbers count from 1, so level 3's card is day 3.
            Assert.Equal(3, next.DayNumber);
        }

        [Fact]
        public void SwitchAccountOfferSwitchesOnlyWhenAsked()
        {
            int closed = 0, switched = 0;
            // The offer names the old account by its nick; the callbacks only count how often they
            // ran.
            UILoginRewardSwitchAccount.Create(m_Ui.Root, "switch", new Rect(0f, 0f, 700f, 400f), new PlayerInfo { ID = 7, Nick = "Old" }, () => closed++, () => switched++);
            Assert.Contains(m_Ui.Find<UIText>(), t => t.Text.Contains("Old"));
            // Stay only closes.
            Button("stay").Action();
            Assert.Equal(new[] { 1, 0 }, new[] { closed, switched });
            // Switch closes as well, so the totals become 2 closes and 1 switch.
            Button("switch").Action();
            Assert.Equal(new[] { 2, 1 }, new[] { closed, switched });
        }

        [Fact]
        public void QuestsPageClaimsAFinishedQuestAndOffersTheWayToAnUnfinishedOne()
        {
            // Quest claim.
            DailyQuestManager.Init(new[]
            {
                new QuestInfo { ID = 11, Name = "Win", RequiredProgress = 3, CurrentProgress = 3, Done = true, RewardChips = 500 },
                new QuestInfo { ID = 12, Name = "Play", RequiredProgress = 5, CurrentProgress = 1, JumpDestination = "PROFILE_WINDOW" }
            });
            using (FakeGameServer server = new FakeGameServer())
            {
                // The menu is created on its own and then moved under the scene root.
                MenuQuests.Instantiate();
                UnityEngine.Object.FindObjectsOfType<UIDailyQuests>().Single().transform.SetParent(m_Ui.Root.transform, false);
                // The unfinished quest 12 gets a go button; Button throws if it is missing.
                Assert.NotNull(Button("go_12"));
                Button("claim_11").Action();
                // AnswerNext returns the command the claim sent, with -q11 naming the quest.
                Assert.Equal("CLAIMQUESTREWARD -q11", server.AnswerNext());
                TestHost.RunUntil(() => DailyQuestManager.GetFullQuestInfo(11).Claimed);
                // Three more rounds let the page redraw after the claim.
                TestHost.RunUntil(() => false, 3);

                Assert.True(DailyQuestManager.GetFullQuestInfo(11).Claimed);
                // Quest 11 was the only unclaimed one.
                Assert.Equal(0, DailyQuestManager.UnclaimedQuests);
                Assert.DoesNotContain(m_Ui.Find<UIButton>(), b => b.name == "claim_11");
                // The claim button is replaced by a claimed label.
                Assert.Contains(m_Ui.Find<UIText>(), t => t.name == "claimed_11");
            }
        }

        [Fact]
        public void LotteryScratchSpendsATicketAndRevealsWhatCameUp()
        {
            // The ticket from SEELOTTERYTICKET; scratching sends USELOTTERYTICKET.
            using (FakeGameServer server = new FakeGameServer())
            {
                LotteryDesc lottery = null;
                // The reply is delivered through the callback; any error fails the test.
                GameClient.instance.Send(new SeeLotteryTicket(_Lottery => lottery = _Lottery, _Error => Assert.Fail(_Error)));
                Assert.Equal("SEELOTTERYTICKET", server.AnswerNext());
                TestHost.RunUntil(() => lottery != null);

                UILottery.Instantiate(m_Ui.Root, "Lottery", new Rect(0f, 0f, 900f, 600f), lottery, new UILottery.UISettings(), () => { }, m_Ui.Root);
                // Before scratching, every coefficient is hidden behind "?".
                Assert.All(m_Ui.Find<UIText>().Where(t => t.name.StartsWith("coefficient_")), t => Assert.Equal("?", t.Text));
                Button("scratch").Action();
                Assert.Equal("USELOTTERYTICKET", server.AnswerNext());
                // One of the account's 3 tickets is spent.
                TestHost.RunUntil(() => Account.instance.Info.LotteryTicketsNum == 2);

                Assert.Equal(2, Account.instance.Info.LotteryTicketsNum);
                // The revealed values come from the server's reply, in display order.
                Assert.Equal(new[] { "0.1", "0.5", "1" }, m_Ui.Find<UIText>().Where(t => t.name.StartsWith("coefficient_")).Select(t => t.Text).ToArray());
                Assert.Equal(new[] { "x1", "x2" }, m_Ui.Find<UIText>().Where(t => t.name.StartsWith("multiplier_")).Select(t => t.Text).ToArray());
                Assert.NotNull(Button("more"));
            }
        }

        [Fact]
        public void GeneralSettingsSwitchStoresTheAccountOption()
        {
            // The settings screen opens on General; a switch stores its option at once.
            bool vibration = Account.instance.EnableVibration;
            MenuSettings.Instantiate();
            UnityEngine.Object.FindObjectsOfType<UISettings>().Single().transform.SetParent(m_Ui.Root.transform, false);
            UINode row = m_Ui.Find<UINode>().First(n => n.name == "vibration");
            // The first active button in the vibration row is its switch; inactive buttons are
            // skipped by the false argument.
            row.GetComponentsInChildren<UIButton>(false).First().Action();
            // The flag flips at once, with no save step.
            Assert.Equal(!vibration, Account.instance.EnableVibration);
            Account.instance.EnableVibration = vibration;
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void CardsSettingsPageShowsTheFourOfDiamondsBesideTheAce(bool _Hints)
        {
            // The cards page, hints on or off: the sixth card ends before the last one starts.
            bool hints = Account.instance.EnableCardHints;
            Account.instance.EnableCardHints = _Hints;
            UISettingsCards.Create(m_Ui.Root, "cards", new Rect(0f, 0f, 1000f, 600f));
            // Restored right after the page is built, so the layout checked is the one made with
            // _Hints.
            Account.instance.EnableCardHints = hints;
            Func<string, Rect> card = _Name => m_Ui.Find<UIImage>().First(i => i.name == _Name).Rect;
            Assert.True(card("FourDiamonds").xMax <= card("AceClubs").xMin);
        }

        [Fact]
        public void PushSettingsPageLoadsTheServersFlagsAndSendsEveryChange()
        {
            // GETSETTINGS fills the page; a switch sends all flags with UPDATESETTINGS.
            using (FakeGameServer server = new FakeGameServer())
            {
                // Creating the page sends GETSETTINGS at once.
                UISettingsPush.Create(m_Ui.Root, "push", new Rect(0f, 0f, 1000f, 600f));
                Assert.Equal("GETSETTINGS", server.AnswerNext());
                // The messages row exists only after the reply has been handled.
                TestHost.RunUntil(() => m_Ui.Find<UINode>().Any(n => n.name == "messages"));

                UINode row = m_Ui.Find<UINode>().First(n => n.name == "messages");
                row.GetComponentsInChildren<UIButton>(false).First().Action();
                // All five flags are sent, not only the one that was switched.
                Assert.Equal("UPDATESETTINGS -d1 -f0 -m1 -g1 -i0", server.AnswerNext());
            }
        }

        [Fact]
        public void DeepLinksBuyTheTierTheyNameAndRedeemACode()
        {
            // Through UrlProcessor: a "buy" link picks its tier by id from the loaded list;
            // a tier for coins is bought from the game server (BUYITEM), not from Google Play.
            using (WebHost host = WebHost.Automation(TIERS))
            using (FakeGameServer server = new FakeGameServer())
            {
                PaymentManager.instance.Initialize();
                // The link names gold_chips, a tier priced in coins.
                UrlProcessor.Open("pil://cmd/chips?tier_id=gold_chips&type=buy");
                // The tier list is fetched before the purchase; the rounds after it let the
                // purchase go out.
                TestHost.RunUntil(() => host.Count("store_tiers.php") > 0);
                TestHost.RunUntil(() => false, 20);
                // The coins tier is bought with BUYITEM on the game server.
                Assert.Equal("BUYITEM -tVR -igold_chips", server.AnswerNext());
                TestHost.RunUntil(() => UIProcessing.instance.IsNULL());
                Assert.True(UIProcessing.instance.IsNULL());

                // The code is URL-decoded to "AB C" and then form-encoded, so the space becomes
                // "+".
                UrlProcessor.Open("pil://cmd/redeem?code=AB%20C");
                Assert.Equal("REDEEM -cAB+C", server.AnswerNext());
            }
        }

        [Fact]
        public void LobbyBannersShowNothingWhenTheAdHostHasNone()
        {
            // Ads have nothing to show; the lobby keeps its own view.
            using (WebHost host = WebHost.Automation("[]"))
            {
                bool loaded = false;
                List<AdvertisingManager.BannerMetrics> places = new List<AdvertisingManager.BannerMetrics> { new AdvertisingManager.BannerMetrics(new Rect(0f, 0f, 300f, 100f), "lobby_center_rect") };
                AdvertisingManager.instance.RequestNewAd(AdvertisingManager.AdLocation.LOBBY, places, () => loaded = true);
                TestHost.RunUntil(() => host.Count("banners.php") > 0);
                TestHost.RunUntil(() => false, 20);

                // The location and the one requested place appear in the query.
                Assert.StartsWith("/poker/automation/banners.php?location=LOBBY&places=lobby_center_rect", host.Requests[0]);
                // The callback runs only when an ad loads, so it never runs here.
                Assert.False(loaded);
                Assert.False(AdvertisingManager.instance.AdIsValid(AdvertisingManager.AdLocation.LOBBY, "lobby_center_rect"));
                // No ad views are created for a place with no valid ad.
                Assert.Empty(AdvertisingManager.instance.CreateAdView((_Rect, _Place) => m_Ui.Root, UICamera.viewPort, AdvertisingManager.AdLocation.LOBBY, null, null));
            }
        }
    }
}

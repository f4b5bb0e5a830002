using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The stand-in device as the game meets it: text typed on the soft keyboard reaches
    /// the field being edited, the back key, the Tango app and sibling apps the device settings
    /// install, the location fix and the SMS composer.
    /// </summary>
    public class DeviceTests : IDisposable
    {
        private readonly UiScene m_Ui = new UiScene();
        private readonly PlayerInfo m_Account = Account.instance.Info;
        private readonly List<string> m_Log = new List<string>();

        public DeviceTests()
        {
            Account.instance.Info = new PlayerInfo { ID = 1001, Nick = "Guest1001", Amount = 5000 };
            Application.logMessageReceived += OnLog;
            PlayerLoop.Frame(0.02f);
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            File.Delete(DeviceSettings);
            Account.instance.Info = m_Account;
            m_Ui.Dispose();
        }

        private void OnLog(string _Text, string _Stack, LogType _Type)
        {
            m_Log.Add(_Text);
        }

        /// <summary>The settings file of the device the tests run on.</summary>
        private static string DeviceSettings
        {
            get { return Path.Combine(Environment.GetEnvironmentVariable("UNITY_DEVICE_ROOT"), "device.xml"); }
        }

        /// <summary>Taps the field (it opens the keyboard), types _Text and presses Done.</summary>
        private static void Type(UITextField _Field, string _Text)
        {
            _Field.BeginEditing();
            Assert.True(AndroidDevice.KeyboardVisible);
            AndroidDevice.TypeOnKeyboard(_Text);
            Assert.True(TestHost.RunUntil(() => !_Field.IsEditing, 20), "Done did not end the edit");
            Assert.False(AndroidDevice.KeyboardVisible);
        }

        [Fact]
        public void TypedSearchFindsAPlayer()
        {
            // The search page's query field.
            using (FakeGameServer server = new FakeGameServer())
            {
                UIFriends.Create(m_Ui.Root, "friends", new Rect(0f, 0f, 1200f, 600f), UIFriends.PageType.Search, null, null, false);
                string x;
                server.Next("GETSTRANGERS", out x);
                server.Answer(x, "GETSTRANGERS");
                Type(m_Ui.Find<UITextField>().First(_Field => _Field.name == "query"), "Erin");
                Assert.Equal("FINDUSERS -qErin -l20", server.Next(out x));
                server.Answer(x, "FINDUSERS");
                Assert.Contains("Erin", m_Ui.Find<UIPlayersListItem>().Select(_Item => _Item.Player.Nick));
                // The card shows the first player found, not the stranger shown before.
                Assert.Equal("Erin", m_Ui.Find<UIPlayerProfileCompact>().Single().Player.Nick);
            }
        }

        [Fact]
        public void TypedMessageIsPostedToTheThread()
        {
            // The answer field under the open thread.
            using (FakeGameServer server = new FakeGameServer())
            {
                UISignals.Create(m_Ui.Root, "signals", new Rect(0f, 0f, 1200f, 600f), UISignals.PageType.Messages, null, null, UITabbedWindow.ViewMode.Window, false);
                string x;
                server.Next("GETMESSAGETHREADS", out x);
                server.Answer(x, "GETMESSAGETHREADS");
                Type(m_Ui.Find<UITextField>().First(_Field => _Field.name == "input"), " See you there ");
                Assert.Equal("POSTMESSAGE -t700 -s" + WWW.EscapeURL("See you there"), server.Next(out x));
                Assert.Equal("GETMESSAGETHREADS", server.Next(out x));
            }
        }

        [Fact]
        public void TypedNickIsSetInTheNickField()
        {
            // The profile's own nick field.
            using (FakeGameServer server = new FakeGameServer())
            {
                UIPlayerNick nick = UIPlayerNick.Create(m_Ui.Root, "nick", new Rect(0f, 0f, 300f, 41f), Account.instance.Info, UIRender.GetStyle("profile_name"), true);
                Type(nick.GetComponentInChildren<UITextField>(), "Lucky Ann");
                string x;
                Assert.Equal("SETNICK -n" + WWW.EscapeURL("Lucky Ann"), server.Next(out x));
                server.Reply(x, "OK");
                Assert.Equal("Lucky Ann", Account.instance.Info.Nick);
            }
        }

        [Fact]
        public void BackKeyAsksThenLeavesTheTable()
        {
            // Android's back key at a table brings the leave dialog; Yes leaves.
            TablesTests.AtTable(0, (views, server) =>
            {
                TablesTests.OpenTable(views, server, false);
                Input.PressKey(KeyCode.Escape);
                Assert.True(TestHost.RunUntil(() => TestHost.Shows(Language.Get("DIALOG_LEAVE_TABLE_TITLE")), 20), "no leave dialog");
                UnityEngine.Object.FindObjectsOfType<UIButton>().Last(_Button => _Button.Text == Language.Get("DIALOG_QUIT_YES")).Action();
                Assert.False(views.GetViewInSlot(MultiviewSlot.TopLeft) is Blackjack, "the table stayed");
                string x;
                Assert.Equal("BLACKJACK_LEAVE -d55", server.Next("BLACKJACK_LEAVE", out x));
            });
        }

        [Fact]
        public void StartWithTangoInstalledLogsInThroughTangoAndAddsTheTangoFriends()
        {
            // The Tango login type (as MenuUtils.TryLoginToTango leaves it) on a device
            // whose Tango app is signed in: LOGINTANGO with its user, and on a new account its
            // friends.
            File.WriteAllText(DeviceSettings, "<DEVICE><TANGO ID=\"t-42\" TOKEN=\"tt-42\" NAME=\"Ann Lee\" FIRST_NAME=\"Ann\" LAST_NAME=\"Lee\">" +
                "<FRIEND ID=\"t-7\" NAME=\"Bob\"/><FRIEND ID=\"t-8\" NAME=\"Cleo\"/></TANGO></DEVICE>");
            AccountType type = Account.instance.LoginType;
            string token = Account.instance.AuthToken;
            Account.instance.SetAuthData(string.Empty, AccountType.Tango);
            try
            {
                using (NetworkTests network = new NetworkTests())
                using (NetworkTests.BootedGame game = new NetworkTests.BootedGame(network, (_Command, _X) => _Command.StartsWith("LOGINTANGO") ? TestHost.StandInReply("LOGINGUEST", _X) : null))
                {
                    Assert.True(game.WaitForMainMenu(), "the main menu did not open");
                    Assert.Contains(game.Commands(), _Command => _Command.StartsWith("LOGINTANGO -iblackjack -ut-42 -ttt-42 -dAnn+Lee -fAnn -sLee "));
                    Assert.True(TestHost.RunUntil(() => game.Commands().Contains("ADDTANGOFRIENDS -ft-7,t-8"), 100), "no friends added");
                    Assert.Equal(AccountType.Tango, Account.instance.LoginType);
                }
            }
            finally
            {
                Account.instance.SetAuthData(token, type);
            }
        }

        [Fact]
        public void SiblingAppsSharedLoginIsTakenAtStartUnlessItsTypeIsUnknown()
        {
            // The account reads the login a sibling app shares through its content provider.
            AccountType type = Account.instance.LoginType;
            string token = Account.instance.AuthToken;
            try
            {
                // A new device: no login of the game's own is kept yet.
                PlayerPrefs.DeleteKey("AuthToken");
                PlayerPrefs.DeleteKey("LoginType");
                File.WriteAllText(DeviceSettings, "<DEVICE><APP SCHEMES=\"roulette\" PROVIDER=\"content://com.example.roulette.login\" LOGIN_TYPE=\"guest\" LOGIN_TOKEN=\"tok-77\"/></DEVICE>");
                Account shared = new Account();
                Assert.Equal("tok-77", shared.AuthToken);
                Assert.Equal(AccountType.Guest, shared.LoginType);
                Assert.True(HWUtils.canOpenUrl("roulette://"));

                // A login type the game does not know is not taken, nor its token.
                File.WriteAllText(DeviceSettings, "<DEVICE><APP PROVIDER=\"content://com.example.roulette.login\" LOGIN_TYPE=\"\" LOGIN_TOKEN=\"tok-78\"/></DEVICE>");
                Account.instance.SetAuthData(string.Empty, AccountType.Guest);
                Assert.NotEqual("tok-78", new Account().AuthToken);
            }
            finally
            {
                Account.instance.SetAuthData(token, type);
            }
        }

        [Fact]
        public void ProfileLocationSendsTheDevicesFix()
        {
            // The profile's location button (GameManager.UpdateLocation) on a device with a fix.
            File.WriteAllText(DeviceSettings, "<DEVICE><LOCATION LATITUDE=\"48.8584\" LONGITUDE=\"2.2945\"/></DEVICE>");
            using (NetworkTests network = new NetworkTests())
            using (NetworkTests.BootedGame game = new NetworkTests.BootedGame(network))
            {
                Assert.True(game.WaitForMainMenu(), "the main menu did not open");
                MenuProfile.Instantiate();
                UIButton location = null;
                Assert.True(TestHost.RunUntil(() => (location = UnityEngine.Object.FindObjectsOfType<UIButton>().FirstOrDefault(_Button => _Button.name == "location")) != null, 100));
                location.Action();
                Assert.True(TestHost.RunUntil(() => game.Commands().Any(_Command => _Command.StartsWith("UPDATELOCATION -a48.8584 -b2.2945 ")), 100), "no location sent");
            }
        }

        [Fact]
        public void SmsInviteComposesTheRedeemText()
        {
            // The invite dialog's SMS button, offered when the device can compose one.
            Assert.True(InviteManager.IsSMSAvailable);
            InviteManager.InviteBySMS("R-1001");
            string text = Language.Get("FRIENDS_INVITE_DIALOG_SMS_TEXT").StringFormat("R-1001", AppConfig.LOCALIZED_TITLE_NAME);
            Assert.Contains("SMS composer: to \"\": " + text, m_Log);
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The core services as the game's own code uses them: the settings file through AppConfig, the
    /// texts through Language, preference storage through MutualPlayerPrefs and the device's
    /// SharedPreferences, remote configuration through RemoteConfig.Load and
    /// HttpManager's proxy fallback.
    /// </summary>
    public class CoreTests
    {
        [Fact]
        public void SettingsFileLoadsThroughAppConfig()
        {
            // The expected values are those of the settings file the tests run with, so a
            // different settings file fails here and not in the screens that read these members.
            Assert.Equal(GameID.BLACKJACK, AppConfig.GAME_ID);
            Assert.True(AppConfig.IS_BLACKJACK);
            Assert.False(AppConfig.IS_HD);
            Assert.True(AppConfig.SUPPORT_MULTIVIEW);
            Assert.Equal(typeof(UISplashPoker), AppConfig.SPLASH_TYPE);
            Assert.Equal("login", AppConfig.SHARED_PREFERENCE_NAMES.LOGIN);
            Assert.Equal(Project.SendChipsMode.SendAndBuy, AppConfig.SEND_CHIPS_MODE);
            Assert.Equal("content://com.example.blackjack.login", AppConfig.CONTENT_PROVIDER.Uri);
            Assert.Equal(string.Empty, AppConfig.DEFAULT_URL_SCHEME);

            // Every host is this machine. The code builds web hosts as base.{domain} and
            // resource.{domain}.
            foreach (string prefix in new[] { "base.", "resource." })
            {
                // The host is taken from System.Uri's parse of the joined string, so the check
                // holds only if scheme, prefix and domain together yield the loopback host. A
                // string that is not an absolute URI makes the constructor throw and fails the
                // test.
                Uri uri = new Uri(AppConfig.DEFAULT_HTTP_SCHEME + prefix + AppConfig.AUTOMATION_DOMAIN_NAME + "/poker/");
                Assert.Equal("127.0.0.1", uri.Host);
            }
            Assert.Equal("127.0.0.1", new Uri(AppConfig.DEFAULT_HTTP_SCHEME + AppConfig.SUPPORT_DOMAIN_NAME).Host);
            Assert.Equal("127.0.0.1", new Uri(AppConfig.STATISTIC_HOST).Host);
            Assert.Equal("127.0.0.1", new Uri(AppConfig.PUBLIC_DOMAIN_NAME).Host);
            // The game-server host has no scheme, so it is checked as text: the loopback address,
            // then a colon and a port.
            Assert.StartsWith("127.0.0.1:", AppConfig.CM4_SERVER_HOST);
        }

        [Fact]
        public void LanguageGivesTextsDefaultsAndKeys()
        {
            Assert.Equal("OK", Language.Get("GENERAL_OK"));
            Assert.Equal("en", Language.Current);
            // A login error the strings do not know falls back to the server's message.
            Assert.Equal("server text", Language.Get("LOGIN_ERROR_99999", true, "server text"));
            // The three-argument call above returns its default for a key the texts lack, while
            // this plain call returns the key itself.
            Assert.Equal("NO_SUCH_KEY", Language.Get("NO_SUCH_KEY"));
            // This only checks that the formatted text contains the number, so it holds whatever
            // words surround the placeholder in the English text.
            Assert.Contains("3", Utility.StringFormat(Language.Get("NOTIFICATION_BOX_DAYS_AGO"), 3));

            // ShowLanguageKeys is static and makes Get return the key instead of the text. It is
            // reset in finally so that a failed assertion cannot leave every later test seeing
            // keys.
            Language.ShowLanguageKeys = true;
            try
            {
                Assert.Equal("GENERAL_OK", Language.Get("GENERAL_OK"));
            }
            finally
            {
                Language.ShowLanguageKeys = false;
            }
        }

        [Fact]
        public void EveryLanguageKeyOfTheCodeHasAText()
        {
            // This scans the source folders of the repository, not the running game, so keys that
            // the code only builds at run time are never checked.
            string root = TestHost.RepositoryRoot();
            HashSet<string> missing = new HashSet<string>();
            // Only these three folders under the root are read; a Language.Get call elsewhere is
            // not covered.
            foreach (string part in new[] { "001_part", "002_Network", "003_part" })
            {
                foreach (string file in Directory.GetFiles(Path.Combine(root, part), "*.cs", SearchOption.AllDirectories))
                {
                    // The pattern accepts only a literal key of capitals, digits and underscores
                    // as the first argument, followed by a comma or the closing parenthesis. For
                    // example, Language.Get("GENERAL_OK") and Language.Get( "LOGIN_X", true, s)
                    // match, but Language.Get(key) does not.
                    foreach (Match match in Regex.Matches(File.ReadAllText(file), "Language\\.Get\\s*\\(\\s*\"([A-Z0-9_]+)\"\\s*[,)]"))
                    {
                        string key = match.Groups[1].Value;
                        // The control character is a default no text is expected to equal, so
                        // getting it back means the key has no text. Collecting into a set names
                        // each missing key once in the failure message.
                        if (Language.Get(key, true, "\u0001") == "\u0001")
                        {
                            missing.Add(key);
                        }
                    }
                }
            }
            Assert.Empty(missing);
        }

        [Fact]
        public void PlatformPreferenceMovesIntoPlayerPrefs()
        {
            // The login type another app of the family stored in the shared "login" file.
            PlayerPrefsController.DeleteKey("LoginType");
            // Deleting the PlayerPrefs key first leaves the platform file as the only source. The
            // two stores use different key names, LoginType and LoginMethod, and the value is
            // committed through the Java editor, as another app of the family would write it.
            Commit(Edit(AppConfig.SHARED_PREFERENCE_NAMES.LOGIN).Call<AndroidJavaObject>("putString", "LoginMethod", "Facebook"));

            // The Guest default is not used because the platform file holds a value, which comes
            // back as the AccountType name.
            Assert.Equal(AccountType.Facebook.ToString(), MutualPlayerPrefs.GetLoginType(AccountType.Guest.ToString()));

            // It now lives in PlayerPrefs only.
            Assert.Equal("Facebook", PlayerPrefsController.GetString("LoginType", null));
            // A fresh AndroidSharedPreferences over the same file confirms the platform key was
            // removed, so a later read cannot migrate it again.
            Assert.False(new AndroidSharedPreferences(AppConfig.SHARED_PREFERENCE_NAMES.LOGIN).ContainsKey("LoginMethod"));
        }

        [Fact]
        public void PlayerPrefsValueWinsAndClearsThePlatformCopy()
        {
            MutualPlayerPrefs.SetLoginType("Guest");
            Commit(Edit(AppConfig.SHARED_PREFERENCE_NAMES.LOGIN).Call<AndroidJavaObject>("putString", "LoginMethod", "Normal"));

            // Both stores hold a value here, Guest in PlayerPrefs and Normal on the platform. The
            // PlayerPrefs one is returned, the Facebook default is ignored, and the platform copy
            // is still dropped.
            Assert.Equal("Guest", MutualPlayerPrefs.GetLoginType("Facebook"));
            Assert.False(new AndroidSharedPreferences(AppConfig.SHARED_PREFERENCE_NAMES.LOGIN).ContainsKey("LoginMethod"));
        }

        [Fact]
        public void RemoteConfigLoadsFromTheAutomationHost()
        {
            // The reply mixes readable values with ones that cannot be used: a non-number for the
            // maximum days and an unknown send-chips mode. Both must fall back to their defaults
            // below.
            using (WebHost host = WebHost.Automation("{\"rc_site_url\":\"http://127.0.0.1:8080/site\",\"rc_cm_force_alt\":\"1\",\"rc_irate_maxdays\":\"x\",\"rc_send_chips_mode\":\"Unknown\",\"rc_avaible_login_types\":\"0,2\"}"))
            {
                bool updated = false;
                Action onUpdate = () => updated = true;
                RemoteConfig.OnUpdateConfig += onUpdate;
                GameObject boot = new GameObject("GameManager");
                GameManager manager = boot.AddComponent<GameManager>();
                // Only the coroutine host is wanted here, not the game's start.
                manager.enabled = false;
                try
                {
                    RemoteConfig.Load(false);
                    // RunUntil's result is not asserted here. The updated flag is checked after
                    // cleanup, so the handler and the GameManager object are removed first even
                    // when the load never finishes.
                    TestHost.RunUntil(() => updated, 300, 0.05f);
                }
                finally
                {
                    // OnUpdateConfig is a static event, so a handler left on it would keep this
                    // test's closure alive and run again on later loads.
                    RemoteConfig.OnUpdateConfig -= onUpdate;
                    UnityEngine.Object.DestroyImmediate(boot);
                }

                Assert.True(updated);
                // host.Requests holds paths with their query strings in arrival order. The first
                // entry is the settings request, which must start with the android client type and
                // end with the guest flag.
                Assert.StartsWith("/poker/automation/rc_settings.php?clientType=android&", host.Requests[0]);
                Assert.EndsWith("&isGuest=0", host.Requests[0]);
                Assert.True(RemoteConfig.Complete);
                Assert.Equal("http://127.0.0.1:8080/site", RemoteConfig.DomainName);
                // The string "1" in the reply is read as true.
                Assert.True(RemoteConfig.ServerAltForce);
                // Unreadable values fall back to the defaults.
                Assert.Equal(5, RemoteConfig.RateMaxDays);
                Assert.Equal(Project.SendChipsMode.SendAndBuy, RemoteConfig.SendChipsMode);
                Assert.Equal(new List<AccountType> { AccountType.Guest, AccountType.Facebook }, RemoteConfig.AvaibleLoginTypes);
                // A missing fractional key gives its default also where the device writes 0,2.
                System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
                // German culture writes 0.2 as 0,2, so this shows the default is not formatted and
                // re-read through the current culture. The culture is per thread and is restored
                // in finally so later tests on this thread format numbers normally.
                System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                try { Assert.Equal(0.2f, RemoteConfig.RateWinCoeff); }
                finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
                // The reply is kept for the next start.
                Assert.Contains("rc_site_url", PlayerPrefsController.GetString("REMOTE_CONFIG_1", "{}"));
            }
        }

        [Fact]
        public void RequestWithoutTheHostsMarkerIsRetriedThroughTheRemoteConfigsProxy()
        {
            // A direct reply lacking P-Magic-Token goes again through rc_proxy_url as a form.
            TestHost.NewSingletons();
            // The host answers the settings path with a reply naming its own proxy path, and every
            // other path with "relayed". That text reaching the callback therefore proves the
            // request went through the proxy.
            using (WebHost host = new WebHost("http://127.0.0.1:8080/poker/", _Path =>
                _Path.StartsWith("/poker/automation/rc_settings.php") ? "{\"rc_proxy_url\":\"http://127.0.0.1:8080/poker/proxy/\"}" : "relayed"))
            using (System.Net.Http.HttpClient probe = new System.Net.Http.HttpClient())
            {
                GameObject boot = new GameObject("GameManager");
                boot.AddComponent<GameManager>().enabled = false;
                HttpManager.Request result = null;
                bool updated = false;
                Action onUpdate = () => updated = true;
                RemoteConfig.OnUpdateConfig += onUpdate;
                try
                {
                    RemoteConfig.Load(false);
                    // The proxy URL comes from this reply, so the load must finish before the
                    // direct request is made.
                    Assert.True(TestHost.RunUntil(() => updated, 300, 0.05f));
                    // The direct host: a plain listener without the marker header.
                    System.Net.HttpListener direct = new System.Net.HttpListener();
                    // A plain listener on another port plays the direct target.
                    direct.Prefixes.Add("http://127.0.0.1:8081/");
                    direct.Start();
                    // The task serves exactly one request and closes it with an empty reply
                    // carrying no marker header. A second direct request would get no answer.
                    System.Threading.Tasks.Task.Run(() => { System.Net.HttpListenerContext c = direct.GetContext(); c.Response.Close(); });
                    try
                    {
                        HttpManager.GETCoroutine("test", "http://127.0.0.1:8081/page", _Request => result = _Request);
                        TestHost.RunUntil(() => result != null, 300, 0.05f);
                    }
                    finally
                    {
                        // Closing in finally frees the port even when the wait above fails.
                        direct.Close();
                    }
                }
                finally
                {
                    RemoteConfig.OnUpdateConfig -= onUpdate;
                    UnityEngine.Object.DestroyImmediate(boot);
                }
                Assert.True(result.isSuccess);
                Assert.Equal("relayed", result.text);
                // Exactly one call reached the proxy path, and its query starts with rand=.
                Assert.Equal(1, host.Count("/poker/proxy/?rand="));
                // Bodies runs parallel to Requests, so the proxy request's index in one gives its
                // form body in the other.
                string form = host.Bodies[host.Requests.FindIndex(_Path => _Path.StartsWith("/poker/proxy/"))];
                Assert.Contains("httpUrl=" + WWW.EscapeURL("http://127.0.0.1:8081/page"), form);
                Assert.Contains("httpMethod=GET", form);
            }
        }

        private static AndroidJavaObject Edit(string _File)
        {
            // Opens an editor on the named shared-preferences file through the platform's Java
            // edit call. Its writes are stored only once Commit is called on it.
            return HWUtils.GetSharedPreferences(_File).Call<AndroidJavaObject>("edit");
        }

        private static void Commit(AndroidJavaObject _Editor)
        {
            // commit reports whether the write was stored. Asserting it makes a failed write fail
            // here instead of at a later read.
            Assert.True(_Editor.Call<bool>("commit"));
        }
    }
}

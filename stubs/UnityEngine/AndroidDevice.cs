// Stand-in for the Android device and the game's own Java plugins on it (AndroidJavaObject hands it
// every call it does not answer itself). What the device is comes from its settings file, device.xml
// in the device folder (no file: a 1280x720 phone at 320 dpi with no other apps):
//   <DEVICE WIDTH="1280" HEIGHT="720" DPI="320" MODEL=".." LANGUAGE="en" COUNTRY="US" TIME_ZONE=".." CHARGE="100">
//     <LOCATION LATITUDE=".." LONGITUDE=".."/>                      the location fix (none: no fix)
//     <TANGO ID=".." TOKEN=".." NAME=".." FIRST_NAME=".." LAST_NAME="..">   the Tango app, signed in
//       <FRIEND ID=".." NAME=".." HAS_APP="1"/>*
//     </TANGO>
//     <APP SCHEMES="a,b" PROVIDER="content://.." LOGIN_TYPE="guest" LOGIN_TOKEN=".."/>*   sibling apps
//     <PRODUCT ID=".." PRICE="4.99" LOCALIZED_PRICE="€4.99" CURRENCY="EUR"/>*   the Play store's catalogue
//   </DEVICE>
// The plugins: com.casino.utils.HWUtils (package facts from the app's settings file Project.xml, the
// locale, diagonal, charge, installed apps' URL schemes, the login shared through content providers),
// com.casino.tango.Tango (answers through UnitySendMessage to TangoController), the soft keyboard
// com.casino.utils.UIKeyboard (holds the field's text; the player types on it), the location plugin,
// Google Cloud Messaging's register and the SMS composer (the composed text goes to the log).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace UnityEngine
{
    public static class AndroidDevice
    {
        private const string HW_UTILS = "com.casino.utils.HWUtils";
        private const string TANGO = "com.casino.tango.Tango";
        private const string KEYBOARD = "com.casino.utils.UIKeyboard";
        private const string LOCATION = "com.casino.service.AndroidLocationManager";
        private const string GCM = "com.google.android.gms.gcm.GoogleCloudMessaging";
        private const string SMS = "com.casino.service.SmsProvider";

        private static bool s_KeyboardVisible;
        private static string s_KeyboardText = string.Empty;
        private static AndroidJavaRunnable s_KeyboardDone;
        private static LocationServiceStatus s_LocationStatus;
        private static string[] s_SharedLogin;
        private static DateTime s_SharedLoginTime;

        /// <summary>
        /// The device's settings file: device.xml in the device folder (read at each use).
        /// </summary>
        private static string SettingsPath
        {
            get { return Path.Combine(Application.deviceRoot, "device.xml"); }
        }

        private static XElement Settings
        {
            get { return File.Exists(SettingsPath) ? XDocument.Load(SettingsPath).Root : new XElement("DEVICE"); }
        }

        private static string Setting(string _Name, string _Default)
        {
            return (string)Settings.Attribute(_Name) ?? _Default;
        }

        internal static int ScreenSize(string _Name, int _Default)
        {
            return int.Parse(Setting(_Name, _Default.ToString()));
        }

        /// <summary>
        /// The device settings' elements named _Name (the billing stand-in sells the PRODUCT ones).
        /// </summary>
        public static IEnumerable<XElement> SettingsElements(string _Name)
        {
            return Settings.Elements(_Name);
        }

        // The keyboard, as the player's finger uses it

        /// <summary>Whether the soft keyboard is shown (a text field is being edited).</summary>
        public static bool KeyboardVisible
        {
            get { return s_KeyboardVisible; }
        }

        /// <summary>
        /// Types _Text on the shown keyboard in place of the field's text, then presses its Done key.
        /// </summary>
        public static void TypeOnKeyboard(string _Text)
        {
            s_KeyboardText = _Text;
            Debug.Log("Keyboard: typed " + _Text + ", Done");
            if (s_KeyboardDone != null)
            {
                s_KeyboardDone();
            }
        }

        // The plugins

        /// <summary>
        /// Answers a call of _Method on an object (or the class, _Static) of Java class _Class; false
        /// when the device has no such plugin or method.
        /// </summary>
        internal static bool Call(string _Class, string _Method, object[] _Args, bool _Static, out object _Result)
        {
            _Result = null;
            switch (_Class + (_Static ? "." : "#") + _Method)
            {
            case HW_UTILS + ".getBundleIdentifier":
                _Result = (string)Project().Element("BUNDLE_ID").Attribute("BUNDLE_ID");
                return true;
            case HW_UTILS + ".getBundleDisplayName":
                _Result = (string)Project().Element("BUNDLE_ID").Attribute("BUNDLE_DISPLAY_NAME");
                return true;
            case HW_UTILS + ".getBundleVersion":
                _Result = (string)Project().Element("VERSION");
                return true;
            case HW_UTILS + ".getBundleDate":
                _Result = File.GetLastWriteTime(typeof(AndroidDevice).Assembly.Location).ToString("dd.MM.yyyy");
                return true;
            case HW_UTILS + ".getDeviceType":
                _Result = Setting("MODEL", Diagonal() >= 7f ? "Android tablet" : "Android phone");
                return true;
            case HW_UTILS + ".getDeviceDiagonal":
                _Result = Diagonal();
                return true;
            case HW_UTILS + ".getUDIDList":
                using (MD5 md5 = MD5.Create())
                {
                    byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(_Args[0] + SystemInfo.deviceUniqueIdentifier));
                    _Result = string.Concat(hash.Select(_Byte => _Byte.ToString("x2")));
                }
                return true;
            case HW_UTILS + ".getLanguageCode":
                _Result = Setting("LANGUAGE", CultureInfo.CurrentCulture.Name.Length == 0 ? "en" : CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
                return true;
            case HW_UTILS + ".getCountryCode":
                _Result = Setting("COUNTRY", CultureInfo.CurrentCulture.Name.Length == 0 ? "US" : new RegionInfo(CultureInfo.CurrentCulture.Name).TwoLetterISORegionName);
                return true;
            case HW_UTILS + ".getTimeZone":
                _Result = Setting("TIME_ZONE", TimeZoneInfo.Local.Id);
                return true;
            case HW_UTILS + ".getChargeLevel":
                _Result = int.Parse(Setting("CHARGE", "100"));
                return true;
            case HW_UTILS + ".isGooglePlayInstalled":
                _Result = true;
                return true;
            case HW_UTILS + ".canOpenUrl":
                string scheme = ((string)_Args[0]).Split(':')[0];
                _Result = Settings.Elements("APP").Any(_App => ((string)_App.Attribute("SCHEMES") ?? string.Empty).Split(',').Contains(scheme));
                return true;
            case HW_UTILS + ".copyToClipboard":
                Debug.Log("Clipboard: " + _Args[0]);
                return true;
            case HW_UTILS + ".setLastLoginInfo":
                s_SharedLogin = new[] { (string)_Args[1], (string)_Args[0] };
                s_SharedLoginTime = DateTime.UtcNow;
                return true;
            case HW_UTILS + ".getLastLoginType":
            case HW_UTILS + ".getLastLoginToken":
                _Result = SharedLogin((string[])_Args[0])[_Method == "getLastLoginType" ? 0 : 1];
                return true;

            case TANGO + ".start":
                SendToTango("InvokeInitSuccess", string.Empty);
                return true;
            case TANGO + ".getInstalled":
                _Result = Settings.Element("TANGO") != null;
                return true;
            case TANGO + ".auth":
            case TANGO + ".getToken":
            case TANGO + ".getProfile":
            case TANGO + ".getFriends":
            case TANGO + ".inviteFriends":
                CallTango(_Method, _Args);
                return true;
            case TANGO + ".installTango":
            case TANGO + ".stop":
                return true;

            case KEYBOARD + ".getInstance":
                _Result = new AndroidJavaObject(KEYBOARD, (string)null);
                return true;
            case KEYBOARD + "#isSoftwareKeyboard":
                _Result = true;
                return true;
            case KEYBOARD + "#getVisibility":
                _Result = s_KeyboardVisible;
                return true;
            case KEYBOARD + "#show":
                s_KeyboardVisible = true;
                s_KeyboardText = Encoding.Unicode.GetString((byte[])_Args[2]);
                s_KeyboardDone = (AndroidJavaRunnable)_Args[4];
                return true;
            case KEYBOARD + "#setKeyboardChangedListener":
            case KEYBOARD + "#setKeyboardRectChangedListener":
            case KEYBOARD + "#setTouchEventListener":
            case KEYBOARD + "#moveTextFieldTo":
            case KEYBOARD + "#cancelTimers":
                return true;
            case KEYBOARD + "#hide":
                s_KeyboardVisible = false;
                s_KeyboardDone = null;
                return true;
            case KEYBOARD + "#setText":
                s_KeyboardText = Encoding.Unicode.GetString((byte[])_Args[0]);
                return true;
            case KEYBOARD + "#getText":
                _Result = s_KeyboardText;
                return true;

            case LOCATION + ".getInstance":
            case GCM + ".getInstance":
                _Result = new AndroidJavaObject(_Class, (string)null);
                return true;
            case LOCATION + "#start":
                s_LocationStatus = Settings.Element("LOCATION") != null ? LocationServiceStatus.Running : LocationServiceStatus.Failed;
                return true;
            case LOCATION + "#stop":
                s_LocationStatus = LocationServiceStatus.Stopped;
                return true;
            case LOCATION + "#getStatus":
                _Result = (int)s_LocationStatus;
                return true;
            case LOCATION + "#hasLocation":
                _Result = s_LocationStatus == LocationServiceStatus.Running;
                return true;
            case LOCATION + "#getLatitude":
            case LOCATION + "#getLongitude":
                _Result = double.Parse((string)Settings.Element("LOCATION").Attribute(_Method.Substring(3).ToUpperInvariant()), CultureInfo.InvariantCulture);
                return true;

            case GCM + "#register":
                _Result = "gcm-" + string.Join(",", (string[])_Args[0]) + "-" + SystemInfo.deviceUniqueIdentifier;
                return true;

            case SMS + "#isSMSComposerAvailable":
                _Result = true;
                return true;
            case SMS + "#showSMSComposer":
                Debug.Log(string.Format("SMS composer: to \"{0}\": {1}", _Args[0], _Args[1]));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Whether the device has the Java class _Class (its objects are made with new).
        /// </summary>
        internal static bool HasClass(string _Class)
        {
            return _Class == SMS;
        }

        private static float Diagonal()
        {
            return (float)Math.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height) / Screen.dpi;
        }

        private static XElement Project()
        {
            return XDocument.Parse(((TextAsset)Resources.Load("Project")).text).Root;
        }

        /// <summary>
        /// The login type and token last shared through one of _Providers: this app's own, if it
        /// shared one after the device settings were written, else the first sibling app's that
        /// shares a login (empty when none does).
        /// </summary>
        private static string[] SharedLogin(string[] _Providers)
        {
            if (s_SharedLogin != null && s_SharedLoginTime > File.GetLastWriteTimeUtc(SettingsPath))
            {
                return s_SharedLogin;
            }
            XElement app = Settings.Elements("APP").FirstOrDefault(_App => _Providers.Contains((string)_App.Attribute("PROVIDER")) && _App.Attribute("LOGIN_TOKEN") != null);
            return app == null ? new[] { string.Empty, string.Empty } : new[] { (string)app.Attribute("LOGIN_TYPE") ?? string.Empty, (string)app.Attribute("LOGIN_TOKEN") };
        }

        /// <summary>
        /// The Tango app's answer, sent back as its SDK does (UnitySendMessage to TangoController):
        /// its signed-in user's token, profile and friends; a failure when it is not installed.
        /// </summary>
        private static void CallTango(string _Method, object[] _Args)
        {
            string reply = _Method == "inviteFriends" ? "InvokeInvite" : "Invoke" + char.ToUpperInvariant(_Method[0]) + _Method.Substring(1);
            XElement user = Settings.Element("TANGO");
            if (user == null)
            {
                SendToTango(reply + "Fail", "Tango is not installed");
                return;
            }
            switch (_Method)
            {
            case "auth":
                SendToTango(reply + "Success", (string)user.Attribute("TOKEN"));
                break;
            case "getToken":
                SendToTango(reply + "Success", Json(new Dictionary<string, object> { { "Token", (string)user.Attribute("TOKEN") } }));
                break;
            case "getProfile":
                SendToTango(reply + "Success", Json(new Dictionary<string, object> { { "Profile", new[] { Profile(user) } } }));
                break;
            case "getFriends":
                SendToTango(reply + "Success", Json(new Dictionary<string, object> { { "Friends", user.Elements("FRIEND").Select(Profile).ToList() } }));
                break;
            default:
                Debug.Log("Tango: invite sent to " + string.Join(",", (string[])_Args[0]) + ": " + _Args[2]);
                SendToTango(reply + "Success", string.Empty);
                break;
            }
        }

        private static Dictionary<string, object> Profile(XElement _User)
        {
            return new Dictionary<string, object>
            {
                { "AccountId", (string)_User.Attribute("ID") },
                { "FullName", (string)_User.Attribute("NAME") },
                { "FirstName", (string)_User.Attribute("FIRST_NAME") ?? string.Empty },
                { "LastName", (string)_User.Attribute("LAST_NAME") ?? string.Empty },
                { "HasApp", (string)_User.Attribute("HAS_APP") == "1" }
            };
        }

        private static string Json(object _Value)
        {
            return System.Text.Json.JsonSerializer.Serialize(_Value);
        }

        private static void SendToTango(string _Method, string _Argument)
        {
            GameObject.Find("TangoController").SendMessage(_Method, _Argument);
        }
    }
}

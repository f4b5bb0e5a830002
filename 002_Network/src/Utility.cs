using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// General helpers: text and money formatting, preference keys, object creation, easing, colours
/// and the parameters every web request carries.
/// </summary>
public static class Utility
{
    private static readonly string[] COMPACT_SUFFIXES = { string.Empty, "K", "M", "B", "T" };
    private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    private const string EMAIL_PATTERN = @"^[^@\s]+@[^@\s]+\.[^@\s]+$";
    private const string EMAIL_INVITE_IMAGE = "EmailInvite";

    private static NumberFormatInfo m_CurrencyFormatInfo;

    /// <summary>
    /// Money and counts: "$" sign, "," between thousands, no fraction digits.
    /// </summary>
    public static IFormatProvider CurrencyFormatInfo
    {
        get
        {
            if (m_CurrencyFormatInfo == null)
            {
                NumberFormatInfo info = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
                info.CurrencySymbol = "$";
                info.CurrencyDecimalDigits = 0;
                info.NumberDecimalDigits = 0;
                info.CurrencyPositivePattern = 0;
                info.CurrencyNegativePattern = 1;
                m_CurrencyFormatInfo = info;
            }
            return m_CurrencyFormatInfo;
        }
    }

    /// <summary>
    /// string.Format that never throws: a text whose placeholders do not match the arguments is
    /// logged and shown unformatted.
    /// </summary>
    public static string StringFormat(string _Format, params object[] _Args)
    {
        try
        {
            return string.Format(_Format, _Args);
        }
        catch (FormatException e)
        {
            Print.LogError("StringFormat: " + e.Message + ", format: " + _Format);
            return _Format;
        }
    }

    /// <summary>
    /// A short amount: 950, 1.5K, 12M, 3.2B; one fraction digit at most.
    /// </summary>
    public static string CashToCompactString(double _Value)
    {
        int suffix = 0;
        double value = Math.Abs(_Value);
        while (value >= 1000.0 && suffix < COMPACT_SUFFIXES.Length - 1)
        {
            value /= 1000.0;
            suffix++;
        }
        value = Math.Floor(value * 10.0) / 10.0;
        return (_Value < 0 ? "-" : string.Empty) + value.ToString("0.#", CultureInfo.InvariantCulture) + COMPACT_SUFFIXES[suffix];
    }

    /// <summary>
    /// An amount for display: compact (1.5K) or full (1,500), with two fraction digits, a leading
    /// plus sign for gains and the "$" sign as asked.
    /// </summary>
    public static string ToDisplayCurrencyString(double _Value, bool _Compact = false, bool _Cents = false, bool _Plus = false, bool _CurrencySign = true)
    {
        string number = _Compact ? CashToCompactString(Math.Abs(_Value)) : Math.Abs(_Value).ToString(_Cents ? "N2" : "N0", CultureInfo.InvariantCulture);
        string sign = _Value < 0 ? "-" : (_Plus && _Value > 0 ? "+" : string.Empty);
        return sign + (_CurrencySign ? "$" : string.Empty) + number;
    }

    /// <summary>
    /// A preference key of one account: "Key_Suffix".
    /// </summary>
    public static string CombineKey(string _Key, string _Suffix)
    {
        return _Key + "_" + _Suffix;
    }

    /// <summary>
    /// A new GameObject of that name under _Parent (or at the root), holding a new T.
    /// </summary>
    public static T CreateObject<T>(Transform _Parent, string _Name) where T : Component
    {
        GameObject go = new GameObject(_Name);
        if (_Parent != null)
        {
            go.transform.parent = _Parent;
        }
        return go.AddComponent<T>();
    }

    /// <summary>
    /// A colour from 0-255 channel values.
    /// </summary>
    public static Color CreateColor(int _R, int _G, int _B, int _A = 255)
    {
        return new Color(_R / 255f, _G / 255f, _B / 255f, _A / 255f);
    }

    /// <summary>
    /// "#RRGGBB" or "#RRGGBBAA" (the # may be left out); text that is not a colour gives white.
    /// </summary>
    public static Color Str2Color(string _Text)
    {
        string hex = _Text.TrimStart('#');
        uint value;
        if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
        {
            return Color.white;
        }
        if (hex.Length == 6)
        {
            value = (value << 8) | 0xFF;
        }
        return CreateColor((int)(value >> 24), (int)((value >> 16) & 0xFF), (int)((value >> 8) & 0xFF), (int)(value & 0xFF));
    }

    /// <summary>
    /// The query parameters every request to the game's web hosts carries: who asks (uid), from
    /// which app and version, and with _WithDevice also the device and its language.
    /// </summary>
    public static string GetRequestParams(bool _WithDevice)
    {
        StringBuilder result = new StringBuilder();
        result.AppendFormat("uid={0}", Account.instance.ID);
        result.AppendFormat("&bundle={0}", WWW.EscapeURL(HWUtils.getBundleIdentifier()));
        result.AppendFormat("&version={0}", WWW.EscapeURL(HWUtils.getBundleVersion()));
        result.AppendFormat("&game={0}", AppConfig.GAME_ID);
        if (_WithDevice)
        {
            result.AppendFormat("&device={0}", WWW.EscapeURL(HWUtils.getDeviceType()));
            result.AppendFormat("&lang={0}", Language.Current);
        }
        return result.ToString();
    }

    /// <summary>
    /// A size given in kilobytes, as "512 KB" or "3.5 MB".
    /// </summary>
    public static string FormatMemSizeString(long _KiloBytes)
    {
        if (_KiloBytes < 1024)
        {
            return _KiloBytes + " KB";
        }
        return (_KiloBytes / 1024.0).ToString("0.#", CultureInfo.InvariantCulture) + " MB";
    }

    /// <summary>
    /// Quadratic ease-in from _Start to _End; _Phase runs from 0 to 1.
    /// </summary>
    public static float EaseInQuadFunc(float _Start, float _End, float _Phase)
    {
        return _Start + (_End - _Start) * _Phase * _Phase;
    }

    /// <summary>
    /// Quadratic ease-out from _Start to _End; _Phase runs from 0 to 1.
    /// </summary>
    public static float EaseOutQuadFunc(float _Start, float _End, float _Phase)
    {
        return _Start - (_End - _Start) * _Phase * (_Phase - 2f);
    }

    /// <summary>
    /// Elastic ease-out from _From to _To: overshoots and settles at _To when _Phase reaches 1.
    /// </summary>
    public static Vector3 LertpEaseOutElastic(Vector3 _From, Vector3 _To, float _Phase)
    {
        if (_Phase <= 0f)
        {
            return _From;
        }
        if (_Phase >= 1f)
        {
            return _To;
        }
        const float period = 0.3f;
        float factor = Mathf.Pow(2f, -10f * _Phase) * Mathf.Sin((_Phase - period / 4f) * (2f * Mathf.PI) / period) + 1f;
        return _From + (_To - _From) * factor;
    }

    /// <summary>
    /// The nick rule: some text other than spaces, at most AppConfig.NICK_MAX_LENGTH characters.
    /// </summary>
    public static bool CheckNick(string _Nick)
    {
        return !string.IsNullOrEmpty(_Nick) && _Nick.Trim().Length > 0 && _Nick.Length <= AppConfig.NICK_MAX_LENGTH;
    }

    public static bool IsEmailAddressValid(string _Address)
    {
        return !string.IsNullOrEmpty(_Address) && Regex.IsMatch(_Address, EMAIL_PATTERN);
    }

    /// <summary>
    /// The nick a new guest account gets: "Guest" and five random digits, drawn once and kept on
    /// the device.
    /// </summary>
    public static string GetGuestUserName()
    {
        if (!PlayerPrefs.HasKey("GuestUserName"))
        {
            PlayerPrefs.SetString("GuestUserName", "Guest" + UnityEngine.Random.Range(10000, 100000));
            PlayerPrefs.Save();
        }
        return PlayerPrefs.GetString("GuestUserName");
    }

    /// <summary>
    /// A player ID as shown to people: its digits in groups of three ("12 345 678").
    /// </summary>
    public static string GetConvertedUserID(string _ID)
    {
        StringBuilder result = new StringBuilder();
        for (int i = 0; i < _ID.Length; i++)
        {
            if (i > 0 && (_ID.Length - i) % 3 == 0)
            {
                result.Append(' ');
            }
            result.Append(_ID[i]);
        }
        return result.ToString();
    }

    /// <summary>
    /// The players' IDs for a command argument, separated by commas.
    /// </summary>
    public static string GenerateUsersList(PlayerInfo[] _Players)
    {
        return string.Join(",", _Players.Select(_Player => _Player.ID.ToString()).ToArray());
    }

    /// <summary>
    /// Cuts a text so that it takes at most _Rows lines at _MaxWidth in _Style, ending a cut text
    /// with "...".
    /// </summary>
    public static string ShortenString(string _Text, int _Rows, float _MaxWidth, UIStyle _Style)
    {
        float maxHeight = _Style.CalcHeight("A", _MaxWidth) * _Rows;
        if (_Style.CalcHeight(_Text, _MaxWidth) <= maxHeight)
        {
            return _Text;
        }
        string result = _Text;
        while (result.Length > 0 && _Style.CalcHeight(result + "...", _MaxWidth) > maxHeight)
        {
            result = result.Substring(0, result.Length - 1);
        }
        return result.TrimEnd() + "...";
    }

    public static string[] RemoveEmptyStrings(string[] _Items)
    {
        return _Items.Where(_Item => !string.IsNullOrEmpty(_Item)).ToArray();
    }

    /// <summary>
    /// A random hex value, added to a URL so that no cache answers it.
    /// </summary>
    public static string RandomHash()
    {
        return Guid.NewGuid().ToString("N");
    }

    /// <summary>
    /// Writes the invitation picture (the texture resource EmailInvite) to the cache folder and
    /// gives its path for the mail's attachment; without the resource the mail has none (null).
    /// </summary>
    public static string PrepareImageForEMailInvite()
    {
        Texture2D image = Resources.Load(EMAIL_INVITE_IMAGE) as Texture2D;
        if (image == null)
        {
            return null;
        }
        string path = HWPath.Combine(HWPath.TemporaryCachePath, EMAIL_INVITE_IMAGE + ".png");
        File.WriteAllBytes(path, image.EncodeToPNG());
        return path;
    }

    /// <summary>
    /// Milliseconds since 1970-01-01 UTC, now.
    /// </summary>
    public static long GetUnixTicksTimeStamp()
    {
        return (long)(DateTime.UtcNow - UNIX_EPOCH).TotalMilliseconds;
    }

    /// <summary>
    /// The UTC moment of a Unix time in milliseconds.
    /// </summary>
    public static DateTime DateTimeFromUnixMilliseconds(long _Milliseconds)
    {
        return UNIX_EPOCH.AddMilliseconds(_Milliseconds);
    }

    /// <summary>
    /// The scheme of a URL in lower case ("http"), or empty when it names none.
    /// </summary>
    public static string GetSchemeFromURL(string _Url)
    {
        int end = _Url.IndexOf("://", StringComparison.Ordinal);
        return end > 0 ? _Url.Substring(0, end).ToLowerInvariant() : string.Empty;
    }

    /// <summary>
    /// The rect grown by _Size on every side.
    /// </summary>
    public static Rect ExpandRect(Rect _Rect, int _Size)
    {
        return new Rect(_Rect.x - _Size, _Rect.y - _Size, _Rect.width + 2 * _Size, _Rect.height + 2 * _Size);
    }

    /// <summary>
    /// Memory a texture takes at 4 bytes a pixel; its mip levels add a third.
    /// </summary>
    public static int CalculateTextureSizeBytes(Texture _Texture, bool _MipMaps)
    {
        int bytes = _Texture.width * _Texture.height * 4;
        return _MipMaps ? bytes * 4 / 3 : bytes;
    }

    /// <summary>
    /// Local bounds of _Transform in world space: the box around its eight transformed corners.
    /// </summary>
    public static Bounds TransformBounds(Bounds _Bounds, Transform _Transform)
    {
        Vector3 min = _Bounds.min;
        Vector3 max = _Bounds.max;
        Bounds result = new Bounds(_Transform.TransformPoint(min), Vector3.zero);
        for (int i = 1; i < 8; i++)
        {
            Vector3 corner = new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z);
            result.Encapsulate(_Transform.TransformPoint(corner));
        }
        return result;
    }
}

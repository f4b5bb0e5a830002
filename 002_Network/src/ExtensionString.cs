using System;

/// <summary>
/// String helpers for URLs and localized format texts.
/// </summary>
public static class ExtensionString
{
    /// <summary>
    /// Appends a query parameter: "?" starts the query when the URL has none yet, "&amp;" follows an
    /// existing one. The value is URL-escaped, so "a b" is sent as "a%20b".
    /// </summary>
    public static string AddParam(this string _Url, string _Name, string _Value)
    {
        return _Url + (_Url.Contains("?") ? "&" : "?") + _Name + "=" + Uri.EscapeDataString(_Value);
    }

    /// <summary>
    /// Utility.StringFormat with this string as the format, e.g. "{0} chips".StringFormat(5) gives
    /// "5 chips"; a format that does not match its arguments comes back unformatted.
    /// </summary>
    public static string StringFormat(this string _Format, params object[] _Args)
    {
        return Utility.StringFormat(_Format, _Args);
    }
}

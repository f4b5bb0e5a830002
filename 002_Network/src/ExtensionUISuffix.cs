/// <summary>
/// File-name form of the atlas suffix flags, as in "menu_background_spot@vip".
/// </summary>
public static class ExtensionUISuffix
{
    /// <summary>
    /// The flag's lower-case name after _Prefix, e.g. VIP with "@" gives "@vip"; None has no
    /// suffix and gives an empty string. Meant for single flags, as UISuffixSet calls it.
    /// </summary>
    public static string ToFilenameSuffix(this UISuffix _Suffix, string _Prefix = "")
    {
        if (_Suffix == UISuffix.None)
        {
            return string.Empty;
        }
        return _Prefix + _Suffix.ToString().ToLowerInvariant();
    }
}

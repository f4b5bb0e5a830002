/// <summary>
/// Amount formatting on doubles, handed on to Utility.ToDisplayCurrencyString.
/// </summary>
public static class ExtensionDouble
{
    /// <summary>
    /// The amount as Utility.ToDisplayCurrencyString shows it, with the same options and defaults.
    /// </summary>
    public static string ToDisplayCurrencyString(this double _Value, bool _Compact = false, bool _Cents = false, bool _Plus = false, bool _CurrencySign = true)
    {
        return Utility.ToDisplayCurrencyString(_Value, _Compact, _Cents, _Plus, _CurrencySign);
    }
}

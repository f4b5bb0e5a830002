/// <summary>
/// Numeric value of a UI scale factor.
/// </summary>
public static class ExtensionUIScaleFactor
{
    /// <summary>
    /// Screen pixels per interface unit: isHX is 0.5, is1X is 1 and is2X is 2.
    /// </summary>
    public static float ToValue(this UIScaleFactor _Factor)
    {
        switch (_Factor)
        {
            case UIScaleFactor.is2X:
                return 2f;
            case UIScaleFactor.is1X:
                return 1f;
            default:
                return 0.5f;
        }
    }
}

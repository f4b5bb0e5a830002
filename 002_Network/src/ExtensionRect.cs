using UnityEngine;

/// <summary>
/// Validity checks on rects, used by UINode before it moves or resizes.
/// </summary>
public static class ExtensionRect
{
    public static bool IsNaN(this Rect _Rect)
    {
        return float.IsNaN(_Rect.x) || float.IsNaN(_Rect.y) || float.IsNaN(_Rect.width) || float.IsNaN(_Rect.height);
    }

    /// <summary>
    /// A rect is invalid when a size is negative or a component is infinite.
    /// </summary>
    public static bool IsInvalid(this Rect _Rect)
    {
        return _Rect.width < 0f || _Rect.height < 0f ||
               float.IsInfinity(_Rect.x) || float.IsInfinity(_Rect.y) || float.IsInfinity(_Rect.width) || float.IsInfinity(_Rect.height);
    }
}

using UnityEngine;

/// <summary>
/// Validity checks on rects, used by UINode before it moves or resizes, and small conversions.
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

    /// <summary>
    /// (x, y, width, height) as a shader vector.
    /// </summary>
    public static Vector4 ToVector4(this Rect _Rect)
    {
        return new Vector4(_Rect.x, _Rect.y, _Rect.width, _Rect.height);
    }

    public static Vector2 GetSize(this Rect _Rect)
    {
        return new Vector2(_Rect.width, _Rect.height);
    }

    /// <summary>
    /// The same rect moved by _Dy along y.
    /// </summary>
    public static Rect AddY(this Rect _Rect, float _Dy)
    {
        return new Rect(_Rect.x, _Rect.y + _Dy, _Rect.width, _Rect.height);
    }
}

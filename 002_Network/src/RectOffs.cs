/*
 * A struct holding four edge offsets that widen, shift or shrink a Rect by moving each edge
 * separately.
 */
using UnityEngine;

public struct RectOffs
{
    public float left;
    public float right;
    public float top;
    public float bottom;

    public RectOffs(float _left, float _right, float _top, float _bottom)
    {
        this.left = _left;
        this.right = _right;
        this.top = _top;
        this.bottom = _bottom;
    }

    public float horizontal
    {
        get { return left + right; }
    }

    public float vertical
    {
        get { return top + bottom; }
    }

    public Rect Add(Rect _Rect)
    {
        // Each offset is added to its own edge, so a positive left shrinks and a positive right
        // grows: xMin 0, xMax 10, left 2, right 3 gives 2 to 13.
        return Rect.MinMaxRect(_Rect.xMin + left, _Rect.yMin + top, _Rect.xMax + right, _Rect.yMax + bottom);
    }

    public Rect Remove(Rect _Rect)
    {
        // Subtracts the same offsets, undoing Add for the same rect.
        return Rect.MinMaxRect(_Rect.xMin - left, _Rect.yMin - top, _Rect.xMax - right, _Rect.yMax - bottom);
    }
}

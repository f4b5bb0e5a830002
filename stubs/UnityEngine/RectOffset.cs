// Stand-in for UnityEngine.RectOffset: padding/margin widths for the four sides of a rectangle.
namespace UnityEngine
{
    /// <summary>Offsets for the left, right, top and bottom edges of a rectangle.</summary>
    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;

        public RectOffset()
        {
        }

        public RectOffset(int _Left, int _Right, int _Top, int _Bottom)
        {
            left = _Left;
            right = _Right;
            top = _Top;
            bottom = _Bottom;
        }

        public int horizontal { get { return left + right; } }
        public int vertical { get { return top + bottom; } }

        /// <summary>Shrinks a rectangle by the offsets (top is taken at the rect's y side).</summary>
        public Rect Remove(Rect _Rect)
        {
            return new Rect(_Rect.x + left, _Rect.y + top, _Rect.width - horizontal, _Rect.height - vertical);
        }

        /// <summary>Grows a rectangle by the offsets.</summary>
        public Rect Add(Rect _Rect)
        {
            return new Rect(_Rect.x - left, _Rect.y - top, _Rect.width + horizontal, _Rect.height + vertical);
        }

        public override string ToString() { return string.Format("RectOffset (l:{0} r:{1} t:{2} b:{3})", left, right, top, bottom); }
    }
}

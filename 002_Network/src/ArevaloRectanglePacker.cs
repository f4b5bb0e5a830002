using System.Collections.Generic;

/// <summary>
/// Anchor-based rectangle packer. It keeps the placed rectangles and a set of anchors, the
/// candidate top-left corners. A rectangle goes to the anchor nearest the sheet's origin (by
/// x + y, then y) where it stays inside the sheet and overlaps nothing. Placing it replaces its
/// anchor with two new ones, at its right edge and below it, each pushed back toward the axis
/// as far as free space allows, so rows and columns close up. Removing a rectangle frees its
/// area and makes its corner an anchor again.
/// </summary>
public class ArevaloRectanglePacker : RectanglePacker
{
    private List<Rectangle> m_Placed = new List<Rectangle>();
    private List<Point> m_Anchors = new List<Point>();
    private int m_NextId = 1;

    public ArevaloRectanglePacker(int _Width, int _Height)
        : base(_Width, _Height)
    {
        m_Anchors.Add(new Point(0, 0));
    }

    /// <summary>
    /// A larger packer that keeps every rectangle of _Source where it is, with the same ids. The
    /// new strips to the right of and below the old sheet get anchors at their corners.
    /// </summary>
    public ArevaloRectanglePacker(int _Width, int _Height, ArevaloRectanglePacker _Source)
        : base(_Width, _Height)
    {
        foreach (Rectangle rect in _Source.m_Placed)
        {
            Rectangle copy = new Rectangle(rect.X, rect.Y, rect.Width, rect.Height);
            copy.Id = rect.Id;
            m_Placed.Add(copy);
        }
        foreach (Point anchor in _Source.m_Anchors)
        {
            m_Anchors.Add(new Point(anchor.X, anchor.Y));
        }
        m_NextId = _Source.m_NextId;
        AddAnchor(_Source.Width, 0);
        AddAnchor(0, _Source.Height);
    }

    public int Count
    {
        get { return m_Placed.Count; }
    }

    public override bool TryPack(int _RectangleWidth, int _RectangleHeight, out Point _Placement)
    {
        _Placement = null;
        if (_RectangleWidth <= 0 || _RectangleHeight <= 0 || _RectangleWidth > Width || _RectangleHeight > Height)
            return false;

        m_Anchors.Sort(CompareAnchors);
        for (int index = 0; index < m_Anchors.Count; ++index)
        {
            Point anchor = m_Anchors[index];
            if (anchor.X + _RectangleWidth > Width || anchor.Y + _RectangleHeight > Height)
                continue;

            Rectangle candidate = new Rectangle(anchor.X, anchor.Y, _RectangleWidth, _RectangleHeight);
            if (Overlaps(candidate) != null)
                continue;

            candidate.Id = m_NextId++;
            m_Placed.Add(candidate);
            m_Anchors.RemoveAt(index);

            // The right anchor slides up and the lower anchor slides left while nothing blocks
            // them, so a short rectangle beside a tall one still starts at the top.
            AddAnchor(Slide(anchor.X, anchor.Y + _RectangleHeight, false), anchor.Y + _RectangleHeight);
            AddAnchor(anchor.X + _RectangleWidth, Slide(anchor.X + _RectangleWidth, anchor.Y, true));
            RemoveCoveredAnchors();

            _Placement = new Point(anchor.X, anchor.Y);
            _Placement.RectId = candidate.Id;
            return true;
        }
        return false;
    }

    public override void RemoveRect(int _RectId)
    {
        int index = m_Placed.FindIndex(_Rect => _Rect.Id == _RectId);
        if (index < 0)
            return;
        Rectangle rect = m_Placed[index];
        m_Placed.RemoveAt(index);
        int left = Slide(rect.X, rect.Y, false);
        AddAnchor(left, Slide(left, rect.Y, true));
        AddAnchor(rect.X, rect.Y);
    }

    private static int CompareAnchors(Point _A, Point _B)
    {
        int result = (_A.X + _A.Y).CompareTo(_B.X + _B.Y);
        return result != 0 ? result : _A.Y.CompareTo(_B.Y);
    }

    private Rectangle Overlaps(Rectangle _Rect)
    {
        foreach (Rectangle placed in m_Placed)
        {
            if (placed.Intersects(_Rect))
                return placed;
        }
        return null;
    }

    private bool IsFree(int _X, int _Y)
    {
        foreach (Rectangle placed in m_Placed)
        {
            if (_X >= placed.Left && _X <= placed.Right && _Y >= placed.Top && _Y <= placed.Bottom)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Moves a point toward y = 0 (_Up) or x = 0 until it meets the bottom edge of a rectangle in
    /// its column, or the right edge of one in its row.
    /// </summary>
    private int Slide(int _X, int _Y, bool _Up)
    {
        int edge = 0;
        foreach (Rectangle placed in m_Placed)
        {
            if (_Up ? _X >= placed.Left && _X <= placed.Right && placed.Bottom < _Y : _Y >= placed.Top && _Y <= placed.Bottom && placed.Right < _X)
                edge = System.Math.Max(edge, (_Up ? placed.Bottom : placed.Right) + 1);
        }
        return edge;
    }

    private void AddAnchor(int _X, int _Y)
    {
        if (_X >= Width || _Y >= Height)
            return;
        if (m_Anchors.Exists(_Anchor => _Anchor.X == _X && _Anchor.Y == _Y))
            return;
        m_Anchors.Add(new Point(_X, _Y));
    }

    private void RemoveCoveredAnchors()
    {
        m_Anchors.RemoveAll(_Anchor => !IsFree(_Anchor.X, _Anchor.Y));
    }
}

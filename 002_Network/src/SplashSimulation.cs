/*
 * Integer grid points and rectangles with inclusive bounds, where Y grows downward, plus an
 * overlap test. Corner points are built once in the constructor.
 */
using UnityEngine;
using System.Collections.Generic;

public class Point
{
    /// <summary>
    /// Zero is one shared instance, so writing its fields changes it for every user.
    /// </summary>
    public static Point Zero = new Point(0, 0);
    public int X;
    public int Y;

    public int RectId;

    public Point(int _X, int _Y)
    {
        X = _X;
        Y = _Y;
    }
}

public class Rectangle
{
    public int X;
    public int Y;

    public int Height;
    public int Width;

    public Rectangle(int _X, int _Y, int _Width, int _Height)
    {
        X = _X;
        Y = _Y;

        Width = _Width;
        Height = _Height;

        // Corners are fixed at construction; changing X, Y, Width or Height later leaves them as
        // they were.
        LeftTop = new Point(Left, Top);
        LeftBottom = new Point(Left, Bottom);

        RightTop = new Point(Right, Top);
        RightBottom = new Point(Right, Bottom);
    }

    public int Right
    {
        // Bounds are inclusive: X 2 with Width 4 covers columns 2 to 5, so Right is 5.
        get { return X + Width - 1; }
    }
    public int Left
    {
        get { return X; }
    }
    public int Bottom
    {
        get { return Y + Height - 1; }
    }
    public int Top
    {
        get { return Y; }
    }
    public Point LeftTop { get; private set; }
    public Point LeftBottom { get; private set; }
    public Point RightTop { get; private set; }
    public Point RightBottom { get; private set; }
    public int Id { get; set; }

    public List<Point> Anchors { get; set; } 

    public bool Intersects(Rectangle _Rect)
    {
        // Overlapping by a single cell counts: columns 0 to 3 and 3 to 4 share column 3, since
        // max(0,3)=3 is not greater than min(3,4)=3.
        return Mathf.Max(Left, _Rect.Left) <= Mathf.Min(Right, _Rect.Right) &&
               Mathf.Max(Top, _Rect.Top) <= Mathf.Min(Bottom, _Rect.Bottom);
    }
}

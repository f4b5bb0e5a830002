/// <summary>
/// Places rectangles inside a sheet of fixed size. A placement carries the id the packer gave
/// the rectangle, so it can later be removed with RemoveRect.
/// </summary>
public abstract class RectanglePacker
{
    protected RectanglePacker(int _Width, int _Height)
    {
        Width = _Width;
        Height = _Height;
    }

    public int Width { get; private set; }

    public int Height { get; private set; }

    /// <summary>
    /// Finds room for a rectangle of the given size. Returns false when it does not fit.
    /// </summary>
    public abstract bool TryPack(int _RectangleWidth, int _RectangleHeight, out Point _Placement);

    /// <summary>
    /// Frees the area of a rectangle placed earlier.
    /// </summary>
    public abstract void RemoveRect(int _RectId);
}

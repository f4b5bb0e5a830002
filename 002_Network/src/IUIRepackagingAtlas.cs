/// <summary>
/// A runtime atlas that can move its packed rectangles into a larger packer, so a full atlas
/// texture can grow in place instead of being rebuilt.
/// </summary>
public interface IUIRepackagingAtlas
{
    /// <summary>
    /// A packer of the new size holding every rectangle of _SourcePacker at the same place, or
    /// null when the source packer cannot be carried over.
    /// </summary>
    RectanglePacker CrtRectanglePacker(int _Width, int _Height, RectanglePacker _SourcePacker);
}

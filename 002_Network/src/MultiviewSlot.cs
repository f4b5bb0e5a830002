/// <summary>
/// Where a view sits in MultiviewManager: one of the four grid cells, All for the grid itself,
/// None for no slot, Hidden when the views are hidden.
/// </summary>
public enum MultiviewSlot
{
    None,
    TopLeft,
    TopRight,
    BottomLeft,
    BottomRight,
    All,
    Hidden
}

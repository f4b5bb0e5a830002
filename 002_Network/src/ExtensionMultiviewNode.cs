/// <summary>
/// Questions asked of the view in a multiview slot, which may be empty (null).
/// </summary>
public static class ExtensionMultiviewNode
{
    /// <summary>
    /// Whether the view is a table; an empty slot's null view is not.
    /// </summary>
    public static bool IsTable(this MultiviewNode _View)
    {
        return _View is Table;
    }
}

using UnityEngine;

/// <summary>
/// The decorated dialog window of the lottery and similar screens.
/// </summary>
public static class UIFancyWindow
{
    /// <summary>
    /// The size of a fancy window: the standard modal dialog size for the current screen.
    /// </summary>
    public static Vector2 StandardSize
    {
        get
        {
            UISize size = UIDialogModal.DEFAULT_SIZE;
            return new Vector2(size.width, size.height);
        }
    }
}

using UnityEngine;

/// <summary>
/// Layout debugging aids.
/// </summary>
public static class UIDebug
{
    private const float BOX_ALPHA = 0.3f;

    /// <summary>
    /// Covers the node's rect with a translucent black box, to show where it lies.
    /// </summary>
    public static void CreateBlackBox(UINode _Node)
    {
        UITextureImage box = UITextureImage.Create(_Node, "debug_black_box", _Node.RectInLCS, Texture2D.blackTexture, UIScaleMode.StretchToFill);
        box.Alpha = BOX_ALPHA;
    }
}

using UnityEngine;

/// <summary>
/// A frame image: the style's border band drawn around the rect, hollow in the middle, so
/// touches inside the frame pass through to what it surrounds.
/// </summary>
public class UIFrame : UIImage
{
    public static new UIFrame Create(UINode _Parent, string _ID, Rect _Rect, UIStyle _Style)
    {
        UIFrame frame = UITools.CreateObject<UIFrame>(_Parent, _ID);
        frame.Create(_Rect, UIStyleStateType.Normal, true, _Style);
        return frame;
    }
}

using UnityEngine;

/// <summary>
/// Light rays behind a dialog: the "dialog_rays" image, square and centred on the rect, large
/// enough to cover it. Animated rays turn slowly.
/// </summary>
public class UIRays : UINode
{
    private const float DEGREES_PER_SECOND = 10f;

    private bool m_Animated = false;

    public static UIRays Create(UINode _Parent, string _ID, Rect _Rect, bool _Animated)
    {
        float side = Mathf.Max(_Rect.width, _Rect.height);
        UIRays rays = UITools.CreateObject<UIRays>(_Parent, _ID);
        rays.Create(new Rect(_Rect.center.x, _Rect.center.y, 0f, 0f));
        rays.RectInLCS = new Rect(-side * 0.5f, -side * 0.5f, side, side);
        rays.m_Animated = _Animated;
        UIImage.Create(rays, "image", rays.RectInLCS, UIRender.GetStyle("dialog_rays"));
        return rays;
    }

    private void Update()
    {
        if (m_Animated)
            transform.localRotation = Quaternion.Euler(0f, 0f, DEGREES_PER_SECOND * Time.time);
    }
}

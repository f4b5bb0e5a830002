using System;
using UnityEngine;

/// <summary>
/// The free-chips banner of the store: while a rewarded video is ready it offers to watch it. The
/// chips it earns come as an earned-chips event, whose dialog then speaks of withdrawing them.
/// </summary>
public class UIOfferBanner : UINode
{
    private static int m_OpenedCount;

    /// <summary>
    /// Whether a banner is on screen now.
    /// </summary>
    public static bool IsOpened
    {
        get { return m_OpenedCount > 0; }
    }

    public static UIOfferBanner Create(UINode _Group, string _ID, Rect _Rect)
    {
        UIOfferBanner node = UITools.CreateObject<UIOfferBanner>(_Group, _ID);
        node.Create(_Rect);
        return node;
    }

    private void Create(Rect _Rect)
    {
        base.Create(_Rect);
        m_OpenedCount++;
        OnRemove += _Node => m_OpenedCount--;

        UIButton.Create(this, "watch", new Rect(0f, 0f, _Rect.width, _Rect.height), Language.Get("STORE_FREE_CHIPS_VIDEO"), UIContentButton.ButtonType.Positive.ToStyle(), () =>
        {
            if (OffersManager.instance != null)
                OffersManager.instance.ShowVideo(null);
        }, UIButtonHoverModificator.AppearingEffect);
    }
}

using UnityEngine;

/// <summary>
/// The round avatar of notifications and compact rows: a UIPlayerAvatar inside an outline ring
/// whose color the owner sets.
/// </summary>
public class UIPlayerAvatar2 : UIPlayerAvatar
{
    private UIImage m_Outline;

    public static new UIPlayerAvatar2 Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, bool _Online = false, UIStyle _Frame = null, bool _ShowGame = false)
    {
        UIPlayerAvatar2 avatar = UITools.CreateObject<UIPlayerAvatar2>(_Group, _ID);
        avatar.Create(_Rect, _Player, _Online, _Frame, _ShowGame);
        avatar.m_Outline = UIImage.Create(avatar, "outline", new Rect(0f, 0f, _Rect.width, _Rect.height), UIRender.GetStyle("avatar_outline"));
        return avatar;
    }

    public Color OutlineColor
    {
        get { return m_Outline.Color; }
        set { m_Outline.Color = value; }
    }
}

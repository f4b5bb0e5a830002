using UnityEngine;

/// <summary>
/// The player part of a notification: the avatar (with the online dot when asked) at the right
/// end of the area and, under it, the nick in the title style and the level in the text style.
/// </summary>
public class UINotificationPlayerView : UINode
{
    public static UINotificationPlayerView Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, bool _Online, UIStyle _TitleStyle, UIStyle _TextStyle)
    {
        UINotificationPlayerView view = UITools.CreateObject<UINotificationPlayerView>(_Group, _ID);
        view.Create(_Rect, _Player, _Online, _TitleStyle, _TextStyle);
        return view;
    }

    public void Create(Rect _Rect, PlayerInfo _Player, bool _Online, UIStyle _TitleStyle, UIStyle _TextStyle)
    {
        base.Create(_Rect);
        float size = _Rect.height * 0.7f;
        float x = _Rect.width - _Rect.height + (_Rect.height - size) * 0.5f;
        UIPlayerAvatar2.Create(this, "avatar", new Rect(x, 0f, size, size), _Player, _Online);
        float line = (_Rect.height - size) * 0.5f;
        UIText.Create(this, "nick", new Rect(_Rect.width - _Rect.height, size, _Rect.height, line), _Player.Nick, _TitleStyle);
        UIText.Create(this, "level", new Rect(_Rect.width - _Rect.height, size + line, _Rect.height, line), Utility.StringFormat(Language.Get("PROFILE_LEVEL_OF_PLAYER"), _Player.Level), _TextStyle);
    }
}

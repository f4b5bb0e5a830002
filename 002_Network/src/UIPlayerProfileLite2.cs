/*
 * Compact profile row like the base version, but its avatar is built with UIPlayerAvatar2. Its
 * dictionary factory is private, so outside code can create it only through the flags overload,
 * which reaches that factory as the CrtDelegate callback.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIPlayerProfileLite2 : UIPlayerProfileLiteBase
{
    public UIPlayerProfileLite2() : base() { }

    public static UIPlayerProfileLite2 Create(
		UINode _Group, 
		string _ID,
		Rect _Rect,
		PlayerInfo _Profile,
        PlayerInfo.PropertyFlag _PropFlags,
        float _Padding = 0
	)
    {
        return UIPlayerProfileLiteBase.CreateWithProps(_Group, _ID, _Rect, _Profile, _PropFlags, Create, _Padding) as UIPlayerProfileLite2;
    }

    /// <summary>
    /// Private, but still reachable through the delegate passed to CreateWithProps.
    /// </summary>
    static UIPlayerProfileLite2 Create(
        UINode _Group,
        string _ID,
        Rect _Rect,
        PlayerInfo _Profile,
        Dictionary<PlayerInfo.PropertyFlag, UIStyle> _Props,
        bool _Online = false,
        bool _ShowGame = false,
        float _Padding = 0
    )
    {
        UIPlayerProfileLite2 profile = UITools.CreateObject<UIPlayerProfileLite2>(_Group, _ID);
        profile.Create(_Rect, _Profile, _Props, _Online, _ShowGame, _Padding);
        return profile;
    }

    protected override void CrtUIPlayerAvatar(Rect _Rect, PlayerInfo _Profile, bool _Online, bool _ShowGame)
    {
        // Places a square with sides equal to the row height, centred on the avatar node's origin.
        // _ShowGame is not passed on to this avatar.
        UIPlayerAvatar2.Create
        (
            m_AvatarNode,
            "avatar",
            new Rect(-_Rect.height / 2.0f, -_Rect.height / 2.0f, _Rect.height, _Rect.height),
            _Profile,
            _Online
        );
    }
}

/*
 * Compact profile row that uses the base class's avatar. The flags overload turns a PropertyFlag
 * mask into styles through CreateWithProps, which then calls back into the dictionary overload to
 * build the object.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIPlayerProfileLite : UIPlayerProfileLiteBase
{
    public UIPlayerProfileLite() : base() { }

    public static UIPlayerProfileLite Create(
		UINode _Group, 
		string _ID,
		Rect _Rect,
		PlayerInfo _Profile,
        PlayerInfo.PropertyFlag _PropFlags,
        float _Padding = 0
	)
    {
        // The Create method group binds to the dictionary overload, the only one whose signature
        // matches CrtDelegate.
        return UIPlayerProfileLiteBase.CreateWithProps(_Group, _ID, _Rect, _Profile, _PropFlags, Create, _Padding) as UIPlayerProfileLite;
    }

    public static UIPlayerProfileLite Create(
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
        UIPlayerProfileLite profile = UITools.CreateObject<UIPlayerProfileLite>(_Group, _ID);
        profile.Create(_Rect, _Profile, _Props, _Online, _ShowGame, _Padding);
        return profile;
    }
}

using UnityEngine;

/// <summary>
/// A player's avatar picture, loaded from the avatar host (the default avatar meanwhile).
/// Optionally a dot shows the player's online state and an icon the game the player is in.
/// Setting Player shows another player; null shows the empty avatar.
/// </summary>
public class UIPlayerAvatar : UINode
{
    private UIWebImage m_Image;
    private UIImage m_State;
    private UIWebImage m_Game;
    private PlayerInfo m_Player;
    private bool m_Online;
    private bool m_ShowGame;

    public static UIPlayerAvatar Create(UINode _Group, string _ID, Rect _Rect)
    {
        return Create(_Group, _ID, _Rect, null);
    }

    /// <summary>
    /// _Online adds the online-state dot, _ShowGame the icon of the game the player is in;
    /// _Frame, when given, is drawn around the picture.
    /// </summary>
    public static UIPlayerAvatar Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, bool _Online = false, UIStyle _Frame = null, bool _ShowGame = false)
    {
        UIPlayerAvatar avatar = UITools.CreateObject<UIPlayerAvatar>(_Group, _ID);
        avatar.Create(_Rect, _Player, _Online, _Frame, _ShowGame);
        return avatar;
    }

    public void Create(Rect _Rect, PlayerInfo _Player, bool _Online, UIStyle _Frame, bool _ShowGame)
    {
        base.Create(_Rect);
        m_Online = _Online;
        m_ShowGame = _ShowGame;
        Rect area = new Rect(0f, 0f, _Rect.width, _Rect.height);
        m_Image = UIWebImage.Create(this, "image", area, StyleOf(_Player));
        if (_Frame != null)
            UIImage.Create(this, "frame", area, _Frame);
        if (m_Online)
            m_State = UIImage.Create(this, "state", new Rect(area.width * 0.75f, area.height * 0.75f, area.width * 0.25f, area.height * 0.25f), UIRender.GetStyle("avatar_state_dot"));
        Player = _Player;
    }

    public PlayerInfo Player
    {
        get { return m_Player; }
        set
        {
            m_Player = value;
            m_Image.ImageRequest = StyleOf(value);
            if (m_State.IsNotNULL())
            {
                m_State.gameObject.SetActive(value != null);
                if (value != null)
                    m_State.Color = PlayerInfo.StateToColor(value.GetState());
            }
            if (m_Game.IsNotNULL())
                m_Game.Remove();
            if (m_ShowGame && value != null && value.InGame && value.OnlineGID != GameID.INVALID)
                m_Game = UIWebImage.Create(this, "game", new Rect(0f, RectInLCS.height * 0.7f, RectInLCS.width * 0.3f, RectInLCS.height * 0.3f),
                    AtlasManager.instance.PrefetchGameIcon((ulong)value.OnlineGID), false, false);
        }
    }

    /// <summary>
    /// The picture of _Player: the uploaded avatar, or the default avatar for nobody.
    /// </summary>
    private static UIStyle StyleOf(PlayerInfo _Player)
    {
        if (_Player == null)
            return UIRender.GetStyle("default_avatar");
        return AtlasManager.instance.PrefetchAvatar(_Player.ID, _Player.Avatar);
    }
}

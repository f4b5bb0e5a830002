/*
 * Draws a compact profile row: a square avatar on the left, sized by the row height, and a stack
 * of text labels to its right. CreateWithProps turns a flag mask into a dictionary of styles, one
 * per property, and hands it to a subclass factory. Create then stores the dictionary, places the
 * avatar through the virtual CrtUIPlayerAvatar hook, and builds the labels. Each frame, Update
 * compares cached values for the enabled properties with the PlayerInfo and rebuilds the whole
 * label node on any difference. The open and close coroutines scale the avatar node horizontally
 * while the labels are hidden.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIPlayerProfileLiteBase : UINode
{
    /// <summary>
    /// Non-HD style names. HD builds use the matching "_hd" styles chosen in CreateWithProps.
    /// </summary>
    public const string DEFAULT_NAME_STYLE = "lite_profile_name";
    public const string DEFAULT_MONEY_STYLE = "lite_profile_money";
    public const string DEFAULT_COIN_STYLE = "lite_profile_coins";
    public const string DEFAULT_LEVEL_STYLE = "lite_profile_level";
    public const string DEFAULT_STATUS_STYLE = "lite_profile_status";
    public const string DEFAULT_ID_STYLE = "lite_profile_id";
    public const string DEFAULT_LOCATION_STYLE = "lite_profile_location";

    protected delegate UIPlayerProfileLiteBase CrtDelegate(
		UINode _Group,
		string _ID,
		Rect _Rect,
		PlayerInfo _Profile,
        Dictionary<PlayerInfo.PropertyFlag, UIStyle> _Props,
        bool _Online,
        bool _ShowGame,
        float _Padding
	);

    protected static UIPlayerProfileLiteBase CreateWithProps(
		UINode _Group,
		string _ID,
		Rect _Rect,
		PlayerInfo _Profile,
        PlayerInfo.PropertyFlag _PropFlags,
        CrtDelegate _Crt,
        float _Padding = 0
	)
    {
        // Each flag set in the mask adds one entry with its style. Online and Game add no entry;
        // they become avatar options further down.
        var props = new Dictionary<PlayerInfo.PropertyFlag, UIStyle>();

		if((_PropFlags & PlayerInfo.PropertyFlag.Nick) != 0)
		{
            props.Add(PlayerInfo.PropertyFlag.Nick, AppConfig.IS_HD ? UIRender.GetStyle("lite_profile_name_hd") : UIRender.GetStyle(DEFAULT_NAME_STYLE));
		}

        if((_PropFlags & PlayerInfo.PropertyFlag.Amount) != 0)
		{
            props.Add(PlayerInfo.PropertyFlag.Amount, AppConfig.IS_HD ? UIRender.GetStyle("lite_profile_money_hd") : UIRender.GetStyle(DEFAULT_MONEY_STYLE));
		}

        if((_PropFlags & PlayerInfo.PropertyFlag.Coins) != 0)
        {
            props.Add(PlayerInfo.PropertyFlag.Coins, AppConfig.IS_HD ? UIRender.GetStyle("lite_profile_coins_hd") : UIRender.GetStyle(DEFAULT_COIN_STYLE));
        }

        if((_PropFlags & PlayerInfo.PropertyFlag.Level) != 0)
		{
            props.Add(PlayerInfo.PropertyFlag.Level, AppConfig.IS_HD ? UIRender.GetStyle("lite_profile_level_hd") : UIRender.GetStyle(DEFAULT_LEVEL_STYLE));
		}

		if((_PropFlags & PlayerInfo.PropertyFlag.Id) != 0)
		{
            props.Add(PlayerInfo.PropertyFlag.Id, AppConfig.IS_HD ? UIRender.GetStyle("lite_profile_id_hd") : UIRender.GetStyle(DEFAULT_ID_STYLE));
		}

        if((_PropFlags & PlayerInfo.PropertyFlag.Location) != 0)
		{
            props.Add(PlayerInfo.PropertyFlag.Location, AppConfig.IS_HD ? UIRender.GetStyle("lite_profile_location_hd") : UIRender.GetStyle(DEFAULT_LOCATION_STYLE));
		}

		if((_PropFlags & PlayerInfo.PropertyFlag.Status) != 0)
		{
            props.Add(PlayerInfo.PropertyFlag.Status, AppConfig.IS_HD ? UIRender.GetStyle("lite_profile_status_hd") : UIRender.GetStyle(DEFAULT_STATUS_STYLE));
		}

        bool online = (_PropFlags & PlayerInfo.PropertyFlag.Online) != 0;
        bool showGame = (_PropFlags & PlayerInfo.PropertyFlag.Game) != 0;

        // _Crt is the subclass factory, so the returned object is that subclass's type.
        return _Crt(_Group, _ID, _Rect, _Profile, props, online, showGame, _Padding);
    }

    public PlayerInfo Player
    {
        get { return m_Player; }
    }

    /// <summary>
    /// Checks only properties whose flags are in m_PropsFlag, which CreatePlayerProperty fills from
    /// the dictionary keys. A rebuild refreshes every cache, so the next frame compares equal again
    /// until the player changes.
    /// </summary>
    void Update()
    {
        bool update = false;

        if((m_PropsFlag & PlayerInfo.PropertyFlag.Nick) != 0 && m_Nick != m_Player.Nick)
        {
            update = true;
        }

        if((m_PropsFlag & PlayerInfo.PropertyFlag.Amount) != 0 && m_Amount != m_Player.Amount)
        {
            update = true;
        }

        if((m_PropsFlag & PlayerInfo.PropertyFlag.Coins) != 0 && m_Gold != m_Player.Gold)
        {
            update = true;
        }

        if((m_PropsFlag & PlayerInfo.PropertyFlag.Level) != 0 && m_Level != m_Player.Level)
        {
            update = true;
        }

        if((m_PropsFlag & PlayerInfo.PropertyFlag.Id) != 0 && m_Id != m_Player.ID)
        {
            update = true;
        }

        if((m_PropsFlag & PlayerInfo.PropertyFlag.Location) != 0 && m_Location != m_Player.Location)
        {
            update = true;
        }

        // Status compares both the last login and the state, because an offline label shows the
        // last-login time.
        if((m_PropsFlag & PlayerInfo.PropertyFlag.Status) != 0)
        {
            if(m_LastLogin != m_Player.LastLogin || m_State != m_Player.GetState())
            {
                update = true;
            }
        }

        if(update)
        {
            if(m_Property.IsNotNULL())
            {
                m_Property.Remove();
            }

            CreatePlayerProperty();
        }
    }

    public void Create(Rect _Rect, PlayerInfo _Profile, Dictionary<PlayerInfo.PropertyFlag, UIStyle> _Props, bool _Online, bool _ShowGame, float _Padding)
    {
        // Sets this node's rect first, since the avatar and the labels are laid out from it.
        Create(_Rect);

        m_Player = _Profile;
        m_Props = _Props;
        m_Padding = _Padding;
        
        // A zero-size anchor at the centre of the left square. For a row height of 80, the anchor
        // is at (40,40) and the avatar rect (-40,-40,80,80) covers 0 to 80.
        m_AvatarNode = UINode.Create(
            this,
            "avatar_node",
            new Rect(_Rect.height / 2.0f, _Rect.height / 2.0f, 0.0f, 0.0f),
            false
        );

        // Virtual hook that subclasses can override to use a different avatar widget.
        CrtUIPlayerAvatar(_Rect, _Profile, _Online, _ShowGame);

        CreatePlayerProperty();
    }

    public void ShowOpenAnimation(float _Time)
    {
        StartCoroutine(OpenAnimationCoroutine(_Time));
    }

    public void ShowCloseAnimation(float _Time)
    {
        StartCoroutine(CloseAnimationCoroutine(_Time));
    }

    protected virtual void CrtUIPlayerAvatar(Rect _Rect, PlayerInfo _Profile, bool _Online, bool _ShowGame)
    {
        // Create Icon Node
        UIPlayerAvatar.Create(
            m_AvatarNode,
            "avatar",
            new Rect(-_Rect.height / 2.0f, -_Rect.height / 2.0f, _Rect.height, _Rect.height),
            _Profile,
            _Online,
            null,
            _ShowGame
        );
    }

    private IEnumerator OpenAnimationCoroutine(float _Time)
    {
        // The labels stay hidden while the avatar scales, and are shown again once _Time seconds
        // have passed.
        m_Property.gameObject.SetActive(false);

        GameObject animateObject = m_AvatarNode.gameObject;

        Hashtable args = new Hashtable();
        args.Add("easetype", "easeOutQuad");
        args.Add("scale", new Vector3(0.01f, 1.0f, 1.0f));
        args.Add("time", _Time);
        // ScaleFrom starts the avatar node at x scale 0.01 and eases it back to its current scale
        // over _Time.
        iTween.ScaleFrom(animateObject, args);

        yield return new WaitForSeconds(_Time);

        m_Property.gameObject.SetActive(true);
    }

    private IEnumerator CloseAnimationCoroutine(float _Time)
    {
        m_Property.gameObject.SetActive(false);

        GameObject animateObject = m_AvatarNode.gameObject;

        Hashtable args = new Hashtable();
        args.Add("easetype", "easeOutQuad");
        args.Add("scale", new Vector3(0.0f, 1.0f, 1.0f));
        args.Add("time", _Time);
        // ScaleTo squeezes the avatar node to x scale 0 over _Time.
        iTween.ScaleTo(animateObject, args);

        yield return new WaitForSeconds(_Time);

        m_Property.gameObject.SetActive(true);
    }

    private void CreatePropertyLabel(UINode _Node, string _ID, ref float _Offset, float _Width, string _Text, UIStyle _Style)
    {
        // Measures the text wrapped at _Width to get the label height, then moves _Offset down by
        // that height. For example, a 20-high label placed at offset 0 puts the next label at 20.
        Vector2 size = _Style.CalcScreenSize(_Style.CalcSize(_Text, _Width, true));

        UIText.Create(
            _Node,
            _ID,
            new Rect(m_Padding, _Offset, _Width - m_Padding, size.y),
            _Text,
            _Style
        );

        _Offset += size.y;
    }

    private void CreatePlayerProperty()
    {
        // Labels take the row width minus the avatar square. For example, a 300 by 80 row leaves
        // 220.
        float width = RectInLCS.width - RectInLCS.height;
        float height = 0.0f;

        if(m_Property.IsNotNULL())
        {
            m_Property.Remove();
        }

        // The flags are only ever added here, never removed.
        foreach(var pair in m_Props)
        {
            m_PropsFlag |= pair.Key;
        }

        m_Property = UINode.Create(
            this,
            "data",
            new Rect(0.0f, 0.0f, 0.0f, 0.0f),
            false
        );

		// Each case assigns its cache inside the argument, so the cache always holds the value
		// that was actually drawn.
		foreach(KeyValuePair<PlayerInfo.PropertyFlag, UIStyle> pair in m_Props)
		{
            switch(pair.Key)
            {
                case PlayerInfo.PropertyFlag.Nick:
                    CreatePropertyLabel(m_Property, "name", ref height, width, m_Nick = m_Player.Nick, pair.Value);
                    break;
                case PlayerInfo.PropertyFlag.Amount:
                    CreatePropertyLabel(m_Property, "amount", ref height, width, Utility.ToDisplayCurrencyString(m_Amount = m_Player.Amount), pair.Value);
                    break;
                case PlayerInfo.PropertyFlag.Coins:
                    CreatePropertyLabel(m_Property, "coins", ref height, width, 
                        Utility.StringFormat(Language.Get("PROFILE_COINS_OF_PLAYER"),
                        new object[] {
                            Utility.CashToCompactString(m_Gold = m_Player.Gold)
                        }),
                        pair.Value
                    );                    
                    break;
                case PlayerInfo.PropertyFlag.Level:
                    CreatePropertyLabel(
                        m_Property, "level", ref height, width, 
                        Utility.StringFormat(Language.Get("PROFILE_LEVEL_OF_PLAYER"),
                        new object[] {
                            (m_Level = m_Player.Level).ToString("N", Utility.CurrencyFormatInfo)
                        }),
                        pair.Value
                    );
                    break;
                case PlayerInfo.PropertyFlag.Status:
                    m_State = m_Player.GetState();
                    m_LastLogin = m_Player.LastLogin;
                    UIStyle statusStyle = new UIStyle(pair.Value);
                    // Support status overrides both the colour and the text. Otherwise an offline
                    // player shows the last-login time instead of the state name.
                    statusStyle.FontColor = PlayerInfo.StateToColor(m_Player.UseSupportStatus ? PlayerInfo.State.Support : m_State);

                    CreatePropertyLabel(m_Property, "state", ref height, width, 
                       m_Player.UseSupportStatus ? Language.Get("OFFICIAL_SUPPORT") : m_State == PlayerInfo.State.Offline ? 
                        PlayerInfo.LastLoginToString(m_LastLogin) : PlayerInfo.StateToString(m_State),
                        statusStyle
                    );
                    break;
                case PlayerInfo.PropertyFlag.Id:
                    m_Id = m_Player.ID;

                    CreatePropertyLabel(m_Property, "id", ref height, width, 
                        "ID:"+m_Player.ID, // unlocalize
                        pair.Value
                    );
                    break;
                case PlayerInfo.PropertyFlag.Location:
                    m_Location = m_Player.Location;

                    CreatePropertyLabel(m_Property, "location", ref height, width,
                        Language.Get("PROFILE_LOCATION") + " " + m_Player.Location,
                        pair.Value
                    );
                    break;
                // Keys outside these seven add no label. Online and Game never reach this point
                // through CreateWithProps.
                default:
                    Print.LogWarning("Unknown PlayerInfo.PropertyFlag value: " + pair.Key);
                    break;
            }
		}

        // Places the label column after the avatar and centres it vertically. For a row height of
        // 80 and labels 60 high, y is (80 - 60) * 0.5 = 10.
        m_Property.Rect = new Rect(RectInLCS.height, (RectInLCS.height - height) * 0.5f, width, height);
    }

    private Dictionary<PlayerInfo.PropertyFlag, UIStyle> m_Props = null;
    private PlayerInfo.PropertyFlag m_PropsFlag;

    private PlayerInfo m_Player = null;

    private string m_Nick = null;
    private double m_Amount = 0.0;
    private double m_Gold = 0.0;
    private int m_Level = 0;
    private PlayerInfo.State m_State = 0;
    private ulong m_Id = 0;
    private string m_Location = null;
    private float m_Padding = 0;

    private System.DateTime m_LastLogin;

    private UINode m_Property = null;
    /// <summary>
    /// Protected so that subclass avatar hooks can attach to it.
    /// </summary>
    protected UINode m_AvatarNode = null;
}

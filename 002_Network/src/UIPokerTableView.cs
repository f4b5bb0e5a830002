/*
 * Lobby tile that draws a poker table with chairs, seated players, speed and buy-in labels and a
 * Play or View button from a TableInfo. Create builds every node once. Setting TableInfo or
 * calling EnableCtrls runs UpdateView, which fills the labels, picks the button action and maps
 * players onto seat slots. While enabled, Update advances m_Phase each frame up to PHASE_END_C,
 * and UpdateAnimations fades four node groups in staggered time windows. The static Create assigns
 * TableInfo before the nodes exist; UpdateView copes because the lists are still empty and the
 * labels and button are null-checked.
 */
using System.Collections.Generic;
using UnityEngine;

internal class UIPokerTableView : UIBaseTableView
{
    private const float AVATAR_SIZE = 76.0f;
    private const float POKER_HEIGHT = 329.0f;
    private const float POKER_WIDTH = 588.0f;
    /// <summary>
    /// Entry k is the seat rect index for player k. Example: with nine places, rect 1 shows player
    /// 5, since nineSeatsIndices[5] is 1.
    /// </summary>
    private readonly int[] fiveSeatsIndices = {0, 4, 8, 2, 6};
    private readonly int[] nineSeatsIndices = {0, 4, 8, 2, 6, 1, 7, 3, 5};

    private Rect[] m_PlayerRects;
    private UIText m_SpeedLabel;
    private UIText m_BuyinLabel;
    private UIButton m_PlayButton; //get access to the button for UI updates

    /// <summary>
    /// Phase windows in seconds of m_Phase: A 0 to 0.1 for the labels, B 0.1 to 0.2 for the
    /// double-tap hint, B1 0.2 to 0.4 for the avatar groups, and C 0.5 to 0.9 for the play button.
    /// </summary>
    private const float PHASE_START_A = 0.000f;
    private const float PHASE_END_A = 0.100f;

    private List<UINode> m_AnimListA = new List<UINode>();

    private const float PHASE_START_B = PHASE_END_A;
    private const float PHASE_END_B = PHASE_END_A + 0.100f;

    private List<UINode> m_AnimListB = new List<UINode>();

    private const float PHASE_START_B1 = PHASE_END_B;
    private const float PHASE_END_B1 = PHASE_END_B + 0.2f;

    private List<UINode> m_AnimListB1 = new List<UINode>();

    private const float PHASE_START_C = 0.50f;
    private const float PHASE_END_C = 0.90f;

    private List<UINode> m_AnimListC = new List<UINode>();

    private const float m_AllAnimTime = PHASE_END_C;

    private List<UIImage> m_Avatars = new List<UIImage>();
    private List<UIImage> m_MainSeats = new List<UIImage>();
    private List<UIImage> m_MoreSeats = new List<UIImage>();
    private List<UIPlayerNick> m_PlayerNicks = new List<UIPlayerNick>();
    private List<UIPlayerAvatar> m_PlayerAvatars = new List<UIPlayerAvatar>();
    private List<UIText> m_PlayerAmounts = new List<UIText>();

    /// <summary>
    /// Assigning a table refreshes the view at once, so callers need no separate update call.
    /// </summary>
    public override TableInfo TableInfo
    {
        get { return base.TableInfo; }
        set
        {
            base.TableInfo = value;
            UpdateView();
        }
    }

    /// <summary>
    /// The VIP flag and the HD flag each pick a sprite variant, giving four possible style names;
    /// the next two properties follow the same scheme.
    /// </summary>
    private UIStyle TableStyleLeft
    {
        get
        {
            var _StyleLeft = string.Empty;
            if (TableInfo.IsVip)
                _StyleLeft = AppConfig.IS_HD ? "lobby_table_poker_left_vip_hd" : "lobby_table_poker_left_vip";
            else
                _StyleLeft = AppConfig.IS_HD ? "lobby_table_poker_left_hd" : "lobby_table_poker_left";
            return UIRender.GetStyle(_StyleLeft);
        }
    }

    private UIStyle TableStyleRight
    {
        get
        {
            var _StyleRight = string.Empty;
            if (TableInfo.IsVip)
                _StyleRight = AppConfig.IS_HD ? "lobby_table_poker_right_vip_hd" : "lobby_table_poker_right_vip";
            else
                _StyleRight = AppConfig.IS_HD ? "lobby_table_poker_right_hd" : "lobby_table_poker_right";
            return UIRender.GetStyle(_StyleRight);
        }
    }

    private UIStyle ChairStyle
    {
        get
        {
            var _ChairStyle = string.Empty;
            if (TableInfo.IsVip)
                _ChairStyle = AppConfig.IS_HD ? "lobby_table_poker_chair_vip_hd" : "lobby_table_poker_chair_vip";
            else
                _ChairStyle = AppConfig.IS_HD ? "lobby_table_poker_chair_hd" : "lobby_table_poker_chair";
            return UIRender.GetStyle(_ChairStyle);
        }
    }

    /// <summary>
    /// Unavailable tables can only be viewed. So can tournament tables whose TournamentDeskType,
    /// cast to int, is 3 or less.
    /// </summary>
    private bool CanPlay
    {
        get
        {
            if (!TableInfo.Available)
                return false;
            if ((object) TableInfo is PokerTournamentTableInfo)
                if ((int) (TableInfo as PokerTournamentTableInfo).TournamentDeskType <= 3)
                    return false;
            return true;
        }
    }

    public static UIPokerTableView Create(
        UINode _Group,
        string _ID,
        float _MaxTableWidth,
        float _MaxTableHeight,
        UILobbyController.UISettings _Settings,
        UIDraggable _List,
        UILobbyController _Controller,
        TableInfo _TableInfo)
    {
        var _View = UITools.CreateObject<UIPokerTableView>(_Group, _ID);
        _View.TableInfo = _TableInfo;

        _View.Create(_MaxTableWidth, _MaxTableHeight, _Settings, _List, _Controller);

        return _View;
    }

    /// <summary>
    /// Stops once the last window has ended. The clamp keeps m_Phase at or below 0.9; for example,
    /// 0.85 plus a 0.1 s frame gives exactly 0.9, the final animated frame.
    /// </summary>
    private void Update()
    {
        if (m_Enabled == false)
            return;
        if (m_Phase >= PHASE_END_C)
            return;
        m_Phase = Mathf.Clamp(m_Phase + Time.deltaTime, 0.0f, PHASE_END_C);
        UpdateAnimations();
    }

    /// <summary>
    /// Refreshes the content and applies the current phase right away, so visibility is correct
    /// before the next Update.
    /// </summary>
    public override void EnableCtrls(bool _Enable, float _Phase = 0.01f)
    {
        base.EnableCtrls(_Enable, _Phase);
        UpdateView();
        UpdateAnimations();
    }

    private void UpdateAnimations()
    {
        var _AnimPhaseA = CalculateLocalPhase(PHASE_START_A, PHASE_END_A);
        var _AnimPhaseB = CalculateLocalPhase(PHASE_START_B, PHASE_END_B);
        var _AnimPhaseB1 = CalculateLocalPhase(PHASE_START_B1, PHASE_END_B1);
        var _AnimPhaseC = CalculateLocalPhase(PHASE_START_C, PHASE_END_C);

        // Every group's active state follows m_Enabled, and its alpha comes from that group's
        // window.
        foreach (var _I in m_AnimListA)
        {
            _I.gameObject.SetActive(m_Enabled);
            _I.Color = new Color(1.0f, 1.0f, 1.0f, _AnimPhaseA);
        }
        foreach (var _I in m_AnimListB)
        {
            _I.gameObject.SetActive(m_Enabled);
            _I.Color = new Color(1.0f, 1.0f, 1.0f, _AnimPhaseB);
        }
        foreach (var _I in m_AnimListB1)
        {
            _I.gameObject.SetActive(m_Enabled);
            _I.Color = new Color(1.0f, 1.0f, 1.0f, _AnimPhaseB1);
            // Avatar groups also grow from MIN_PHASE_VALUE to full size, scaling around each
            // group's center.
            _I.transform.localScale = new Vector3(_AnimPhaseB1, _AnimPhaseB1, 1.0f);
        }
        foreach (var _I in m_AnimListC)
        {
            _I.gameObject.SetActive(m_Enabled);
            _I.Color = new Color(1.0f, 1.0f, 1.0f, _AnimPhaseC);
        }
    }

    /// <summary>
    /// Maps m_Phase into 0 to 1 within a window, with a floor of MIN_PHASE_VALUE. Example for B1
    /// (0.2 to 0.4): m_Phase 0.3 gives (0.3 - 0.2) / 0.2 = 0.5. Before the window it gives the
    /// floor, after it 1.
    /// </summary>
    private float CalculateLocalPhase(float _MinValue, float _MaxValue)
    {
        var _Range = _MaxValue - _MinValue;
        var _Phase = (m_Phase - _MinValue)/_Range;
        _Phase = Mathf.Clamp(_Phase, MIN_PHASE_VALUE, 1.0f);
        return _Phase;
    }

    protected override void Create(
        float _MaxTableWidth,
        float _MaxTableHeight,
        UILobbyController.UISettings _Settings,
        UIDraggable _List,
        UILobbyController _Controller)
    {
        base.Create(_MaxTableWidth, _MaxTableHeight, _Settings, _List, _Controller);

        // The offset is -10 on HD and +10 otherwise, so the table's y is ceil(0.5 * 98) = 49 on HD
        // and ceil(0.5 * 138) = 69 otherwise.
        var _AdditionalY = AppConfig.IS_HD ? -10 : 10;
        var _RectPoker = ScaleRect(new Rect(Mathf.Ceil(6.0f), Mathf.Ceil(0.5f * (118 + 2 * _AdditionalY)), POKER_WIDTH,
            POKER_HEIGHT));

        // Zero-size anchor at the table center; the chairs and table images are placed relative to
        // it.
        var _Table = UINode.Create(Origin, "table", new Rect(_RectPoker.center.x, _RectPoker.center.y, 0.0f, 0.0f), false);

        // Places a chair at an offset from the anchor, rotated by the angle, and records it in the
        // given list when the list is not null.
        System.Action<List<UIImage>, float, float, float> _SeatFunction =
            (_Seats, _X, _Y, _Angle) =>
            {
                var _Seat = UIImage.Create(_Table, "chair", new Rect(_X, _Y, 0.0f, 0.0f), ChairStyle);
                _Seat.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, _Angle);
                if (_Seats != null)
                {
                    _Seats.Add(_Seat);
                }
            };

        // The first five chairs go to m_MainSeats and stay visible. The other four go to
        // m_MoreSeats, which UpdateView shows only for nine-place tables.
        if (AppConfig.IS_HD)
        {
            _SeatFunction(m_MainSeats, -66.0f, -77.0f, 175.0f);
            _SeatFunction(m_MainSeats, 66.0f, -77.0f, -175.0f);
            _SeatFunction(m_MainSeats, -154.0f, 27.0f, 80.0f);
            _SeatFunction(m_MainSeats, 154.0f, 27.0f, -80.0f);
            _SeatFunction(m_MainSeats, 0.0f, 77.0f, 0.0f);
            _SeatFunction(m_MoreSeats, -143.0f, -44.0f, 140.0f);
            _SeatFunction(m_MoreSeats, 143.0f, -44.0f, -140.0f);
            _SeatFunction(m_MoreSeats, -114.0f, 65.0f, 25.0f);
            _SeatFunction(m_MoreSeats, 114.0f, 65.0f, -25.0f);
        }
        else
        {
            _SeatFunction(m_MainSeats, -96.0f, -117.0f, 175.0f);
            _SeatFunction(m_MainSeats, 96.0f, -117.0f, -175.0f);
            _SeatFunction(m_MainSeats, -233.0f, 32.0f, 80.0f);
            _SeatFunction(m_MainSeats, 233.0f, 32.0f, -80.0f);
            _SeatFunction(m_MainSeats, 0.0f, 115.0f, 0.0f);
            _SeatFunction(m_MoreSeats, -204.0f, -72.0f, 140.0f);
            _SeatFunction(m_MoreSeats, 208.0f, -72.0f, -140.0f);
            _SeatFunction(m_MoreSeats, -165.0f, 98.0f, 25.0f);
            _SeatFunction(m_MoreSeats, 169.0f, 98.0f, -25.0f);
        }

        // Table bounds centered on the anchor, then nudged down by 17 units.
        var _Bounds = ScaleRect(new Rect(-_RectPoker.width*0.5f, -_RectPoker.height*0.5f,
            _RectPoker.width, _RectPoker.height));
        _Bounds.y += 17.0f;

        // The left half ends at the bounds' center x and the right half starts there, joining the
        // two sprites into one table.
        UIImage.Create(_Table, "lobby_poker_table_left", new Rect(_Bounds.center.x - TableStyleLeft.SpriteSize.width,
            _Bounds.center.y - TableStyleLeft.SpriteSize.height*0.5f, TableStyleLeft.SpriteSize.width,
            TableStyleLeft.SpriteSize.height), TableStyleLeft);

        UIImage.Create(_Table, "lobby_poker_table_right", new Rect(_Bounds.center.x,
            _Bounds.center.y - TableStyleLeft.SpriteSize.height*0.5f, TableStyleRight.SpriteSize.width,
            TableStyleRight.SpriteSize.height), TableStyleRight);

        UIImage.Create(
            _Table,
            "lobby_poker_table_logo",
            _Bounds,
            AppConfig.IS_HD
                ? UIRender.GetStyle("lobby_table_poker_logo_tango_hd")
                : UIRender.GetStyle("lobby_table_poker_logo_tango"));

        // Reference point for the labels: x 11, and the same y as the table rect above.
        var _TableCenter = new Vector2(11.0f, 0.5f*(118 + 2*_AdditionalY));

        var _SpeedBackgroud = UIImage.Create(Origin, "speed.bg", ScaleRect(new Rect(
            _TableCenter.x + 304.0f, _TableCenter.y + 112.0f,
            90.0f, 25.0f)), UIRender.GetStyle("lobby_poker_table_label_background"));
        var _BuyinBackground = UIImage.Create(Origin, "buyin.bg", ScaleRect(new Rect(
            _TableCenter.x + 192.0f, _TableCenter.y + 112.0f,
            90.0f, 25.0f)), UIRender.GetStyle("lobby_poker_table_label_background"));

        // Each text sits one unit lower than its background image.
        m_SpeedLabel = UIText.Create(Origin, "speed", ScaleRect(new Rect(
            _TableCenter.x + 304.0f, _TableCenter.y + 113.0f,
            90.0f, 25.0f)), string.Empty, UIRender.GetStyle("lobby_poker_table_speed"));
        m_BuyinLabel = UIText.Create(Origin, "buyin", ScaleRect(new Rect(
            _TableCenter.x + 192.0f, _TableCenter.y + 113.0f,
            90.0f, 25.0f)), string.Empty, UIRender.GetStyle("lobby_poker_table_buyin"));

        // Labels and their backgrounds fade in during phase A.
        m_AnimListA.Add(m_SpeedLabel);
        m_AnimListA.Add(m_BuyinLabel);
        m_AnimListA.Add(_SpeedBackgroud);
        m_AnimListA.Add(_BuyinBackground);

        var _DoubletapLabelRect = new Rect(
            _TableCenter.x + 190.0f - 51.0f,
            _TableCenter.y + (AppConfig.IS_HD ? 200 : 194),
            300.0f, 45.0f);
        var _DoubletapLabel = UIText.Create(Origin, "doubletap", ScaleRect(_DoubletapLabelRect),
            Language.Get("LOBBY_POKER_TABLE_DOUBLETAP"),
            UIRender.GetStyle("lobby_poker_table_doubletap"));
        m_AnimListB.Add(_DoubletapLabel);

        // Nine player slots around the table. The seat index arrays refer to slots by their
        // position in this array, and each y includes _AdditionalY plus 20.
        if (AppConfig.IS_HD)
        {
            m_PlayerRects = new[]
            {
                new Rect(371.0f, -13.0f + _AdditionalY + 20, AVATAR_SIZE, 130.0f),
                new Rect(507.0f, 45.0f + _AdditionalY + 20, AVATAR_SIZE, 130.0f),
                new Rect(542.0f, 187.0f + _AdditionalY + 20, AVATAR_SIZE, 130.0f),
                new Rect(461.0f, 284.0f + _AdditionalY + 20, AVATAR_SIZE, 130.0f),
                new Rect(262.0f, 301.0f + _AdditionalY + 20, AVATAR_SIZE, 130.0f),
                new Rect(63.0f, 284.0f + _AdditionalY + 20, AVATAR_SIZE, 130.0f),
                new Rect(-16.0f, 187.0f + _AdditionalY + 20, AVATAR_SIZE, 130.0f),
                new Rect(17.0f, 45.0f + _AdditionalY + 20, AVATAR_SIZE, 130.0f),
                new Rect(155.0f, -13.0f + _AdditionalY + 20, AVATAR_SIZE, 130.0f)
            };
        }
        else
        {
            m_PlayerRects = new[]
            {
                new Rect(361.0f, -2.0f + _AdditionalY + 20, AVATAR_SIZE, 130.0f),
                new Rect(488.0f, 47.0f + _AdditionalY + 20, AVATAR_SIZE, 130.0f),
                new Rect(522.0f, 178.0f + _AdditionalY + 20, AVATAR_SIZE, 130.0f),
                new Rect(444.0f, 269.0f + _AdditionalY + 20, AVATAR_SIZE, 130.0f),
                new Rect(261.0f, 285.0f + _AdditionalY + 20, AVATAR_SIZE, 130.0f),
                new Rect(81.0f, 269.0f + _AdditionalY + 20, AVATAR_SIZE, 130.0f),
                new Rect(2.0f, 178.0f + _AdditionalY + 20, AVATAR_SIZE, 130.0f),
                new Rect(39.0f, 47.0f + _AdditionalY + 20, AVATAR_SIZE, 130.0f),
                new Rect(165.0f, -2.0f + _AdditionalY + 20, AVATAR_SIZE, 130.0f)
            };
        }
        // CreatePlayers iterates m_PlayerRects, so the rects must be assigned first.
        CreatePlayers();

        // Invisible button over the whole tile that calls TapToTable; on HD its hit area is
        // expanded by 25.
        UIButton.Create(Origin, "lobby_poker_table",
            AppConfig.IS_HD ? Utility.ExpandRect(Origin.RectInLCS, 25) : Origin.RectInLCS, string.Empty, UIStyle.none,
            TapToTable);

        CreateButtons();
    }

    /// <summary>
    /// Does nothing unless the table is a PokerTableInfo.
    /// </summary>
    private void UpdateView()
    {
        var _PokerTableInfo = TableInfo as PokerTableInfo;

        if (CSharpDirty.IsNULL(_PokerTableInfo))
            return;

        // The extra four chairs appear only for nine-place tables.
        foreach (var _Seat in m_MoreSeats)
            _Seat.gameObject.SetActive(_PokerTableInfo.Places == 9);

        // Text and button state are touched only while enabled.
        if (Enabled)
        {
            if (m_SpeedLabel.IsNotNULL())
            {
                m_SpeedLabel.Text = _PokerTableInfo.SpeedToString();
            }
            if (m_BuyinLabel.IsNotNULL())
            {
                m_BuyinLabel.Text = _PokerTableInfo.Buyin.ToString();
            }
            if (m_PlayButton.IsNotNULL())
            {
                // Non-poker builds always offer View. Poker builds offer Play only when CanPlay
                // holds.
                if (AppConfig.IS_POKER)
                {
                    if (CanPlay)
                    {
                        m_PlayButton.Text = Language.Get("LOBBY_PLAY_BUTTON");
                        m_PlayButton.Action = DoPlay;
                    }
                    else
                    {
                        m_PlayButton.Text = Language.Get("LOBBY_VIEW_BUTTON");
                        m_PlayButton.Action = DoView;
                    }
                }
                else
                {
                    m_PlayButton.Text = Language.Get("LOBBY_VIEW_BUTTON");
                    m_PlayButton.Action = DoView;
                }
            }
        }

        // Place counts other than 5 or 9 keep this empty array, so every seat slot shows as empty.
        var _SitIn = new int[0];

        if (_PokerTableInfo.Places == 5)
            _SitIn = fiveSeatsIndices;
        if (_PokerTableInfo.Places == 9)
            _SitIn = nineSeatsIndices;

        // Example: five places and three players. Rect 0 is index 0 and shows player 0, rect 4 is
        // index 1 and shows player 1, rect 8 is index 2 and shows player 2. Rects 2 and 6 map to
        // indices 3 and 4, past the three players, so they stay hidden.
        for (int i = 0; i < m_Avatars.Count; i++)
        {
            var _PlaceIndex = System.Array.FindIndex(_SitIn, obj => obj == i);
            var _IsPlayerFiled = (_PlaceIndex >= 0) && (_PlaceIndex < _PokerTableInfo.Players.Length);
            // The grey placeholder depends only on occupancy. The avatar, nick and cash appear
            // only when the tile is also enabled.
            m_Avatars[i].gameObject.SetActive(_IsPlayerFiled);
            m_PlayerAvatars[i].gameObject.SetActive(Enabled && _IsPlayerFiled);
            m_PlayerNicks[i].gameObject.SetActive(Enabled && _IsPlayerFiled);
            m_PlayerAmounts[i].gameObject.SetActive(Enabled && _IsPlayerFiled);
            if (Enabled && _IsPlayerFiled) {
                m_PlayerAvatars[i].Player = _PokerTableInfo.Players[_PlaceIndex];
                m_PlayerNicks[i].Player = _PokerTableInfo.Players[_PlaceIndex];
                m_PlayerAmounts[i].Text = string.Format("${0}", Utility.CashToCompactString(_PokerTableInfo.Players[_PlaceIndex].DAmount));
            }
        }
    }

    /// <summary>
    /// Placeholders and per-seat groups live under separate parents. Each seat's avatar, nick and
    /// cash share one group centered on the slot, which the B1 animation scales as a unit.
    /// </summary>
    private void CreatePlayers()
    {
        var _DefAvatars = UINode.Create(Origin, "default_avatars", new Rect(0.0f, 0.0f, 0.0f, 0.0f), false);
        _DefAvatars.OptimizeStrategy = UIOptimizeStrategy.Parallel;
        var _AvatarsGroup = UINode.Create(Origin, "avatars_group", new Rect(0.0f, 0.0f, 0.0f, 0.0f), false);
        _AvatarsGroup.OptimizeStrategy = UIOptimizeStrategy.Parallel;
        for (var _I = 0; _I < m_PlayerRects.Length; ++_I)
        {
            var _SourceRect = m_PlayerRects[_I];

            var _ContentRect = ScaleRect(_SourceRect);
            var _AvatarStyle = AppConfig.IS_HD ? UIRender.GetStyle("lobby_mini_avatar_hd") : UIRender.GetStyle("lobby_mini_avatar");
            var _AvatarSize = _AvatarStyle.SpriteSize.width;
            // The placeholder is centered on the slot and sized from the style's sprite width
            // times Scale.
            m_Avatars.Add(UIImage.Create(_DefAvatars, "avatar.empty", new Rect(
                _ContentRect.center.x - _AvatarSize*0.5f*Scale,
                _ContentRect.center.y - _AvatarSize*0.5f*Scale, _AvatarSize*Scale, _AvatarSize*Scale), _AvatarStyle));

            var _AvatarGroup = UINode.Create(_AvatarsGroup, "avatar", new Rect(_ContentRect.center.x, _ContentRect.center.y, 0.0f, 0.0f), false);
            _AvatarGroup.OptimizeStrategy = UIOptimizeStrategy.Parallel;
            // Offsets are relative to the group center. For a 130-high slot, the nick fills 0 to
            // 28, the avatar 26 to 102 and the cash 102 to 130, all scaled.
            var _AvatarRect = new Rect(
                -_ContentRect.width*0.5f,
                -_ContentRect.height*0.5f + 26.0f*Scale,
                AVATAR_SIZE*Scale,
                AVATAR_SIZE*Scale);
            var _NickRect = new Rect(
                -_ContentRect.width*0.5f,
                -_ContentRect.height*0.5f,
                AVATAR_SIZE*Scale,
                28.0f*Scale);
            var _AmountRect = new Rect(
                -_ContentRect.width*0.5f,
                _ContentRect.height*0.5f - 28.0f*Scale,
                AVATAR_SIZE*Scale,
                28.0f*Scale);
            m_PlayerAvatars.Add(UIPlayerAvatar.Create(_AvatarGroup, "opponent_avatar", _AvatarRect));
            m_PlayerNicks.Add(UIPlayerNick.Create(_AvatarGroup, "opponent_name", _NickRect, null,
                UIRender.GetStyle("lobby_opponent_label"), false, 8));
            m_PlayerAmounts.Add(UIText.Create(_AvatarGroup, "opponent_cash", _AmountRect, string.Empty,
                UIRender.GetStyle("lobby_opponent_label")));

            m_AnimListB1.Add(_AvatarGroup);
        }
    }

    private void CreateButtons()
    {
        var _PlayButtonStyle = "lobby_play_pokertable_button" + (AppConfig.IS_HD ? "_hd" : string.Empty);
        var _Style = UIRender.GetStyle(_PlayButtonStyle);
        // The button is centered horizontally on a 600-unit layout width; its y is 7 below the top
        // edge, shifted -10 on HD and +10 otherwise.
        var _Rect = new Rect(600 * 0.5f - _Style.SpriteSize.width*0.5f,
            Origin.RectInLCS.yMin + 7.0f + (AppConfig.IS_HD ? -10 : 10),
            _Style.SpriteSize.width, _Style.SpriteSize.height);
        m_PlayButton = UIButton.Create(Origin, "playButton", ScaleRect(_Rect), string.Empty, _Style);

        m_AnimListC.Add(m_PlayButton);
    }

    /// <summary>
    /// Taps while disabled are ignored. Otherwise the table is joined with the controller's Return
    /// callback; DoView does the same for observing.
    /// </summary>
    protected override void DoPlay()
    {
        if (!Enabled)
            return;
        TableManager.instance.Play(TableInfo, Controller.Return, ExternalApp.Location.TABLES, false);
    }

    protected override void DoView()
    {
        if (!Enabled)
            return;
        TableManager.instance.Observe(TableInfo, Controller.Return, ExternalApp.Location.TABLES, false);
    }
}

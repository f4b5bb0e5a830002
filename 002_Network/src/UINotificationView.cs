/*
 * Lays out one notification row. The left area holds an icon, a web icon, a single player view or
 * several overlapping avatars, optionally with an animated glow. A vertically centered title and
 * text block follows, then buttons packed against the right edge, and an optional "time ago"
 * label. Each left-side helper advances a shared x offset through ref, and the text column starts
 * at that offset. Update refreshes the time label at most once a minute while the view exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UINotificationView : UINode
{
	private const int ICON_SIZE = 90;
	/// <summary>
	/// The left column is 120 px wide, and the default height works out to 135 px.
	/// </summary>
	private const int LEFT_SIDE = ICON_SIZE + 30;
	private const int RIGHT_SIDE = 220;
	private const int TEXT_PADDING = 5;
    public const int DEFAULT_HEIGHT = ICON_SIZE + 45;

	private UIText		m_TimeLabel = null;
	private float		m_LastTimeUpdate = 0;
	private DateTime	m_Time;

    public UINotificationView()
    {
    }

	#region Factory
    public static UINotificationView CreatePlayers(UINode _Group, string _ID, Rect _Rect, UIContentStyle _ContentStyle, UIStyle _IconStyle, string _Title, string[] _Text,
        UIStyle _TitleStyle, UIStyle _TextStyle, List<PlayerInfo> _PlayersInfo = null, UIButtonConfig[] _Buttons = null,
        bool _CircleIcon = false, Action _Action = null, Color? _IconGlowColor = null, DateTime? _Time = null, float _IconSize = ICON_SIZE)
    {
        UINotificationView view = UITools.CreateObject<UINotificationView>(_Group, _ID);
		view.Create(_Rect, _ContentStyle, _IconStyle, _Title, _Text, _TitleStyle, _TextStyle, _PlayersInfo, _Buttons, _CircleIcon, _Action, _IconGlowColor, _Time, _IconSize);

        return view;
    }

    public static UINotificationView Create(UINode _Group, string _ID, Rect _Rect, UIContentStyle _ContentStyle, UIStyle _IconStyle,  string _Title,
        string[] _Text, UIStyle _TitleStyle, UIStyle _TextStyle, PlayerInfo _PlayerInfo = null, UIButtonConfig[] _Buttons = null,
        bool _CircleIcon = false, Action _Action = null, Color? _IconGlowColor = null, DateTime? _Time = null, float _IconSize = ICON_SIZE)
    {
        UINotificationView view = UITools.CreateObject<UINotificationView>(_Group, _ID);
		// A single PlayerInfo is wrapped in a one-item list so it takes the single-player branch
		// of the shared Create; null stays null.
		view.Create(_Rect, _ContentStyle, _IconStyle, _Title, _Text, _TitleStyle, _TextStyle,
            _PlayerInfo == null ? null : new List<PlayerInfo>() { _PlayerInfo }, _Buttons,
            _CircleIcon, _Action, _IconGlowColor, _Time, _IconSize);

        return view;
    }

	private void Create(Rect _Rect, UIContentStyle _ContentStyle, UIStyle _IconStyle, string _Title, string[] _Text,
        UIStyle _TitleStyle, UIStyle _TextStyle, List<PlayerInfo> _PlayersInfo, UIButtonConfig[] _Buttons, 
        bool _CircleIcon, Action _Action, Color? _IconGlowColor, DateTime? _Time, float _IconSize)
    {
		base.Create(_Rect);

		// An empty array lets the length-based sizing and layout loops below run without null
		// checks.
		if (_Text == null)
		{
			_Text = new string[] { };
		}
		
		float xOffset = 0;
		// Shifts the icon left by half its growth beyond 90 px. For example, size 110 gives x = 15
		// − 10 = 5, so the icon stays centered where a 90 px icon at x = 15 would be.
		float iconOffset = 15 - (_IconSize - ICON_SIZE) * 0.5f;
		float yOffset = (Rect.height - _IconSize) * 0.5f;

		Rect iconRect = new Rect(iconOffset, yOffset, _IconSize, _IconSize);
        // An icon style takes priority over player info. A style with a sprite request is loaded
        // as a web image, and any other style is drawn directly.
        if (_IconStyle != null)
        {
			if (_IconStyle.StateNormal.SpriteRequest != null)
			{
				CreateWebIcon(iconRect, _IconStyle, _CircleIcon, ref xOffset);
			}
			else
			{
				CreateIcon(iconRect, _IconStyle, _CircleIcon, ref xOffset);
			}
        }
		else if (_PlayersInfo != null && _PlayersInfo.Count == 1)
        {
			UIStyle style = new UIStyle(_TitleStyle);
			style.Alignment = TextAnchor.MiddleLeft;

			UIStyle playerTextStyle = new UIStyle(_TextStyle);
			playerTextStyle.Alignment = TextAnchor.MiddleLeft;

			CreateSinglePlayerInfo(_PlayersInfo[0], style, playerTextStyle, ref xOffset);
        }
		else if (_PlayersInfo != null && _PlayersInfo.Count > 1)
		{
			CreatePlayersInfo(_PlayersInfo, ref xOffset);
		}

        // The glow uses the icon rect even when no icon was created.
        if (_IconGlowColor.HasValue)
        {
			CreateGlow(iconRect, _IconGlowColor.Value);
        }
        
        // Text gets whatever is left after the left area, the 220 px button column and 10 px of
        // margin. For example, width 800 and height 135 with an icon gives xOffset 255 and
        // textWidth 315.
        float textWidth = _Rect.width - xOffset - RIGHT_SIDE - 10;
        UIStyle titleStyle = GetTitleStyle(_Title, _Text, _TitleStyle, textWidth, Rect.height);                
        float titleHeight = titleStyle.CalcHeight(_Title, textWidth); 
        // The block height is the title height, plus every line's height, plus TEXT_PADDING ×
        // (lines − 1).
        float visibleHeight = titleHeight + TEXT_PADDING * (_Text.Length - 1);
        UIStyle textStyle = GetTextStyle(_Text, _TextStyle, textWidth, Rect.height - titleHeight, titleStyle.FontSize);
        
        for (int i = 0; i < _Text.Length; i++)
        {            
            float textHeight = textStyle.CalcHeight(_Text[i], textWidth);
            visibleHeight += textHeight;
        }
        
        // Converts the block height into a top offset that centers the block. For example, height
        // 135 with a 30 px title, two 20 px lines and 5 px padding gives 75, so the block starts
        // at 30.
        visibleHeight = (Rect.height - visibleHeight) * 0.5f;
        CreateText(titleStyle, new Rect(xOffset, visibleHeight, textWidth, titleHeight), _Title);
        // Each line starts below the previous item plus TEXT_PADDING.
        float textOffset = titleHeight + TEXT_PADDING;
        
        for (int i = 0; i < _Text.Length; i++)
        {
            float textHeight = textStyle.CalcHeight(_Text[i], textWidth);
            
            CreateText(textStyle, new Rect(xOffset, visibleHeight + textOffset, textWidth, textHeight), _Text[i]);
            textOffset += textHeight + TEXT_PADDING;
        }

		// Buttons are positioned against the local rect, from its right edge.
		CreateButtons(_Buttons, RectInLCS, _Action);

		CreateTime(_Time);
    }

    private UIStyle GetTitleStyle(string _Title, string[] _Text, UIStyle _TitleStyle, float _Width, float _Height)
    {
        // Works on a copy so the caller's style keeps its alignment.
        UIStyle style = new UIStyle(_TitleStyle);
        style.Alignment = TextAnchor.UpperCenter;
		// The title may use 1/(1 + line count) of the height. For example, two lines leave the
		// title a third of the height.
		UIStyle result = style.GetFitStyle(_Title, _Width, _Height / (1 + _Text.Length));
		// Turns fitting off so the computed font size is kept when the text is drawn.
		result.FitText = false;        
        return result;
    }

	private UIStyle GetTextStyle(string[] _Text, UIStyle _TextStyle, float _Width, float _Height, float _MaxSize)
    {
        UIStyle style = new UIStyle(_TextStyle);
        style.Alignment = TextAnchor.UpperCenter;
        // Zero marks "no size yet" until the first line is measured. With no lines it stays 0, but
        // then no line is drawn.
        int minSize = 0;
        
        for (int i = 0; i < _Text.Length; i++)
        {
            // Each line is fitted to an equal share of the remaining height. The smallest
            // resulting size is used for all lines so they match.
            UIStyle textStyle = style.GetFitStyle(_Text[i], _Width, _Height / _Text.Length);
            
            if (minSize == 0)
            {
                minSize = textStyle.FontSize;
            }
            else
            {
                minSize = Mathf.Min(textStyle.FontSize, minSize);    
            }
        }
        
        // Caps the text size at the title's size, so body text is never larger than the title.
        style.FontSize = (int)Mathf.Min(_MaxSize, minSize);
		style.FitText = false;
        
        return style;
    }

	private void CreateTime(DateTime? _Time)
    {
        // Without a time, no label is made, and Update has nothing to refresh.
        if (_Time == null)
        {
            return;
        }

		m_Time = _Time.Value;
		m_TimeLabel = UIText.Create(this, "time", new Rect(0, 10, Rect.width - 25, 50), ConvertToString(m_Time), UIRender.GetStyle("events_box_time_text"));
    }

	private static string ConvertToString(DateTime _DateTime) 
	{
		// The age is measured from the local DateTime.Now. A time in the future gives negative
		// fields and falls through to the "now" text.
		TimeSpan timeSpan = DateTime.Now - _DateTime;
		if (timeSpan.Days > 365)
		{
			int years = timeSpan.Days / 365;
			// Partial years round up. For example, 400 days gives 400 / 365 = 1 remainder 35,
			// shown as 2 years.
			if (timeSpan.Days % 365 != 0)
			{
				years += 1;
			}

			return Utility.StringFormat(Language.Get("NOTIFICATION_BOX_YEARS_AGO"), years);
		}

		if (timeSpan.Days > 30)
		{
			int months = timeSpan.Days / 30;
			// Partial months round up. For example, 31 days is shown as 2 months, and 365 days as
			// 13 months.
			if (timeSpan.Days % 30 != 0)
			{
				months += 1;
			}
			
			return Utility.StringFormat(Language.Get("NOTIFICATION_BOX_MONTHS_AGO"), months);				
		}

		if (timeSpan.Days > 0)
		{
			return Utility.StringFormat(Language.Get("NOTIFICATION_BOX_DAYS_AGO"), timeSpan.Days);	
		}

		if (timeSpan.Hours > 0)
		{
			return Utility.StringFormat(Language.Get("NOTIFICATION_BOX_HOURS_AGO"), timeSpan.Hours);		
		}
		
		if (timeSpan.Minutes > 0)
		{
			return Utility.StringFormat(Language.Get("NOTIFICATION_BOX_MINUTES_AGO"), timeSpan.Minutes);		
		}

		// Ages of five seconds or less are shown as "now" below instead of a seconds count.
		if (timeSpan.Seconds > 5)
		{
			return Utility.StringFormat(Language.Get("NOTIFICATION_BOX_SECONDS_AGO"), timeSpan.Seconds);				        
		}

		if(timeSpan.Seconds <= 5)
		{
			return Language.Get("NOTIFICATION_BOX_TIME_NOW");				
		}

		return string.Empty;
	}

	private void CreateSinglePlayerInfo(PlayerInfo _PlayerInfo, UIStyle _TitleStyle, UIStyle _TextStyle, ref float _XOffset)
    {
        if (_PlayerInfo == null)
        {
            return;
        }

		// The player view always starts at x = 0, and its width covers the left column plus the
		// row height.
		int xOffset = 0;

		UINotificationPlayerView.Create(this, "avatar", new Rect(xOffset, 0, LEFT_SIDE + Rect.height, Rect.height) , _PlayerInfo, true, _TitleStyle, _TextStyle);
    	// Advances by the same amount as the icon helpers, so the text column lines up in every
    	// left-side layout.
    	_XOffset += Rect.height + LEFT_SIDE;
    }

	private void CreatePlayersInfo(List<PlayerInfo> _PlayersInfo, ref float _XOffset)
	{
		float iconLeftOffset = 15;
		float iconSize = 90;
		// Each avatar is 90 px square, centered vertically.
		float iconTopOffset = (Rect.height - iconSize) * 0.5f;

		for (int i = 0; i < _PlayersInfo.Count; ++i)
		{
			UIPlayerAvatar2.Create(this, "avatar", new Rect(iconLeftOffset, iconTopOffset, iconSize, iconSize), _PlayersInfo[i]).OutlineColor = Color.white;
			// Avatars overlap, each 30 px right of the previous one. For example, three avatars
			// span x 15 to 165.
			iconLeftOffset += 30;                                                                                  
		}
		
		// The advance is fixed at row height + 60, whatever the number of avatars.
		_XOffset += Rect.height + 60;  
	}

	private void CreateWebIcon(Rect _Rect, UIStyle _Icon, bool _CircleIcon, ref float _xOffset)
	{
		if (_CircleIcon)
		{
			// Passes false for the background and true for the loader, so nothing sits behind the
			// image and a loader shows while it loads.
			UICircleWebImage image = UICircleWebImage.Create(this, "image", _Rect, _Icon, false, true, UIScaleMode.ScaleToFit);
		}
		else
		{
			UIWebImage.Create(this, "image", _Rect, _Icon, false, true, UIScaleMode.ScaleToFit);	
		}
		_xOffset += Rect.height + LEFT_SIDE;		
	}

	private void CreateIcon(Rect _Rect, UIStyle _IconStyle, bool _CircleIcon, ref float _xOffset)
	{
		if (_CircleIcon)
		{
			UICircleImage icon = UICircleImage.Create(this, "icon", _Rect, _IconStyle, true);
			icon.OutlineColor = Color.white;
		}
		else
		{
			UIImage.Create(this, "icon", _Rect, _IconStyle);	
		}		
		_xOffset += Rect.height + LEFT_SIDE;		
	}
    
	private void CreateText(UIStyle _TextStyle, Rect _Rect, string _Title)
    {        
        UIText.Create(this, "text", _Rect, _Title, _TextStyle);      
    }

    private void CreateGlow(Rect _Rect, Color _GlowColor)
    {
        UIStyle style1 = UIRender.GetStyle("dialog_quest_notification_glow_1");
		// Only the first layer is tinted with the glow color; the second uses its style as
		// returned.
		style1.StateNormal.ColorMask = _GlowColor;
        // Both layers spin at 300°/s (360 / 1.2). Their alpha is clamp01(sin 2t), so they fade in
        // and out over about 3.14 s and stay hidden for half of each cycle.
        UIAnimatedGlow.Create(
            this,
            _Rect,
            new UIAnimatedGlow.SpriteConfig[] {
                    new UIAnimatedGlow.SpriteConfig( style1,						 
					                                (float _time, float _deltaTime)=>
					                                { return _deltaTime * 360 / 1.2f;},
					                                (float _time, float _deltaTime)=>{ return Mathf.Clamp01(Mathf.Sin(_time * 2));}),
                    new UIAnimatedGlow.SpriteConfig(UIRender.GetStyle("dialog_quest_notification_glow_2"),                                   
					                                (float _time, float _deltaTime)=>
				  									{ return (_deltaTime * 360 / 1.2f);},
                                                    (float _time, float _deltaTime)=>{ return Mathf.Clamp01(Mathf.Sin(_time * 2));})
            }
        );
    }

	private void CreateButtons(UIButtonConfig[] _Buttons, Rect _Rect, Action _Action)
	{
		if (_Buttons == null)
		{
			return;
		}

		float xOffset = 5;
		float leftOffset = 10;
		int buttonIndex = 1;

		// The 220 px column, minus a 10 px edge and 5 px gaps, is shared equally. For example, two
		// buttons are (210 − 5) / 2 = 102.5 px wide each.
		float width = (RIGHT_SIDE - leftOffset - xOffset * (_Buttons.Length - 1)) / _Buttons.Length;				
		float height = 64;
		float yOffset = (_Rect.height - height) * 0.5f;
		foreach (var config in _Buttons)
		{
			UIButton currButton = null;
			var configButton = config;
			// Buttons are placed right to left. With width 800 and two buttons, x is 682.5 for the
			// first and 575 for the second.
			Rect buttonRect = new Rect(_Rect.width - width * buttonIndex - xOffset * buttonIndex - leftOffset, yOffset, width, height);

			// currButton is assigned before any click can run, so the handler can read it through
			// the closure.
			currButton = UIButton.Create(
				this,
				"button" + buttonIndex,
				buttonRect,
				configButton.ButtonContent.Text,
				configButton.Style,
				delegate()
				{
					// On click, the button's own delegate runs first, then the enabled condition
					// is re-read, then the row-wide action runs.
					if (configButton.ButtonContent.Delegate != null)
					{
						configButton.ButtonContent.Delegate();
					}
					currButton.Condition = configButton.Enabled();
					if (_Action != null)
					{
						_Action();
					}
				},
				UIButtonHoverModificator.BelowTextAppearingEffect);
			currButton.Condition = configButton.Enabled();

			if (configButton.Icon != null)
			{
				// The icon is drawn 2 px above the button rect and ignores events, so clicks still
				// reach the button beneath it.
				var img = UIImage.Create(this, "icon_" + buttonIndex, buttonRect.AddY(-2), config.Icon);
				img.IgnoreEvents = true;
			}                        

			++buttonIndex;
		}
	}
	#endregion

	private void Update()
	{
		if (m_TimeLabel.IsNotNULL())
		{
			float time = Time.time;
			// Time.time is in seconds, so the label text is rebuilt at most once every 60 s.
			if (time - m_LastTimeUpdate > 60)
			{
				m_TimeLabel.Text = ConvertToString(m_Time);
				m_LastTimeUpdate = time;
			}
		}
	}

	public class UIButtonConfig
	{
		public UIContentButton	ButtonContent;
		public UIStyle 			Icon;
		public UIStyle 			Style;
		/// <summary>
		/// Buttons are enabled by default unless a config supplies its own condition.
		/// </summary>
		public Func<bool>		Enabled = () => { return true; };
	}

	public class UICircleWebImage : UIWebImage
	{
		public UICircleWebImage () {}

		#region Factory
		public static UICircleWebImage Create(UINode _Group, string _ID, Rect _Rect, UIStyle _Prefetch, bool _Background = true,
		                                      bool _Loader = true, UIScaleMode _ScaleMode = UIScaleMode.ScaleToFit)
		{
			UICircleWebImage	webImage = UITools.CreateObject<UICircleWebImage>(_Group, _ID);
			webImage.Create(_Rect, _Prefetch, _Background, _Loader, _ScaleMode, UIReflectType.None, null);
			return webImage;
		}
		#endregion

		/// <summary>
		/// The loaded picture is shown through a circular image with an orange outline instead of a
		/// plain image.
		/// </summary>
		protected override UIImage CreateImage(UINode _Group, string _ID, Rect _Rect, UIStyle _Style)
		{
			UICircleImage image = UICircleImage.Create(_Group, _ID, _Rect, _Style, false);
			image.OutlineColor = new Color(1f, 128f/255f, 5f/255f, 1f);
			return image;
		}
	}
}

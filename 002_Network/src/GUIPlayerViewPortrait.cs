/*
 * Portrait seat layout: the avatar fills the middle band of a tall view, with the nick above it
 * and the money below. Create loads the portrait design size and background style, builds the base
 * view, then, if the subclass asks for it, adds a "ready" confirm strip with an optional icon.
 * SetConfirm toggles that strip, and the icon is counter-scaled together with the gift slot when
 * the node's scale changes.
 */
using UnityEngine;

public abstract class GUIPlayerViewPortrait : GUIPlayerView
{
	#region Constants
	public static float DEFAULT_WIDTH { get { return 120.0f; } }
	public static float DEFAULT_HEIGHT { get { return 168.0f; } }
	public static float DEFAULT_AVATAR_OFFSET { get { return 24.0f; } }
	#endregion

	#region Protected / Private Fields
	private UINode m_ConfirmView;
	private UINode m_ConfirmIcon = null;
	private bool m_Confirmed = false;
	#endregion

	#region Abstract Methods / Properties
	protected abstract bool HasConfirmView { get; }
	#endregion

	#region Protected / Private Methods
	protected override Rect NameRect
	{
		get 
		{ 
			return new Rect(0.0f, 0.0f, RectInLCS.width, 0.5f * (RectInLCS.height - AvatarRect.height));
		}
	}

	protected override Rect AvatarRect
	{
		get 
		{ 
			// Band height is the larger of the width and the height minus both scaled offsets; at
			// the default 120x168 and scale 1 that is max(120, 120) = 120, leaving 24 above for
			// the name and 24 below for the money.
			float avatarRectSize = Mathf.Max(RectInLCS.width, RectInLCS.height - 2.0f * ScaledAvatarOffset);
			return new Rect(0.0f, 0.5f * (RectInLCS.height - avatarRectSize), RectInLCS.width, avatarRectSize);
		}
	}

	protected override Rect MoneyRect
	{
		get 
		{ 
			return new Rect(0.0f, AvatarRect.yMax, RectInLCS.width, 0.5f * (RectInLCS.height - AvatarRect.height));
		}
	}

	protected virtual bool HasConfirmIcon
	{
		get { return true; }
	}
	#endregion

	#region Public Interface
	public void SetConfirm(bool _Enable)
	{
		if(ExtensionUINode.IsNotNULL(m_ConfirmView))
		{
			m_ConfirmView.gameObject.SetActive(_Enable);
		}
	}
	#endregion

	#region Main Methods
	protected override void Create(Rect _Rect, Table _Table, PlayerBase _Player, 
						bool _ShowOwnPlayer, PlayerViewOrientation _Orientation, bool _EnableGiftButton = true)
	{
		m_DefaultWidth = DEFAULT_WIDTH;
		m_DefaultHeight = DEFAULT_HEIGHT;
		m_DefaultAvatarOffset = DEFAULT_AVATAR_OFFSET; 
		m_BackgroundStyle = UIRender.GetStyle("game_opponent_area");
		base.Create(_Rect, _Table, _Player, _ShowOwnPlayer, _Orientation, _EnableGiftButton);

		// No player view means the seat was skipped (player left or own account hidden), so no
		// confirm view is built.
		if (ExtensionUINode.IsNULL(m_PlayerView))
		{
			return;
		}

		if (HasConfirmView)
		{
			// Built once here as a child of the view that the base Create just made; CreateView
			// does not add it.
			m_ConfirmView = CreateConfirmView(m_PlayerView);

			if(HasConfirmIcon)
			{
				m_ConfirmIcon = CreateConfirmIcon(m_ConfirmView);
			}
		}
	}

	protected override void OnScaleChanged()
	{
		base.OnScaleChanged();

		if(ExtensionUINode.IsNotNULL(m_ConfirmIcon))
		{
			UnscaleNode(m_ConfirmIcon);
		}
	}

	protected virtual UINode CreateConfirmIcon(UINode _Group)
	{
		Rect playerViewRect = ViewRect;
		UIStyle iconStyle = AppConfig.IS_HD ? UIRender.GetStyle("player_confirm_ready_icon_hd") : UIRender.GetStyle("player_confirm_ready_icon");
		// Centers the icon on the right edge of the view, halfway down.
		Rect iconRect = new Rect(playerViewRect.x - iconStyle.SpriteSize.width / 2.0f + playerViewRect.width, 
									playerViewRect.center.y - iconStyle.SpriteSize.height / 2.0f, 
									iconStyle.SpriteSize.width, 
									iconStyle.SpriteSize.height);
		
		return UIImage.Create(_Group, "icon", iconRect, iconStyle);
	}

	protected virtual UINode CreateConfirmView(UINode _Group)
	{
		Rect playerViewRect = ViewRect;

		UINode confirmGroup = UINode.Create(_Group, "confirm", new Rect(0.0f, 0.0f, 0.0f, 0.0f));
		UIStyle tipBackground = AppConfig.IS_HD ? UIRender.GetStyle("opponent_ready_bg_hd") : UIRender.GetStyle("opponent_ready_bg");
		// A 28-high strip placed Scale * 57 above the view's bottom; in HD it moves down 2 and
		// widens by 3 on each side.
		Rect backgroundRect = new Rect(playerViewRect.x, playerViewRect.yMax - Scale * 57.0f, playerViewRect.width, 28.0f);
		if(AppConfig.IS_HD)
		{
			backgroundRect.y += 2.0f;
			backgroundRect.xMin -= 3.0f;
			backgroundRect.xMax += 3.0f;
		}
		// The background is inset by its style padding, while the label uses the full strip rect.
		UIImage.Create(confirmGroup, "bg", tipBackground.Padding.Remove(backgroundRect), tipBackground);
		UIText.Create(confirmGroup, "label", backgroundRect, Language.Get("GAME_OPPONENT_IS_READY"), 
			AppConfig.IS_HD ? UIRender.GetStyle("game_opponent_name_hd") : UIRender.GetStyle("game_opponent_name"));
		
		return confirmGroup;
	}
	#endregion
}

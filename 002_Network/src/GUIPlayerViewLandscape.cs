/*
 * Landscape seat layout: a square avatar as tall as the view, offset from the left, with the nick
 * in the top third and the money in the next third to its right. Create loads the landscape design
 * size and background style before handing off to the base Create.
 */
using UnityEngine;

public abstract class GUIPlayerViewLandscape : GUIPlayerView
{
	#region Constants

	public static float DEFAULT_WIDTH { get { return 220.0f; } }
	public static float DEFAULT_HEIGHT { get { return 80.0f; } }
	public static float DEFAULT_AVATAR_OFFSET { get { return 20.0f; } }

	#endregion

	#region Public Interface

	protected override Rect NameRect
	{
		get 
		{ 
			Rect avatarRect = AvatarRect;
			// For a 220x80 view with avatar offset 20 the avatar covers x 20..100, so name and
			// money take x 100..220, each about 26.7 high.
			return new Rect(avatarRect.xMax, 0.0f, RectInLCS.width - avatarRect.xMax, (RectInLCS.height / 3.0f));
		}
	}

	protected override Rect AvatarRect
	{
		get 
		{
			return new Rect(m_DefaultAvatarOffset, 0.0f, RectInLCS.height, RectInLCS.height);
		}
	}

	protected override Rect MoneyRect
	{
		get 
		{
			Rect avatarRect = AvatarRect;
			return new Rect(avatarRect.xMax, NameRect.yMax, RectInLCS.width - avatarRect.xMax, (RectInLCS.height / 3.0f));
		}
	}

	#endregion

	#region Main Methods

	protected void Create(Rect _Rect, Table _Table, PlayerBase _Player, 
		bool _ShowOwnPlayer, PlayerViewOrientation _Orientation)
	{
		m_DefaultWidth = DEFAULT_WIDTH;
		m_DefaultHeight = DEFAULT_HEIGHT;
		m_DefaultAvatarOffset = DEFAULT_AVATAR_OFFSET; 
		m_BackgroundStyle = UIRender.GetStyle("game_opponent_area_landscape_hd");
		// Gift button flag is not passed, so the base default (enabled) applies.
		base.Create(_Rect, _Table, _Player, _ShowOwnPlayer, _Orientation);
	}
	#endregion
}

/*
 * Shows a frame around a winning player's view with bursts of pooled stars around its border.
 * Create builds the frame image for the orientation and a pool of 70 stars, then hides the node.
 * StartAnimation re-parents the node onto a given parent, scales it to the parent's width, resets
 * timing and shows it. While a player view is set, Update runs UpdateStars, which fades the node
 * in and out, launches star bursts and finally calls EndAnimation; that hides everything, runs the
 * callback, moves the node back under the player's table and clears the player.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIWinnerFrame : UINode
{
	public const int STAR_RATE = 35;

	public const float SHOW_WINNER_TIME_DEFAULT = 2f;

	public const float CRT_STARS_PARTICLES_RATE = 0.5f;

	public const float FADE_TIME = 0.3f;

	/// <summary>
	/// The capacity matches the 70 stars created in Create.
	/// </summary>
	protected List<UIWinStar> m_Stars = new List<UIWinStar>(70);

	private GUIPlayerView m_PlayerView;

	private int m_StarsCount;

	private bool m_Playing;

	private float m_ShowTime;

	private System.Action m_OnEndAnimation;

	private Table Table
	{
		get
		{
			return m_PlayerView.Table;
		}
	}

	public float ShowWinnerStartTime { get; set; }

	public float PrevStarTime { get; set; }

	public GUIPlayerView Player
	{
		get
		{
			return m_PlayerView;
		}
	}

	public static UIWinnerFrame Create(UINode _Group, string _ID, Rect _Rect, bool _IsLandscape)
	{
		UIWinnerFrame uIWinnerFrame = UITools.CreateObject<UIWinnerFrame>(_Group, _ID);
		uIWinnerFrame.Create(_Rect, _IsLandscape);
		return uIWinnerFrame;
	}

	public void StartAnimation(GUIPlayerView _PlayerView, UINode _Parent, System.Action _OnEndAnimation = null, string _Text = null, float _ShowTime = 2f)
	{
		if (ExtensionUINode.IsNULL(_Parent) || ExtensionUINode.IsNULL(this))
		{
			return;
		}
		// A non-positive show time falls back to 2 s.
		m_ShowTime = ((_ShowTime > 0f) ? _ShowTime : 2f);
		m_PlayerView = _PlayerView;
		m_OnEndAnimation = _OnEndAnimation;
		ShowWinnerStartTime = Time.time;
		// Back-dated by 0.5 s so the first Update qualifies for a burst straight away.
		PrevStarTime = ShowWinnerStartTime - 0.5f;
		if (ExtensionUINode.IsNotNULL(base.Parent))
		{
			base.Parent.UnlinkChild(this);
		}
		if (ExtensionUINode.IsNotNULL(_Parent))
		{
			// Uniform scale makes this node as wide as the parent: a parent 300 wide and a node
			// 200 wide give 1.5.
			float scale = _Parent.RectInLCS.width / base.RectInLCS.width;
			base.transform.localScale = new Vector3(scale, scale, 1f);
			_Parent.LinkChild(this);
		}
		if (ExtensionUINode.IsNotNULL(this) && base.gameObject != null)
		{
			SetAlpha(0f);
			base.gameObject.SetActive(true);
		}
	}

	public void EndAnimation()
	{
		foreach (UIWinStar star in m_Stars)
		{
			star.gameObject.SetActive(false);
		}
		base.gameObject.SetActive(false);
		if (m_OnEndAnimation != null)
		{
			// The callback runs after hiding but before re-parenting to the player's table.
			m_OnEndAnimation();
		}
		if (ExtensionUINode.IsNotNULL(base.Parent))
		{
			base.Parent.UnlinkChild(this);
		}
		if (ExtensionUINode.IsNotNULL(m_PlayerView))
		{
			m_PlayerView.Table.LinkChild(this);
		}
		// With no player view, Update stops driving the stars.
		m_PlayerView = null;
	}

	public void EndAnimationWithFade()
	{
		float elapsed = Time.time - ShowWinnerStartTime;
		// Ending 0.3 s from now makes the fade-out in UpdateStars start at alpha 1 and reach 0
		// exactly at the end.
		m_ShowTime = elapsed + 0.3f;
	}

	private void Update()
	{
		if (ExtensionUINode.IsNotNULL(m_PlayerView))
		{
			UpdateStars();
		}
	}

	protected void Create(Rect _Rect, bool _IsLandscape)
	{
		base.Create(_Rect);
		// Without the landscape winner style it returns before building the frame and stars.
		if (UIRender.GetStyle("game_opponent_winner_landscape") == null)
		{
			return;
		}
		if (_IsLandscape)
		{
			CreateFrame(UIRender.GetStyle("game_opponent_winner_landscape"), GUIPlayerViewLandscape.DEFAULT_WIDTH, GUIPlayerViewLandscape.DEFAULT_HEIGHT);
		}
		else
		{
			CreateFrame(UIRender.GetStyle("game_opponent_winner"), GUIPlayerViewPortrait.DEFAULT_WIDTH, GUIPlayerViewPortrait.DEFAULT_HEIGHT);
		}
		for (int i = 0; i < 70; i++)
		{
			m_Stars.Add(UIWinStar.CreateAtRectBorder(this, "star", base.RectInLCS, UIRender.GetStyle("game_opponent_start").SpriteSize));
		}
		base.gameObject.SetActive(false);
	}

	private void UpdateStars()
	{
		float showWinnerStartTime = ShowWinnerStartTime;
		// Fade-in is elapsed/0.3 capped at 1; near the end alpha is the remaining time/0.3, so
		// with a 2 s show time it is 0.5 at 1.85 s.
		float a = Mathf.Min(1f, (Time.time - showWinnerStartTime) / 0.3f);
		if (Time.time - showWinnerStartTime > m_ShowTime - 0.6f)
		{
			a = Mathf.Max(0f, (m_ShowTime - (Time.time - showWinnerStartTime)) / 0.3f);
		}
		Color = new Color(1f, 1f, 1f, a);
		if (Time.time - ShowWinnerStartTime < m_ShowTime)
		{
			// Bursts start at most every 0.5 s and stop 1.3 s before the end.
			if (Time.time - ShowWinnerStartTime < m_ShowTime - 1.3f && Time.time - PrevStarTime > 0.5f)
			{
				PrevStarTime = Time.time;
				// The burst size is 0 to 34 from the integer range, capped by 70 minus
				// m_StarsCount; each star waits 0.0 to 0.9 s in steps of 0.1.
				int burstCount = Mathf.Min(Random.Range(0, 35), 70 - m_StarsCount);
				for (int i = 0; i < burstCount; i++)
				{
					float delay = Random.Range(0, 10) / 10f;
					m_Stars[i].StartAnimation(delay);
				}
			}
		}
		else
		{
			EndAnimation();
		}
	}

	private UIImage CreateFrame(UIStyle _Style, float _DefaultWidth, float _DefaultHeight)
	{
		UISize spriteSize = _Style.SpriteSize;
		float extraWidth = spriteSize.width - _DefaultWidth;
		float extraHeight = spriteSize.height - _DefaultHeight;
		Vector2 shift = new Vector2(0f, 2f);
		// The frame sprite's extra size over the default view is split evenly on both sides and
		// moved 2 units along y: a sprite 220 wide on a default of 200 gives x -10 and width plus
		// 20.
		Vector2 framePosition = -0.5f * new Vector2(extraWidth, extraHeight) + shift;
		return UIImage.Create(this, "winframe", new Rect(framePosition.x, framePosition.y, base.RectInLCS.width + extraWidth, base.RectInLCS.height + extraHeight), _Style);
	}
}

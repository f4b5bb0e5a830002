/*
 * A single star sparkle that fades in and out and grows over half a second, then hides itself.
 * CreateAtRectBorder places one at a random point on the border of a slightly enlarged rect.
 * StartAnimation activates it and sets the start time plus a delay; each frame Update runs
 * UpdateAnimations and deactivates the star 0.5 s after that start.
 */
using UnityEngine;

public class UIWinStar : UINode
{
	private const float SHOW_TIME = 0.5f;

	private float m_StartTime;

	private float m_MinScale;

	private float m_MaxScale;

	private UINode m_Child;

	public static UIWinStar Create(UINode _Group, string _ID, Rect _Rect)
	{
		UIWinStar uIWinStar = UITools.CreateObject<UIWinStar>(_Group, _ID);
		uIWinStar.Create(_Rect);
		return uIWinStar;
	}

	public static UIWinStar CreateAtRectBorder(UINode _Group, string _ID, Rect _Rect, UISize _Starsize)
	{
		// The border rect is 2.5% larger than the input, so the offsets are negative: width 200
		// gives borderWidth 205 and offset -2.5.
		float borderWidth = 1.025f * _Rect.width;
		float borderOffsetX = 0.5f * (_Rect.width - borderWidth);
		float borderHeight = 1.025f * _Rect.height;
		float borderOffsetY = 0.5f * (_Rect.height - borderHeight);
		// Even odds choose a left/right edge (random y over the height, x at 0 or borderWidth) or
		// a top/bottom edge (random x over the width, y at 0 or borderHeight); half the star size
		// is subtracted to centre it.
		bool onSideEdge = UnityEngine.Random.Range(0, 100) < 50;
		return Create(_Group, _ID, new Rect(_Rect.x + UnityEngine.Random.Range(0f, (!onSideEdge) ? _Rect.width : borderOffsetX) - 0.5f * _Starsize.width + (onSideEdge ? ((UnityEngine.Random.Range(0, 100) < 50) ? 0f : borderWidth) : 0f), _Rect.y + UnityEngine.Random.Range(0f, (!onSideEdge) ? borderOffsetY : _Rect.height) - 0.5f * _Starsize.height + (onSideEdge ? 0f : ((UnityEngine.Random.Range(0, 100) < 50) ? 0f : borderHeight)), _Starsize.width, _Starsize.height));
	}

	public override void Create(Rect _Rect)
	{
		base.Create(_Rect);
		m_Child = UIImage.Create(this, "star", base.RectInLCS, UIRender.GetStyle("game_opponent_start"));
		// The star starts invisible until StartAnimation runs.
		m_Child.SetAlpha(0f);
	}

	private void Update()
	{
		UpdateAnimations();
		// During the delay the elapsed time is negative, so the star stays active until 0.5 s past
		// the delayed start.
		if (Time.time - m_StartTime > 0.5f)
		{
			base.gameObject.SetActive(false);
		}
	}

	public void StartAnimation(float _Delay)
	{
		base.gameObject.SetActive(true);
		m_StartTime = Time.time + _Delay;
		m_MinScale = 0.4f;
		// Scale grows linearly from 0.4 toward 0.4 plus a random extra below 0.6 over 0.5 s.
		m_MaxScale = UnityEngine.Random.Range(0f, 0.6f);
		UpdateAnimations();
	}

	private void UpdateAnimations()
	{
		float peakTime = m_StartTime + 0.25f;
		// Alpha rises from 0 to 1 over the first 0.25 s and falls back to 0 by 0.5 s; 0.125 s
		// after start gives 0.5, and values before start are clamped to 0.
		float alpha = 1f - (peakTime - Time.time) / 0.25f;
		if (Time.time > peakTime)
		{
			alpha = 1f - (Time.time - peakTime) / 0.25f;
		}
		m_Child.Color = new Color(1f, 1f, 1f, Mathf.Clamp01(alpha));
		float scale = m_MinScale + m_MaxScale * (Time.time - m_StartTime) / 0.5f;
		m_Child.transform.localScale = new Vector3(scale, scale, 1f);
		// After scaling, the child's centre is converted to this node's space and the offset moved
		// by the gap, keeping the star centred.
		m_Child.Offset += base.RectInLCS.center - UIUtils.LCStoPCS(m_Child.transform, m_Child.RectInLCS.center);
	}
}

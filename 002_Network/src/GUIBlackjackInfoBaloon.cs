using UnityEngine;

/// <summary>
/// A small value label over a point of the 3D table (a chip stack, a hand): follows the point as
/// the table camera moves, fades in, optionally jumps when it appears, and fades out on
/// Disappear, but not before it has been shown MinShowValue seconds.
/// </summary>
public abstract class GUIBlackjackInfoBaloon : UINode
{
	private const float FADE_TIME = 0.25f;
	private const float JUMP_TIME = 0.3f;
	private const float JUMP_HEIGHT = 12f;

	protected Blackjack m_Bj;
	private UIText m_Text;
	private bool m_Left;
	private bool m_Animate;
	private float m_CreateTime;
	private float m_DisappearTime = float.NaN;

	/// <summary>The label jumps up when it appears.</summary>
	protected virtual bool JumpOnStart
	{
		get { return true; }
	}

	/// <summary>Shortest time on screen in seconds.</summary>
	protected virtual float MinShowValue
	{
		get { return 0f; }
	}

	/// <summary>The label sits left of its point.</summary>
	public bool Left
	{
		get { return m_Left; }
	}

	/// <summary>World point the label follows; zero or NaN hides it.</summary>
	protected abstract Vector3 GetTargetPos();

	protected abstract string GetValue();

	public void Create(Rect _Rect, Blackjack _Blackjack, bool _Left, bool _Animate)
	{
		base.Create(_Rect);
		m_Bj = _Blackjack;
		m_Left = _Left;
		m_Animate = _Animate;
		m_CreateTime = Time.time;
		m_Text = UIText.Create(this, "value", RectInLCS, GetValue(), UIRender.GetStyle(_Left ? "game_info_baloon_left" : "game_info_baloon_right"));
		SetAlpha(_Animate ? 0f : 1f);
	}

	/// <summary>Fades the label out and removes it.</summary>
	public void Disappear()
	{
		if (float.IsNaN(m_DisappearTime))
			m_DisappearTime = Mathf.Max(Time.time, m_CreateTime + MinShowValue);
	}

	void Update()
	{
		DoUpdate();
	}

	protected virtual void DoUpdate()
	{
		if (m_Bj.IsNULL() || m_Bj.GUICamera == null)
			return;

		m_Text.Text = GetValue();

		Vector3 target = GetTargetPos();
		bool visible = !float.IsNaN(target.x) && target != Vector3.zero;
		float alpha = 1f;
		if (visible)
		{
			Vector3 screen = m_Bj.GUICamera.Camera.WorldToScreenPoint(target);
			Vector3 pos = UICamera.Camera.ScreenToWorldPoint(screen);
			float age = Time.time - m_CreateTime;
			if (JumpOnStart && age < JUMP_TIME)
				pos.y += JUMP_HEIGHT * Mathf.Sin(Mathf.PI * age / JUMP_TIME) * transform.lossyScale.y;
			transform.position = new Vector3(pos.x, pos.y, transform.position.z);
			if (m_Animate)
				alpha = Mathf.Clamp01(age / FADE_TIME);
		}
		else
		{
			alpha = 0f;
		}

		if (!float.IsNaN(m_DisappearTime) && Time.time >= m_DisappearTime)
		{
			float fade = 1f - (Time.time - m_DisappearTime) / FADE_TIME;
			if (fade <= 0f)
			{
				Remove();
				return;
			}
			alpha = Mathf.Min(alpha, fade);
		}
		SetAlpha(alpha);
	}
}

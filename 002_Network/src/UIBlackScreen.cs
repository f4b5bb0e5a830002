/*
 * Dimming overlay that keeps a static registry of live instances and balances their opacities, so
 * the stack together dims by the strongest overlay's alpha times 0.7. LateUpdate does the
 * balancing once per camera render count, however many instances exist. Instances join on awake
 * and leave on destroy. Each shows a blank image that starts at 0.7 alpha and is resized with the
 * node.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIBlackScreen : UINode, IComparable<UIBlackScreen>
{
	#region Constants
	const float FADE_VALUE = 0.7f;
	#endregion

	#region Static Fields
	static List<UIBlackScreen> m_Screens = new List<UIBlackScreen>();
	static int m_Updates = 0;
	#endregion

	#region Fields
	UIImage m_Image;
	#endregion

	#region Public Methods
	public static UIBlackScreen Create(UINode _Group, string _ID, Rect _Rect)
	{
		var screen = UITools.CreateObject<UIBlackScreen>(_Group, _ID);
		screen.Create(_Rect);

		return screen;
	}
	#endregion

	#region Properties
	float FadeMask
	{
		get { return m_Image.IsNotNULL() ? m_Image.Alpha : FADE_VALUE; }
		set { if (m_Image.IsNotNULL()) { m_Image.Alpha = value; } }
	}

	float Distance
	{
		get { return m_Image.IsNotNULL() ? m_Image.transform.position.z : Single.MaxValue; }
	}
	#endregion

	#region Messages
	void LateUpdate()
	{
		if (m_Updates == UICamera.renderCallCount) { return; }
		m_Updates = UICamera.renderCallCount;

		m_Screens.Sort();

		// The strongest color-attribute alpha sets the target: the light passing through all
		// overlays should be 1 minus that alpha times 0.7.
		float rest1 = 0;
		foreach (var screen in m_Screens)
		{
			var color = screen.GetAttribute(UIAttributeColor.ID) as UIAttributeColor;
			if (color != null)
			{
				rest1 = Mathf.Max(rest1, color.Alpha);
			}
		}

		rest1 = 1f - rest1 * FADE_VALUE;

		foreach (var screen in m_Screens)
		{			
			var color = screen.GetAttribute(UIAttributeColor.ID) as UIAttributeColor;
			if (color == null) { continue; }

			if (color.Alpha != 0)
			{
				// Walking front to back, each visible overlay's image alpha is chosen to reach the
				// remaining target, and the remainder is divided by what this overlay lets
				// through. E.g. a single overlay at color alpha 1 gets 0.7, the remainder becomes
				// 1, and any further overlays get 0.
				screen.m_Image.Alpha = (1 - rest1) / color.Alpha;

				var rest2 = 1f - color.Alpha * screen.m_Image.Alpha;
				rest1 /= rest2;
			}
			else
			{
				screen.m_Image.Alpha = FADE_VALUE;
			}
		}
	}
	#endregion

	#region Protected Methods
	public override void Create(Rect _Rect)
	{
		base.Create(_Rect);

		m_Image = UIImage.Create(this, "content", _Rect, UIRender.GetStyle("blank_image"));
		FadeMask = FADE_VALUE;
	}

	protected override void DoAwake()
	{
		base.DoAwake();
		if (!m_Screens.Contains(this))
		{
			m_Screens.Add(this);
		}
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();
		if (this.IsNotNULL())
		{
			m_Screens.Remove(this);
		}
	}

	public int CompareTo(UIBlackScreen _Screen)
	{
		// Reversed order sorts by descending z; a higher z is drawn in front, so the front overlay
		// comes first.
		return _Screen.Distance.CompareTo(Distance);
	}

	protected override void UpdateSizes(Rect _Prev, Rect _New)
	{
		base.UpdateSizes(_Prev, _New);
		if (m_Image.IsNotNULL())
		{
			m_Image.Rect = RectInLCS;
		}
	}
	#endregion
}

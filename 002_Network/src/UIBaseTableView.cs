/*
 * Base for a table card placed in a draggable lobby list, fitted to a maximum size and shrunk as
 * it moves away from the list's center. Create computes a uniform scale and builds a pivot node
 * with move and scale attributes, plus an Origin child for content. It also subscribes to the
 * list's update so the pivot scale follows the card's position, and DoDestroy unsubscribes. A tap
 * on a disabled card recenters the list on it, and two taps within 0.3 seconds on an enabled card
 * open its view.
 */
using System;
using UnityEngine;

internal abstract class UIBaseTableView : UITableItem
{
	#region Constants
	public const float STANDARD_WIDTH = 600.0f;
	public const float STANDARD_HEIGHT = 447.0f;
	protected const float MIN_PHASE_VALUE = 0.01f;
	#endregion

	#region Fields
	protected float m_Phase = 1.0f;

	System.Action m_Select;
	UIDraggable m_List;
	protected bool m_Enabled;

	UINode m_Pivot;
	float m_LastTapTime;
	Vector2 m_ScaleOffset;

	UILobbyController.UISettings m_Settings;

	UIAttributeScale m_Scale;
	#endregion

	#region Properties
	public bool Enabled { get { return m_Enabled; } }

	public UINode Origin { get; private set; }

	public UILobbyController.UISettings Settings { get { return m_Settings; } }

	protected UILobbyController Controller { get; private set; }
	#endregion

	#region Public Methods
	public virtual void EnableCtrls(bool _Enable, float _Phase = MIN_PHASE_VALUE)
	{
		// While the card stays enabled, the phase can only grow. A change of enabled state, or
		// staying disabled, takes the given phase as is. A repeated state and phase does nothing.
		if (m_Enabled == _Enable && m_Phase == _Phase) { return; }

		var isPhaseChanges = (m_Enabled != _Enable);

		m_Enabled = _Enable;

		if (!isPhaseChanges && m_Enabled)
		{
			if (m_Phase < _Phase)
			{
				m_Phase = _Phase;
			}
		}
		else
		{
			m_Phase = _Phase;
		}
	}
	#endregion

	#region Protected Properties
	protected float Scale { get; private set; }

	protected UIStyle AvatarStyle
	{
		get { return AppConfig.IS_HD ? UIRender.GetStyle("lobby_mini_avatar_hd") : UIRender.GetStyle("lobby_mini_avatar"); }
	}

	protected virtual float TableWidth { get { return STANDARD_WIDTH; } }
	protected virtual float TableHeight { get { return STANDARD_HEIGHT; } }
	#endregion

	#region Protected Methods
	public void UpdateScale(bool _Instant)
	{
		if (m_List.IsNULL() || this.IsNULL()) { return; }

		if (m_Scale != null)
		{
			m_Scale.Value = GetScale();
		}
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();
		if (m_List.IsNotNULL())
		{
			m_List.OnUpdate -= UpdateScale;
		}
	}
	#endregion

	#region Abstract Protected Methods
	protected abstract void DoPlay();
	protected abstract void DoView();
	#endregion

	#region Virtual Protected Methods
	protected virtual float GetScale()
	{
		var lc = m_List.RectInWCS.center;
		var tc = RectInWCS.center;
		// Falls linearly from 1 at the list center to 0.8 at half this card's width away, then
		// stays there; e.g. an offset of a quarter width gives 0.9.
		return 1.0f - 0.2f * Mathf.Min(1.0f, Mathf.Abs(lc.x - tc.x) / (RectInLCS.width * 0.5f));
	}

	protected virtual void Create(
		float _MaxTableWidth, float _MaxTableHeight,
		UILobbyController.UISettings _Settings, UIDraggable _List, UILobbyController _Controller)
	{
		// A non-positive maximum falls back to the standard size. The smaller ratio keeps the
		// aspect: e.g. 300 by 447 gives Scale 0.5, and y = (447 - 223.5) * 0.5 = 111.75 centers
		// the card vertically.
		if (_MaxTableWidth <= 0) { _MaxTableWidth = TableWidth; }
		if (_MaxTableHeight <= 0) { _MaxTableHeight = TableHeight; }

		var s1 = _MaxTableWidth / STANDARD_WIDTH;
		var s2 = _MaxTableHeight / STANDARD_HEIGHT;

		Scale = Mathf.Min(s1, s2);

		Create(new Rect(
			0,
			(_MaxTableHeight - STANDARD_HEIGHT * Scale) * 0.5f,
			STANDARD_WIDTH * Scale,
			STANDARD_HEIGHT * Scale));

		Controller = _Controller;
		m_Settings = _Settings;

		m_ScaleOffset = new Vector2(
			STANDARD_WIDTH * (1.0f - Scale) * Scale / 2.0f,
			STANDARD_HEIGHT * (1.0f - Scale) * Scale / 2.0f);
		m_List = _List;

		m_Select = () =>
		{
			if (_List.IsNotNULL() && this.IsNotNULL())
			{
				_List.Recenter(this, false);
			}
		};

		if (m_List.IsNotNULL())
		{
			m_List.OnUpdate += UpdateScale;
		}

		m_Pivot = UINode.Create(this, "pivot", RectInLCS, true);
		m_Pivot.EnableAttribute(UIAttributeMoving.ID, true);
		m_Pivot.EnableAttribute(UIAttributeScale.ID, true);
		m_Scale = m_Pivot.GetAttribute(UIAttributeScale.ID) as UIAttributeScale;

		Origin = UINode.Create(m_Pivot, "origin", m_Pivot.RectInLCS, false);

		UpdateScale(false);
	}
	#endregion

	#region Protected Methods
	protected void TapToTable()
	{
		if (m_Enabled)
		{
			if (Time.time - m_LastTapTime < 0.3f)
			{
				DoView();
			}
			m_LastTapTime = Time.time;
		}
		else if(m_Select != null)
		{
			m_Select();
		}
	}

	protected Rect ScaleRect(Rect _Rect)
	{
		var res = _Rect;
		if (Scale == 1) { return res; }

		res.width *= Scale;
		res.height *= Scale;
		// Scales the rect about this card's center, then shifts it by the offset computed in
		// Create.
		res.x = RectInLCS.width * 0.5f + (_Rect.x - RectInLCS.width * 0.5f) * Scale;
		res.y = RectInLCS.height * 0.5f + (_Rect.y - RectInLCS.height * 0.5f) * Scale;

		res.x -= m_ScaleOffset.x;
		res.y -= m_ScaleOffset.y;

		return res;
	}
	#endregion
}

using System;
using UnityEngine;

/// <summary>
/// A track with a thumb that picks a value between Min and Max. Touching the track or dragging
/// the thumb sets the value from the touch position and reports it; values set from code move the
/// thumb without a report. While the user drags, Value set from code is ignored so it cannot pull
/// the thumb from under the finger; SetValueForced is not.
/// </summary>
[UIPool.PoolType]
public class UISlider : UINode
{
	private double m_Min;
	private double m_Max;
	private double m_Value;
	private SliderLayout m_Layout = SliderLayout.Horizontal;
	private Action<double> m_Changed = null;
	private UIStyle m_Style = UIStyle.none;
	private UIImage m_Track = null;
	private UIImage m_Thumb = null;
	private bool m_Dragging = false;

	public static UISlider Create(UINode _Group, string _ID, Rect _Rect, double _Value, double _Min, double _Max, UIStyle _Style, UIStyle _ThumbStyle,
		Action<double> _Changed, SliderLayout _Layout)
	{
		UISlider slider = UITools.CreateObject<UISlider>(_Group, _ID);
		slider.Create(_Rect, _Value, _Min, _Max, _Style, _ThumbStyle, _Changed, _Layout);
		return slider;
	}

	public void Create(Rect _Rect, double _Value, double _Min, double _Max, UIStyle _Style, UIStyle _ThumbStyle, Action<double> _Changed, SliderLayout _Layout)
	{
		base.Create(_Rect);
		m_Style = _Style ?? UIStyle.none;
		m_Min = _Min;
		m_Max = _Max;
		m_Changed = _Changed;
		m_Layout = _Layout;
		m_Track = UIImage.Create(this, "track", RectInLCS, m_Style);
		m_Thumb = UIImage.Create(this, "thumb", RectInLCS, _ThumbStyle ?? UIStyle.none);
		SetValueForced(_Value);
	}

	public double Min
	{
		get { return m_Min; }
		set
		{
			m_Min = value;
			SetValueForced(m_Value);
		}
	}

	public double Max
	{
		get { return m_Max; }
		set
		{
			m_Max = value;
			SetValueForced(m_Value);
		}
	}

	public double Value
	{
		get { return m_Value; }
		set
		{
			if (!m_Dragging)
				SetValueForced(value);
		}
	}

	public override UIEventType SupportEvents
	{
		get { return base.SupportEvents | UIEventType.TouchDown | UIEventType.TouchMove | UIEventType.TouchUp; }
	}

	/// <summary>
	/// Sets the value, kept between Min and Max, and moves the thumb to it.
	/// </summary>
	public void SetValueForced(double _Value)
	{
		m_Value = Math.Max(m_Min, Math.Min(m_Max, _Value));
		PlaceThumb();
	}

	public override void OnProcessEvent(UIEvent _Event)
	{
		Vector2 point = _Event.GetLocalPosition(transform);
		UIEventType type = _Event.ClearType;
		if (type == UIEventType.TouchDown && !_Event.IsCheck && RectInLCS.Contains(point))
		{
			SetHotControlAndFocusControl();
			m_Dragging = true;
			UseEvent(_Event);
			SetValueFromPoint(point);
		}
		else if (type == UIEventType.TouchMove && m_Dragging && UIRender.HotControl == UniqueID)
		{
			UseEvent(_Event);
			SetValueFromPoint(point);
		}
		else if (type == UIEventType.TouchUp && m_Dragging)
		{
			m_Dragging = false;
			if (UIRender.HotControl == UniqueID)
			{
				UIRender.HotControl = 0;
				UseEvent(_Event);
			}
		}
		if (_Event.Type != UIEventType.Used)
			base.OnProcessEvent(_Event);
	}

	protected override void UpdateSizes(Rect _Prev, Rect _New)
	{
		base.UpdateSizes(_Prev, _New);
		if (m_Track.IsNotNULL())
			m_Track.Rect = RectInLCS;
		PlaceThumb();
	}

	/// <summary>
	/// The thumb's centre runs over the track inside its padding, from Min at the left (top) end
	/// to Max at the other.
	/// </summary>
	private void SetValueFromPoint(Vector2 _Point)
	{
		Rect track = ThumbTrack(ThumbSize());
		float length = m_Layout == SliderLayout.Horizontal ? track.width : track.height;
		float along = m_Layout == SliderLayout.Horizontal ? _Point.x - track.x : _Point.y - track.y;
		double share = length > 0f ? Mathf.Clamp01(along / length) : 0.0;
		double value = m_Min + share * (m_Max - m_Min);
		if (value == m_Value)
			return;
		SetValueForced(value);
		if (m_Changed != null)
			m_Changed(m_Value);
	}

	private void PlaceThumb()
	{
		if (m_Thumb.IsNULL())
			return;
		Vector2 size = ThumbSize();
		Rect track = ThumbTrack(size);
		float share = m_Max > m_Min ? (float)((m_Value - m_Min) / (m_Max - m_Min)) : 0f;
		Vector2 center = m_Layout == SliderLayout.Horizontal
			? new Vector2(track.x + share * track.width, RectInLCS.center.y)
			: new Vector2(RectInLCS.center.x, track.y + share * track.height);
		m_Thumb.Rect = new Rect(center.x - size.x * 0.5f, center.y - size.y * 0.5f, size.x, size.y);
	}

	/// <summary>
	/// The line the thumb's centre moves along: the padded track less half a thumb (of
	/// _ThumbSize) at each end.
	/// </summary>
	private Rect ThumbTrack(Vector2 _ThumbSize)
	{
		Rect inner = m_Style.RemovePaddingFromRect(RectInLCS);
		return m_Layout == SliderLayout.Horizontal
			? new Rect(inner.x + _ThumbSize.x * 0.5f, inner.y, Mathf.Max(inner.width - _ThumbSize.x, 0f), inner.height)
			: new Rect(inner.x, inner.y + _ThumbSize.y * 0.5f, inner.width, Mathf.Max(inner.height - _ThumbSize.y, 0f));
	}

	/// <summary>
	/// The thumb image's size, or a square as thick as the track when it has none.
	/// </summary>
	private Vector2 ThumbSize()
	{
		UISize size = m_Thumb.Style != null ? m_Thumb.Style.SpriteSize : UISize.Zero;
		float side = m_Layout == SliderLayout.Horizontal ? RectInLCS.height : RectInLCS.width;
		return new Vector2(size.width > 0f ? size.width : side, size.height > 0f ? size.height : side);
	}
}

using UnityEngine;

/// <summary>
/// A scroll bar beside a UIDraggable: its thumb is as long, against the bar, as the view is
/// against the content, and sits where the view is along the content. It follows every move of
/// the draggable and hides when everything fits.
/// </summary>
[UIPool.PoolType]
public class UIScrollView : UINode
{
	public enum Oreintation
	{
		Vertical,
		Horizontal
	}

	/// <summary>
	/// Thickness of the bar, in interface units.
	/// </summary>
	const float BAR_SIZE = 6f;

	private UIDraggable m_Draggable = null;
	private Oreintation m_Orientation = Oreintation.Vertical;
	private UIImage m_Thumb = null;

	/// <summary>
	/// _Margin keeps the bar off the right (bottom for a horizontal bar) edge of _Rect by x, and
	/// off its two ends by y.
	/// </summary>
	public static UIScrollView Create(UINode _Group, string _ID, Rect _Rect, UIDraggable _Draggable, Vector2 _Margin, Oreintation _Orientation)
	{
		UIScrollView node = UITools.CreateObject<UIScrollView>(_Group, _ID);
		node.Create(_Rect, _Draggable, _Margin, _Orientation);
		return node;
	}

	public static UIScrollView Create(UINode _Group, string _ID, Rect _Rect, UIDraggable _Draggable, Oreintation _Orientation)
	{
		return Create(_Group, _ID, _Rect, _Draggable, Vector2.zero, _Orientation);
	}

	public void Create(Rect _Rect, UIDraggable _Draggable, Vector2 _Margin, Oreintation _Orientation)
	{
		m_Orientation = _Orientation;
		Rect bar = _Orientation == Oreintation.Vertical
			? new Rect(_Rect.xMax - _Margin.x - BAR_SIZE, _Rect.y + _Margin.y, BAR_SIZE, _Rect.height - 2f * _Margin.y)
			: new Rect(_Rect.x + _Margin.y, _Rect.yMax - _Margin.x - BAR_SIZE, _Rect.width - 2f * _Margin.y, BAR_SIZE);
		base.Create(bar);
		IgnoreEvents = true;
		m_Thumb = UIImage.Create(this, "thumb", RectInLCS, UIRender.GetStyle("scroll_bar"));
		m_Draggable = _Draggable;
		m_Draggable.OnUpdate += UpdateThumb;
		UpdateThumb(true);
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();
		if (m_Draggable.IsNotNULL())
			m_Draggable.OnUpdate -= UpdateThumb;
	}

	private void UpdateThumb(bool _Instant)
	{
		if (m_Draggable.IsNULL() || m_Draggable.Movable.IsNULL() || m_Thumb.IsNULL())
			return;
		Rect view = m_Draggable.RectInLCS;
		Rect content = m_Draggable.Movable.Rect;
		bool vertical = m_Orientation == Oreintation.Vertical;
		float viewLength = vertical ? view.height : view.width;
		float contentLength = vertical ? content.height : content.width;
		float scrolled = vertical ? view.yMin - content.yMin : view.xMin - content.xMin;

		bool fits = contentLength <= viewLength;
		m_Thumb.gameObject.SetActive(!fits);
		if (fits)
			return;

		Rect bar = RectInLCS;
		float barLength = vertical ? bar.height : bar.width;
		float thumbLength = barLength * viewLength / contentLength;
		float position = Mathf.Clamp(scrolled / (contentLength - viewLength), 0f, 1f) * (barLength - thumbLength);
		m_Thumb.Rect = vertical
			? new Rect(bar.x, bar.y + position, bar.width, thumbLength)
			: new Rect(bar.x + position, bar.y, thumbLength, bar.height);
	}
}

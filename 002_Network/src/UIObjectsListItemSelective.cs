using UnityEngine;

/// <summary>
/// A list row with a background that shows when it is pressed: the background is drawn in its
/// active state while a touch holds the row.
/// </summary>
public class UIObjectsListItemSelective : UIObjectsListItem
{
	private UIImage m_Background = null;

	/// <summary>
	/// _Background names the background's style.
	/// </summary>
	public void Create(Rect _Rect, string _Background)
	{
		base.Create(_Rect);
		m_Background = UIImage.Create(this, "background", RectInLCS, UIRender.GetStyle(_Background));
	}

	public override void OnProcessEvent(UIEvent _Event)
	{
		base.OnProcessEvent(_Event);
		if (m_Background.IsNotNULL())
			m_Background.State = Pressed ? UIStyleStateType.Active : UIStyleStateType.Normal;
	}

	protected override void UpdateSizes(Rect _Prev, Rect _New)
	{
		base.UpdateSizes(_Prev, _New);
		if (m_Background.IsNotNULL())
			m_Background.Rect = RectInLCS;
	}
}

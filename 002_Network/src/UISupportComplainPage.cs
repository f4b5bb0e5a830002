using UnityEngine;

public class UISupportComplainPage : UINode
{
	private UIDraggable m_PageScroll;

	public static UISupportComplainPage Create(UINode _Parent, string _ID, Rect _Rect, string _Text)
	{
		UISupportComplainPage page = UITools.CreateObject<UISupportComplainPage>(_Parent, _ID);
		page.Create(_Rect, _Text);
		return page;
	}

	protected override void DoEnable()
	{
		base.DoEnable();

		if(m_PageScroll.IsNotNULL())
			m_PageScroll.ResetMoves();
	}

	public void Create(Rect _Rect, string _Text)
	{
		base.Create(_Rect);

		m_PageScroll = UIDraggable.Create(this, "draggable", _Rect, new Vector2(0f, 1f), false);
		UIText.Create(m_PageScroll.Movable, "text", new Rect(50, 50, RectInLCS.width - 100, 48), _Text, UIRender.GetStyle("support_complain_text"), false, null);
	}
}

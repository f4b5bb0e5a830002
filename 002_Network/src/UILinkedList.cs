using UnityEngine;

/// <summary>
/// A node that stacks its children one after another, in the order they were linked, top to
/// bottom or left to right, and grows to hold them, across too. A child that changes size moves the ones
/// after it; hidden children take no room.
/// </summary>
[UIPool.PoolType]
public class UILinkedList : UINode
{
	public enum Direction
	{
		Vertical,
		Horizontal
	}

	private Direction m_Direction = Direction.Vertical;

	public static UILinkedList Create(UINode _Group, string _ID, Rect _Rect, Direction _Direction)
	{
		UILinkedList node = UITools.CreateObject<UILinkedList>(_Group, _ID);
		node.Create(_Rect, _Direction);
		return node;
	}

	public void Create(Rect _Rect, Direction _Direction)
	{
		m_Direction = _Direction;
		base.Create(_Rect);
		CommitChanges();
	}

	public override void LinkChild(UINode _Child)
	{
		base.LinkChild(_Child);
		_Child.OnChangeSize += CommitChanges;
		CommitChanges();
	}

	public override void UnlinkChild(UINode _Child)
	{
		_Child.OnChangeSize -= CommitChanges;
		base.UnlinkChild(_Child);
		CommitChanges();
	}

	/// <summary>
	/// Places the children again and fits the list's length to them; its width (height for a
	/// horizontal list) stays.
	/// </summary>
	public void CommitChanges()
	{
		if (this.IsNULL())
			return;
		Rect own = RectInLCS;
		if (float.IsInfinity(own.width))
			return;

		float position = 0f;
		float breadth = m_Direction == Direction.Vertical ? own.width : own.height;
		foreach (UINode child in GetChilds())
		{
			if (child.IsNULL() || !child.IsActiveSelf)
				continue;
			Rect rect = child.Rect;
			if (float.IsInfinity(rect.width))
				continue;
			// A child made with no length holds rows placed inside it: it takes their length.
			if (m_Direction == Direction.Vertical && rect.height == 0f)
			{
				foreach (UINode row in child.GetChilds())
					rect.height = Mathf.Max(rect.height, row.Rect.yMax - child.RectInLCS.y);
			}
			if (m_Direction == Direction.Vertical)
			{
				child.Rect = new Rect(rect.x, own.y + position, rect.width, rect.height);
				position += rect.height;
				breadth = Mathf.Max(breadth, rect.xMax - own.x);
			}
			else
			{
				child.Rect = new Rect(own.x + position, rect.y, rect.width, rect.height);
				position += rect.width;
				breadth = Mathf.Max(breadth, rect.yMax - own.y);
			}
		}
		RectInLCS = m_Direction == Direction.Vertical ? new Rect(own.x, own.y, breadth, position) : new Rect(own.x, own.y, position, breadth);
	}
}

using UnityEngine;

/// <summary>
/// A node that stacks its children one after another, in the order they were linked, top to
/// bottom or left to right, and grows to hold them. A child that changes size moves the ones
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
		foreach (UINode child in GetChilds())
		{
			if (child.IsNULL() || !child.IsActiveSelf)
				continue;
			Rect rect = child.Rect;
			if (float.IsInfinity(rect.width))
				continue;
			if (m_Direction == Direction.Vertical)
			{
				child.Rect = new Rect(rect.x, own.y + position, rect.width, rect.height);
				position += rect.height;
			}
			else
			{
				child.Rect = new Rect(own.x + position, rect.y, rect.width, rect.height);
				position += rect.width;
			}
		}
		RectInLCS = m_Direction == Direction.Vertical ? new Rect(own.x, own.y, own.width, position) : new Rect(own.x, own.y, position, own.height);
	}
}

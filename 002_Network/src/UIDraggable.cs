using UnityEngine;

/// <summary>
/// A view that scrolls its Movable child by dragging, along the axes of its drag direction
/// ((0, 1) scrolls vertically, (1, 0) horizontally). Released, the content coasts and slows down,
/// and when restricted it springs back inside the view (UITools.ConstrainRect). A touch held by a
/// control inside (a button) is not dragged until the control lets it go.
/// </summary>
[UIPool.PoolType]
public class UIDraggable : UINode
{
	/// <summary>
	/// Raised whenever the content moved; _Instant is true for a jump rather than a glide.
	/// </summary>
	public delegate void UpdateEventHandler(bool _Instant);

	/// <summary>
	/// Distance, in interface units, a touch moves before it counts as a drag.
	/// </summary>
	const float DRAG_THRESHOLD = 10f;
	const float DAMPING_STRENGTH = 5f;
	const float SPRING_STRENGTH = 10f;
	/// <summary>
	/// Below this distance a spring move ends on its target.
	/// </summary>
	const float SPRING_EPSILON = 0.5f;

	public event UpdateEventHandler OnUpdate;

	private UINode m_Movable = null;
	private Vector2 m_Direction = new Vector2(0f, 1f);
	private bool m_Restrict = true;
	private bool m_Touching = false;
	private bool m_Dragging = false;
	private Vector2 m_TouchStart;
	private Vector2 m_TouchLast;
	private Vector2 m_Velocity = Vector2.zero;
	private Vector2? m_SpringTarget = null;

	/// <summary>
	/// A centred view sits at the rect's centre, as with UINode.Create.
	/// </summary>
	public static UIDraggable Create(UINode _Group, string _ID, Rect _Rect, Vector2 _Direction, bool _Centered)
	{
		UIDraggable node = UITools.CreateObject<UIDraggable>(_Group, _ID);
		if (_Centered)
		{
			node.Create(new Rect(_Rect.center.x, _Rect.center.y, _Rect.width, _Rect.height), _Direction);
			node.RectInLCS = new Rect(-_Rect.width / 2f, -_Rect.height / 2f, _Rect.width, _Rect.height);
		}
		else
		{
			node.Create(_Rect, _Direction);
		}
		return node;
	}

	/// <summary>
	/// A clipped view over _Rect that scrolls vertically; its Movable is a vertical list named _ListID.
	/// </summary>
	public static UIDraggable CreateVerticalList(UINode _Group, string _ID, Rect _Rect, string _ListID)
	{
		UIDraggable scroll = Create(_Group, _ID, _Rect, new Vector2(0f, 1f), false);
		scroll.EnableAttribute(new UIAttributeClipping(scroll));
		scroll.Movable = UILinkedList.Create(scroll, _ListID, new Rect(0f, 0f, _Rect.width, 0f), UILinkedList.Direction.Vertical);
		return scroll;
	}

	public void Create(Rect _Rect, Vector2 _Direction)
	{
		base.Create(_Rect);
		m_Direction = _Direction;
		m_Movable = UINode.Create(this, "movable", new Rect(0f, 0f, _Rect.width, _Rect.height), false);
	}

	/// <summary>
	/// The node that moves. Setting another node drops the one made by Create.
	/// </summary>
	public UINode Movable
	{
		get { return m_Movable; }
		set
		{
			if (m_Movable.IsEqual(value))
				return;
			if (m_Movable.IsNotNULL() && m_Movable.name == "movable" && m_Movable.IsEmpty)
				m_Movable.Remove();
			m_Movable = value;
			if (m_Movable.IsNotNULL() && !m_Movable.Parent.IsEqual(this))
				LinkChild(m_Movable);
		}
	}

	/// <summary>
	/// Whether the content is kept inside the view.
	/// </summary>
	public bool Restrict
	{
		get { return m_Restrict; }
		set { m_Restrict = value; }
	}

	public override UIEventType SupportEvents
	{
		get { return base.SupportEvents | UIEventType.TouchDown | UIEventType.TouchMove | UIEventType.TouchUp; }
	}

	/// <summary>
	/// Puts the content back at its start and stops it.
	/// </summary>
	public void ResetMoves()
	{
		m_Velocity = Vector2.zero;
		m_SpringTarget = null;
		m_Dragging = false;
		m_Touching = false;
		if (m_Movable.IsNotNULL())
			m_Movable.Offset = Vector2.zero;
		RaiseUpdate(true);
	}

	/// <summary>
	/// Moves the content so the centre of _Node, a child of Movable, is at the centre of the view;
	/// a restricted view stops at its edges.
	/// </summary>
	public void Recenter(UINode _Node, bool _Instant)
	{
		if (m_Movable.IsNULL() || _Node.IsNULL())
			return;
		Vector2 center = m_Movable.Offset + _Node.Rect.center;
		Vector2 target = m_Movable.Offset + (RectInLCS.center - center);
		if (m_Restrict)
		{
			Rect moved = m_Movable.Rect;
			moved.x += target.x - m_Movable.Offset.x;
			moved.y += target.y - m_Movable.Offset.y;
			target += UITools.ConstrainRect(moved, RectInLCS);
		}
		m_Velocity = Vector2.zero;
		if (_Instant)
		{
			m_SpringTarget = null;
			m_Movable.Offset = target;
			RaiseUpdate(true);
		}
		else
		{
			m_SpringTarget = target;
		}
	}

	/// <summary>
	/// Shifts the content, and the place it is gliding to, by _Delta.
	/// </summary>
	public void UpdateOffsetWithSpringTarget(Vector2 _Delta, bool _Instant)
	{
		if (m_Movable.IsNULL())
			return;
		m_Movable.Offset = m_Movable.Offset + _Delta;
		if (m_SpringTarget.HasValue)
			m_SpringTarget = m_SpringTarget.Value + _Delta;
		RaiseUpdate(_Instant);
	}

	/// <summary>
	/// The touch is noted before the children see it, and dragged after they had their turn, so a
	/// control inside keeps a touch it holds.
	/// </summary>
	public override void OnProcessEvent(UIEvent _Event)
	{
		UIEventType type = _Event.ClearType;
		bool check = _Event.IsCheck;
		if (type == UIEventType.TouchDown && !check)
		{
			m_Touching = RectInLCS.Contains(_Event.GetLocalPosition(transform));
			m_Dragging = false;
			m_TouchStart = m_TouchLast = _Event.Position;
			m_Velocity = Vector2.zero;
			m_SpringTarget = null;
		}

		base.OnProcessEvent(_Event);

		if (type == UIEventType.TouchDown && m_Touching && _Event.Type != UIEventType.Used)
		{
			SetHotControl();
		}
		else if (type == UIEventType.TouchMove && m_Touching)
		{
			Vector2 delta = _Event.Position - m_TouchLast;
			m_TouchLast = _Event.Position;
			if (!m_Dragging && Vector2.Distance(m_TouchStart, _Event.Position) > DRAG_THRESHOLD
				&& (UIRender.HotControl == 0 || UIRender.HotControl == UniqueID))
			{
				m_Dragging = true;
				SetHotControl();
			}
			if (m_Dragging && UIRender.HotControl == UniqueID)
			{
				Vector2 move = new Vector2(delta.x * m_Direction.x, delta.y * m_Direction.y);
				Move(move);
				if (Time.deltaTime > 0f)
					m_Velocity = move * (1f / Time.deltaTime);
				if (_Event.Type != UIEventType.Used)
					UseEvent(_Event);
			}
		}
		else if (type == UIEventType.TouchUp && m_Touching)
		{
			m_Touching = false;
			if (m_Dragging && UIRender.HotControl == UniqueID)
				UIRender.HotControl = 0;
			m_Dragging = false;
		}
	}

	/// <summary>
	/// Released content glides on with its velocity, slowing down, then springs back inside a
	/// restricted view; a pending recentre glides to its target.
	/// </summary>
	private void Update()
	{
		if (m_Movable.IsNULL() || m_Touching)
			return;
		float deltaTime = Time.deltaTime;
		if (m_SpringTarget.HasValue)
		{
			Vector2 target = m_SpringTarget.Value;
			Vector2 offset = UITools.SpringLerp(m_Movable.Offset, target, SPRING_STRENGTH, deltaTime);
			if (Vector2.Distance(offset, target) < SPRING_EPSILON)
			{
				offset = target;
				m_SpringTarget = null;
			}
			m_Movable.Offset = offset;
			RaiseUpdate(false);
			return;
		}

		bool moved = false;
		if (m_Velocity.magnitude > 0f)
		{
			Vector2 travel = UITools.SpringDampen(ref m_Velocity, DAMPING_STRENGTH, deltaTime) * deltaTime;
			m_Movable.Offset = m_Movable.Offset + travel;
			if (m_Velocity.magnitude < SPRING_EPSILON)
				m_Velocity = Vector2.zero;
			moved = true;
		}
		if (m_Restrict)
		{
			Vector2 shift = UITools.ConstrainRect(m_Movable.Rect, RectInLCS);
			if (shift.magnitude > 0f)
			{
				m_Velocity = Vector2.zero;
				Vector2 target = m_Movable.Offset + shift;
				Vector2 offset = UITools.SpringLerp(m_Movable.Offset, target, SPRING_STRENGTH, deltaTime);
				m_Movable.Offset = Vector2.Distance(offset, target) < SPRING_EPSILON ? target : offset;
				moved = true;
			}
		}
		if (moved)
			RaiseUpdate(false);
	}

	private void Move(Vector2 _Delta)
	{
		m_Movable.Offset = m_Movable.Offset + _Delta;
		RaiseUpdate(true);
	}

	private void RaiseUpdate(bool _Instant)
	{
		if (OnUpdate != null)
			OnUpdate(_Instant);
	}
}

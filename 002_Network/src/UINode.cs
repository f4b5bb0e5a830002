/*
 * A node of a UI tree that keeps its own local rect, colour, draw depth, event mask, focus ID and
 * attribute table, and passes changes down or up the tree. LinkChild and UnlinkChild move a node
 * under a new transform parent and queue it in added or removed lists. GetChilds folds those lists
 * into the child list lazily, so traversals go through GetChilds. Colour, attributes, layer and
 * the parent focus ID flow down to children, while optimisation resets and event-mask invalidation
 * climb toward the root and UIRender. Optimize walks the tree assigning z depths, and ProcessEvent
 * filters events by activity, mask and touch rect before handing them to children in reverse
 * order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[UIPool.PoolType]
public class UINode : UINodeObserver, INodeObservable
{
	// layout
    [SerializeField]
    Rect m_RectInLCS = new Rect(float.NegativeInfinity, float.NegativeInfinity, float.PositiveInfinity, float.PositiveInfinity);
    RectOffs m_TouchOffset = new RectOffs();

	// visualisation
	int m_OrderIDs = 0, m_Order = 0;

    Color m_ColorSelf = Color.white, m_ColorParent = Color.white;
	UIOptimizeStrategy m_OptimizeStrategy = UIOptimizeStrategy.Parallel;

	bool m_Optimized = true;
	bool m_IgnoreEvents = false;
    
    UIAttribute[] m_Attributes = UIAttribute.CreateDefault();
    
    List<UINode> m_Childs = new List<UINode>();
    
    UINode m_Parent = null;

    /// <summary>
    /// Linked and unlinked children wait here and are merged into m_Childs only when GetChilds is
    /// next called on this node, so a loop over the returned list is not changed by linking in the
    /// meantime.
    /// </summary>
    List<UINode> m_Added = new List<UINode>();
    List<UINode> m_Removed = new List<UINode>();

    bool m_HasAdded = false;
    bool m_HasRemoved = false;
	bool m_HasMeshes = false;

	bool m_Pooled = false;
    bool m_Destroying = false;
	/// <summary>
	/// m_SelfFocusID is set by BecomeFocusController; m_ParentProvidedFocusID is copied from the
	/// parent's ControlFocusID by CacheParentControlFocusID.
	/// </summary>
	int m_SelfFocusID = 0;
	int m_ParentProvidedFocusID = 0;
    
    public event Action OnChangeSize = null;
    public event Action<UINode> OnLinkChild = null;
	public event Action<UINode> OnRemove = null;
    
    public static UINode Create(UINode _Parent, string _ID, Rect _Rect, bool _Centered = false)
    {
        UINode node = UITools.CreateObject<UINode>(_Parent, _ID);
        if(_Centered)
        {
			// A centred node puts its transform at the rect's centre and offsets the local rect by
			// half its size. Example: rect (10,20,100,40) gives position (60,40) and local rect
			// (-50,-20,100,40).
			node.Create(new Rect(_Rect.center.x, _Rect.center.y, 0, 0));
			node.RectInLCS = new Rect(-_Rect.width / 2f, -_Rect.height / 2f, _Rect.width, _Rect.height);
        }
        else
        {
            node.Create(_Rect);
        }
        return node;
    }

	/// <summary>
	/// ControlID of node where control is focus
	/// </summary>
	public int ControlFocusID
	{
		get {
		// A focus ID supplied by an ancestor overrides the node's own, so a whole subtree reports
		// the topmost focus controller's ID.
		return m_ParentProvidedFocusID != 0 ? m_ParentProvidedFocusID : m_SelfFocusID;
		}
	}

	public virtual UIEventType SupportEvents
	{
		get
		{
			return UIEventType.Used;
		}
	}

    // optimizations:
    public UIOptimizeStrategy OptimizeStrategy
    {
        get { return m_OptimizeStrategy; }
        set { m_OptimizeStrategy = value; }
    }

    public bool IgnoreEvents
    {
        get { return m_IgnoreEvents; }
        set { m_IgnoreEvents = value; }
    }

    // visualisation:
    public virtual Color Color
    {
        get { return m_ColorSelf; }
        set
        {
			Color color = m_ColorSelf;
			// Writing the same colour returns early, so the subtree is not walked again.
			if(color == value)
				return;
			m_ColorSelf = value;
			UpdateColor(m_ColorParent);
		}
	}

    public Vector2 Offset
    {
        get { return new Vector2(transform.localPosition.x, transform.localPosition.y); }
        set
		{
			Vector2 lastPosition = Offset;
			// Only x and y change; the transform's z is kept because Optimize sets it.
			if(lastPosition == value)
				return;
			Vector3 newPosition = transform.localPosition;
			newPosition.x = value.x;
			newPosition.y = value.y;
			transform.localPosition = newPosition;
		}
	}

	public RectOffs TouchOffset
	{
		get { return m_TouchOffset; }
		set
		{
			m_TouchOffset = value;
		}
	}

	public Rect Rect
    {
        // The local rect shifted by the transform's local position, which is the node's rect in
        // its parent's space.
        get { return new Rect(m_RectInLCS.x + transform.localPosition.x, m_RectInLCS.y + transform.localPosition.y, m_RectInLCS.width, m_RectInLCS.height); }
        set
        {
			if (ExtensionRect.IsNaN(value))
				Print.LogWarning("NaN rect: " + value);
			if (ExtensionRect.IsInvalid(value))
				Print.LogWarning("Invalid rect: " + value);

			// The local rect's origin is kept and the transform moves instead. Example: local
			// origin (-5,0) and value (20,30,50,10) put the transform at (25,30) and give a local
			// rect of (-5,0,50,10).
			Offset = new Vector2(value.x - m_RectInLCS.x, value.y - m_RectInLCS.y);
			RectInLCS = new Rect(m_RectInLCS.x, m_RectInLCS.y, value.width, value.height);
        }
    }

    public Rect RectInWCS
    {
        get { return new Rect(m_RectInLCS.x * transform.lossyScale.x + transform.position.x, m_RectInLCS.y * transform.lossyScale.y + transform.position.y,
            m_RectInLCS.width * transform.lossyScale.x, m_RectInLCS.height * transform.lossyScale.y); }
        set {
			// Only the position is converted from world to parent space; width and height are
			// passed on unchanged.
			value.x += transform.localPosition.x - transform.position.x;
			value.y += transform.localPosition.y - transform.position.y;
			Rect = value;
        }
    }

	public virtual Rect RectInLCS {
		get{ return m_RectInLCS;}
		set{
			if(m_RectInLCS == value)
				return;

			// Rect is read before and after the change so that UpdateSizes receives both
			// parent-space rects; UILabel uses this to resize its children.
			Rect prev = Rect;
			m_RectInLCS = value;
			Rect now = Rect;
			UpdateSizes(prev, now);
		}
	}

    public virtual bool IsEmpty
    {
        get { return GetChilds().Count == 0; }
    }
    
    public int Order
    {
        get { return m_Order; }
        set
        {
			m_Order = value;
			// Any order change marks this node and its ancestors for re-optimisation.
			ResetOptimizations();
        }
    }

    public int Depth
    {
        get;
		private set;
    }

	public bool Optimized
	{
		get {return m_Optimized;}
	}
    
    public bool HasMeshes
    {
        get { return m_HasMeshes; }
        set
        {
			if(m_HasMeshes == value)
				return;
			m_HasMeshes = value;
			// HasMeshes decides whether Optimize uses up a depth step for this node.
			ResetOptimizations();
        }
    }

    public Color ColorParent
    {
        get { return m_ColorParent; }
    }
    
    public int UniqueID
    {
        get;
		private set;
    }
    
    public string Name
    {
        get { return base.name; }
    }
    
    public bool IsActiveSelf
    {
        get {
            if (this.IsNotNULL())
                return base.gameObject.activeSelf;
            return false;
        }
    }

    public UINode Parent
    {
        get { return m_Parent; }
        set { m_Parent = value; }
    }

    public bool IsHiddenInLayer
    {
        get { return gameObject.layer == Layers.Hidden; }
    }

    public float Alpha
    {
        get { return Color.a; }
        set
        {
			value = Mathf.Clamp01(value);
			Color color = Color;
			color.a = value;
			Color = color;
        }
    }

    protected bool Destroying
    {
        get { return m_Destroying; }
    }
    
    // interface methods:
	#region UINodeObserver interface
	void Awake()
	{
		// UniqueID comes from UIRender on awake and is later compared against the hot control and
		// against attribute roots.
		UniqueID = UIRender.UniqueID;
		DoAwake();
	}
	
	void Start()
	{
		DoStart();
	}

    protected override void OnDestroy()
    {
        // While the game is closing, destroy handling is skipped, including OnRemove and unlinking
        // from the parent.
        if (GameManager.IsClosing)
            return;
        m_Destroying = true;
        base.OnDestroy();
        DoDestroy();
    }
	
	void OnEnable()
	{
		if (m_Pooled == false)
		{
			DoEnable();
		}
	}
	
	void OnDisable()
	{
		if (m_Pooled == false)
		{
			DoDisable();
		}
	}
    #endregion

	protected void UseEvent(UIEvent _Event)
	{
		// The event is marked Used. With debugging on, the node's outline is also drawn in red for
		// one second.
		_Event.Type = UIEventType.Used;

		if (UIEvent.IsDebug)
		{
			Print.Log("Event is used by: " + gameObject.name);

			if (this.IsNotNULL())
			{
				Vector3 leftTop = transform.TransformPoint(new Vector3(RectInLCS.xMin, RectInLCS.yMin, 0f));
				Vector3 leftBottom = transform.TransformPoint(new Vector3(RectInLCS.xMin, RectInLCS.yMax, 0f));
				Vector3 rightTop = transform.TransformPoint(new Vector3(RectInLCS.xMax, RectInLCS.yMax, 0f));
				Vector3 rightBottom = transform.TransformPoint(new Vector3(RectInLCS.xMax, RectInLCS.yMin, 0f));
				
				const float time = 1f;
				Color color = Color.red;
				Debug.DrawLine(leftTop, leftBottom, color, time, false);
				Debug.DrawLine(leftBottom, rightTop, color, time, false);
				Debug.DrawLine(rightTop, rightBottom, color, time, false);
				Debug.DrawLine(rightBottom, leftTop, color, time, false);
			}
		}
	}

    protected virtual void OnDrawGizmosSelected()
    {
		Gizmos.color = Color.white;
		// Draws the local rect's outline in world space while the node is selected in the editor.
		Vector3 leftTop = transform.TransformPoint(new Vector3(RectInLCS.xMin, RectInLCS.yMin, 0f));
		Vector3 leftBottom = transform.TransformPoint(new Vector3(RectInLCS.xMin, RectInLCS.yMax, 0f));
		Vector3 rightTop = transform.TransformPoint(new Vector3(RectInLCS.xMax, RectInLCS.yMax, 0f));
		Vector3 rightBottom = transform.TransformPoint(new Vector3(RectInLCS.xMax, RectInLCS.yMin, 0f));
		
		Gizmos.DrawLine(leftTop, leftBottom);
		Gizmos.DrawLine(leftBottom, rightTop);
		Gizmos.DrawLine(rightTop, rightBottom);
		Gizmos.DrawLine(rightBottom, leftTop);
    }

	public override int GetHashCode()
	{
		return base.GetHashCode();
	}
	
	public override bool Equals(object o)
	{
		return base.Equals(o);
	}

	public virtual bool IsNeedToBeNULL()
	{
		return false;
	}
    
    // events handling:
	public bool Check(Vector2 _Crd)
	{
		// Runs a TouchDown hit test through UIRender and reports whether this node became the hot
		// control.
		if(!this.IsNotNULL())
			return false;
		
		UIRender.instance.Check(_Crd, UIEventType.TouchDown);
		return this.UniqueID == UIRender.HotControl;
	}

    public void SetLayerVisibility(bool _Visible)
    {
        if (this.IsNULL())
            return;
        // The layer is applied down the whole subtree; ProcessEvent ignores nodes on the hidden
        // layer.
        gameObject.layer = _Visible ? Layers.UI : Layers.Hidden;
		foreach (var node in GetChilds())
		{
			if (node.IsNotNULL())
				node.SetLayerVisibility (_Visible);
		}
    }

    public void Optimize(ref int _Depth)
	{
        if (this.IsNULL())
            return;
        // local keeps the starting depth so that Depth can record how many steps this subtree
        // used.
        var local = _Depth;
        bool lot = true;
		if(lot)
		{
			Vector3 selfPos = transform.position;
			selfPos.z = _Depth;
			transform.position = selfPos;
		}
		if(HasMeshes)
			++_Depth;

		if(!m_Optimized)
		{
			int depth = _Depth;
			// Under Parallel every child starts at the same depth and the node keeps the deepest
			// result; under Follow the children are stacked one after another. Example: a mesh
			// node at depth 3 with two children that each use 2 steps ends at 6 under Parallel and
			// at 8 under Follow.
			foreach (UINode child in GetChilds())
			{
				switch(m_OptimizeStrategy)
				{
				case UIOptimizeStrategy.Parallel:
					int depthParallel = depth;
					child.Optimize(ref depthParallel);
					_Depth = Mathf.Max(_Depth, depthParallel);
					break;
				
				case UIOptimizeStrategy.Follow:
					child.Optimize(ref _Depth);
					break;
				}
			}
			m_Optimized = true;
		}
		else
		{
			// An optimized subtree is not walked again. Its cached Depth is added instead, minus
			// the step already taken above for this node's own mesh.
			_Depth += (Depth - (HasMeshes ? 1 : 0));
		}
		Depth = _Depth - local;
	}
    
    public virtual void Remove(float _Delay = -1f)
    {
        if (this.IsNotNULL())
        {
            // A negative delay destroys at once; otherwise Unity destroys the object after the
            // delay in seconds.
            if (_Delay < 0f)
            {
                GameObject.DestroyImmediate(gameObject);
            }
            else
            {
                GameObject.Destroy(gameObject, _Delay);
            }
        }
    }

    public void RemoveAllNodes()
    {
        while (transform.childCount > 0)
        {
            // Index 0 is destroyed each time because DestroyImmediate detaches it from the
            // transform at once, which eventually empties the child count.
            GameObject.DestroyImmediate(transform.GetChild(0).gameObject);
        }
    }
    
    public Color GetColorFinal()
    {
        return m_ColorParent * m_ColorSelf;
    }
    
    public List<UINode> GetChilds()
    {
		if(m_HasAdded && m_Added != null)
		{
			foreach (UINode child in m_Added)
			{
				m_Childs.Add(child);
			}
			m_Added.Clear();
		}
		m_HasAdded = false;

		if(m_HasRemoved && m_Removed != null)
		{
			foreach (UINode child in m_Removed)
			{
				m_Childs.Remove(child);
			}
			m_Removed.Clear();
		}
		m_HasRemoved = false;
		return m_Childs;
    }
    
    public void ApplyBoundChildRectToSelf()
    {
        ApplyBoundChildRectToSelf(new Vector2(float.MaxValue, float.MaxValue), new Vector2(float.MinValue, float.MinValue));
    }
    
    /// <summary>
    /// The default bounds from the no-argument overload start inverted, so the first active child
    /// sets them; other arguments are always included in the result. Child rects are in this node's
    /// space. If no child is active, the rect becomes zero.
    /// </summary>
    public void ApplyBoundChildRectToSelf(Vector2 _DefMin, Vector2 _DefMax)
    {
        var childs = GetChilds();
        
        bool hasVisible = false;
        Vector2 min = _DefMin;
        Vector2 max = _DefMax;
        
        foreach (var node in childs)
        {
            if(node.IsActiveSelf == false)
                continue;
			hasVisible = true;

			Rect rect = node.Rect;
			min = Vector2.Min(min, new Vector2(rect.xMin, rect.yMin));
            max = Vector2.Max(max, new Vector2(rect.xMax, rect.yMax));
        }

        RectInLCS = hasVisible ? Rect.MinMaxRect(min.x, min.y, max.x, max.y) : Rect.MinMaxRect(0,0,0,0);
    }

    public virtual void LinkChild(UINode _Child)
    {
		// Nodes registered as groups in UIRender are refused as children.
		if(!UIRender.IsGroup(_Child))
		{
			if (_Child.Parent.IsNotNULL())
				_Child.Parent.UnlinkChild(_Child);

            bool optimize = true;
            if (optimize)
            {
                if (this.transform != _Child.transform.parent)
                {
                    _Child.transform.SetParent(transform, false);
                }
            }
            else
            {
                _Child.transform.SetParent(transform, false);
            }
			_Child.Parent = this;
			// Setting Order resets the child's optimisation; the link then resets this node's as
			// well.
			_Child.Order = m_OrderIDs++;
			_Child.CacheParentControlFocusID();

			// The new child takes this node's final colour and every attribute it does not own
			// itself.
			if(_Child.ColorParent != GetColorFinal())
			{
				_Child.UpdateColor(GetColorFinal());
			}
			foreach (var attribute in m_Attributes)
			{
				if(attribute != null)
				{
					if(_Child.IsEnabledAttribute(attribute.TypeID) == false)
					{
						_Child.AttachAttribute(attribute.TypeID, attribute);
					}
				}
			}
            if (OnLinkChild != null)
			    OnLinkChild(_Child);

			// The child is only queued here and shows up in the next GetChilds call.
			if (m_Added != null)
				m_Added.Add(_Child);
			m_HasAdded = true;

			if (_Child.IsNotNULL())
				ExtensionGameObject.SetLayer (_Child.gameObject, gameObject.layer, true);

			ResetOptimizations();

			InvalidateSupportEvents();
		}
		else
		{
			Print.LogError("Cant link child " + _Child.Name + " because it is registered group");
		}
	}
    
    public virtual void UnlinkChild(UINode _Child)
    {
		// Acts only on the child's real parent. Attributes the child inherited from this node are
		// cleared, while attributes it owns stay.
		if(this.IsNotNULL() && _Child.IsNotNULL() && _Child.Parent.IsEqual(this))
		{
			_Child.Parent = null;
			_Child.transform.SetParent(null, false);

			foreach (var attribute in m_Attributes)
			{
				if (attribute != null && attribute == _Child.GetAttribute(attribute.TypeID))
				{
					_Child.AttachAttribute(attribute.TypeID, null);
				}
			}
			// The child's cached parent focus ID is recomputed, which gives 0 now that it has no
			// parent.
			_Child.CacheParentControlFocusID();

			if (m_Removed != null)
				m_Removed.Add (_Child);
			m_HasRemoved = true;

			InvalidateSupportEvents();
		}
    }
    
    public virtual void Create(Rect _Rect)
    {
        transform.localPosition = new Vector3(_Rect.x, _Rect.y, transform.localPosition.z);
        // The rect's position goes into the transform and the local rect keeps a zero origin.
        RectInLCS = new Rect(0, 0, _Rect.width, _Rect.height);
    }

    public void InvalidateSupportEvents()
    {
        // The climb stops at a node that is already invalid, since its ancestors were invalidated
        // with it.
        if (m_SupportEvents == UIEventType.Invalid)
            return;

        m_SupportEvents = UIEventType.Invalid;
        if (m_Parent.IsNotNULL())
        {
            m_Parent.InvalidateSupportEvents();
        }
    }

    UIEventType m_SupportEvents = UIEventType.Invalid;
	public UIEventType GetSupportEvents()
	{
        if (m_SupportEvents == UIEventType.Invalid)
        {
            // The mask is this node's own events ORed with every child's mask, cached until it is
            // invalidated.
            m_SupportEvents = SupportEvents;
            foreach (var child in GetChilds())
            {
                m_SupportEvents |= child.GetSupportEvents();
            }
        }
        return m_SupportEvents;
	}

    public void ProcessEvent(UIEvent _Event)
	{
		if(!IsActiveSelf || IsHiddenInLayer)
			return;

		if(IgnoreEvents && _Event.Type != UIEventType.TouchUp)
		{
			return;
		}

		// Events outside the subtree's mask are dropped unless they carry the Check flag.
		if ((GetSupportEvents() & _Event.Type) == 0 && (_Event.Type & UIEventType.Check) == 0)
			return;

		var rect = m_TouchOffset.Add(RectInLCS);
		var point = _Event.GetLocalPosition(transform);

		_Event.Log(this, rect, point);

		// Only TouchDown is tested against the touch rect, which is the local rect grown by
		// TouchOffset; other types pass regardless of position.
		if ((_Event.ClearType == UIEventType.TouchDown && rect.Contains(point)) || _Event.ClearType != UIEventType.TouchDown)
		{
			OnProcessEvent (_Event);
		}
    }

	public virtual void OnProcessEvent(UIEvent _Event)
	{
		List<UINode> childs = GetChilds();
		if(childs.Count > 0)
		{
			// Children are visited from the last linked to the first.
			for(int index = childs.Count - 1; index >= 0; --index)
			{
				childs[index].ProcessEvent(_Event);
			}
		}
	}

    // misc:
    public void SetAlpha(float _Alpha)
    {
        Alpha = _Alpha;
    }

    public void ResetOptimizations()
	{
        if (this.IsNULL())
            return;
        // The climb stops at a node already marked; the root tells UIRender to re-optimise.
        if (!m_Optimized)
            return;
		m_Optimized = false;

		UINode parent = Parent;
		if (parent.IsNotNULL())
            parent.ResetOptimizations();
        else
			UIRender.ResetOptimizations();
	}
    
    public void EnableAttribute(int _TypeID, bool _Value)
    {
        // Enabling creates a new attribute owned by this node. Disabling drops this node's own
        // attribute and restores the parent's, or null when there is no parent.
        if (IsEnabledAttribute(_TypeID) == _Value)
            return;
        
        if (_Value)
        {
            EnableAttribute(UIAttribute.Create(_TypeID, this));
        }
        else
        {
            DisableAttribute(_TypeID);
        }
    }

    public void EnableAttribute(int _TypeID)
    {
        EnableAttribute(_TypeID, true);
    }

    public void EnableAttribute(UIAttribute _Attribute)
    {
        if (_Attribute == null)
            return;
        // Only an attribute whose Root is this node is accepted. References is raised here and
        // lowered in DisableAttribute.
        if (_Attribute.Root.UniqueID != UniqueID)
        {
            Print.LogError("Cant assign non self attribute");
            return;
        }
        if (IsEnabledAttribute(_Attribute.TypeID))
            return;
        
        ++_Attribute.References;
        AttachAttribute(_Attribute.TypeID, _Attribute);
    }
    
    public void DisableAttribute(int _TypeID)
    {
        if (IsEnabledAttribute(_TypeID) == false)
            return;
        
        UIAttribute active = GetAttribute(_TypeID);
        if (active != null)
        {
            --active.References;
        }
        AttachAttribute(_TypeID, Parent.IsNotNULL() ? Parent.GetAttribute(_TypeID) : null);
    }
    
    public UIAttribute GetAttribute(int _TypeID)
    {
        // _TypeID indexes the array directly, so it must lie within the array built by
        // UIAttribute.CreateDefault.
        return m_Attributes[_TypeID];
    }
    
    public UIAttribute[] GetAttributes()
    {
        return m_Attributes;
    }

    public bool IsEnabledAttribute(int _TypeID)
    {
        var attr = GetAttribute(_TypeID);
        // Enabled means this node owns the attribute in that slot, not merely inherits it.
        return attr != null && attr.Root.UniqueID == UniqueID;
    }
    
    // for override:
    public virtual void OnDestroyObserver()
    {
        Remove();
    }

    protected virtual void DoAwake()
    {

    }

    protected virtual void DoStart()
    {

    }

    protected virtual void DoDestroy()
    {
        // OnRemove fires before the node leaves its parent.
        if (OnRemove != null)
            OnRemove(this);
        if (Parent.IsNotNULL())
            Parent.UnlinkChild(this);
    }

    protected virtual void DoEnable()
    {

    }

    protected virtual void DoDisable()
    {

    }

	public virtual void AttachAttribute(int _TypeID, UIAttribute _Attribute)
	{
		// Propagates to descendants that do not own the attribute; a child that owns it stops the
		// walk for its subtree.
		m_Attributes[_TypeID] = _Attribute;
		foreach (var child in GetChilds())
		{
			if(child.IsNotNULL())
			{
				if(child.IsEnabledAttribute(_TypeID) == false)
				{
					child.AttachAttribute(_TypeID, _Attribute);
				}
			}
		}
	}

    public virtual void UpdateColor(Color _ColorParent)
    {
        if (this.IsNULL())
            return;
		m_ColorParent = _ColorParent;
		
        // Each child receives this node's parent times self colour and multiplies in its own in
        // turn.
        Color final = GetColorFinal();
		foreach (var child in GetChilds())
		{
			child.UpdateColor(final);
		}
    }

    protected virtual void UpdateSizes(Rect _Prev, Rect _New)
	{
        if (OnChangeSize != null)
            OnChangeSize();
    }

	void CacheParentControlFocusID()
	{
        if (this.IsNULL())
            return;
        m_ParentProvidedFocusID = Parent.IsNotNULL() ? Parent.ControlFocusID : 0;
		foreach (UINode child in GetChilds())
		{
			child.CacheParentControlFocusID();
		}
	}
	
	protected void SetHotControl()
	{
		UIRender.HotControl = UniqueID;
	}

	protected void SetFocusControl()
	{
		UIRender.FocusControl = ControlFocusID;
	}

	protected void SetHotControlAndFocusControl()
	{
		UIRender.HotControl = UniqueID;
		UIRender.FocusControl = ControlFocusID;
	}
	
	protected void ResetHotControlAndFocusControl()
	{
		UIRender.HotControl = 0;
		UIRender.FocusControl = 0;
	}

	protected void BecomeFocusController()
	{
		m_SelfFocusID = UniqueID;
	}

	protected bool OutOfFocusAndIsTopFocusController()
	{
		return ControlFocusID != UIRender.FocusControl && IsTopFocusController();
	}

	protected bool IsFocusController()
	{
		return ControlFocusID == UIRender.FocusControl;
	}

	protected bool IsTopFocusController()
	{
		// A top focus controller has its own focus ID and no ancestor supplies one.
		return m_SelfFocusID != 0 && m_ParentProvidedFocusID == 0;
	}

    /// <summary>
    /// Static forms of the ExtensionUINode tests, for callers that write UINode.IsNULL(node).
    /// </summary>
    public static bool IsNULL(UINode _Node)
    {
        return ExtensionUINode.IsNULL(_Node);
    }

    public static bool IsNotNULL(UINode _Node)
    {
        return ExtensionUINode.IsNotNULL(_Node);
    }

    [Obsolete("Use extension of UINode methods IsNULL or IsEqual.")]
    public static implicit operator bool(UINode x)
    {
        // Casting to UnityEngine.Object uses Unity's equality, so a destroyed node compares equal
        // to null.
        return (UnityEngine.Object)x != null;
    }

    [Obsolete("Use extension of UINode methods IsNULL or IsEqual.")]
    public static bool operator ==(UINode x, UINode y)
    {
        return (UnityEngine.Object)x == (UnityEngine.Object)y;
    }
    
    [Obsolete("Use extension of UINode methods IsNotNULL or IsNotEqual.")]
    public static bool operator !=(UINode x, UINode y)
    {
        return (UnityEngine.Object)x != (UnityEngine.Object)y;
    }
}

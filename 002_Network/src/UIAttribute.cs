/*
 * Base for per-node attributes identified by TypeID. The static constructor runs
 * UIAttributePrebuild.Init before first use. Create looks the ID up in
 * UIAttributePrebuild.CachedTypes and builds that type by reflection, passing the node to its
 * constructor.
 */
using System;

public abstract class UIAttribute
{
	[AttributeUsage(AttributeTargets.Class)]
	public class Register : Attribute
	{
	}

	private UINode m_Root;

	private int m_References;

	public abstract int TypeID { get; }

	public static int Quantity => UIAttributePrebuild.Quantity;

	public virtual int References
	{
		get
		{
			return m_References;
		}
		set
		{
			m_References = value;
		}
	}

	public UINode Root => m_Root;

	static UIAttribute()
	{
		UIAttributePrebuild.Init();
	}

	public UIAttribute(UINode _Root)
	{
		m_Root = _Root;
	}

	/// <summary>
	/// An unknown ID logs an error and returns null; the type that is found needs a public
	/// constructor taking one UINode.
	/// </summary>
	public static UIAttribute Create(int _TypeID, UINode _Root)
	{
		Type value = null;
		UIAttributePrebuild.CachedTypes.TryGetValue(_TypeID, out value);
		if (value == null)
		{
			Print.LogError("Cant find attribute type: " + _TypeID);
			return null;
		}
		return Activator.CreateInstance(value, new object[] { _Root }) as UIAttribute;
	}

	public static UIAttribute[] CreateDefault()
	{
		return new UIAttribute[Quantity];
	}

	public virtual void Prepare(UIMaterial _Material)
	{
	}

	public abstract void Apply(UIMaterial _Material);

	/// <summary>
	/// True when this node's parent holds exactly _Attribute under that attribute's TypeID.
	/// </summary>
	protected bool IsChildFor(UIAttribute _Attribute)
	{
		if (Root.IsNotNULL() && Root.Parent.IsNotNULL())
		{
			return Root.Parent.GetAttribute(_Attribute.TypeID) == _Attribute;
		}
		return false;
	}
}

/*
 * Describes one sprite's place in an atlas: its normalized UVs, packer slot and pixel size, plus
 * usage counters that rank it for freeing. Setting any counter recomputes a Priority and raises
 * OnPriorityChanged when the tier changes. Valid raises OnValidChanged only when its value
 * actually changes.
 */
using System;
using UnityEngine;

public class UIAtlasRect
{
	/// <summary>
	/// Values rise from an unlinked sprite up to one that is on screen.
	/// </summary>
	public enum Priority
	{
		Free = 0,
		Disabled = 10,
		Enabled = 20,
		OnScreen = 30
	}

	public UIAtlas Atlas;

	public Rect UVs = default(Rect);

	public float Scale = 1f;

	public int AtlasRectId;

	public RectanglePacker Packer;

	public UISize PixelSize;

	public UIScaleMode ScaleMode { get; private set; }

	private int m_LinkCounter { get; set; }

	private int m_EnabledCounter { get; set; }

	private int m_OnScreenCounter { get; set; }

	public bool Loaded;

	private bool m_Valid { get; set; }

	/// <summary>
	/// Starts as Free, the enum's zero value, so raising LinkCounter above zero for the first time
	/// reports a change.
	/// </summary>
	private Priority m_PrevPriority { get; set; }

	private TextureFormat m_Format { get; set; } = TextureFormat.RGBA32;


	public UISuffixSet SuffixSet;

	public Rect SizeRect => new Rect(0f, 0f, PixelSize.width, PixelSize.height);

	public int LinkCounter
	{
		get
		{
			return m_LinkCounter;
		}
		set
		{
			m_LinkCounter = value;
			UpdatePriority();
		}
	}

	public int EnabledCounter
	{
		get
		{
			return m_EnabledCounter;
		}
		set
		{
			m_EnabledCounter = value;
			UpdatePriority();
		}
	}

	public int OnScreenCounter
	{
		get
		{
			return m_OnScreenCounter;
		}
		set
		{
			m_OnScreenCounter = value;
			UpdatePriority();
		}
	}

	public bool Valid
	{
		get
		{
			return m_Valid;
		}
		set
		{
			if (value != m_Valid)
			{
				m_Valid = value;
				if (this.OnValidChanged != null)
				{
					this.OnValidChanged(this);
				}
			}
		}
	}

	public TextureFormat Format
	{
		get
		{
			return m_Format;
		}
		set
		{
			m_Format = value;
		}
	}

	public event Action<UIAtlasRect> OnPriorityChanged;

	public event Action<UIAtlasRect> OnValidChanged;

	public UIAtlasRect(UIScaleMode _ScaleMode)
	{
		ScaleMode = _ScaleMode;
	}

	public void PurgeFromAtlas()
	{
		Packer.RemoveRect(AtlasRectId);
		Valid = false;
	}

	private void UpdatePriority()
	{
		Priority priority = GetPriority();
		// Handlers run before m_PrevPriority is updated, but GetPriority already returns the new
		// tier.
		if (m_PrevPriority != priority && this.OnPriorityChanged != null)
		{
			this.OnPriorityChanged(this);
		}
		m_PrevPriority = priority;
	}

	/// <summary>
	/// Tiers nest: enabled counts only when the sprite is linked, and on-screen only when it is
	/// enabled. So LinkCounter 0 with OnScreenCounter 5 still gives Free.
	/// </summary>
	public Priority GetPriority()
	{
		bool linked = LinkCounter > 0;
		bool enabled = linked && EnabledCounter > 0;
		bool onScreen = enabled && OnScreenCounter > 0;
		if (onScreen)
		{
			return Priority.OnScreen;
		}
		if (enabled)
		{
			return Priority.Enabled;
		}
		if (linked)
		{
			return Priority.Disabled;
		}
		return Priority.Free;
	}

	public bool IsFree()
	{
		return LinkCounter <= 0;
	}

	/// <summary>
	/// Converts the stored UVs to pixels and back through the atlas; without an atlas, both this
	/// method and GetPixelRect return the unit rect.
	/// </summary>
	public Rect GetUV()
	{
		if (Atlas == null)
		{
			return new Rect(0f, 0f, 1f, 1f);
		}
		return Atlas.FromPixelRect(GetPixelRect());
	}

	public Rect GetPixelRect()
	{
		if (Atlas == null)
		{
			return new Rect(0f, 0f, 1f, 1f);
		}
		return Atlas.ToPixelRect(UVs);
	}
}

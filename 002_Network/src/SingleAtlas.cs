/*
 * Base for a runtime atlas whose sprites are looked up by style name and packed with
 * StraightPacker into 2048-pixel pages. Clearing images raises one static rebuild event shared by
 * every instance. While m_MuteRebuildEvent is set, the event is held back and m_RebuildRequest
 * records that one is owed.
 */
using System;
using System.Collections.Generic;

public abstract class SingleAtlas : UIRuntimeAtlas
{
	protected bool m_MuteRebuildEvent;

	protected bool m_RebuildRequest;

	private UIStyle DefaultStyle => UIStyle.none;

	private static CustomEventList m_EventHandler = new CustomEventList();

	public UnityEngine.Texture TextureForMaterial => m_AtlasList[0].Atlas.Texture;

	protected override int AtlasSize => 2048;

	protected override bool GrowUpBehaviour => true;

	protected override bool NewAtlasBehaviour => true;

	public static event Action textureRebuild
	{
		add
		{
			m_EventHandler.Event += value;
		}
		remove
		{
			m_EventHandler.Event -= value;
		}
	}

	protected SingleAtlas()
	{
	}

	public UIAtlasRect GetSprite(string _StyleName)
	{
		if (!m_Sprites.ContainsKey(_StyleName))
		{
			return null;
		}
		return m_Sprites[_StyleName];
	}

	/// <summary>
	/// Only a failed load acts here, and it discards the loaded images.
	/// </summary>
	protected override void OnImageLoaded(TexturePackOrder _Item, bool _Failed)
	{
		if (_Failed)
		{
			ClearImagesFromMemory();
		}
	}

	protected override void OnImageClear()
	{
		if (!m_MuteRebuildEvent)
		{
			InvokeRebuildEvent();
		}
		else
		{
			m_RebuildRequest = true;
		}
	}

	protected override IEnumerable<UIAtlasRect> FreeableSprites()
	{
		yield return null;
	}

	protected override RectanglePacker CrtRectanglePacker(int _Width, int _Height)
	{
		return new StraightPacker(_Width, _Height);
	}

	/// <summary>
	/// Resets the pending flag before notifying, so any deferred request is settled by this call.
	/// </summary>
	protected void InvokeRebuildEvent()
	{
		m_RebuildRequest = false;
		m_EventHandler.InvokeEvent();
	}

	/// <summary>
	/// True only when the style has an entry that is non-null and Valid.
	/// </summary>
	protected bool StyleIsLoaded(string _Name)
	{
		if (!m_Sprites.ContainsKey(_Name))
		{
			return false;
		}
		if (m_Sprites[_Name] == null)
		{
			return false;
		}
		if (!m_Sprites[_Name].Valid)
		{
			return false;
		}
		return true;
	}
}

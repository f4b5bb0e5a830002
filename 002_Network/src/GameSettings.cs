using UnityEngine;

/// <summary>
/// Capabilities of the device the game runs on.
/// </summary>
public static class GameSettings
{
	/// <summary>
	/// Stencil clipping needs a depth buffer the device can render into; without one the UI
	/// clips with the clip texture instead.
	/// </summary>
	public static bool IsSupportStencilBuffer
	{
		get { return SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.Depth); }
	}
}

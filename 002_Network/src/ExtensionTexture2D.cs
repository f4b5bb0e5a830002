using UnityEngine;

/// <summary>
/// Checks on loaded textures.
/// </summary>
public static class ExtensionTexture2D
{
    /// <summary>
    /// True when the texture is the 8x8 image Unity leaves when LoadImage gets bytes that are no image.
    /// </summary>
    public static bool IsDefaultUnityImage(this Texture2D _Texture)
    {
        return _Texture.width == 8 && _Texture.height == 8;
    }

    /// <summary>
    /// True when the pixel format has an alpha channel.
    /// </summary>
    public static bool HasAlpha(this Texture2D _Texture)
    {
        return _Texture.format == TextureFormat.RGBA32 || _Texture.format == TextureFormat.ARGB32;
    }
}

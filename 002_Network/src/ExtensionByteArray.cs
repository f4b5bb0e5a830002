using UnityEngine;

/// <summary>
/// Image helpers on raw file bytes.
/// </summary>
public static class ExtensionByteArray
{
    /// <summary>
    /// The texture format the encoded image decodes to: JPEG data (starting FF D8) has no alpha and
    /// gives RGB24, anything else (PNG) gives ARGB32. UIImage picks the opaque shader only for RGB24.
    /// </summary>
    public static TextureFormat GetImageFormat(this byte[] _Bytes)
    {
        if (_Bytes != null && _Bytes.Length >= 2 && _Bytes[0] == 0xFF && _Bytes[1] == 0xD8)
        {
            return TextureFormat.RGB24;
        }
        return TextureFormat.ARGB32;
    }
}

// Stand-in for UnityEngine.TextureFormat: texture pixel formats (Unity's numbers).
namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }
}

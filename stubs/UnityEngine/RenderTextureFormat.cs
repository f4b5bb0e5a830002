// Stand-in for UnityEngine.RenderTextureFormat: render texture pixel formats (Unity's numbers).
namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        R8 = 16
    }
}

// Stand-in for UnityEngine.SkinnedMeshRenderer: draws a skinned mesh (nothing is drawn).
namespace UnityEngine
{
    /// <summary>The renderer of a skinned mesh.</summary>
    public class SkinnedMeshRenderer : Renderer
    {
    }
}

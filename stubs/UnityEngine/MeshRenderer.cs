// Stand-in for UnityEngine.MeshRenderer: draws the MeshFilter's mesh (nothing is drawn).
namespace UnityEngine
{
    /// <summary>The renderer of a MeshFilter's mesh.</summary>
    public class MeshRenderer : Renderer
    {
    }
}

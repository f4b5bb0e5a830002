// Stand-in for UnityEngine.Gizmos: editor scene-view drawing. The player (and so the stand-in) has no
// scene view: the colour is kept, the draw calls draw nothing, as in a device build.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        /// <summary>Draws nothing outside the editor.</summary>
        public static void DrawLine(Vector3 _From, Vector3 _To)
        {
        }

        /// <summary>Draws nothing outside the editor.</summary>
        public static void DrawSphere(Vector3 _Center, float _Radius)
        {
        }
    }
}

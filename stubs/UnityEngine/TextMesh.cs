// Stand-in for UnityEngine.TextMesh: 3D text settings (nothing is drawn).
namespace UnityEngine
{
    public class TextMesh : Component
    {
        public string text { get; set; } = string.Empty;
        public float characterSize { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
    }
}

// Stand-in for UnityEngine.GUIText: legacy screen-space text (nothing is drawn).
namespace UnityEngine
{
    public class GUIText : GUIElement
    {
        public string text { get; set; } = string.Empty;
    }
}

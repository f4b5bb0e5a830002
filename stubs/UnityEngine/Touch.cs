// Stand-in for UnityEngine.Touch: one finger on the screen.
namespace UnityEngine
{
    /// <summary>A touch: its screen position in pixels (origin bottom-left). Fed through Input.SetTouches.</summary>
    public struct Touch
    {
        public Vector2 position { get; set; }
    }
}

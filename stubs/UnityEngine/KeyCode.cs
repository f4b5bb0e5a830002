// Stand-in for UnityEngine.KeyCode: keyboard keys (Unity's numbers; the Android back button is Escape).
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Escape = 27
    }
}

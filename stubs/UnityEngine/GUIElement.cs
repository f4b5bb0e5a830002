// Stand-in for UnityEngine.GUIElement: the base of the legacy screen-space GUI components.
namespace UnityEngine
{
    public class GUIElement : Behaviour
    {
    }
}

// Stand-in for UnityEngine.ScriptableObject: a data object that lives outside the scene.
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
    }
}

// Stand-in for UnityEngine.Collider: the base of physics colliders (the stand-in has no physics).
namespace UnityEngine
{
    public class Collider : Component
    {
    }
}

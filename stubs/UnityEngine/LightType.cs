// Stand-in for UnityEngine.LightType: the kind of a light.
namespace UnityEngine
{
    public enum LightType
    {
        Spot = 0,
        Directional = 1,
        Point = 2
    }
}

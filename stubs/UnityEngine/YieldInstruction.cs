// Stand-in for UnityEngine.YieldInstruction: the base of the objects a coroutine yields to wait.
namespace UnityEngine
{
    public class YieldInstruction
    {
    }
}

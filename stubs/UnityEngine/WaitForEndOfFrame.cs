// Stand-in for UnityEngine.WaitForEndOfFrame: a coroutine yielding it resumes at the end of the current
// frame, after every LateUpdate.
namespace UnityEngine
{
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}

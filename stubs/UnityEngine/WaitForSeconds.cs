// Stand-in for UnityEngine.WaitForSeconds: a coroutine yielding it resumes once Time.time has advanced
// by the given seconds.
namespace UnityEngine
{
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }
}

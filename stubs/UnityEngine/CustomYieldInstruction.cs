// Stand-in for UnityEngine.CustomYieldInstruction: a coroutine yielding it waits, checking once a frame,
// while keepWaiting is true (WWW is one).
using System.Collections;

namespace UnityEngine
{
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
            // Nothing to rewind: the waiting state lives in keepWaiting.
        }
    }
}

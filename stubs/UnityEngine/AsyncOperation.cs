// Stand-in for UnityEngine.AsyncOperation: an operation that finishes in a later frame (scene loads,
// UnloadUnusedAssets, web requests); a coroutine yielding it resumes once isDone.
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private readonly Func<bool> m_IsDone;
        private readonly Func<float> m_Progress;

        /// <summary>
        /// An operation whose state is read from the given functions.
        /// </summary>
        internal AsyncOperation(Func<bool> _IsDone, Func<float> _Progress)
        {
            m_IsDone = _IsDone;
            m_Progress = _Progress;
        }

        public bool isDone
        {
            get { return m_IsDone(); }
        }

        public float progress
        {
            get { return m_Progress(); }
        }
    }
}

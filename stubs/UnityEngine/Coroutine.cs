// Stand-in for UnityEngine.Coroutine: a running coroutine of a MonoBehaviour. It keeps a stack of
// enumerators (a yielded IEnumerator runs to its end before its caller goes on) and what it waits for.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal string m_MethodName;
        internal bool m_Done;
        private readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        private object m_Waiting;
        private int m_YieldFrame;
        private float m_WakeTime;

        internal Coroutine(MonoBehaviour _Owner, IEnumerator _Routine)
        {
            m_Owner = _Owner;
            m_Routine = _Routine;
            m_Stack.Push(_Routine);
        }

        /// <summary>
        /// True when the coroutine is waiting for the end of the frame.
        /// </summary>
        internal bool WaitsForEndOfFrame
        {
            get { return m_Waiting is WaitForEndOfFrame; }
        }

        /// <summary>
        /// Whether what the coroutine yielded lets it go on now (in the frame's coroutine phase).
        /// </summary>
        internal bool IsReady()
        {
            if (m_Done)
            {
                return false;
            }
            object waiting = m_Waiting;
            if (waiting == null)
            {
                return Time.frameCount > m_YieldFrame;
            }
            if (waiting is WaitForSeconds)
            {
                return Time.frameCount > m_YieldFrame && Time.time >= m_WakeTime;
            }
            if (waiting is WaitForEndOfFrame)
            {
                return false;
            }
            return IsSatisfied(waiting) || (!(waiting is Coroutine) && !(waiting is AsyncOperation) && Time.frameCount > m_YieldFrame);
        }

        /// <summary>
        /// Waits that can end at once: a finished coroutine or operation.
        /// </summary>
        private static bool IsSatisfied(object _Waiting)
        {
            Coroutine coroutine = _Waiting as Coroutine;
            if (coroutine != null)
            {
                return coroutine.m_Done;
            }
            AsyncOperation operation = _Waiting as AsyncOperation;
            if (operation != null)
            {
                return operation.isDone;
            }
            return false;
        }

        /// <summary>
        /// Runs the coroutine until its next wait; exceptions are logged and end the coroutine.
        /// </summary>
        internal void Step()
        {
            m_Waiting = null;
            try
            {
                while (m_Stack.Count > 0 && !m_Done)
                {
                    IEnumerator top = m_Stack.Peek();
                    bool more = top.MoveNext();
                    if (m_Done)
                    {
                        // The coroutine stopped itself (StopCoroutine/StopAllCoroutines or a deactivation).
                        return;
                    }
                    if (!more)
                    {
                        m_Stack.Pop();
                        continue;
                    }
                    object current = top.Current;
                    IEnumerator nested = current as IEnumerator;
                    if (nested != null)
                    {
                        m_Stack.Push(nested);
                        continue;
                    }
                    if (IsSatisfied(current))
                    {
                        continue;
                    }
                    m_Waiting = current;
                    m_YieldFrame = Time.frameCount;
                    WaitForSeconds seconds = current as WaitForSeconds;
                    if (seconds != null)
                    {
                        m_WakeTime = Time.time + seconds.m_Seconds;
                    }
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e, m_Owner);
            }
            Finish();
        }

        internal void Stop()
        {
            Finish();
        }

        private void Finish()
        {
            m_Done = true;
            m_Stack.Clear();
            m_Owner.m_Coroutines.Remove(this);
        }
    }
}

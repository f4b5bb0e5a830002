// Stand-in for UnityEngine.MonoBehaviour: the base of game scripts, with coroutines and the Invoke
// timers; the frame loop (PlayerLoop) calls their Unity messages and resumes their coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Started;
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();
        internal readonly List<InvokeTimer> m_Invokes = new List<InvokeTimer>();

        /// <summary>
        /// A pending Invoke/InvokeRepeating call.
        /// </summary>
        internal sealed class InvokeTimer
        {
            public string MethodName;
            public float DueTime;
            public float RepeatRate;
        }

        // Coroutines

        /// <summary>
        /// Starts a coroutine: it runs at once up to its first yield, then the frame loop resumes it.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (ReferenceEquals(m_GameObject, null) || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError(string.Format("Coroutine couldn't be started because the the game object '{0}' is inactive!", ReferenceEquals(m_GameObject, null) ? GetType().Name : name), this);
                return null;
            }
            Coroutine coroutine = new Coroutine(this, routine);
            m_Coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        /// <summary>
        /// Starts the coroutine method of this behaviour with the given name.
        /// </summary>
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            MethodInfo method = PlayerLoop.FindMethod(GetType(), methodName, value != null ? 1 : 0);
            if (method == null)
            {
                Debug.LogError(string.Format("Coroutine '{0}' couldn't be started!", methodName), this);
                return null;
            }
            IEnumerator routine = (IEnumerator)method.Invoke(this, value != null ? new object[] { value } : null);
            Coroutine coroutine = StartCoroutine(routine);
            if (coroutine != null)
            {
                coroutine.m_MethodName = methodName;
            }
            return coroutine;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine coroutine in m_Coroutines.ToArray())
            {
                if (coroutine.m_Routine == routine)
                {
                    coroutine.Stop();
                }
            }
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.Stop();
            }
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine coroutine in m_Coroutines.ToArray())
            {
                if (coroutine.m_MethodName == methodName)
                {
                    coroutine.Stop();
                }
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine coroutine in m_Coroutines.ToArray())
            {
                coroutine.Stop();
            }
        }

        // Invoke

        /// <summary>
        /// Calls the named method after time seconds of game time.
        /// </summary>
        public void Invoke(string methodName, float time)
        {
            InvokeRepeating(methodName, time, 0f);
        }

        /// <summary>
        /// Calls the named method after time seconds, then every repeatRate seconds.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            m_Invokes.Add(new InvokeTimer { MethodName = methodName, DueTime = Time.time + time, RepeatRate = repeatRate });
        }

        public void CancelInvoke(string methodName)
        {
            m_Invokes.RemoveAll(_Timer => _Timer.MethodName == methodName);
        }

        public void CancelInvoke()
        {
            m_Invokes.Clear();
        }

        public bool IsInvoking(string methodName)
        {
            return m_Invokes.Exists(_Timer => _Timer.MethodName == methodName);
        }

        internal override void OnGameObjectDeactivated()
        {
            StopAllCoroutines();
        }

        internal override void DestroyComponent(bool _WasActive)
        {
            base.DestroyComponent(_WasActive);
            StopAllCoroutines();
            m_Invokes.Clear();
        }
    }
}

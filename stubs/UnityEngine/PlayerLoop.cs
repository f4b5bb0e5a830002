// Not a Unity type: the stand-in engine's frame loop, which does what the Unity player does each frame.
// Frame(dt) runs one frame: clock, pending scene loads and main-thread posts, Start, FixedUpdate, Update,
// coroutines, Invoke timers, animators and animations, LateUpdate, the render messages, end-of-frame
// coroutines and the deferred Destroy calls. Run() runs frames in real time (about 30 a second) until Application.Quit.
// Unity messages are found by reflection (any access level, cached per type); an exception thrown by
// one is logged with Debug.LogException and the frame goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        private const float FRAME_TIME = 1f / 30f;

        private static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static readonly List<KeyValuePair<Object, float>> s_PendingDestroys = new List<KeyValuePair<Object, float>>();
        private static readonly MainThreadContext s_Context = new MainThreadContext();
        private static int s_MainThreadId;

        /// <summary>
        /// Runs one frame of _DeltaTime seconds on the calling thread, which becomes the main thread.
        /// </summary>
        public static void Frame(float _DeltaTime = 1f / 30f)
        {
            s_MainThreadId = Thread.CurrentThread.ManagedThreadId;
            if (SynchronizationContext.Current != s_Context)
            {
                SynchronizationContext.SetSynchronizationContext(s_Context);
            }
            Time.Advance(_DeltaTime);
            s_Context.RunPosted();
            SceneManagement.SceneManager.RunPendingLoads();

            foreach (MonoBehaviour behaviour in LiveBehaviours())
            {
                if (!behaviour.m_Started && behaviour.isActiveAndEnabled)
                {
                    behaviour.m_Started = true;
                    CallMessage(behaviour, "Start");
                }
            }
            CallOnStarted("FixedUpdate");
            CallOnStarted("Update");

            StepCoroutines(false);
            RunInvokes();
            Animator.UpdateAll();
            Animation.SampleAll();
            CallOnStarted("LateUpdate");
            RunRenderMessages();

            StepCoroutines(true);
            RunDestroys();
        }

        /// <summary>
        /// Runs frames with the real elapsed time, about 30 a second, until Application.Quit is called.
        /// </summary>
        public static void Run()
        {
            int quitCount = Application.QuitCount;
            Stopwatch clock = Stopwatch.StartNew();
            double last = clock.Elapsed.TotalSeconds - FRAME_TIME;
            while (Application.QuitCount == quitCount)
            {
                double start = clock.Elapsed.TotalSeconds;
                Frame((float)(start - last));
                last = start;
                double spare = FRAME_TIME - (clock.Elapsed.TotalSeconds - start);
                if (spare > 0 && Application.QuitCount == quitCount)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(spare));
                }
            }
        }

        /// <summary>
        /// True on the thread that runs the frames (or on any thread before the first frame).
        /// </summary>
        internal static bool IsMainThread
        {
            get { return s_MainThreadId == 0 || s_MainThreadId == Thread.CurrentThread.ManagedThreadId; }
        }

        // Phases

        private static List<MonoBehaviour> LiveBehaviours()
        {
            List<MonoBehaviour> result = new List<MonoBehaviour>();
            foreach (GameObject go in GameObject.AllLive())
            {
                foreach (Component component in go.m_Components)
                {
                    MonoBehaviour behaviour = component as MonoBehaviour;
                    if (behaviour != null)
                    {
                        result.Add(behaviour);
                    }
                }
            }
            return result;
        }

        private static void CallOnStarted(string _Message)
        {
            foreach (MonoBehaviour behaviour in LiveBehaviours())
            {
                if (behaviour.m_Started && behaviour.isActiveAndEnabled && FindMethod(behaviour.GetType(), _Message, 0) != null)
                {
                    CallMessage(behaviour, _Message);
                }
            }
        }

        /// <summary>
        /// Resumes the coroutines whose wait is over: those waiting for the end of the frame when
        /// _EndOfFrame, the others otherwise.
        /// </summary>
        private static void StepCoroutines(bool _EndOfFrame)
        {
            foreach (MonoBehaviour behaviour in LiveBehaviours())
            {
                foreach (Coroutine coroutine in behaviour.m_Coroutines.ToArray())
                {
                    if (_EndOfFrame ? coroutine.WaitsForEndOfFrame : coroutine.IsReady())
                    {
                        coroutine.Step();
                    }
                }
            }
        }

        private static void RunInvokes()
        {
            foreach (MonoBehaviour behaviour in LiveBehaviours())
            {
                if (behaviour.m_Invokes.Count == 0 || !behaviour.gameObject.activeInHierarchy)
                {
                    continue;
                }
                foreach (MonoBehaviour.InvokeTimer timer in behaviour.m_Invokes.ToArray())
                {
                    if (timer.DueTime > Time.time || !behaviour.m_Invokes.Contains(timer))
                    {
                        continue;
                    }
                    if (timer.RepeatRate > 0f)
                    {
                        timer.DueTime += timer.RepeatRate;
                    }
                    else
                    {
                        behaviour.m_Invokes.Remove(timer);
                    }
                    if (!InvokeMessage(behaviour, timer.MethodName, null, true))
                    {
                        Debug.LogError(string.Format("Trying to Invoke method: {0}.{1} couldn't be called.", behaviour.GetType().Name, timer.MethodName), behaviour);
                    }
                }
            }
        }

        /// <summary>
        /// OnPreRender on behaviours beside an enabled camera, OnWillRenderObject on behaviours beside
        /// an enabled renderer (once a frame: one camera draws the scene).
        /// </summary>
        private static void RunRenderMessages()
        {
            foreach (MonoBehaviour behaviour in LiveBehaviours())
            {
                if (!behaviour.isActiveAndEnabled)
                {
                    continue;
                }
                if (FindMethod(behaviour.GetType(), "OnPreRender", 0) != null)
                {
                    Camera camera = behaviour.GetComponent<Camera>();
                    if (camera != null && camera.enabled)
                    {
                        CallMessage(behaviour, "OnPreRender");
                    }
                }
                if (FindMethod(behaviour.GetType(), "OnWillRenderObject", 0) != null)
                {
                    Renderer renderer = behaviour.GetComponent<Renderer>();
                    if (renderer != null && renderer.enabled)
                    {
                        CallMessage(behaviour, "OnWillRenderObject");
                    }
                }
            }
        }

        internal static void ScheduleDestroy(Object _Obj, float _Time)
        {
            lock (s_PendingDestroys)
            {
                s_PendingDestroys.Add(new KeyValuePair<Object, float>(_Obj, _Time));
            }
        }

        private static void RunDestroys()
        {
            List<Object> due = new List<Object>();
            lock (s_PendingDestroys)
            {
                for (int i = s_PendingDestroys.Count - 1; i >= 0; --i)
                {
                    if (s_PendingDestroys[i].Value <= Time.time)
                    {
                        due.Insert(0, s_PendingDestroys[i].Key);
                        s_PendingDestroys.RemoveAt(i);
                    }
                }
            }
            foreach (Object obj in due)
            {
                if (!obj.m_Destroyed)
                {
                    obj.DestroyNow();
                }
            }
        }

        // Messages

        /// <summary>
        /// Finds the instance method of a script type with the name and parameter count, private ones
        /// of base classes included (the most derived one wins).
        /// </summary>
        internal static MethodInfo FindMethod(Type _Type, string _Name, int _ParamCount)
        {
            (Type, string, int) key = (_Type, _Name, _ParamCount);
            MethodInfo method;
            lock (s_Methods)
            {
                if (s_Methods.TryGetValue(key, out method))
                {
                    return method;
                }
            }
            for (Type type = _Type; method == null && type != null && type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
            {
                foreach (MethodInfo candidate in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (candidate.Name == _Name && !candidate.IsGenericMethodDefinition && candidate.GetParameters().Length == _ParamCount)
                    {
                        method = candidate;
                        break;
                    }
                }
            }
            lock (s_Methods)
            {
                s_Methods[key] = method;
            }
            return method;
        }

        /// <summary>
        /// Calls a parameterless Unity message on a script if it declares it; a Start that is a
        /// coroutine is started as one.
        /// </summary>
        internal static void CallMessage(Component _Target, string _Message)
        {
            if (!(_Target is MonoBehaviour))
            {
                return;
            }
            MethodInfo method = FindMethod(_Target.GetType(), _Message, 0);
            if (method == null)
            {
                return;
            }
            CallAndStart(_Target, method, null);
        }

        /// <summary>
        /// Calls the named method with _Value (or without arguments when it takes none); false when the
        /// script has no such method.
        /// </summary>
        internal static bool InvokeMessage(Component _Target, string _Name, object _Value, bool _AllowNoArgument)
        {
            MethodInfo method = FindMethod(_Target.GetType(), _Name, 1);
            object[] args = new object[] { _Value };
            if (method == null || (_Value == null && method.GetParameters()[0].ParameterType.IsValueType))
            {
                method = _AllowNoArgument ? FindMethod(_Target.GetType(), _Name, 0) : null;
                args = null;
            }
            if (method == null)
            {
                return false;
            }
            CallAndStart(_Target, method, args);
            return true;
        }

        /// <summary>
        /// Sends a message (OnApplicationQuit, OnApplicationPause...) to every script on an active object.
        /// </summary>
        internal static void BroadcastMessage(string _Name, object _Value)
        {
            foreach (MonoBehaviour behaviour in LiveBehaviours())
            {
                if (behaviour.gameObject.activeInHierarchy && !behaviour.m_Destroyed)
                {
                    InvokeMessage(behaviour, _Name, _Value, _Value == null);
                }
            }
        }

        /// <summary>
        /// Calls the method; a coroutine it returns is started on a script target.
        /// </summary>
        private static void CallAndStart(Component _Target, MethodInfo _Method, object[] _Args)
        {
            IEnumerator routine = Call(_Target, _Method, _Args) as IEnumerator;
            if (routine != null && _Target is MonoBehaviour)
            {
                ((MonoBehaviour)_Target).StartCoroutine(routine);
            }
        }

        private static object Call(Component _Target, MethodInfo _Method, object[] _Args)
        {
            try
            {
                return _Method.Invoke(_Target, _Args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, _Target);
            }
            return null;
        }

        /// <summary>
        /// The main thread's SynchronizationContext: work posted from other threads runs at the start of
        /// the next frame, as with Unity's.
        /// </summary>
        private sealed class MainThreadContext : SynchronizationContext
        {
            private readonly Queue<KeyValuePair<SendOrPostCallback, object>> m_Posted = new Queue<KeyValuePair<SendOrPostCallback, object>>();

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (m_Posted)
                {
                    m_Posted.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));
                }
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMainThread)
                {
                    d(state);
                    return;
                }
                using (ManualResetEventSlim done = new ManualResetEventSlim())
                {
                    Post(_State => { try { d(_State); } finally { done.Set(); } }, state);
                    done.Wait();
                }
            }

            public void RunPosted()
            {
                while (true)
                {
                    KeyValuePair<SendOrPostCallback, object> item;
                    lock (m_Posted)
                    {
                        if (m_Posted.Count == 0)
                        {
                            return;
                        }
                        item = m_Posted.Dequeue();
                    }
                    try
                    {
                        item.Key(item.Value);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
    }
}

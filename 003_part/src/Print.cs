/*
 * Routes log calls to Unity's Debug console in a way that works from any thread. Each call becomes
 * a record that captures its message, context object and severity. Once Initialize has created the
 * hidden Print object, records made on other threads are queued, and that object's Update writes
 * them out on the main thread each frame. Records made before Initialize, or on the main thread,
 * are written at once. Nothing is logged unless Enabled has been set true.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using UnityEngine;

public class Print : MonoBehaviour {
    /// <summary>
    /// A log call held as an object, so that it can be run later on another thread.
    /// </summary>
    private abstract class LogRecord {
        protected readonly UnityEngine.Object m_Context;

        public abstract void DoLog();
        protected LogRecord(UnityEngine.Object _Context) {
            m_Context = _Context;
        }
    }
    private class ObjectRecord : LogRecord {
        public enum LogType {
            Log,
            LogWarning,
            LogError,
        }

        private readonly String m_Message;
        private readonly LogType m_Type;

        public ObjectRecord(String _Message, UnityEngine.Object _Context, LogType _Type)
        : base (_Context) {
            m_Message = _Message;
            m_Type = _Type;
        }
        /// <summary>
        /// A null message becomes "Null". ToString runs here, on the caller's thread, so a queued
        /// record shows the value it had when it was logged.
        /// </summary>
        public ObjectRecord(object _Message, UnityEngine.Object _Context, LogType _Type)
        : this (_Message == null ? "Null" : _Message.ToString(), _Context, _Type) {}

        public override void DoLog() {
            var msg = m_Message;
            // An enum value outside the three cases logs nothing.
            switch (m_Type) {
            case LogType.Log:
                Debug.Log(msg, m_Context);
                break;
            case LogType.LogWarning:
                Debug.LogWarning(msg, m_Context);
                break;
            case LogType.LogError:
                Debug.LogError(msg, m_Context);
                break;
            }
        }
    }
    private class ExceptionRecord : LogRecord {
        private readonly Exception Exception;

        public ExceptionRecord(Exception _Exception, UnityEngine.Object _Context)
        : base (_Context) {
            Exception = _Exception;
        }
        public override void DoLog() {
            Debug.LogException(Exception, m_Context);
        }
    }

    private int m_MainThreadId;
    private Queue<LogRecord> m_RecordQueue = new Queue<LogRecord>();
    private static Print m_Instance;
    private static Boolean m_Created;
    /// <summary>
    /// Starts false, so every public log method drops its input until Enabled is set.
    /// </summary>
    private static Boolean m_Enabled;

    public static Boolean Enabled {
        get { return m_Enabled; }
        set { m_Enabled = value; }
    }

    private Boolean IsMainThread() {
        return m_MainThreadId == Thread.CurrentThread.ManagedThreadId;
    }

    private void Enqueue(LogRecord _Record) {
        // Worker threads add records while Update drains the queue, so both sides take the same
        // lock.
        lock (m_RecordQueue as object) {
            m_RecordQueue.Enqueue(_Record);
        }
    }

    private static void LogOrQueue(LogRecord _Record) {
        // Before Initialize there is no main-thread id to compare against, so the record is logged
        // on the calling thread.
        if (m_Created  &&  !m_Instance.IsMainThread()) {
            m_Instance.Enqueue(_Record);
        }
        else {
            _Record.DoLog();
        }
    }

    private void Update() {
        lock (m_RecordQueue as object) {
            // Records come out in the order they were queued. Other threads wait on the lock until
            // the flush and Clear finish.
            foreach (var record in m_RecordQueue) {
                record.DoLog();
            }
            m_RecordQueue.Clear();
        }
    }

    private void Awake() {
        // AddComponent in Initialize runs Awake at once, so this is the id of the thread that
        // called Initialize, and it is set before m_Created becomes true.
        m_MainThreadId = Thread.CurrentThread.ManagedThreadId;
    }

    public static void Initialize() {
        if (m_Instance == null) {
            m_Instance = new GameObject("Print").AddComponent<Print>();
            // Keeps the object across scene loads, so Update keeps draining the queue.
            DontDestroyOnLoad(m_Instance);
            m_Created = true;
        }
    }

    public static void Log(object _Message) {
        // The overloads without a context pass null.
        Print.Log(_Message, null);
    }
    public static void Log(object _Message, UnityEngine.Object _Context) {
        if (m_Enabled) {
            LogOrQueue(new ObjectRecord(_Message, _Context, ObjectRecord.LogType.Log));
        }
    }
    public static void LogWarning(object _Message) {
        Print.LogWarning(_Message, null);
    }
    public static void LogWarning(object _Message, UnityEngine.Object _Context) {
        if (m_Enabled) {
            LogOrQueue(new ObjectRecord(_Message, _Context, ObjectRecord.LogType.LogWarning));
        }
    }
    public static void LogError(object _Message) {
        Print.LogError(_Message, null);
    }
    public static void LogError(object _Message, UnityEngine.Object _Context) {
        if (m_Enabled) {
            LogOrQueue(new ObjectRecord(_Message, _Context, ObjectRecord.LogType.LogError));
        }
    }
    public static void LogException(Exception _Exception) {
        Print.LogException(_Exception, null);
    }
    public static void LogException(Exception _Exception, UnityEngine.Object _Context) {
        if (m_Enabled) {
            LogOrQueue(new ExceptionRecord(_Exception, _Context));
        }
    }
}

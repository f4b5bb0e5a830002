// Stand-in for UnityEngine.Debug: writes log lines to the console and raises
// Application.logMessageReceived / logMessageReceivedThreaded, as the device log would get them.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        private static readonly object s_Lock = new object();

        public static void Log(object message)
        {
            Write(LogType.Log, message, null);
        }

        public static void Log(object message, Object context)
        {
            Write(LogType.Log, message, context);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message, null);
        }

        public static void LogWarning(object message, Object context)
        {
            Write(LogType.Warning, message, context);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message, null);
        }

        public static void LogError(object message, Object context)
        {
            Write(LogType.Error, message, context);
        }

        public static void LogException(Exception exception)
        {
            LogException(exception, null);
        }

        /// <summary>
        /// Logs the exception as Unity does: "Type: message" with the stack trace beside it.
        /// </summary>
        public static void LogException(Exception exception, Object context)
        {
            string condition = exception.GetType().FullName + ": " + exception.Message;
            Emit(LogType.Exception, condition, exception.StackTrace ?? string.Empty, context);
        }

        /// <summary>
        /// Lines are drawn in the editor's scene view only; a player build draws nothing.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest)
        {
            // No scene view on a device: nothing to draw.
        }

        private static void Write(LogType _Type, object _Message, Object _Context)
        {
            string condition = _Message == null ? "Null" : _Message.ToString();
            Emit(_Type, condition, Application.HasLogListeners ? Environment.StackTrace : string.Empty, _Context);
        }

        private static void Emit(LogType _Type, string _Condition, string _StackTrace, Object _Context)
        {
            lock (s_Lock)
            {
                string prefix = _Type == LogType.Log ? string.Empty : "[" + _Type + "] ";
                Console.WriteLine(prefix + _Condition);
                if (_Type == LogType.Exception)
                {
                    Console.WriteLine(_StackTrace);
                }
            }
            Application.RaiseLogMessage(_Condition, _StackTrace, _Type);
        }
    }
}

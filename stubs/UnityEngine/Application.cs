// Stand-in for UnityEngine.Application: the app as an Android device runs it. Its folders live under
// the run's own folder (UNITY_DEVICE_ROOT, or "device" beside the running assembly); Quit ends
// PlayerLoop.Run after OnApplicationQuit; log messages are raised as events.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        /// <summary>
        /// Raised on the logging thread, for every thread.
        /// </summary>
        public static event LogCallback logMessageReceivedThreaded;

        /// <summary>
        /// Raised for the log messages written on the main thread.
        /// </summary>
        public static event LogCallback logMessageReceived;

        private static int s_QuitCount;

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.Android; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        /// <summary>
        /// The device's folders (created on first use): files, cache and the app's data.
        /// </summary>
        public static string persistentDataPath
        {
            get { return DeviceFolder("files"); }
        }

        public static string temporaryCachePath
        {
            get { return DeviceFolder("cache"); }
        }

        public static string dataPath
        {
            get { return DeviceFolder("data"); }
        }

        /// <summary>
        /// The device folder: UNITY_DEVICE_ROOT, or "device" beside the running assembly.
        /// </summary>
        internal static string deviceRoot
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("UNITY_DEVICE_ROOT");
                return string.IsNullOrEmpty(root) ? Path.Combine(AppContext.BaseDirectory, "device") : root;
            }
        }

        private static string DeviceFolder(string _Name)
        {
            string path = Path.Combine(deviceRoot, _Name);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Asks the app to close: OnApplicationQuit runs on every behaviour, PlayerPrefs are saved and
        /// PlayerLoop.Run returns after the current frame.
        /// </summary>
        public static void Quit()
        {
            PlayerLoop.BroadcastMessage("OnApplicationQuit", null);
            PlayerPrefs.Save();
            System.Threading.Interlocked.Increment(ref s_QuitCount);
        }

        internal static int QuitCount
        {
            get { return s_QuitCount; }
        }

        /// <summary>
        /// A device would hand the URL to its browser; here the request is logged.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }

        /// <summary>
        /// Calls into a web page's JavaScript; an Android app has no page, so the call is only logged.
        /// </summary>
        public static void ExternalCall(string functionName, params object[] args)
        {
            Debug.Log("Application.ExternalCall ignored (not a web player): " + functionName);
        }

        internal static bool HasLogListeners
        {
            get { return logMessageReceivedThreaded != null || logMessageReceived != null; }
        }

        internal static void RaiseLogMessage(string _Condition, string _StackTrace, LogType _Type)
        {
            LogCallback threaded = logMessageReceivedThreaded;
            if (threaded != null)
            {
                threaded(_Condition, _StackTrace, _Type);
            }
            LogCallback main = logMessageReceived;
            if (main != null && PlayerLoop.IsMainThread)
            {
                main(_Condition, _StackTrace, _Type);
            }
        }
    }
}

// Stand-in for UnityEngine.SleepTimeout: the special values of Screen.sleepTimeout.
namespace UnityEngine
{
    public static class SleepTimeout
    {
        /// <summary>The screen never dims.</summary>
        public const int NeverSleep = -1;
        /// <summary>The device's own setting decides.</summary>
        public const int SystemSetting = -2;
    }
}

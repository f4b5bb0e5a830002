// Stand-in for UnityEngine.Screen: the display of a phone held in landscape.
namespace UnityEngine
{
    /// <summary>The device display: 1280x720 pixels, full screen, until a caller sets other values.</summary>
    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static float dpi { get; set; } = 320f;
        public static bool fullScreen { get; set; } = true;

        /// <summary>Seconds of inactivity before the screen dims, or a SleepTimeout constant.</summary>
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }
}

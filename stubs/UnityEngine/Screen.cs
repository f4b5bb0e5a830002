// Stand-in for UnityEngine.Screen: the display of a phone (or the device settings' screen) held in landscape.
namespace UnityEngine
{
    /// <summary>
    /// The device display: the device settings' size (1280x720 pixels without them), full screen,
    /// until a caller sets other values.
    /// </summary>
    public static class Screen
    {
        public static int width { get; set; } = AndroidDevice.ScreenSize("WIDTH", 1280);
        public static int height { get; set; } = AndroidDevice.ScreenSize("HEIGHT", 720);
        public static float dpi { get; set; } = AndroidDevice.ScreenSize("DPI", 320);
        public static bool fullScreen { get; set; } = true;

        /// <summary>Seconds of inactivity before the screen dims, or a SleepTimeout constant.</summary>
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }
}

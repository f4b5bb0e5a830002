// Stand-in for UnityEngine.Time: the game clock, advanced by PlayerLoop.Frame; realtimeSinceStartup is
// a real stopwatch.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        private static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        private static float s_TimeScale = 1f;

        /// <summary>
        /// Game time at the start of this frame, in seconds (scaled by timeScale).
        /// </summary>
        public static float time { get; private set; }

        /// <summary>
        /// Scaled length of the last frame, in seconds.
        /// </summary>
        public static float deltaTime { get; private set; }

        public static float unscaledTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        public static int frameCount { get; private set; }

        public static float realtimeSinceStartup
        {
            get { return (float)s_Clock.Elapsed.TotalSeconds; }
        }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value; }
        }

        /// <summary>
        /// Moves the clock on by one frame of _DeltaTime real seconds.
        /// </summary>
        internal static void Advance(float _DeltaTime)
        {
            frameCount++;
            unscaledDeltaTime = _DeltaTime;
            unscaledTime += _DeltaTime;
            deltaTime = _DeltaTime * s_TimeScale;
            time += deltaTime;
        }
    }
}

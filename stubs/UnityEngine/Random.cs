// Stand-in for UnityEngine.Random: the engine's shared random number source.
namespace UnityEngine
{
    /// <summary>Random numbers; Range(int, int) excludes the maximum, Range(float, float) includes it.</summary>
    public static class Random
    {
        private static readonly System.Random m_Source = new System.Random();

        /// <summary>A random float in [0, 1] (both ends included).</summary>
        public static float value
        {
            get { return (float)(m_Source.Next(0, 16777217) / 16777216.0); }
        }

        /// <summary>A random int in [_Min, _Max); returns _Min when the range is empty.</summary>
        public static int Range(int _Min, int _Max)
        {
            return _Max > _Min ? m_Source.Next(_Min, _Max) : _Min;
        }

        /// <summary>A random float in [_Min, _Max] (both ends included).</summary>
        public static float Range(float _Min, float _Max)
        {
            return _Min + (_Max - _Min) * value;
        }
    }
}

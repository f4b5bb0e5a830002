// Stand-in for UnityEngine.AudioClip: a sound asset (no samples are kept, only its length).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>Duration in seconds (set by the engine when it loads the clip).</summary>
        public float length { get; internal set; }

        /// <summary>A clip of _LengthSamples samples a channel at _Frequency Hz (silent: no samples are kept).</summary>
        public static AudioClip Create(string _Name, int _LengthSamples, int _Channels, int _Frequency, bool _Stream)
        {
            return new AudioClip { name = _Name, length = (float)_LengthSamples / _Frequency };
        }
    }
}

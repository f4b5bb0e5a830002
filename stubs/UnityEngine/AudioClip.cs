// Stand-in for UnityEngine.AudioClip: a sound asset (no samples are kept, only its length).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>Duration in seconds (set by the engine when it loads the clip).</summary>
        public float length { get; internal set; }
    }
}

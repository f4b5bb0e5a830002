// Stand-in for UnityEngine.AnimationEvent: a call, by method name, to the scripts of the animated
// GameObject at a time of a clip.
namespace UnityEngine
{
    public class AnimationEvent
    {
        public string functionName { get; set; }

        /// <summary>Seconds into the clip.</summary>
        public float time { get; set; }
    }
}

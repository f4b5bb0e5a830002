// Stand-in for UnityEngine.AudioRolloffMode: how an audio source's volume falls off with distance.
namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Logarithmic = 0,
        Linear = 1,
        Custom = 2
    }
}

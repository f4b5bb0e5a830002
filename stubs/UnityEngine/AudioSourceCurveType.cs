// Stand-in for UnityEngine.AudioSourceCurveType: the curves an audio source can be given (Unity's numbers).
namespace UnityEngine
{
    public enum AudioSourceCurveType
    {
        CustomRolloff = 0
    }
}

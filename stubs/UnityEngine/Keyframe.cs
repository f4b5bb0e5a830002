// Stand-in for UnityEngine.Keyframe: one key of an AnimationCurve.
namespace UnityEngine
{
    /// <summary>A curve key: time, value and the tangents on each side.</summary>
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;
        public int tangentMode;

        public Keyframe(float _Time, float _Value)
        {
            time = _Time;
            value = _Value;
            inTangent = 0f;
            outTangent = 0f;
            tangentMode = 0;
        }

        public Keyframe(float _Time, float _Value, float _InTangent, float _OutTangent)
        {
            time = _Time;
            value = _Value;
            inTangent = _InTangent;
            outTangent = _OutTangent;
            tangentMode = 0;
        }
    }
}

// Stand-in for UnityEngine.AnimatorTransitionInfo: the transition an Animator layer is in.
namespace UnityEngine
{
    /// <summary>A snapshot of an Animator layer's transition (the stand-in's transitions are instant).</summary>
    public struct AnimatorTransitionInfo
    {
        public float normalizedTime { get { return 0f; } }
        public int fullPathHash { get { return 0; } }
    }
}

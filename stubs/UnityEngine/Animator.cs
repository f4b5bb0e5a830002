// Stand-in for UnityEngine.Animator: the Mecanim state player without a controller asset. It keeps
// the parameters set and the state each layer was told to play; transitions are instant.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps parameters (bools, ints, triggers), layer weights and the state Play put each layer in.
    /// With no controller asset, states have no motion, so each lasts one second as Unity's empty
    /// states do, and normalizedTime runs with Time.time and speed.
    /// </summary>
    public class Animator : Behaviour
    {
        private class LayerState
        {
            public string Name;
            public float NormalizedStart;
            public float StartTime;
        }

        /// <summary>The length of a state without motion.</summary>
        private const float EmptyStateLength = 1f;

        private readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();
        private readonly Dictionary<int, float> m_LayerWeights = new Dictionary<int, float>();
        private readonly Dictionary<int, LayerState> m_Layers = new Dictionary<int, LayerState>();

        public float speed { get; set; } = 1f;

        /// <summary>Hash of a state or parameter name.</summary>
        public static int StringToHash(string _Name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in _Name)
                {
                    hash = (hash ^ c) * 16777619;
                }
                return hash;
            }
        }

        /// <summary>Puts a layer in a state, at a point of it (0 = start).</summary>
        public void Play(string _StateName, int _Layer, float _NormalizedTime)
        {
            m_Layers[_Layer < 0 ? 0 : _Layer] = new LayerState { Name = _StateName, NormalizedStart = float.IsNegativeInfinity(_NormalizedTime) ? 0f : _NormalizedTime, StartTime = Time.time };
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int _LayerIndex)
        {
            LayerState state;
            if (!m_Layers.TryGetValue(_LayerIndex, out state))
            {
                return new AnimatorStateInfo(null, 0f, EmptyStateLength);
            }
            float normalized = state.NormalizedStart + (Time.time - state.StartTime) * speed / EmptyStateLength;
            return new AnimatorStateInfo(state.Name, normalized, EmptyStateLength);
        }

        /// <summary>The state a transition leads to; transitions are instant, so there is none.</summary>
        public AnimatorStateInfo GetNextAnimatorStateInfo(int _LayerIndex)
        {
            return new AnimatorStateInfo(null, 0f, 0f);
        }

        /// <summary>Transitions are instant, so a layer is never between states.</summary>
        public bool IsInTransition(int _LayerIndex)
        {
            return false;
        }

        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int _LayerIndex)
        {
            return new AnimatorTransitionInfo();
        }

        public void SetLayerWeight(int _LayerIndex, float _Weight)
        {
            m_LayerWeights[_LayerIndex] = _Weight;
        }

        public void SetBool(string _Name, bool _Value) { m_Parameters[_Name] = _Value; }
        public void SetInteger(string _Name, int _Value) { m_Parameters[_Name] = _Value; }

        /// <summary>Sets a trigger; it stays set until ResetTrigger (no controller consumes it).</summary>
        public void SetTrigger(string _Name) { m_Parameters[_Name] = true; }
        public void ResetTrigger(string _Name) { m_Parameters[_Name] = false; }
    }
}

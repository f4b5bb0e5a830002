// Stand-in for UnityEngine.Animator: the Mecanim state player. It keeps the parameters set and plays its
// RuntimeAnimatorController's base layer once a frame (between Update and LateUpdate): entering a state
// runs its StateMachineBehaviours, the clip's events fire at their times, transitions are instant.
// Other layers keep the state Play put them in.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps parameters (bools, ints, triggers), layer weights and each layer's state and time. A
    /// state without a clip lasts one second, as Unity's empty states do; time runs with speed.
    /// </summary>
    public class Animator : Behaviour
    {
        private class LayerState
        {
            public string Name;
            public RuntimeAnimatorController.State State;
            public float Time;
            public bool Entered;
            /// <summary>The entered state this one replaces, to be exited when this one is entered.</summary>
            public LayerState Previous;
        }

        /// <summary>The length of a state without motion.</summary>
        private const float EmptyStateLength = 1f;

        private readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();
        private readonly HashSet<string> m_Triggers = new HashSet<string>();
        private readonly Dictionary<int, float> m_LayerWeights = new Dictionary<int, float>();
        private readonly Dictionary<int, LayerState> m_Layers = new Dictionary<int, LayerState>();

        public float speed { get; set; } = 1f;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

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

        /// <summary>Puts a layer in a state, at a point of it (0 = start), from the next update on.</summary>
        public void Play(string _StateName, int _Layer, float _NormalizedTime)
        {
            int layer = _Layer < 0 ? 0 : _Layer;
            LayerState previous = Layer(layer);
            LayerState state = new LayerState { Name = _StateName, State = runtimeAnimatorController != null ? runtimeAnimatorController.Find(_StateName) : null };
            state.Time = (float.IsNegativeInfinity(_NormalizedTime) ? 0f : _NormalizedTime) * Length(state);
            state.Previous = previous != null && !previous.Entered ? previous.Previous : previous;
            m_Layers[layer] = state;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int _LayerIndex)
        {
            LayerState state = Layer(_LayerIndex);
            return state == null ? new AnimatorStateInfo(null, 0f, EmptyStateLength) : Info(state);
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

        /// <summary>Sets a trigger; it stays set until a transition takes it or ResetTrigger.</summary>
        public void SetTrigger(string _Name) { m_Parameters[_Name] = true; m_Triggers.Add(_Name); }
        public void ResetTrigger(string _Name) { m_Parameters[_Name] = false; }

        /// <summary>Plays every enabled Animator of the active objects on by a frame's time (the player loop calls this).</summary>
        internal static void UpdateAll()
        {
            foreach (Animator animator in FindObjectsOfType<Animator>())
            {
                if (animator.isActiveAndEnabled)
                {
                    animator.Step(Time.deltaTime * animator.speed);
                }
            }
        }

        private void Step(float _Time)
        {
            LayerState state = Layer(0);
            foreach (LayerState layer in new List<LayerState>(m_Layers.Values))
            {
                if (layer != state)
                {
                    layer.Time += _Time;
                }
            }
            if (state == null)
            {
                return;
            }
            if (!state.Entered)
            {
                Enter(state);
                return;
            }
            float from = state.Time;
            state.Time += _Time;
            if (state.State != null)
            {
                if (state.State.Clip != null)
                {
                    state.State.Clip.FireEvents(gameObject, from, state.Time);
                }
                foreach (StateMachineBehaviour behaviour in state.State.Behaviours)
                {
                    behaviour.OnStateUpdate(this, Info(state), 0);
                }
            }
            RuntimeAnimatorController.Transition transition = m_Layers[0] == state ? FindTransition(state) : null;
            if (transition != null)
            {
                for (int i = 0; i < transition.Conditions.Length; i += 2)
                {
                    if (m_Triggers.Contains((string)transition.Conditions[i]))
                    {
                        m_Parameters[(string)transition.Conditions[i]] = false;
                    }
                }
                LayerState next = new LayerState { Name = transition.To, State = runtimeAnimatorController.Find(transition.To), Previous = state };
                m_Layers[0] = next;
                Enter(next);
            }
        }

        /// <summary>The first transition, from any state and then from this one, whose conditions hold.</summary>
        private RuntimeAnimatorController.Transition FindTransition(LayerState _State)
        {
            if (runtimeAnimatorController == null)
            {
                return null;
            }
            foreach (bool fromAny in new[] { true, false })
            {
                foreach (RuntimeAnimatorController.Transition transition in runtimeAnimatorController.m_Transitions)
                {
                    if ((fromAny ? transition.From == null : transition.From == _State.Name) && (!transition.AtEnd || _State.Time >= Length(_State)) && Holds(transition.Conditions))
                    {
                        return transition;
                    }
                }
            }
            return null;
        }

        private bool Holds(object[] _Conditions)
        {
            for (int i = 0; i + 1 < _Conditions.Length; i += 2)
            {
                object value;
                if (!m_Parameters.TryGetValue((string)_Conditions[i], out value) || !Equals(value, _Conditions[i + 1]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>Exits the state it replaces and enters _State, running their behaviours.</summary>
        private void Enter(LayerState _State)
        {
            _State.Entered = true;
            LayerState previous = _State.Previous;
            _State.Previous = null;
            if (previous != null && previous.State != null)
            {
                foreach (StateMachineBehaviour behaviour in previous.State.Behaviours)
                {
                    behaviour.OnStateExit(this, Info(previous), 0);
                }
            }
            if (_State.State != null)
            {
                foreach (StateMachineBehaviour behaviour in _State.State.Behaviours)
                {
                    behaviour.OnStateEnter(this, Info(_State), 0);
                }
            }
        }

        /// <summary>The layer's state; the base layer starts in the controller's first state.</summary>
        private LayerState Layer(int _Layer)
        {
            LayerState state;
            if (!m_Layers.TryGetValue(_Layer, out state) && _Layer == 0 && runtimeAnimatorController != null && runtimeAnimatorController.m_States.Count > 0)
            {
                RuntimeAnimatorController.State first = runtimeAnimatorController.m_States[0];
                state = m_Layers[0] = new LayerState { Name = first.Name, State = first };
            }
            return state;
        }

        private static float Length(LayerState _State)
        {
            float length = _State.State != null && _State.State.Clip != null ? _State.State.Clip.length : 0f;
            return length > 0f ? length : EmptyStateLength;
        }

        private static AnimatorStateInfo Info(LayerState _State)
        {
            return new AnimatorStateInfo(_State.Name, _State.Time / Length(_State), Length(_State));
        }
    }
}

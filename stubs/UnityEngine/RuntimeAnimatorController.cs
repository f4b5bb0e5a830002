// Stand-in for UnityEngine.RuntimeAnimatorController: the state machine an Animator plays. There are no
// asset files, so whoever builds the scene builds it in code (AddState, AddTransition are not Unity's):
// the states of the base layer, each with a clip and StateMachineBehaviours, and the transitions between
// them, taken on parameter conditions or once the state's clip has ended.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        internal class State
        {
            public string Name;
            public AnimationClip Clip;
            public StateMachineBehaviour[] Behaviours;
        }

        internal class Transition
        {
            public string From;
            public string To;
            public bool AtEnd;
            public object[] Conditions;
        }

        internal readonly List<State> m_States = new List<State>();
        internal readonly List<Transition> m_Transitions = new List<Transition>();

        /// <summary>Adds a state; the first one is the layer's default state.</summary>
        public void AddState(string _Name, AnimationClip _Clip, params StateMachineBehaviour[] _Behaviours)
        {
            m_States.Add(new State { Name = _Name, Clip = _Clip, Behaviours = _Behaviours });
        }

        /// <summary>
        /// Adds a transition from _From (null: from any state) to _To, taken when each condition holds
        /// (_Conditions: parameter name, value pairs; a trigger or bool holds when true, an int when
        /// equal) and, with _AtEnd, once the state's clip has ended. It resets the triggers it takes.
        /// </summary>
        public void AddTransition(string _From, string _To, bool _AtEnd, params object[] _Conditions)
        {
            m_Transitions.Add(new Transition { From = _From, To = _To, AtEnd = _AtEnd, Conditions = _Conditions });
        }

        internal State Find(string _Name)
        {
            return m_States.Find(s => s.Name == _Name);
        }
    }
}

// Stand-in for UnityEngine.Animation: the legacy animation player: named clips, Play/Stop and the
// playing state, with the time taken from Time.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Plays named clips. A played clip counts as playing until Stop or until its length has passed
    /// on Time.time. SampleAll, called once a frame, poses each playing clip's GameObject.
    /// </summary>
    public class Animation : Behaviour
    {
        private List<AnimationState> m_States = new List<AnimationState>();

        /// <summary>The default clip.</summary>
        public AnimationClip clip { get; set; }

        /// <summary>Whether the default clip plays when the component starts.</summary>
        public bool playAutomatically { get; set; } = true;

        /// <summary>True while any clip plays.</summary>
        public bool isPlaying
        {
            get
            {
                foreach (AnimationState state in m_States)
                {
                    if (state.enabled)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>The state of the named clip, or null.</summary>
        public AnimationState this[string _Name]
        {
            get { return m_States.Find(s => s.name == _Name); }
        }

        public AnimationClip GetClip(string _Name)
        {
            AnimationState state = this[_Name];
            return state != null ? state.clip : null;
        }

        /// <summary>Adds a clip under a name, replacing a clip of that name.</summary>
        public void AddClip(AnimationClip _Clip, string _NewName)
        {
            m_States.RemoveAll(s => s.name == _NewName);
            m_States.Add(new AnimationState(_NewName, _Clip));
        }

        /// <summary>Plays the named clip from its start and stops the others; false when there is no such clip.</summary>
        public bool Play(string _Animation)
        {
            AnimationState state = this[_Animation];
            if (state == null)
            {
                Debug.LogWarning(string.Format("The animation state {0} could not be played because it couldn't be found!", _Animation), this);
                return false;
            }
            Stop();
            state.time = 0f;
            state.enabled = true;
            return true;
        }

        /// <summary>Stops all clips and rewinds them.</summary>
        public void Stop()
        {
            foreach (AnimationState state in m_States)
            {
                state.enabled = false;
                state.time = 0f;
                state.m_EndReached = false;
            }
        }

        /// <summary>
        /// Poses the GameObject of every enabled Animation in active objects by its playing clips
        /// (the player loop calls this once a frame, before LateUpdate); a clip that ends is sampled
        /// at its end.
        /// </summary>
        internal static void SampleAll()
        {
            foreach (GameObject go in GameObject.AllLive())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component component in go.m_Components)
                {
                    Animation animation = component as Animation;
                    if (animation == null || !animation.enabled)
                    {
                        continue;
                    }
                    foreach (AnimationState state in animation.m_States)
                    {
                        if (state.enabled)
                        {
                            state.clip.SampleAnimation(go, state.time);
                        }
                        else if (state.m_EndReached)
                        {
                            state.m_EndReached = false;
                            state.clip.SampleAnimation(go, state.clip.length);
                        }
                    }
                }
            }
        }
    }
}

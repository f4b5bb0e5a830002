// Stand-in for UnityEngine.Behaviour: a component that can be enabled or disabled; OnEnable/OnDisable
// run when that changes while its GameObject is active.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        private bool m_Enabled = true;
        internal bool m_Live;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                if (ReferenceEquals(m_GameObject, null) || m_Destroyed || !m_GameObject.activeInHierarchy)
                {
                    return;
                }
                if (value)
                {
                    OnHierarchyActivated();
                }
                else
                {
                    GoDead();
                }
            }
        }

        /// <summary>
        /// Enabled and on a GameObject that is active in the hierarchy.
        /// </summary>
        public bool isActiveAndEnabled
        {
            get { return m_Enabled && !m_Destroyed && !ReferenceEquals(m_GameObject, null) && m_GameObject.activeInHierarchy; }
        }

        internal override void OnHierarchyActivated()
        {
            base.OnHierarchyActivated();
            // Awake may have disabled or destroyed the behaviour.
            if (m_Enabled && !m_Live && !m_Destroyed && m_GameObject.activeInHierarchy)
            {
                m_Live = true;
                PlayerLoop.CallMessage(this, "OnEnable");
            }
        }

        internal override void OnHierarchyDeactivated()
        {
            GoDead();
            OnGameObjectDeactivated();
        }

        private void GoDead()
        {
            if (m_Live)
            {
                m_Live = false;
                PlayerLoop.CallMessage(this, "OnDisable");
            }
        }

        /// <summary>
        /// Hook for MonoBehaviour: coroutines stop when the GameObject is deactivated (not when the
        /// behaviour is only disabled).
        /// </summary>
        internal virtual void OnGameObjectDeactivated()
        {
        }
    }
}

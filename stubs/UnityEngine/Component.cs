// Stand-in for UnityEngine.Component: anything attached to a GameObject; forwards the component
// queries to its GameObject and carries the per-component lifecycle state the frame loop uses.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken;

        public GameObject gameObject
        {
            get { return m_GameObject; }
        }

        public Transform transform
        {
            get { return ReferenceEquals(m_GameObject, null) ? null : m_GameObject.transform; }
        }

        public string tag
        {
            get { return m_GameObject.tag; }
            set { m_GameObject.tag = value; }
        }

        /// <summary>
        /// The Renderer attached to the same GameObject, if any.
        /// </summary>
        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }

        public Component GetComponent(Type type)
        {
            return m_GameObject.GetComponent(type);
        }

        public T GetComponent<T>()
        {
            return m_GameObject.GetComponent<T>();
        }

        public Component[] GetComponents(Type type)
        {
            return m_GameObject.GetComponents(type);
        }

        public T[] GetComponents<T>()
        {
            return m_GameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return m_GameObject.GetComponentInChildren<T>(includeInactive);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            return m_GameObject.GetComponentInChildren(type, includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return m_GameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return m_GameObject.GetComponentInParent<T>();
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            m_GameObject.SendMessage(methodName, value, options);
        }

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            m_GameObject.BroadcastMessage(methodName, parameter, options);
        }

        /// <summary>
        /// The GameObject became active in the hierarchy (or the component was added to an active one):
        /// Awake the first time. Behaviours add OnEnable.
        /// </summary>
        internal virtual void OnHierarchyActivated()
        {
            if (!m_Awoken)
            {
                m_Awoken = true;
                PlayerLoop.CallMessage(this, "Awake");
            }
        }

        /// <summary>
        /// The GameObject stopped being active in the hierarchy. Behaviours add OnDisable.
        /// </summary>
        internal virtual void OnHierarchyDeactivated()
        {
        }

        /// <summary>
        /// Destroys this component now: OnDisable if it was live, OnDestroy if it had woken.
        /// </summary>
        internal virtual void DestroyComponent(bool _WasActive)
        {
            if (m_Destroyed)
            {
                return;
            }
            if (_WasActive)
            {
                OnHierarchyDeactivated();
            }
            if (m_Awoken)
            {
                PlayerLoop.CallMessage(this, "OnDestroy");
            }
            m_Destroyed = true;
        }

        internal override void DestroyNow()
        {
            if (this is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.", this);
                return;
            }
            if (ReferenceEquals(m_GameObject, null))
            {
                m_Destroyed = true;
                return;
            }
            DestroyComponent(m_GameObject.activeInHierarchy);
            m_GameObject.RemoveComponent(this);
        }
    }
}

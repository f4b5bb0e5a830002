// Stand-in for UnityEngine.GameObject: a named node holding components, with Unity's activation rules
// (Awake and OnEnable when it becomes active in the hierarchy, OnDisable when it stops being active).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        /// <summary>
        /// Every GameObject not yet destroyed, in creation order (the scene contents).
        /// </summary>
        private static readonly List<GameObject> s_Live = new List<GameObject>();

        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal SceneManagement.Scene m_Scene;
        private Transform m_Transform;
        private bool m_Destroying;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string _Name)
        {
            name = _Name;
            m_Scene = SceneManagement.SceneManager.SceneForNewObjects();
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            lock (s_Live)
            {
                s_Live.Add(this);
            }
        }

        internal static List<GameObject> AllLive()
        {
            lock (s_Live)
            {
                return new List<GameObject>(s_Live);
            }
        }

        /// <summary>
        /// Not Unity's: saves the hierarchy as a prefab, as the editor does. It leaves the scene and is
        /// an active asset that only Instantiate copies (build it inactive, so that no script wakes).
        /// </summary>
        public void MakePrefab()
        {
            lock (s_Live)
            {
                foreach (Transform t in m_Transform.GetComponentsInChildren<Transform>(true))
                {
                    s_Live.Remove(t.gameObject);
                }
            }
            m_ActiveSelf = true;
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public int layer { get; set; }

        public string tag { get; set; } = "Untagged";

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                {
                    if (!t.gameObject.m_ActiveSelf)
                    {
                        return false;
                    }
                }
                return !m_Destroyed;
            }
        }

        public SceneManagement.Scene scene
        {
            get { return m_Scene; }
        }

        /// <summary>
        /// Activates or deactivates the object; OnEnable/OnDisable run on the behaviours whose hierarchy
        /// state changes, and deactivation stops their coroutines.
        /// </summary>
        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
            {
                return;
            }
            bool before = activeInHierarchy;
            m_ActiveSelf = value;
            bool after = activeInHierarchy;
            if (!before && after)
            {
                ActivateHierarchy();
            }
            else if (before && !after)
            {
                DeactivateHierarchy();
            }
        }

        /// <summary>
        /// Runs Awake (once) and OnEnable on the components of the active part of this hierarchy.
        /// </summary>
        internal void ActivateHierarchy()
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (Component component in m_Components.ToArray())
            {
                // An Awake or OnEnable may deactivate the object again.
                if (!activeInHierarchy)
                {
                    return;
                }
                component.OnHierarchyActivated();
            }
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                if (child.gameObject.m_ActiveSelf && activeInHierarchy)
                {
                    child.gameObject.ActivateHierarchy();
                }
            }
        }

        /// <summary>
        /// Runs OnDisable on the enabled behaviours of this hierarchy, which was active until now.
        /// </summary>
        internal void DeactivateHierarchy()
        {
            foreach (Component component in m_Components.ToArray())
            {
                component.OnHierarchyDeactivated();
            }
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                if (child.gameObject.m_ActiveSelf)
                {
                    child.gameObject.DeactivateHierarchy();
                }
            }
        }

        // Components

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// Adds a component; on an active object its Awake and then OnEnable run before this returns.
        /// </summary>
        public Component AddComponent(Type componentType)
        {
            Component component = (Component)Activator.CreateInstance(componentType, true);
            InitSerializedFields(component);
            component.m_GameObject = this;
            m_Components.Add(component);
            if (activeInHierarchy)
            {
                component.OnHierarchyActivated();
            }
            return component;
        }

        /// <summary>
        /// As Unity's serializer does, a serialized list or array field starts empty, not null.
        /// </summary>
        private static void InitSerializedFields(Component _Component)
        {
            for (Type type = _Component.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (System.Reflection.FieldInfo field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    bool serialized = field.IsPublic || field.IsDefined(typeof(SerializeField), false);
                    if (!serialized || field.IsInitOnly || field.GetValue(_Component) != null)
                    {
                        continue;
                    }
                    if (field.FieldType.IsArray)
                    {
                        field.SetValue(_Component, Array.CreateInstance(field.FieldType.GetElementType(), 0));
                    }
                    else if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        field.SetValue(_Component, Activator.CreateInstance(field.FieldType));
                    }
                }
            }
        }

        internal void RemoveComponent(Component _Component)
        {
            m_Components.Remove(_Component);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component component in m_Components)
            {
                if (!component.m_Destroyed && type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> result = new List<Component>();
            foreach (Component component in m_Components)
            {
                if (!component.m_Destroyed && type.IsInstanceOfType(component))
                {
                    result.Add(component);
                }
            }
            return result.ToArray();
        }

        public T[] GetComponents<T>()
        {
            return Cast<T>(GetComponents(typeof(T)));
        }

        /// <summary>
        /// The first component of the type on this object or its descendants, depth first; inactive
        /// objects are skipped unless includeInactive.
        /// </summary>
        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return null;
            }
            Component own = GetComponent(type);
            if (own != null)
            {
                return own;
            }
            foreach (Transform child in m_Transform.m_Children)
            {
                Component found = child.gameObject.GetComponentInChildren(type, includeInactive);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            List<Component> result = new List<Component>();
            CollectInChildren(type, includeInactive, result);
            return result.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return Cast<T>(GetComponentsInChildren(typeof(T), includeInactive));
        }

        private void CollectInChildren(Type _Type, bool _IncludeInactive, List<Component> _Result)
        {
            if (!_IncludeInactive && !activeInHierarchy)
            {
                return;
            }
            _Result.AddRange(GetComponents(_Type));
            foreach (Transform child in m_Transform.m_Children)
            {
                child.gameObject.CollectInChildren(_Type, _IncludeInactive, _Result);
            }
        }

        /// <summary>
        /// The first component of the type on this object or its ancestors.
        /// </summary>
        public Component GetComponentInParent(Type type)
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                Component found = t.gameObject.GetComponent(type);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public T GetComponentInParent<T>()
        {
            return (T)(object)GetComponentInParent(typeof(T));
        }

        private static T[] Cast<T>(Component[] _Components)
        {
            T[] result = new T[_Components.Length];
            for (int i = 0; i < _Components.Length; ++i)
            {
                result[i] = (T)(object)_Components[i];
            }
            return result;
        }

        // Messages

        /// <summary>
        /// Calls the named method on every MonoBehaviour of this object (not on an inactive object).
        /// </summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            if (activeInHierarchy)
            {
                foreach (Component component in m_Components.ToArray())
                {
                    if (component is MonoBehaviour && !component.m_Destroyed)
                    {
                        received |= PlayerLoop.InvokeMessage(component, methodName, value, true);
                    }
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError(string.Format("SendMessage {0} has no receiver!", methodName), this);
            }
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        /// <summary>
        /// SendMessage to this object and every descendant.
        /// </summary>
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                child.gameObject.BroadcastMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
            }
        }

        // Lookup

        /// <summary>
        /// Finds an active GameObject by name, or by path "a/b" from a root object.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in AllLive())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (name.IndexOf('/') >= 0)
                {
                    string trimmed = name.TrimStart('/');
                    string first = trimmed.Split('/')[0];
                    if (go.m_Transform.m_Parent == null && go.name == first)
                    {
                        Transform found = trimmed.Length == first.Length ? go.m_Transform : go.m_Transform.Find(trimmed.Substring(first.Length + 1));
                        if (found != null && found.gameObject.activeInHierarchy)
                        {
                            return found.gameObject;
                        }
                    }
                }
                else if (go.name == name)
                {
                    return go;
                }
            }
            return null;
        }

        // Destruction

        /// <summary>
        /// OnDisable/OnDestroy on this object's components first (as in Unity, a child's OnDestroy
        /// then finds its parent's scripts destroyed), then the children; removes it from its parent
        /// and from the scene.
        /// </summary>
        internal override void DestroyNow()
        {
            // A destroy reached again from an OnDestroy of this object (e.g. unloading its scene) does nothing.
            if (m_Destroyed || m_Destroying)
            {
                return;
            }
            m_Destroying = true;
            bool wasActive = activeInHierarchy;
            foreach (Component component in m_Components.ToArray())
            {
                if (component != m_Transform)
                {
                    component.DestroyComponent(wasActive);
                }
            }
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                child.gameObject.DestroyNow();
            }
            m_Transform.DestroyComponent(wasActive);
            if (m_Transform.m_Parent != null)
            {
                m_Transform.m_Parent.m_Children.Remove(m_Transform);
            }
            m_Destroyed = true;
            lock (s_Live)
            {
                s_Live.Remove(this);
            }
        }
    }
}

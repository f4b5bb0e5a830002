// Stand-in for UnityEngine.Object: the base of every engine object, with Unity's "destroyed equals null"
// rule, Instantiate (clones a GameObject hierarchy the way Unity's serializer does), Destroy and the
// object searches.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int s_NextInstanceId;

        private string m_Name = string.Empty;
        private int m_InstanceId;
        internal bool m_Destroyed;
        internal bool m_DontDestroyOnLoad;

        public Object()
        {
            m_InstanceId = System.Threading.Interlocked.Increment(ref s_NextInstanceId);
        }

        /// <summary>
        /// The object's name; a component shares the name of its GameObject.
        /// </summary>
        public string name
        {
            get
            {
                Component component = this as Component;
                if (component != null && !ReferenceEquals(component.m_GameObject, null))
                {
                    return component.m_GameObject.name;
                }
                return m_Name;
            }
            set
            {
                Component component = this as Component;
                if (component != null && !ReferenceEquals(component.m_GameObject, null))
                {
                    component.m_GameObject.name = value;
                    return;
                }
                m_Name = value;
            }
        }

        public int GetInstanceID()
        {
            return m_InstanceId;
        }

        public override string ToString()
        {
            return string.Format("{0} ({1})", name, GetType().FullName);
        }

        public override bool Equals(object _Other)
        {
            Object other = _Other as Object;
            if (other == null && _Other != null && !(_Other is Object))
            {
                return false;
            }
            return CompareBaseObjects(this, other);
        }

        public override int GetHashCode()
        {
            return m_InstanceId;
        }

        /// <summary>
        /// A destroyed object compares equal to null, as in Unity.
        /// </summary>
        private static bool CompareBaseObjects(Object _Lhs, Object _Rhs)
        {
            bool lhsNull = ReferenceEquals(_Lhs, null);
            bool rhsNull = ReferenceEquals(_Rhs, null);
            if (lhsNull && rhsNull)
            {
                return true;
            }
            if (rhsNull)
            {
                return _Lhs.m_Destroyed;
            }
            if (lhsNull)
            {
                return _Rhs.m_Destroyed;
            }
            return ReferenceEquals(_Lhs, _Rhs);
        }

        public static bool operator ==(Object _Lhs, Object _Rhs)
        {
            return CompareBaseObjects(_Lhs, _Rhs);
        }

        public static bool operator !=(Object _Lhs, Object _Rhs)
        {
            return !CompareBaseObjects(_Lhs, _Rhs);
        }

        public static implicit operator bool(Object _Exists)
        {
            return !CompareBaseObjects(_Exists, null);
        }

        // Destruction

        /// <summary>
        /// Destroys the object at the end of the current frame (after _Delay seconds of game time if given).
        /// </summary>
        public static void Destroy(Object _Obj, float _Delay = 0f)
        {
            if (_Obj == null)
            {
                return;
            }
            PlayerLoop.ScheduleDestroy(_Obj, Time.time + _Delay);
        }

        /// <summary>
        /// Destroys the object now: OnDisable and OnDestroy run before this returns.
        /// </summary>
        public static void DestroyImmediate(Object _Obj, bool _AllowDestroyingAssets = false)
        {
            if (_Obj == null)
            {
                return;
            }
            // _AllowDestroyingAssets is ignored, so anything is destroyed. Unity refuses with an
            // error to destroy an asset unless that argument is true.
            _Obj.DestroyNow();
        }

        /// <summary>
        /// Tears the object down; GameObject and Component override this to run the Unity messages.
        /// </summary>
        internal virtual void DestroyNow()
        {
            m_Destroyed = true;
        }

        /// <summary>
        /// Keeps the root GameObject of the object alive when a scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object _Target)
        {
            if (_Target == null)
            {
                return;
            }
            GameObject go = _Target as GameObject;
            Component component = _Target as Component;
            if (component != null)
            {
                go = component.gameObject;
            }
            if (go != null)
            {
                // A target under a parent marks its root here. Unity only warns when the
                // GameObject is not a root and does not apply the flag.
                go.transform.root.gameObject.m_DontDestroyOnLoad = true;
            }
            else
            {
                _Target.m_DontDestroyOnLoad = true;
            }
        }

        // Searches

        public static Object FindObjectOfType(Type _Type)
        {
            Object[] found = FindObjectsOfType(_Type);
            return found.Length > 0 ? found[0] : null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        /// <summary>
        /// Every live GameObject or component of the type on an active GameObject.
        /// </summary>
        public static Object[] FindObjectsOfType(Type _Type)
        {
            List<Object> result = new List<Object>();
            foreach (GameObject go in GameObject.AllLive())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (_Type.IsInstanceOfType(go))
                {
                    result.Add(go);
                }
                foreach (Component component in go.m_Components)
                {
                    if (!component.m_Destroyed && _Type.IsInstanceOfType(component))
                    {
                        result.Add(component);
                    }
                }
            }
            return result.ToArray();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            Object[] found = FindObjectsOfType(typeof(T));
            T[] result = new T[found.Length];
            Array.Copy(found, result, found.Length);
            return result;
        }

        // Instantiate

        public static Object Instantiate(Object _Original)
        {
            return CloneObject(_Original, null);
        }

        public static T Instantiate<T>(T _Original) where T : Object
        {
            return (T)CloneObject(_Original, null);
        }

        public static Object Instantiate(Object _Original, Vector3 _Position, Quaternion _Rotation)
        {
            Object clone = CloneObject(_Original, null);
            Transform t = clone is GameObject ? ((GameObject)clone).transform : clone is Component ? ((Component)clone).transform : null;
            if (t != null)
            {
                // Position and rotation are set after CloneObject has already run Awake and
                // OnEnable, so those messages see the original's placement. Unity places the clone
                // before Awake runs.
                t.position = _Position;
                t.rotation = _Rotation;
            }
            return clone;
        }

        public static Object Instantiate(Object _Original, Transform _Parent)
        {
            return CloneObject(_Original, _Parent);
        }

        /// <summary>
        /// Clones an asset (field by field) or a GameObject hierarchy (as Unity's serializer would: new
        /// instances keep their constructor values, then get the serialized fields of the original, with
        /// references into the cloned hierarchy redirected to the clones). A component clones its whole
        /// GameObject and returns the matching component.
        /// </summary>
        private static Object CloneObject(Object _Original, Transform _Parent)
        {
            if (_Original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceGo = _Original as GameObject;
            Component sourceComponent = _Original as Component;
            if (sourceComponent != null)
            {
                sourceGo = sourceComponent.gameObject;
            }
            if (sourceGo == null)
            {
                Object copy = (Object)s_MemberwiseClone.Invoke(_Original, null);
                copy.m_InstanceId = System.Threading.Interlocked.Increment(ref s_NextInstanceId);
                copy.m_Destroyed = false;
                copy.m_DontDestroyOnLoad = false;
                copy.m_Name = _Original.m_Name + "(Clone)";
                return copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CloneHierarchy(sourceGo, map, pairs);
            root.m_Name = sourceGo.m_Name + "(Clone)";
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                CopyFields(pair.Key, pair.Value, map);
            }
            if (_Parent != null)
            {
                root.transform.SetParentInternal(_Parent);
            }
            else
            {
                Transform source = sourceGo.transform;
                root.transform.localPosition = source.position;
                root.transform.localRotation = source.rotation;
            }
            // The clone joins the scene now: Awake and OnEnable run as in Unity's Instantiate.
            root.ActivateHierarchy();
            return sourceComponent != null ? map[sourceComponent] : root;
        }

        private static GameObject CloneHierarchy(GameObject _Source, Dictionary<Object, Object> _Map, List<KeyValuePair<Component, Component>> _Pairs)
        {
            GameObject clone = new GameObject(_Source.m_Name);
            clone.m_ActiveSelf = _Source.m_ActiveSelf;
            clone.layer = _Source.layer;
            clone.tag = _Source.tag;
            _Map[_Source] = clone;
            Transform st = _Source.transform;
            Transform ct = clone.transform;
            ct.m_LocalPosition = st.m_LocalPosition;
            ct.m_LocalRotation = st.m_LocalRotation;
            ct.m_LocalScale = st.m_LocalScale;
            _Map[st] = ct;
            foreach (Component component in _Source.m_Components)
            {
                if (component is Transform || component.m_Destroyed)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.m_GameObject = clone;
                clone.m_Components.Add(copy);
                _Map[component] = copy;
                _Pairs.Add(new KeyValuePair<Component, Component>(component, copy));
            }
            foreach (Transform child in st.m_Children)
            {
                GameObject childClone = CloneHierarchy(child.gameObject, _Map, _Pairs);
                childClone.transform.m_Parent = ct;
                ct.m_Children.Add(childClone.transform);
            }
            return clone;
        }

        private static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        private static void CopyFields(Component _Source, Component _Target, Dictionary<Object, Object> _Map)
        {
            Assembly engine = typeof(Object).Assembly;
            for (Type type = _Source.GetType(); type != typeof(Behaviour) && type != typeof(Component) && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                bool engineType = type.Assembly == engine;
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsNotSerialized)
                    {
                        continue;
                    }
                    // Engine components keep all their state; game scripts keep what Unity serializes.
                    if (!engineType && !(field.IsPublic || field.IsDefined(typeof(SerializeField), true)))
                    {
                        continue;
                    }
                    if (!engineType && !IsSerializable(field.FieldType))
                    {
                        continue;
                    }
                    field.SetValue(_Target, Remap(field.GetValue(_Source), _Map));
                }
            }
        }

        private static bool IsSerializable(Type _Type)
        {
            if (_Type.IsPrimitive || _Type.IsEnum || _Type == typeof(string) || typeof(Object).IsAssignableFrom(_Type))
            {
                return true;
            }
            if (_Type.IsArray)
            {
                // Jagged arrays, multidimensional arrays and lists of lists or arrays pass this
                // check here, though Unity's serializer does not serialize them.
                return IsSerializable(_Type.GetElementType());
            }
            if (_Type.IsGenericType && _Type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializable(_Type.GetGenericArguments()[0]);
            }
            if (typeof(Delegate).IsAssignableFrom(_Type) || _Type.IsGenericType || _Type.IsAbstract)
            {
                return false;
            }
            // Any struct passes here. Unity serializes a custom struct only when it is marked
            // Serializable, apart from its own built-in math types.
            return _Type.IsValueType || _Type.IsSerializable;
        }

        private static object Remap(object _Value, Dictionary<Object, Object> _Map)
        {
            Object obj = _Value as Object;
            if (!ReferenceEquals(obj, null))
            {
                Object mapped;
                return _Map.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            Array array = _Value as Array;
            if (array != null)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; ++i)
                {
                    copy.SetValue(Remap(copy.GetValue(i), _Map), i);
                }
                return copy;
            }
            IList list = _Value as IList;
            if (list != null && _Value.GetType().IsGenericType && _Value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(_Value.GetType());
                foreach (object item in list)
                {
                    copy.Add(Remap(item, _Map));
                }
                return copy;
            }
            if (_Value != null && !_Value.GetType().IsValueType && !(_Value is string) && _Value.GetType().IsSerializable && !(_Value is Delegate))
            {
                // A nested serializable object gets only a shallow copy, so its own lists, arrays
                // and references into the cloned hierarchy stay shared with the original. Unity
                // copies it deeply through the serializer and also gives a null field of such a
                // class a new instance, where this keeps null.
                return s_MemberwiseClone.Invoke(_Value, null);
            }
            return _Value;
        }

        /// <summary>
        /// Compares keys by reference, since Unity objects override Equals.
        /// </summary>
        private sealed class ReferenceComparer : IEqualityComparer<Object>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();

            public bool Equals(Object _X, Object _Y)
            {
                return ReferenceEquals(_X, _Y);
            }

            public int GetHashCode(Object _Obj)
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(_Obj);
            }
        }
    }
}

// Stand-in for UnityEngine.Transform: the parent/child hierarchy and the local and world position,
// rotation and scale of a GameObject (world values are composed through the parents).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition = new Vector3(0f, 0f, 0f);
        internal Quaternion m_LocalRotation = new Quaternion(0f, 0f, 0f, 1f);
        internal Vector3 m_LocalScale = new Vector3(1f, 1f, 1f);

        internal Transform()
        {
        }

        /// <summary>
        /// Set to true whenever the position, rotation, scale or parent changes; the game clears it.
        /// </summary>
        public bool hasChanged { get; set; }

        // Hierarchy

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.m_Parent != null)
                {
                    t = t.m_Parent;
                }
                return t;
            }
        }

        public int childCount
        {
            get { return m_Children.Count; }
        }

        public Transform GetChild(int index)
        {
            return m_Children[index];
        }

        /// <summary>
        /// Moves the transform under p (null: to the root). With worldPositionStays the world position,
        /// rotation and scale are kept; otherwise the local values are kept.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_Parent))
            {
                return;
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            SetParentInternal(p);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = m_Parent != null ? m_Parent.lossyScale : new Vector3(1f, 1f, 1f);
                m_LocalScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
            hasChanged = true;
        }

        /// <summary>
        /// Relinks the transform and runs OnEnable/OnDisable when its active-in-hierarchy state changes.
        /// </summary>
        internal void SetParentInternal(Transform _Parent)
        {
            bool before = gameObject.activeInHierarchy;
            if (m_Parent != null)
            {
                m_Parent.m_Children.Remove(this);
            }
            m_Parent = _Parent;
            if (_Parent != null)
            {
                _Parent.m_Children.Add(this);
            }
            bool after = gameObject.activeInHierarchy;
            if (!before && after)
            {
                gameObject.ActivateHierarchy();
            }
            else if (before && !after)
            {
                gameObject.DeactivateHierarchy();
            }
        }

        /// <summary>
        /// Finds a descendant by name or by path "a/b/c" (each step a direct child).
        /// </summary>
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.m_Children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public Transform FindChild(string n)
        {
            return Find(n);
        }

        public IEnumerator GetEnumerator()
        {
            return new List<Transform>(m_Children).GetEnumerator();
        }

        // Local values

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; hasChanged = true; }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = value; hasChanged = true; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; hasChanged = true; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_LocalRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        // World values

        public Vector3 position
        {
            get { return m_Parent != null ? m_Parent.TransformPoint(m_LocalPosition) : m_LocalPosition; }
            set { localPosition = m_Parent != null ? m_Parent.InverseTransformPoint(value) : value; }
        }

        public Quaternion rotation
        {
            get { return m_Parent != null ? m_Parent.rotation * m_LocalRotation : m_LocalRotation; }
            set { localRotation = m_Parent != null ? Quaternion.Inverse(m_Parent.rotation) * value : value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        /// <summary>
        /// The world scale, as the product of the local scales (exact while no parent is rotated
        /// against a non-uniform scale).
        /// </summary>
        public Vector3 lossyScale
        {
            get
            {
                Vector3 s = m_LocalScale;
                for (Transform t = m_Parent; t != null; t = t.m_Parent)
                {
                    s = new Vector3(s.x * t.m_LocalScale.x, s.y * t.m_LocalScale.y, s.z * t.m_LocalScale.z);
                }
                return s;
            }
        }

        public Vector3 forward
        {
            get { return rotation * new Vector3(0f, 0f, 1f); }
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
                return m_Parent != null ? m_Parent.localToWorldMatrix * local : local;
            }
        }

        // Conversions

        /// <summary>
        /// Local point to world: scale, rotate, translate, then the same through each parent.
        /// </summary>
        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 p = LocalToParent(position);
            return m_Parent != null ? m_Parent.TransformPoint(p) : p;
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 p = m_Parent != null ? m_Parent.InverseTransformPoint(position) : position;
            Vector3 unrotated = Quaternion.Inverse(m_LocalRotation) * new Vector3(p.x - m_LocalPosition.x, p.y - m_LocalPosition.y, p.z - m_LocalPosition.z);
            return new Vector3(Divide(unrotated.x, m_LocalScale.x), Divide(unrotated.y, m_LocalScale.y), Divide(unrotated.z, m_LocalScale.z));
        }

        private Vector3 LocalToParent(Vector3 _Point)
        {
            Vector3 scaled = new Vector3(_Point.x * m_LocalScale.x, _Point.y * m_LocalScale.y, _Point.z * m_LocalScale.z);
            Vector3 rotated = m_LocalRotation * scaled;
            return new Vector3(rotated.x + m_LocalPosition.x, rotated.y + m_LocalPosition.y, rotated.z + m_LocalPosition.z);
        }

        // Motion

        /// <summary>
        /// Rotates by Euler angles in local space.
        /// </summary>
        public void Rotate(Vector3 eulerAngles)
        {
            localRotation = m_LocalRotation * Quaternion.Euler(eulerAngles);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            Rotate(new Vector3(xAngle, yAngle, zAngle));
        }

        /// <summary>
        /// Rotates the transform about axis through point by angle degrees (position and rotation).
        /// </summary>
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            Vector3 offset = position - point;
            position = point + q * offset;
            rotation = q * rotation;
        }

        private static float Divide(float _A, float _B)
        {
            return _B == 0f ? 0f : _A / _B;
        }
    }
}

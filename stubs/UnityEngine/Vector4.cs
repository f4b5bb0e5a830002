// Stand-in for UnityEngine.Vector4: a 4D vector (shader parameters, homogeneous points).
using System;

namespace UnityEngine
{
    /// <summary>A 4D vector.</summary>
    public struct Vector4 : IEquatable<Vector4>
    {
        /// <summary>
        /// Arithmetic and equality work component by component. The implicit conversions fill
        /// missing components with zero and drop the extra ones.
        /// </summary>
        public float x;
        public float y;
        public float z;
        public float w;

        public Vector4(float _X, float _Y, float _Z, float _W)
        {
            x = _X;
            y = _Y;
            z = _Z;
            w = _W;
        }

        public static Vector4 zero { get { return new Vector4(0f, 0f, 0f, 0f); } }

        public float this[int _Index]
        {
            get { return _Index == 0 ? x : _Index == 1 ? y : _Index == 2 ? z : _Index == 3 ? w : throw new IndexOutOfRangeException("Invalid Vector4 index!"); }
            set
            {
                switch (_Index)
                {
                    case 0: x = value; break;
                    case 1: y = value; break;
                    case 2: z = value; break;
                    case 3: w = value; break;
                    default: throw new IndexOutOfRangeException("Invalid Vector4 index!");
                }
            }
        }

        public static Vector4 operator +(Vector4 _A, Vector4 _B) { return new Vector4(_A.x + _B.x, _A.y + _B.y, _A.z + _B.z, _A.w + _B.w); }
        public static Vector4 operator -(Vector4 _A, Vector4 _B) { return new Vector4(_A.x - _B.x, _A.y - _B.y, _A.z - _B.z, _A.w - _B.w); }
        public static Vector4 operator *(Vector4 _A, float _D) { return new Vector4(_A.x * _D, _A.y * _D, _A.z * _D, _A.w * _D); }
        public static Vector4 operator /(Vector4 _A, float _D) { return new Vector4(_A.x / _D, _A.y / _D, _A.z / _D, _A.w / _D); }
        public static bool operator ==(Vector4 _A, Vector4 _B) { Vector4 d = _A - _B; return d.x * d.x + d.y * d.y + d.z * d.z + d.w * d.w < 9.99999944E-11f; }
        public static bool operator !=(Vector4 _A, Vector4 _B) { return !(_A == _B); }

        public static implicit operator Vector4(Vector3 _V) { return new Vector4(_V.x, _V.y, _V.z, 0f); }
        public static implicit operator Vector3(Vector4 _V) { return new Vector3(_V.x, _V.y, _V.z); }
        public static implicit operator Vector4(Vector2 _V) { return new Vector4(_V.x, _V.y, 0f, 0f); }
        public static implicit operator Vector2(Vector4 _V) { return new Vector2(_V.x, _V.y); }

        public bool Equals(Vector4 _Other) { return x.Equals(_Other.x) && y.Equals(_Other.y) && z.Equals(_Other.z) && w.Equals(_Other.w); }
        public override bool Equals(object _Other) { return _Other is Vector4 && Equals((Vector4)_Other); }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }
        public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w); }
    }
}

// Stand-in for UnityEngine.Mathf: Unity's float math helpers.
using System;

namespace UnityEngine
{
    /// <summary>Float math helpers with Unity's rules (clamped Lerp, banker's rounding, tolerant Approximately).</summary>
    public struct Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Infinity = float.PositiveInfinity;
        public const float NegativeInfinity = float.NegativeInfinity;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;
        public static readonly float Epsilon = float.Epsilon;

        public static float Sin(float _F) { return (float)Math.Sin(_F); }
        public static float Cos(float _F) { return (float)Math.Cos(_F); }
        public static float Acos(float _F) { return (float)Math.Acos(_F); }
        public static float Asin(float _F) { return (float)Math.Asin(_F); }
        public static float Pow(float _F, float _P) { return (float)Math.Pow(_F, _P); }

        public static float Abs(float _F) { return Math.Abs(_F); }
        public static int Abs(int _Value) { return Math.Abs(_Value); }
        public static float Min(float _A, float _B) { return _A < _B ? _A : _B; }
        public static int Min(int _A, int _B) { return _A < _B ? _A : _B; }
        public static float Max(float _A, float _B) { return _A > _B ? _A : _B; }
        public static int Max(int _A, int _B) { return _A > _B ? _A : _B; }
        public static int Max(params int[] _Values) { int result = _Values.Length > 0 ? _Values[0] : 0; foreach (int value in _Values) { result = Max(result, value); } return result; }
        public static float Min(params float[] _Values) { float result = _Values.Length > 0 ? _Values[0] : 0f; foreach (float value in _Values) { result = Min(result, value); } return result; }

        /// <summary>1 for zero and positive values, -1 for negative ones.</summary>
        public static float Sign(float _F) { return _F >= 0f ? 1f : -1f; }

        public static float Floor(float _F) { return (float)Math.Floor(_F); }
        public static float Ceil(float _F) { return (float)Math.Ceiling(_F); }
        public static float Round(float _F) { return (float)Math.Round(_F); }
        public static int FloorToInt(float _F) { return (int)Math.Floor(_F); }
        public static int CeilToInt(float _F) { return (int)Math.Ceiling(_F); }
        public static int RoundToInt(float _F) { return (int)Math.Round(_F); }

        public static float Clamp(float _Value, float _Min, float _Max)
        {
            if (_Value < _Min)
            {
                return _Min;
            }
            return _Value > _Max ? _Max : _Value;
        }

        public static int Clamp(int _Value, int _Min, int _Max)
        {
            if (_Value < _Min)
            {
                return _Min;
            }
            return _Value > _Max ? _Max : _Value;
        }

        public static float Clamp01(float _Value)
        {
            return Clamp(_Value, 0f, 1f);
        }

        /// <summary>Interpolates between _A and _B; _T is clamped to [0, 1].</summary>
        public static float Lerp(float _A, float _B, float _T)
        {
            return _A + (_B - _A) * Clamp01(_T);
        }

        /// <summary>Hermite interpolation between _From and _To; _T is clamped to [0, 1].</summary>
        public static float SmoothStep(float _From, float _To, float _T)
        {
            _T = Clamp01(_T);
            _T = -2f * _T * _T * _T + 3f * _T * _T;
            return _To * _T + _From * (1f - _T);
        }

        /// <summary>Loops _T so it is never larger than _Length and never smaller than 0.</summary>
        public static float Repeat(float _T, float _Length)
        {
            return Clamp(_T - Floor(_T / _Length) * _Length, 0f, _Length);
        }

        /// <summary>True when the two values are within a tiny tolerance of each other.</summary>
        public static bool Approximately(float _A, float _B)
        {
            return Abs(_B - _A) < Max(1E-06f * Max(Abs(_A), Abs(_B)), Epsilon * 8f);
        }
    }
}

// Stand-in for UnityEngine.Color32: an RGBA colour with byte channels.
namespace UnityEngine
{
    /// <summary>An RGBA colour with byte channels; converts implicitly to and from Color.</summary>
    public struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte _R, byte _G, byte _B, byte _A)
        {
            r = _R;
            g = _G;
            b = _B;
            a = _A;
        }

        public static implicit operator Color32(Color _C)
        {
            return new Color32(ToByte(_C.r), ToByte(_C.g), ToByte(_C.b), ToByte(_C.a));
        }

        public static implicit operator Color(Color32 _C)
        {
            return new Color(_C.r / 255f, _C.g / 255f, _C.b / 255f, _C.a / 255f);
        }

        private static byte ToByte(float _Channel)
        {
            return (byte)System.Math.Round(Mathf.Clamp01(_Channel) * 255f);
        }

        public override string ToString() { return string.Format("RGBA({0}, {1}, {2}, {3})", r, g, b, a); }
    }
}

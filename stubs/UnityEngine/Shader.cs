// Stand-in for UnityEngine.Shader: shaders are known by name only; global shader values and keywords are kept.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A shader known by its name; Find answers the same Shader for the same name.</summary>
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> m_ByName = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, object> m_GlobalValues = new Dictionary<string, object>();
        private static readonly HashSet<string> m_GlobalKeywords = new HashSet<string>();

        private Shader()
        {
        }

        /// <summary>The shader with that name (one instance per name).</summary>
        public static Shader Find(string _Name)
        {
            if (_Name == null)
            {
                return null;
            }
            Shader shader;
            if (!m_ByName.TryGetValue(_Name, out shader))
            {
                shader = new Shader { name = _Name };
                m_ByName[_Name] = shader;
            }
            return shader;
        }

        public static void SetGlobalFloat(string _Name, float _Value) { m_GlobalValues[_Name] = _Value; }
        public static void SetGlobalVector(string _Name, Vector4 _Value) { m_GlobalValues[_Name] = _Value; }
        public static void SetGlobalColor(string _Name, Color _Value) { m_GlobalValues[_Name] = _Value; }
        public static void SetGlobalTexture(string _Name, Texture _Value) { m_GlobalValues[_Name] = _Value; }

        public static void EnableKeyword(string _Keyword) { m_GlobalKeywords.Add(_Keyword); }
        public static void DisableKeyword(string _Keyword) { m_GlobalKeywords.Remove(_Keyword); }
    }
}

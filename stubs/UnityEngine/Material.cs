// Stand-in for UnityEngine.Material: a shader plus the property values the code sets (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A shader and its property values, kept in a dictionary by property name.</summary>
    public class Material : Object
    {
        /// <summary>The render queue of shaders that declare none ("Geometry").</summary>
        private const int DefaultQueue = 2000;

        private Shader m_Shader;
        private Dictionary<string, object> m_Properties = new Dictionary<string, object>();
        private int m_RenderQueue = -1;

        public Material(Shader _Shader)
        {
            m_Shader = _Shader;
            name = _Shader != null ? _Shader.name : string.Empty;
        }

        /// <summary>A copy of another material: same shader, queue and property values.</summary>
        public Material(Material _Source)
        {
            m_Shader = _Source.m_Shader;
            m_RenderQueue = _Source.m_RenderQueue;
            m_Properties = new Dictionary<string, object>(_Source.m_Properties);
            name = _Source.name;
        }

        public Shader shader
        {
            get { return m_Shader; }
            set { m_Shader = value; }
        }

        /// <summary>The queue set on the material, else the shader's ("Geometry", 2000).</summary>
        public int renderQueue
        {
            get { return m_RenderQueue >= 0 ? m_RenderQueue : DefaultQueue; }
            set { m_RenderQueue = value; }
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public void SetFloat(string _Name, float _Value) { m_Properties[_Name] = _Value; }
        public void SetInt(string _Name, int _Value) { m_Properties[_Name] = (float)_Value; }
        public void SetColor(string _Name, Color _Value) { m_Properties[_Name] = _Value; }
        public void SetVector(string _Name, Vector4 _Value) { m_Properties[_Name] = _Value; }
        public void SetTexture(string _Name, Texture _Value) { m_Properties[_Name] = _Value; }

        public float GetFloat(string _Name) { return Get(_Name, 0f); }
        public Color GetColor(string _Name) { return Get(_Name, new Color(0f, 0f, 0f, 0f)); }
        public Texture GetTexture(string _Name) { return Get<Texture>(_Name, null); }

        /// <summary>
        /// A tag of the shader's SubShader. The stand-in's shaders carry no source, so no tag is
        /// declared and the default value is the answer.
        /// </summary>
        public string GetTag(string _Tag, bool _SearchFallbacks, string _DefaultValue = "")
        {
            return _DefaultValue;
        }

        private T Get<T>(string _Name, T _Default)
        {
            object value;
            return m_Properties.TryGetValue(_Name, out value) && value is T ? (T)value : _Default;
        }
    }
}

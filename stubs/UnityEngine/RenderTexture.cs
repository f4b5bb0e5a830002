// Stand-in for UnityEngine.RenderTexture: a render target; cameras "render" into it, so it keeps no pixels.
namespace UnityEngine
{
    /// <summary>A render target of a given size, depth and format.</summary>
    public class RenderTexture : Texture
    {
        /// <summary>The target ReadPixels reads from (null: the screen).</summary>
        public static RenderTexture active { get; set; }

        private bool m_Created;

        public RenderTexture(int _Width, int _Height, int _Depth, RenderTextureFormat _Format)
        {
            m_Width = _Width;
            m_Height = _Height;
            depth = _Depth;
            format = _Format;
        }

        public RenderTexture(int _Width, int _Height, int _Depth) : this(_Width, _Height, _Depth, RenderTextureFormat.ARGB32)
        {
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public bool useMipMap { get; set; }
        public int antiAliasing { get; set; } = 1;

        /// <summary>The global shader texture name this target is bound to, if any.</summary>
        public string globalShaderProperty { get; private set; }

        public bool IsCreated()
        {
            return m_Created;
        }

        public bool Create()
        {
            m_Created = true;
            return true;
        }

        public void Release()
        {
            m_Created = false;
        }

        /// <summary>Binds this target as a global shader texture.</summary>
        public void SetGlobalShaderProperty(string _PropertyName)
        {
            globalShaderProperty = _PropertyName;
            Shader.SetGlobalTexture(_PropertyName, this);
        }
    }
}

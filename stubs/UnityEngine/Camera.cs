// Stand-in for UnityEngine.Camera: projection settings and Unity's screen/world mapping (nothing is rendered).
namespace UnityEngine
{
    /// <summary>
    /// A camera: its view is the transform's (looking along +z), its projection orthographic or
    /// perspective; screen points are pixels of the target (Screen or targetTexture), origin bottom-left.
    /// </summary>
    public class Camera : Behaviour
    {
        private float m_Aspect = -1f;
        private Shader m_ReplacementShader;
        private string m_ReplacementTag;

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        /// <summary>The viewport rect, normalized to the target size.</summary>
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }

        /// <summary>The viewport in pixels of the target.</summary>
        public Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width;
                float h = targetTexture != null ? targetTexture.height : Screen.height;
                return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
            }
        }

        /// <summary>Width over height; follows the pixel rect until set.</summary>
        public float aspect
        {
            get { return m_Aspect > 0f ? m_Aspect : pixelRect.width / pixelRect.height; }
            set { m_Aspect = value; }
        }

        /// <summary>World to camera space (camera space looks along -z, as in OpenGL).</summary>
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                Matrix4x4 view = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
                return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * view;
            }
        }

        public Matrix4x4 cameraToWorldMatrix { get { return worldToCameraMatrix.inverse; } }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (orthographic)
                {
                    float h = orthographicSize;
                    return Matrix4x4.Ortho(-h * aspect, h * aspect, -h, h, nearClipPlane, farClipPlane);
                }
                return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
            }
        }

        /// <summary>A screen point (pixels, z = distance in front of the camera) to world space.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 _Position)
        {
            Rect pixels = pixelRect;
            return ViewportToWorldPoint(new Vector3((_Position.x - pixels.x) / pixels.width, (_Position.y - pixels.y) / pixels.height, _Position.z));
        }

        /// <summary>A viewport point ((0,0) bottom-left to (1,1) top-right, z = distance) to world space.</summary>
        public Vector3 ViewportToWorldPoint(Vector3 _Position)
        {
            float nx = _Position.x * 2f - 1f;
            float ny = _Position.y * 2f - 1f;
            float halfHeight = orthographic ? orthographicSize : _Position.z * Mathf.Sin(fieldOfView * 0.5f * Mathf.Deg2Rad) / Mathf.Cos(fieldOfView * 0.5f * Mathf.Deg2Rad);
            Vector3 local = new Vector3(nx * halfHeight * aspect, ny * halfHeight, -_Position.z);
            return cameraToWorldMatrix.MultiplyPoint(local);
        }

        /// <summary>A world point to screen pixels; z is its distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 _Position)
        {
            Vector3 view = worldToCameraMatrix.MultiplyPoint(_Position);
            Vector4 clip = projectionMatrix * new Vector4(view.x, view.y, view.z, 1f);
            float w = clip.w == 0f ? 1f : clip.w;
            Rect pixels = pixelRect;
            return new Vector3(pixels.x + (clip.x / w + 1f) * 0.5f * pixels.width, pixels.y + (clip.y / w + 1f) * 0.5f * pixels.height, -view.z);
        }

        /// <summary>Renders the camera; the stand-in draws nothing.</summary>
        public void Render()
        {
        }

        /// <summary>The shader the camera renders with, and the tag that picks the subshaders.</summary>
        public void SetReplacementShader(Shader _Shader, string _ReplacementTag)
        {
            m_ReplacementShader = _Shader;
            m_ReplacementTag = _ReplacementTag;
        }
    }
}

/*
 * Caches the static parts of the scene in a texture so they are not redrawn every frame. Objects
 * report motion through HasChanged, which sets bits in a mask that OnPreRender reads and clears
 * each frame. While the mask is zero, a quad showing the cached texture is shown and the prerender
 * layers are removed from the main camera. Any set bit brings those layers back and hides the
 * quad. The cache is redrawn once, on the frame where the scene becomes static again.
 */
using UnityEngine;

public class PrerenderSystem : MonoBehaviour
{
	public enum SceneObjectType
	{
		None = 0,
		Camera = 1 << 0,
		MainObject = 1 << 1,
		ShadowCaster = 1 << 2,
	}

	public static PrerenderSystem instance { get; private set; }

	[SerializeField] private Shader m_Shader;
	[SerializeField] private Camera m_MainCamera;
	[SerializeField] private Camera m_PrerenderCamera;

    private GameObject m_PrerenderPlane;
	private int m_PrerenderLayer;
	private int m_PrerenderFrames;
	private int m_TotalFrames;
	/// <summary>
	/// Bit mask of SceneObjectType values covering one frame only, so movers must call HasChanged
	/// on every frame they change.
	/// </summary>
	private int m_HasChanged;

	private bool m_LastWasChanged;

	void Awake()
	{
	    instance = this;
	}	

	public int PrerenderFrames { get { return m_PrerenderFrames; } }
	public int TotalFrames { get { return m_TotalFrames; } }
	public bool WasChanged { get { return m_HasChanged != 0; } }
	public bool IsInited { get { return m_PrerenderPlane != null; } }

	public void Init()
	{
		if (IsInited)
		{
			return;
		}
		m_PrerenderCamera.targetTexture = new RenderTexture (Screen.width, Screen.height, 24);
		m_PrerenderCamera.targetTexture.filterMode = FilterMode.Bilinear;
		m_PrerenderCamera.targetTexture.antiAliasing = QualitySettings.antiAliasing;

		m_PrerenderPlane = new GameObject ("PrerenderPlane");
        m_PrerenderPlane.layer = LayerMask.NameToLayer("Ball");
        var prerenderMeshFiter = m_PrerenderPlane.AddComponent<MeshFilter> ();
		var prerenderMeshRenderer = m_PrerenderPlane.AddComponent<MeshRenderer> ();
		prerenderMeshRenderer.material = new Material (m_Shader);
		// Queue 900 comes before Unity's Background queue (1000), so the cached image is drawn
		// before other geometry.
		prerenderMeshRenderer.material.renderQueue = 900;
        prerenderMeshRenderer.material.mainTexture = m_PrerenderCamera.targetTexture;
		var mesh = new Mesh ();
		mesh.vertices = new Vector3[] {
			new Vector3 (-1, 1, 0),
			new Vector3 (-1, -1, 0),
			new Vector3 (1, -1, 0),
			new Vector3 (1, 1, 0)
		};
		mesh.uv = new Vector2[] {
			new Vector2 (0, 1),
			new Vector2 (0, 0),
			new Vector2 (1, 0),
			new Vector2 (1, 1)
		};
		mesh.triangles = new int[] {
			0, 1, 2,
			0, 2, 3
		};
		prerenderMeshFiter.mesh = mesh;

		// With shadows off, only the Prerender layer is cached; otherwise it caches everything the
		// main camera sees except the quad's own Ball layer.
		m_PrerenderLayer = (ShadowSystem.instance.IsDisabled) ? 1 << LayerMask.NameToLayer ("Prerender") : m_MainCamera.cullingMask & ~(1 << m_PrerenderPlane.layer);
		m_PrerenderCamera.cullingMask = m_PrerenderLayer;
		// Treat the state before Init as changed, so the first static frame renders the texture.
		m_LastWasChanged = true;
	}

	public void HasChanged(SceneObjectType _Type)
	{
		m_HasChanged |= (int)_Type;
	}

	private void OnDestroy()
	{
		if (m_PrerenderPlane != null)
		{
			GameObject.DestroyImmediate(m_PrerenderPlane);
		}
	}

	private void OnPreRender()
	{
		if (!IsInited)
		{
			return;
		}
		if (ShadowSystem.instance.IsDisabled)
		{
			// Without shadows, a shadow caster that moves alone does not invalidate the cache.
			m_HasChanged &= ~(int)(SceneObjectType.ShadowCaster);
		}
		m_PrerenderPlane.SetActive(!WasChanged);
	    if (WasChanged)
	    {
	        m_MainCamera.cullingMask |= m_PrerenderLayer;
	    }
	    else
	    {
	        m_MainCamera.cullingMask &= ~m_PrerenderLayer;
	    }
	    // Example: frames that are changed, changed, then static render the cache once on the
	    // third frame, and further static frames reuse it.
	    if (WasChanged != m_LastWasChanged && !WasChanged)
	    {
	        m_PrerenderCamera.fieldOfView = m_MainCamera.fieldOfView;
	        m_PrerenderCamera.enabled = true;
	        m_PrerenderCamera.Render();
	        m_PrerenderCamera.enabled = false;
	    }

        ++m_TotalFrames;
	    if (!WasChanged) ++m_PrerenderFrames;
        m_LastWasChanged = WasChanged;
		m_HasChanged = 0;
    }
}

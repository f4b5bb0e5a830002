/*
 * Drives the shadow camera on this object. The Shadows property switches the matching global
 * shader keyword and creates or frees a 1024x1024 depth render target, which the camera renders
 * into with a replacement shader. Awake registers the singleton, publishes two global depth
 * constants and starts with shadows off, and Update keeps the shadow map attached to the camera.
 * ExecuteInEditMode makes Awake and Update run in the editor too.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[ExecuteInEditMode]
public class ShadowSystem : MonoBehaviour
{
	public static ShadowSystem instance;
	[SerializeField] private Shader m_CameraShader;

	public ShadowLevelType Shadows
	{
		get { return m_Shadows; }
		set
		{
			// Without depth-texture support, only NO_SHADOW is accepted, and other values are
			// ignored without notice.
			if (!IsSupport && value != ShadowLevelType.NO_SHADOW) 
			{
				return;
			}
			if (value == m_Shadows)
			{
				return;
			}
			m_Shadows = value;

			// Every enum name is disabled first, so only the current level's keyword stays
			// enabled.
			foreach (string keyword in Enum.GetNames(typeof(ShadowLevelType)))
			{
				Shader.DisableKeyword(keyword);
			}
			Shader.EnableKeyword(m_Shadows.ToString());

			EnableShadows(m_Shadows != ShadowLevelType.NO_SHADOW && m_Shadows != ShadowLevelType.UNKNOWN);
		}
	}

	public bool IsDisabled { get { return m_Shadows == ShadowLevelType.NO_SHADOW || m_Shadows == ShadowLevelType.UNKNOWN; } }
	public static bool IsSupport { get { return SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.Depth); } }

    void Awake()
    {
        instance = this;

		List<string> texturesSupport = new List<string> ();
		if (SystemInfo.SupportsRenderTextureFormat (RenderTextureFormat.Depth)) 
        {
			texturesSupport.Add("Depth");
		}
		if (SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.R8)) 
        {
			texturesSupport.Add("R8");
		}
		if (texturesSupport.Count > 0)
			Print.Log("ShadowSystem: Support textures: " + string.Join(", ", texturesSupport.ToArray()));
		
        m_Camera = GetComponent<Camera>();
		m_Camera.aspect = 1.0f;
        m_Camera.SetReplacementShader(m_CameraShader, "Shadow");
        m_Camera.enabled = false;

        // Example: a camera at y=10 with near 0.3, far 20.3 and bias 0.0075 gives A=9.6925 and
        // B=0.05.
        Shader.SetGlobalFloat("_ShadowValueA", transform.position.y - m_ShadowBias - m_Camera.nearClipPlane);
        Shader.SetGlobalFloat("_ShadowValueB", 1.0f / (m_Camera.farClipPlane - m_Camera.nearClipPlane));

		Shadows = ShadowLevelType.NO_SHADOW;
    }

    void Update()
    {
		CheckRenderTexture ();
    }

	private void EnableShadows(bool _Enable)
	{
		if (_Enable)
		{
			// The target is created once and kept across level changes that leave shadows on.
			if (m_ShadowMap == null)
			{
				m_ShadowMap = new RenderTexture (1024, 1024, 16, RenderTextureFormat.Depth);
				m_ShadowMap.filterMode = FilterMode.Point;
				m_ShadowMap.SetGlobalShaderProperty ("_ShadowMap");
				Shader.SetGlobalTexture ("_ShadowAlpha", Texture2D.blackTexture);
				m_Camera.targetTexture = m_ShadowMap;
				Print.Log ("ShadowSystem: Create render target for shadows");
			}
		}
		else
		{
			if (m_ShadowMap != null)
			{
				m_ShadowMap.Release ();
				Print.Log ("ShadowSystem: Destroy depth buffer for shadows");
			}
			m_ShadowMap = null;
			if (m_AlphaTex != null)
			{
				m_AlphaTex.Release ();
				Print.Log ("ShadowSystem: Destroy alpha buffer for shadows");
			}
			m_AlphaTex = null;

			m_Camera.targetTexture = null;
		}
		m_Camera.enabled = _Enable;
	}

	private void CheckRenderTexture()
	{
		if (m_AlphaTex == null && m_ShadowMap != null)
		{
			// Restores the target if something cleared it while shadows are on.
			if (m_Camera.targetTexture == null)
			{
				m_Camera.targetTexture = m_ShadowMap;
			}
		}
		else if (m_AlphaTex != null && m_ShadowMap != null)
		{
		}
	}

    [SerializeField] private float m_ShadowBias = 0.0075f;
	private ShadowLevelType m_Shadows;
	private RenderTexture m_ShadowMap;
	private RenderTexture m_AlphaTex;
    Camera m_Camera;
}

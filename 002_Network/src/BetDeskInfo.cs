/*
 * Builds a static bet-limits texture for a table. It instantiates a prefab holding a camera and
 * text labels, lets the subclass fill the min and max labels through InitBetLabels, renders that
 * camera once into a 512x512 texture and puts a copy on the material of the child Desk_Info. The
 * prefab instance is destroyed afterwards, so the labels exist only while Init runs.
 */
using UnityEngine;

public abstract class BetDeskInfo : MonoBehaviour
{
	private GameObject m_MinBetLabel;
	private GameObject m_MaxBetLabel;
	private GameObject m_DeskLabel;
	private GameObject m_Desk;
    [SerializeField] private GameObject m_CameraPrefab;
	private GameObject m_Composition;
	private GameObject m_Objects;
	private Camera m_Camera;
    /// <summary>
    /// Stored before the labels are built so InitBetLabels can read it.
    /// </summary>
    protected Category m_TableCategory;

	public virtual void Init(Category _tableCategory)
	{
        m_TableCategory = _tableCategory;
        InitBetMap();
	}

	protected void SetMinBetValue(double _Value)
    {
		SetBetLabel(m_MinBetLabel.GetComponent<TextMesh>(), Language.Get("GAME_BETDESK_MIN_PARAMS"), _Value);
	}

	protected void SetMaxBetValue(double _Value)
    {
		SetBetLabel(m_MaxBetLabel.GetComponent<TextMesh>(), Language.Get("GAME_BETDESK_MAX_PARAMS"), _Value);
	}

    private void SetBetLabel(TextMesh _Mesh, string _Format, double _Value)
    {
        string text = string.Format(_Format, _Value.ToString("C", Utility.CurrencyFormatInfo));
        // The label's current text, from the prefab or an earlier call, acts as a length limit; a
        // longer currency string is replaced by the compact display form.
        if (text.Length > _Mesh.text.Length)
        {
            text = string.Format(_Format, Utility.ToDisplayCurrencyString(_Value, true, false, false, true));
        }
        _Mesh.text = text;
    }

	private void InitBetMap() 
	{
        m_Desk = transform.FindChild("Desk_Info").gameObject;

		m_Composition = Instantiate (m_CameraPrefab) as GameObject;
		m_Camera = m_Composition.transform.FindChild("DeskInfoCamera").GetComponent<Camera>();
		m_Objects = m_Composition.transform.FindChild ("DeskInfoObjects").gameObject;
		m_MaxBetLabel = m_Objects.transform.FindChild ("MaxBetLabel").gameObject;
		m_MinBetLabel = m_Objects.transform.FindChild ("MinBetLabel").gameObject;
		m_DeskLabel = m_Objects.transform.FindChild ("BetsLabel").gameObject;
		m_DeskLabel.GetComponent<TextMesh> ().text = Language.Get ("GAME_BETDESK_TITLE");

		InitBetLabels ();


		if (!m_Composition.activeSelf) 
		{
			m_Composition.SetActive (true);
		}

		RenderTexture rt = new RenderTexture(512, 512, 0, RenderTextureFormat.ARGB32);
		rt.Create();
		m_Camera.enabled = true;
		m_Camera.targetTexture = rt;
		m_Camera.targetTexture.useMipMap = false;
		m_Camera.targetTexture.anisoLevel = 0;
		m_Camera.Render();

		// Unlike the render target, the copy has mipmaps and is sampled trilinearly with
		// anisotropy 4.
		Texture2D tex = new Texture2D(512, 512, TextureFormat.ARGB32, true);
		tex.filterMode = FilterMode.Trilinear;
		tex.anisoLevel = 4;

		// ReadPixels copies from the active render texture, so rt is made active only for the
		// copy.
		RenderTexture.active = rt;
		tex.ReadPixels(new Rect(0, 0, 512, 512), 0, 0);
		tex.Apply();
		RenderTexture.active = null;
        m_Desk.GetComponent<Renderer>().material.mainTexture = tex;

		// Destroyed before UnloadUnusedAssets so the composition no longer references its assets.
		DestroyImmediate (m_Composition);

		Resources.UnloadUnusedAssets ();
	}

	protected abstract void InitBetLabels();
}

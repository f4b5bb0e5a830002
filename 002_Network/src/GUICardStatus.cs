/*
 * Shows a hand's score text on a skinned card mesh and keeps its look in step with the game. Goto
 * slides the object toward a target over 0.1 seconds, UpdateStyle picks the mesh's first material
 * and the text color from the hand state, and SetAlpha fades mesh and text together. SetScores
 * moves the text between a short and a long anchor and starts the attached animation clip, which
 * Update samples forward or backward. Awake must run first because every other method uses the
 * text, renderer and material arrays it caches. The renderer shows the shared array at full alpha
 * and the per-instance copies otherwise.
 */
using UnityEngine;

public class GUICardStatus : MonoBehaviour {
    [SerializeField] bool m_Right;
    [SerializeField] Material m_DefaultMaterial;
    [SerializeField] Material m_RedMaterial;
    [SerializeField] Material m_GreenMaterial;
    [SerializeField] Material m_YellowMaterial;
    [SerializeField] Material m_DarkMaterial;

    [SerializeField] Transform m_TextPlaceShort;
    [SerializeField] Transform m_TextPlaceLong;

    [SerializeField] Color m_DefaultColor;
    [SerializeField] Color m_BjColor;

    [SerializeField] Shader m_TextShader;

    float m_Alpha = 1f;
    private TextMesh       m_Text;
    private Material[]     m_CustomMaterials;
    private Material[]     m_SharedMaterials;
    private SkinnedMeshRenderer m_MeshRenderer;

    private Vector3 m_LastTarget;
    private Vector3 m_SrcPos;
    private float   m_StartTime;

    private bool    m_Custom;

    private Animation  m_Aniamtion;
    private bool    m_GrowUp;
    private float   m_StartGrowTime;
    private bool    m_Animating;

    // Use this for initialization
    void Awake ()
    {
        m_Text = GetComponentInChildren<TextMesh>();
        // This assigns the shader on the text renderer's shared material, so every TextMesh using
        // that material gets it too.
        m_Text.GetComponent<MeshRenderer>().sharedMaterial.shader = m_TextShader;
        m_MeshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
        m_SharedMaterials = m_MeshRenderer.sharedMaterials;

        // Per-instance copies of the first two materials let alpha change without touching the
        // shared assets; this needs the mesh to have at least two material slots.
        m_CustomMaterials = new Material[]{new Material(m_SharedMaterials[0]), new Material(m_SharedMaterials[1])};

        m_MeshRenderer.materials = m_SharedMaterials;

        m_Aniamtion = GetComponent<Animation>();
    }
	// Update is called once per frame
	void Update ()
    {
        UpdateAnimation();
	    // The move is timed from Goto: 0.05 seconds after the call l_Delta is 0.5, so the card is
	    // halfway. From 0.1 seconds on it sits on the target, and the check stops the work.
	    if(transform.position != m_LastTarget)
        {
            float l_TimeDelta = Time.time - m_StartTime;
            float l_Delta     = Mathf.Clamp01(l_TimeDelta / 0.1f);

            transform.position = Vector3.Lerp(m_SrcPos, m_LastTarget, l_Delta);
        }
	}

    public void Goto(Vector3 _Pos, bool _Instant)
    {
        // Repeating the current target returns early, so the 0.1 second slide is not restarted
        // from a nearer start point.
        if(m_LastTarget == _Pos)
            return;

        m_SrcPos     = transform.position;
        m_LastTarget = _Pos;
        m_StartTime  = Time.time;

        // An instant jump puts the card on the target, so Update finds nothing to move.
        if(_Instant)
            transform.position = _Pos;
    }

    public void SetScores(string _Scores)
    {
        m_Text.text    = _Scores;

        // More than two characters counts as long, for example "21" is short and "7/17" is long.
        bool l_GrowUp = _Scores.Length > 2;

        // Only a switch between short and long starts the clip, and UpdateAnimation runs at once
        // so the first frame is sampled right away.
        if(m_GrowUp != l_GrowUp)
        {
            m_Animating    = true;
            m_GrowUp       = l_GrowUp;
            m_StartGrowTime = Time.time;

            UpdateAnimation();
        }
        if(l_GrowUp)
            m_Text.transform.position = m_TextPlaceLong.position;
        else
            m_Text.transform.position = m_TextPlaceShort.position;
    }

    public void UpdateStyle(BlackjackHandState _State, bool _Opponent, bool _Dealer)
    {
        Material l_StyleMaterial = m_DefaultMaterial;
        // States not listed here keep the default material.
        switch(_State)
        {
            case BlackjackHandState.SEVENS:
                l_StyleMaterial = m_DarkMaterial;
                break;

            case BlackjackHandState.BJ_ROYAL:
                l_StyleMaterial = m_DarkMaterial;
                break;

            case BlackjackHandState.BJ:
                l_StyleMaterial = m_YellowMaterial;
                break;

            case BlackjackHandState.BUST:
            case BlackjackHandState.LOSE:
                // Bust or loss shows red on the dealer's hand and dark on a player's hand; a win
                // shows green for players but stays default for the dealer.
                if(_Dealer)
                    l_StyleMaterial = m_RedMaterial;
                else
                    l_StyleMaterial = m_DarkMaterial;
                break;

            case BlackjackHandState.WIN:
                if(_Dealer)
                    l_StyleMaterial = m_DefaultMaterial;
                else
                    l_StyleMaterial = m_GreenMaterial;
                break;

            case BlackjackHandState.PLAYING:
            case BlackjackHandState.DEAL:
                l_StyleMaterial = m_DefaultMaterial;
                break;

            case BlackjackHandState.DRAW:
                l_StyleMaterial = m_DarkMaterial;
                break;
        }

        // The style goes into both arrays. The custom copy is a new material so it can carry the
        // current alpha, and m_Custom, set by SetAlpha, picks which array is shown.
        m_SharedMaterials[0]         = l_StyleMaterial;
        m_CustomMaterials[0]         = new Material(l_StyleMaterial);

        m_CustomMaterials[0].SetFloat("_Alpha", m_Alpha);

        if(m_Custom)
            m_MeshRenderer.materials = m_CustomMaterials;
        else
            m_MeshRenderer.materials = m_SharedMaterials;

        UpdateTextColor(_State);
    }

    public void SetAlpha(float _Alpha)
    {
        // An exact match returns early, so repeated calls with the same alpha do not reassign
        // materials.
        if(m_Alpha == _Alpha)
           return;

        m_Alpha = _Alpha;

        UpdateTextAlpha(_Alpha);

        // Alpha near 1 goes back to the shared materials. Any other value writes the alpha into
        // slot 0's "_Alpha" property and into slot 1's color, then shows the copies.
        if(Mathf.Approximately(1f, _Alpha))
        {
            m_Custom = false;
            m_MeshRenderer.materials = m_SharedMaterials;
        }
        else
        {
            m_Custom = true;

            m_CustomMaterials[0].SetFloat("_Alpha", _Alpha);
            Color col = m_CustomMaterials[1].color;
            m_CustomMaterials[1].color = new Color(col.r, col.g, col.b, _Alpha);

            m_MeshRenderer.materials = m_CustomMaterials;
        }
    }

    private void UpdateAnimation()
    {
        if(m_Animating)
        {
            // While growing, the text stays hidden until the clip ends; while shrinking, it stays
            // visible.
            if(m_Text.gameObject.activeSelf != !m_GrowUp)
                m_Text.gameObject.SetActive(!m_GrowUp);

            // Progress runs 0 to 1 over the clip length: with a 0.5 second clip, 0.25 seconds
            // after the start gives 0.5.
            float l_Interval = Mathf.Clamp01((Time.time - m_StartGrowTime)/m_Aniamtion.clip.length);

            if(Mathf.Approximately(1f, l_Interval))
            {
                m_Animating = false;
                if(m_GrowUp)
                    m_Text.gameObject.SetActive(true);
            }

            // Shrinking reverses the progress, so the same sampling runs backward: a progress of
            // 0.3 is sampled at 0.7.
            if(!m_GrowUp)
                l_Interval = 1f - l_Interval;

            m_Aniamtion.clip.SampleAnimation(gameObject, l_Interval);
        }
    }

    private void UpdateTextColor(BlackjackHandState _State)
    {
        // Setting a color replaces its alpha, so the current m_Alpha is put back after either
        // color is chosen.
        switch(_State)
        {
        case BlackjackHandState.BJ:
            m_Text.color = m_BjColor;
            UpdateTextAlpha(m_Alpha);
            break;

        default:
            m_Text.color = m_DefaultColor;
            UpdateTextAlpha(m_Alpha);
            break;
        }
    }

    private void UpdateTextAlpha(float _Alpha)
    {
        Color c = m_Text.color;
        m_Text.color = new Color(c.r, c.g, c.b, _Alpha);
    }
}

/*
 * Represents one betting chip: its cost, owner, the cell it is bound to, its visibility, its
 * floating value label and its lazily built shadow. When bound, the chip tells its Cell to
 * invalidate after a cost or enabled change. It follows the cell's enlarge phase through DoUpdate,
 * which the cell calls. Utilize returns it to its chip store, while Remove destroys it outright;
 * both unbind it from the cell first. Moves and enable changes are reported to PrerenderSystem as
 * shadow-caster changes.
 */
using System;
using UnityEngine;

[AddComponentMenu("Scripts/Common/Chip")]
public class Chip : MonoBehaviour
{
    private Cell m_Cell;
    private long m_Cost;
    [SerializeField]
    private ChipType m_Type;
    private ChipStoreBase m_ChipStore;
    private bool m_Enabled = true;
    private Vector3 m_OriginalPos = new Vector3();
    private bool m_Invisible = false;
    private Animation m_Animation;
    /// <summary>
    /// The label sits 0.031 along local forward on the face toward the camera, or 0.003 behind when
    /// the other face is visible.
    /// </summary>
    private Vector3 m_LabelUp = (Vector3.forward * 0.031f);
    private Vector3 m_LabelDown = -(Vector3.forward * 0.003f);
    private Quaternion m_LastRotation = Quaternion.identity;
    private bool m_ShadowEnabled = false;

    public long FakeCost { get; set; }

    public GUICamera GUICamera { get; set; }

    public ChipType Type
    {
        get { return m_Type; }
        set { m_Type = value; }
    }

    public long OriginCost { get; set; }

    /// <summary>
    /// The cell is invalidated only when the value actually changes and the chip is bound.
    /// </summary>
    public long Cost
    {
        get { return m_Cost; }
        set
        {
            bool inval = !(m_Cost == value);
            m_Cost = value;
            if (m_Cell != null)
            {
                if (inval == true)
                    m_Cell.Invalidate();
            }
        }
    }

    public PlayerBase Owner { get; set; }

    public long Wins { get; set; }

    public long Payout { get; set; }

    public int OpponentsColor { get; set; }

    public Vector3 Target { get; set; }

    public Vector3 Source { get; set; }

    public bool IsEnabled
    {
        get { return m_Enabled; }
    }

    public GameObject Label { get; set; }

    public GameObject Shadow { get; set; }

    /// <summary>
    /// A missing label counts as disabled. The setter writes the renderer only on a real change.
    /// </summary>
    public bool LabelDisabled
    {
        get
        {
            if (Label == null)
                return true;
            return !Label.GetComponent<Renderer>().enabled;
        }
        set
        {
            if (Label == null)
                return;
            if (LabelDisabled != value)
                Label.GetComponent<Renderer>().enabled = !value;
        }
    }

    public Renderer LabelRenderer
    {
        get
        {
            if (Label == null)
                return null;
            return Label.GetComponent<Renderer>();
        }
    }

    public bool BindToTheCell
    {
        get { return m_Cell != null; }
    }

    public Cell Cell
    {
        get { return m_Cell; }
        set { m_Cell = value; }
    }

    /// <summary>
    /// Builds a new array of the five colours on every call.
    /// </summary>
    public static ChipType[] Types
    {
        get
        {
            return new ChipType[]
                {
                    ChipType.Red,
                    ChipType.Green,
                    ChipType.Blue,
                    ChipType.Yellow,
                    ChipType.Purple
                   };
        }
    }

    public ChipStoreBase ChipStore
    {
        set { m_ChipStore = value; }
    }

    public bool Small
    {
        get; set;
    }

    public bool InStore { get; set; }

    /// <summary>
    /// Changes only the renderer, not the GameObject's active state.
    /// </summary>
    public bool Invisible
    {
        get { return m_Invisible; }
        set
        {
            m_Invisible = value;
            if (m_Invisible)
            {
                GetComponent<Renderer>().enabled = false;
            }
            else
            {
                GetComponent<Renderer>().enabled = true;
            }
        }
    }

    /// <summary>
    /// Fetched on first use and cached.
    /// </summary>
    public Animation Animation
    {
        get
        {
            if (m_Animation == null)
                m_Animation = GetComponent<Animation>();
            return m_Animation;
        }
    }

    /// <summary>
    /// Does nothing when already in the requested state. Enabling builds the shadow on first use,
    /// which needs the chip store set.
    /// </summary>
    public void EnableShadow(bool _Enable)
    {
        if (m_ShadowEnabled == _Enable)
            return;

        if (_Enable == false)
        {
            if (Shadow != null)
                Shadow.gameObject.SetActive(false);
            m_ShadowEnabled = false;
        }
        else
        {
            if (Shadow == null)
                MakeShadow();
            Shadow.gameObject.SetActive(true);
            m_ShadowEnabled = true;
        }
    }

    /// <summary>
    /// Disabling also hides the renderer and deactivates the GameObject. Re-enabling reactivates it
    /// but leaves Invisible as it is.
    /// </summary>
    public void Enable(bool _Enable)
    {     
        bool enb = !(m_Enabled == _Enable);

        m_Enabled = _Enable;

        if (m_Enabled == false)
        {
            Invisible = true;
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
        }

        if (m_Cell != null)
        {
            if (enb == true)
                m_Cell.Invalidate();
        }
        HasMoved();
    }

    public void Utilize()
    {
        // Unity's overloaded equality makes this true for a destroyed chip.
        if (this == null)
        {
            Print.LogError("Try to utilize null chip");
            return;
        }
        if (InStore == true)
        {
            Print.LogError("Chip is in store already");
            return;
        }
        if (m_Cell != null)
            m_Cell.RemoveChip(this);

        // Needs the store set through ChipStore beforehand.
        m_ChipStore.UtilizeChip(this);
        HasMoved();
    }

    /// <summary>
    /// Unbinds from the cell first, so Cell.Clear's loop sees the list shrink before the objects
    /// are destroyed.
    /// </summary>
    public void Remove()
    {
        if (m_Cell != null)
            m_Cell.RemoveChip(this);
        if (Label != null)
        {
            DestroyImmediate(Label);
        }
        DestroyImmediate(gameObject);
    }

    /// <summary>
    /// The stored position keeps y and z for DoUpdate's horizontal slide.
    /// </summary>
    public void SetPos(Vector3 _Pos)
    {
        transform.position = _Pos;
        m_OriginalPos = _Pos;
    }

    /// <summary>
    /// Clearing hasChanged afterwards means only moves made since the last frame are reported.
    /// </summary>
    void LateUpdate()
    {
        if (transform.hasChanged == true)
            HasMoved();
        transform.hasChanged = false;
    }

    /// <summary>
    /// Store chips and unbound chips stay put. Otherwise x follows the cell's interpolation: small
    /// x 1, enlarged x 3 and phase 0.25 give x 1.5, while y and z stay at the original position.
    /// </summary>
    public void DoUpdate()
    {
        if (InStore)
            return;
        if (BindToTheCell == true)
        {
            float deltaX = Mathf.Abs(m_Cell.m_EnlargedPos.x - m_Cell.m_SmallPos.x);
            float delta = m_Cell.m_EnlargePhase;
            Vector3 pos = m_Cell.m_SmallPos + new Vector3(deltaX * delta, 0, 0);
            if (transform.position.x != pos.x)
            {
                transform.position = new Vector3(pos.x, m_OriginalPos.y, m_OriginalPos.z);
            }
        }
    }

    public void SetDefaultLabelPos()
    {
        if (Label != null && LabelDisabled == false)
        {
            Transform pos = Label.transform;
            pos.localPosition = m_LabelUp;
        }
    }

    /// <summary>
    /// Work is skipped unless the chip's rotation changed since the last pass. GUICamera must be
    /// set.
    /// </summary>
    public void UpdateLabelPos()
    {
        if (InStore)
            return;
        if (Label != null && LabelDisabled == false)
        {
            Quaternion chipRotation = transform.rotation;
            Transform labelPos = Label.transform;
            if (chipRotation != m_LastRotation)
            {
                // Points from the chip to the camera.
                Vector3 camToChip = GUICamera.transform.position - transform.position;
                Vector3 chipForward = transform.forward;
                if (Vector3.Dot(chipForward, camToChip) > 0)
                    labelPos.localPosition = m_LabelUp;
                else
                    labelPos.localPosition = m_LabelDown;
                Vector3 labelForward = labelPos.forward;
                if (Vector3.Dot(labelForward, camToChip) > 0)
                {
                    Vector3 currEuler = labelPos.localEulerAngles;
                    // Mirrors y about 180: 0 becomes 180 and 180 becomes 0, while 90 stays 90.
                    Vector3 euler = new Vector3(currEuler.x, Mathf.Abs(currEuler.y - 180.0f), currEuler.z);
                    if (labelPos.localEulerAngles != euler)
                        labelPos.localEulerAngles = new Vector3(currEuler.x, Mathf.Abs(currEuler.y - 180.0f), currEuler.z);
                }
                m_LastRotation = chipRotation;
            }
        }
    }

    public void SetText(double _Value)
    {
        SetText(Utility.CashToCompactString(_Value));
    }

    public void SetText(string _Text)
    {
        // Needs a label carrying a TextMesh. The text is wrapped in a rich-text white colour tag.
        Label.GetComponent<TextMesh>().text = string.Format("<color={0}>{1}</color>", "white", _Text);
    }

    public void SetLabelRotation(Quaternion _Quaternion)
    {
        Label.transform.rotation = _Quaternion;
    }

    /// <summary>
    /// Prerendered shadow casters are marked dirty whenever a chip moves, is enabled or disabled,
    /// or is utilized.
    /// </summary>
    private void HasMoved()
    {
        if (PrerenderSystem.instance != null)
        {
            PrerenderSystem.instance.HasChanged(PrerenderSystem.SceneObjectType.ShadowCaster);
        }
    }
    private void MakeShadow()
    {
        if (Shadow != null)
        {
            Shadow.gameObject.SetActive(true);
        }
        else
        {
            // The offset given here is replaced below when the shadow is parented with a zero
            // local pose.
            GameObject shadow = (GameObject)Instantiate(m_ChipStore.ChipShadow, transform.position + new Vector3(0.0f, 0.02f, 0.0f), m_ChipStore.ChipShadow.transform.rotation);
            // Setting it on the shared material changes the render queue for every object using
            // that material.
            shadow.GetComponent<Renderer>().sharedMaterial.renderQueue = 3001;
            Shadow = shadow;
            Shadow.transform.parent = transform;
            Shadow.transform.localPosition = Vector3.zero;
            Shadow.transform.localRotation = Quaternion.identity;
        }
    }

    /// <summary>
    /// Overwrites any earlier SetPos record with the current position.
    /// </summary>
    void Start()
    {
        Wins = 0;
        m_OriginalPos = transform.position;
    }
}

/*
 * Holds the chips bet on one table cell and turns them into drawn stacks, a position and a payout.
 * AddChip, RemoveChip and Clear keep two lists in step: every chip, and the subset owned by the
 * local account. Those calls, the show/hide toggles and phase changes only set an invalid flag.
 * LateUpdate then does the deferred work once per frame: it slides the chips, re-checks the stacks
 * and pushes the stack attributes. The static helpers convert cell types to and from numbers,
 * strings, colours and a 64-bit mask, which CountWin uses to decide a win.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/Common/Cell")]
public class Cell : MonoBehaviour
{
    /// <summary>
    /// Covers the numbers this bet spans. Start folds them into m_Hash, and their count sets the
    /// payout multiplier in CountWin.
    /// </summary>
    public CellType[] m_Types;
    public int m_Priority;
    private List<Chip> m_Chips = new List<Chip>();
    private ulong m_Hash;
    private GameObject m_Shadow;
    private GameObject m_GeneralLabel;
    private GameObject m_OwnLabel;
    /// <summary>
    /// Starts true so the first LateUpdate recomputes positions and stacks.
    /// </summary>
    private bool m_Invalid = true;
    private BetMinMax m_BetMinMax;
    public GameObject m_TapView;
    public Vector3 m_EnlargedPos = new Vector3();
    public Vector3 m_SmallPos = new Vector3();
    /// <summary>
    /// At 0 the cell sits at m_SmallPos and at 1 at the enlarged x. Values in between interpolate
    /// x. LateUpdate spots a change by comparing this with m_PrevPhase.
    /// </summary>
    public float m_EnlargePhase = 0.0f;
    private float m_PrevPhase = 0.0f;
    private Vector3 m_PrevPos = new Vector3();
    /// <summary>
    /// Forces UpdateStack to push stack attributes once even when the cell is not moving.
    /// CheckGeneralStackSize and CheckOwnStackSize set it.
    /// </summary>
    bool m_StackChanged = true;
    private bool m_OwnChipsShow = false;
    private bool m_GeneralChipsShow = true;
    float m_GeneralStackPhase = 1.0f;
    float m_OwnStackPhase = 1.0f;
    /// <summary>
    /// Chips whose owner ID equals Account.instance.ID. They also appear in m_Chips, and AddChip,
    /// RemoveChip and Clear keep both lists in step.
    /// </summary>
    private List<Chip> m_OwnChips = new List<Chip>();

    private ChipCreatorManager.ChipStack m_Stack;
    private ChipCreatorManager.ChipStack m_OwnStack;

    public BetMinMax BetMinMax
    {
        get
        {
            return m_BetMinMax;
        }
    }

    public int Priority
    {
        get { return m_Priority; }
    }

    public ulong Hash
    {
        get { return m_Hash; }
    }


    public ChipCreatorManager.ChipStack ChipStack
    {
        get;
        set;
    }

    /// <summary>
    /// Null entries are skipped, so an empty cell costs 0.
    /// </summary>
    public long Cost
    {
        get 
        {
            long cost = 0;

            foreach (var chip in m_Chips)
            {
                if (chip != null)
                    cost += chip.Cost;
            }

            return cost;
        }
    }

    /// <summary>
    /// This is the height slot for the next chip. While own chips are shown, only those are
    /// counted, so a new chip lands on top of the visible own pile.
    /// </summary>
    public int NextChipPlaceIndex
    {
        get
        {
            if (m_OwnChipsShow == true)
                return m_OwnChips == null ? 0 : m_OwnChips.Count;

            return m_Chips == null ? 0 : m_Chips.Count; 
        }
    }

    public List<Chip> Chips
    {
        get { return m_Chips; }
    }

    public CellType[] Types
    {
        get { return m_Types; }
    }

    /// <summary>
    /// The mask is built once, so later edits to m_Types are not reflected. Until Start runs, Hash
    /// is 0 and CountWin returns 0.
    /// </summary>
    void Start()
    {
        m_Hash = GetHashForCellTypes(m_Types);
    }

	/// <summary>
	/// Invalidate and the other triggers only set flags, so however many calls happen in a frame,
	/// the chip and stack recompute runs at most once here.
	/// </summary>
	void LateUpdate ()
	{
        // True when the cell was valid on entry. Labels and shadow are refreshed only when the
        // invalidation existed before this frame's phase check, not when a phase change alone
        // caused it.
        bool isInvalid = m_Invalid == false;
        if (m_EnlargePhase != m_PrevPhase)
        {
            m_Invalid = true;
            m_PrevPhase = m_EnlargePhase;
        }
        if (m_Invalid == true)
        {
            UpdateChipPos();
            CheckStackSize();
        }
        // Runs every frame; UpdateStack decides for itself whether anything must be pushed.
        UpdateStack();
        if (m_Invalid == true)
        {
            if (isInvalid == false)
            {
                InvalidateLabel();
                InvalidateShadow();
            }
            m_Invalid = false;
        }
    }

    /// <summary>
    /// Brings the general stack up through ShowGeneralChips when none exists yet, then applies the
    /// fade if a stack is present.
    /// </summary>
    public void FadeGeneralStack(float _Phase)
    {
        m_GeneralStackPhase = _Phase;
        if (m_Stack == null)
            ShowGeneralChips();
        if (m_Stack != null)
            m_Stack.Fade(m_GeneralStackPhase);
    }

    public void FadeOwnStack(float _Phase)
    {
        m_OwnStackPhase = _Phase;

        if (m_OwnStack == null)
            ShowOwnChips();
        if (m_OwnStack != null)
            m_OwnStack.Fade(m_OwnStackPhase);
    }

    public void InitStack()
    {
    }

    public void InitOwnStack()
    {
    }

    public void Invalidate()
    {
        m_Invalid = true;
    }

    /// <summary>
    /// Records one of the two end points that UpdateStack and Chip.DoUpdate interpolate between.
    /// </summary>
    public void RecordEnlargedPos(bool _Enlarged)
    {
        if (_Enlarged)
            m_EnlargedPos = transform.position;
        else
            m_SmallPos = transform.position;
    }

    /// <summary>
    /// Returns a new list, so callers may change it without touching the cell.
    /// </summary>
    public List<Chip> GetActiveChips()
    {
        List<Chip> chips = new List<Chip>();

        foreach (Chip chip in m_Chips)
        {
            if (chip == null)
                continue;

            if (chip.IsEnabled == false)
                continue;

            chips.Add(chip);
        }

        return chips;
    }

    /// <summary>
    /// Chips with no owner never match.
    /// </summary>
    public List<Chip> GetChipsByOwner(ulong _PlayerID)
    {
        List<Chip> chips = new List<Chip>();

        foreach (Chip chip in m_Chips)
        {
            if (chip == null || chip.Owner == null)
                continue;

            if (chip.Owner.Info.ID == _PlayerID)
                chips.Add(chip);			
        }

        return chips;
    }

    public List<Chip> GetChipsByOwner(PlayerRoulette _Player)
    {
        return GetChipsByOwner(_Player.Info.ID);
    }

    public void HideGeneralChips()
    {
        m_GeneralChipsShow = false;
        UtilizeGeneralStack();
        Invalidate();
    }

    public void ShowGeneralChips()
    {
        m_GeneralChipsShow = true;
        CheckGeneralStackSize();
        Invalidate();
    }

    public void HideOwnChips()
    {
        m_OwnChipsShow = false;
        UtilizeOwnStack();
        Invalidate();
    }

    public void ShowOwnChips()
    {
        m_OwnChipsShow = true;
        CheckOwnStackSize();
        Invalidate();
    }

    /// <summary>
    /// A null chip is ignored. Otherwise the chip is bound to this cell, stacked, listed, and the
    /// stacks are re-checked at once.
    /// </summary>
    public void AddChip(Chip _Chip)
    {
        if (_Chip == null)
            return;

        _Chip.Cell = this;
        // Each chip is 0.04 higher than the last. With three chips counted, the new one sits at
        // base Y + 0.12.
        _Chip.SetPos(new Vector3(transform.position.x, ChipAnimatorBase.GetBaseY() + NextChipPlaceIndex * 0.04f, transform.position.z));
        m_Chips.Add(_Chip);

        // The owner must be set, since its ID is read without a check. An own chip goes into both
        // lists.
        if (_Chip.Owner.Info.ID == Account.instance.ID)
            m_OwnChips.Add(_Chip);

        // The chip's own renderer is hidden; the cell's stack is what shows the pile.
        _Chip.Invisible = true;

        Invalidate();
        CheckStackSize();
    }

    public void RemoveChip(Chip _Chip)
    {
        if (m_Chips.Remove(_Chip))
        {
            m_OwnChips.Remove(_Chip);
            _Chip.Cell = null;
            // The remaining chips are restacked from index 0: index 2 goes to 0.01 + 0.08 = 0.09
            // above the cell, with up to ±0.005 of random jitter on x and z.
            for (int index = 0; index < m_Chips.Count; ++index)
                m_Chips[index].transform.position = transform.position + new Vector3(UnityEngine.Random.Range(-0.005f, 0.005f), 0.01f + index * 0.04f, UnityEngine.Random.Range(-0.005f, 0.005f));
        }
        // Runs even when the chip was not on this cell.
        Invalidate();
        CheckStackSize();
    }

    public void Clear()
    {
        // Chip.Remove calls RemoveChip on its bound cell, which shrinks m_Chips. The loop depends
        // on every listed chip having this cell as its Cell, which AddChip ensures.
        while (m_Chips.Count != 0)
        {
            m_Chips[0].Remove();
        }
        m_Chips.Clear();
        m_OwnChips.Clear();
        CheckStackSize();
    }

    public double CountWin(double _Cost, CellType _WinCellType)
    {
        if (Types == null || Types.Length == 0)
            return 0;

        // Integer division gives 35 for one number, 17 for two, 11 for three, 8 for four and 2 for
        // twelve. The stake itself is not included.
        int CurrMul = (36 - Types.Length) / Types.Length;
        // The win is decided by whether the winning type's bit is set in this cell's mask.
        ulong hash = ((ulong)1) << TypeToInt(_WinCellType);

        if ((hash & Hash) != 0)
            return _Cost * CurrMul;
        return 0;
    }

    /// <summary>
    /// "00" is matched first. Any other non-numeric text, or a number outside 0..37, yields
    /// Unknown.
    /// </summary>
    public static CellType StringToType(string _Type)
    {
        if (_Type == "00")
            return CellType.Number00;

        int ControlNumber = 0;
        if (int.TryParse(_Type, out ControlNumber) == false)
            return CellType.Unknown;

        return IntToType(ControlNumber);
    }

    /// <summary>
    /// Number00 goes to "00". Other types give TypeToInt as text, so the result parses back through
    /// StringToType.
    /// </summary>
    public static string TypeToString(CellType _Type)
    {
        if (_Type == CellType.Number00)
            return "00";
        else
            return ((int)_Type - 1).ToString();
    }

    public static int TypeToInt(CellType _Type)
    {
        return (int)_Type - 1;
    }

    public static CellType IntToType(int _Number)
    {
        if (_Number >= 0 && _Number <= 37)
            return (CellType)((int)(CellType.Number0) /* control number zero */ + _Number);
        else
            return CellType.Unknown;
    }

    /// <summary>
    /// One bit per type at its TypeToInt position. Duplicates set the same bit, and the &amp; 63
    /// keeps the shift inside the 64-bit mask.
    /// </summary>
    public static ulong GetHashForCellTypes(params CellType[] _Types)
    {
        ulong hash = 0;

        foreach (CellType type in _Types)
            hash |= ((ulong)1) << (TypeToInt(type) & 63);

        return hash;
    }

    /// <summary>
    /// Only bits 0 to 37 are read, and each set bit becomes IntToType of its position, in ascending
    /// order.
    /// </summary>
    public static CellType[] GetCellTypesByHash(ulong _Hash)
    {
        List<CellType> cellTypes = new List<CellType>();
        for (int i = 0; i <= 37; i++)
        {
            if (((long)_Hash & (((long)1) << i)) != 0)
                cellTypes.Add(IntToType(i));
        }

        return cellTypes.ToArray();
    }

    /// <summary>
    /// The listed numbers are red, 0 and 00 are green, Unknown has no colour, and every other type
    /// falls to black.
    /// </summary>
    public static CellColor GetCellColor(CellType _Type)
    {
        switch (_Type)
        {      
            case CellType.Number1:
            case CellType.Number3:
            case CellType.Number5:
            case CellType.Number7:
            case CellType.Number9:
            case CellType.Number12:
            case CellType.Number14:
            case CellType.Number16:
            case CellType.Number18:
            case CellType.Number19:
            case CellType.Number21:
            case CellType.Number23:
            case CellType.Number25:
            case CellType.Number27:
            case CellType.Number30:
            case CellType.Number32:
            case CellType.Number34:
            case CellType.Number36:
                return CellColor.Red;
            case CellType.Number0:
            case CellType.Number00:
                return CellColor.Green;
            case CellType.Unknown:
                return CellColor.Unknown;
            default:
                return CellColor.Black;
        }
    }

    /// <summary>
    /// True when no chip lacks an owner or belongs to another player, which includes an empty cell.
    /// </summary>
    public bool ThereAreOnlyOwnChips()
    {
        var chip = m_Chips.Find(_Obj => _Obj.Owner == null || _Obj.Owner.Info.ID != Account.instance.ID);
        return chip == null;
    }

    /// <summary>
    /// The first non-null enabled chip in insertion order, or null if there is none.
    /// </summary>
    Chip GetBotChip()
    {
        foreach (Chip chip in m_Chips)
        {
            if (chip != null && chip.IsEnabled)
                return chip;
        }
        return null;
    }

    void UpdateStack()
    {
        if (m_Stack == null && m_OwnStack == null)
            return;

        // Recomputes when the cell moved, while the phase is mid-transition (strictly between 0
        // and 1), or after a stack check.
        if (transform.position != m_PrevPos || ((m_EnlargePhase != 0.0f && m_EnlargePhase != 1.0f) || m_StackChanged == true))
        {
            if (transform.position != m_PrevPos)
                m_PrevPos = transform.position;
            m_StackChanged = false;
            // The absolute difference always moves the stack toward +x. With small x 1, enlarged x
            // 3 and phase 0.5, x = 1 + 2 × 0.5 = 2.
            float deltaX = Mathf.Abs(m_EnlargedPos.x - m_SmallPos.x);
            float delta = m_EnlargePhase;
            Vector3 pos = m_SmallPos + new Vector3(deltaX * delta, 0, 0);
            if (m_Stack != null)
            {
                List<Chip> chips = new List<Chip>();
                // Other players' chips come first and own chips are appended, so the local
                // player's chips end up on top of the general stack.
                chips.AddRange(m_Chips.FindAll(_Chip => _Chip != null && !(_Chip.Owner.Info.ID == Account.instance.ID)));
                chips.AddRange(m_OwnChips);               
                m_Stack.SetAttribs(pos.x, pos.z, chips.Count, m_Stack.ChipsToColors(chips.ToArray()));
            }
            if (m_OwnStack != null)
                m_OwnStack.SetAttribs(pos.x, pos.z, m_OwnChips.Count, m_OwnStack.ChipsToColors(m_OwnChips.ToArray()));

            if (m_Shadow != null)
                m_Shadow.transform.position = pos;
        }
    }

    private void CheckStackSize()
    {
        CheckGeneralStackSize();
        CheckOwnStackSize();
    }

    /// <summary>
    /// The general stack is wanted only when the cell has chips and general display is on;
    /// otherwise it is released.
    /// </summary>
    private void CheckGeneralStackSize()
    {
        if (m_Chips.Count > 0 && m_GeneralChipsShow == true)
            InitStack();
        else
            UtilizeGeneralStack();
        m_StackChanged = true;
    }

    private void CheckOwnStackSize()
    {
        // Scans m_Chips by owner ID rather than reading m_OwnChips.
        var lst = GetChipsByOwner(Account.instance.ID);
        if (lst.Count  > 0 && m_OwnChipsShow == true)
            InitOwnStack();
        else
            UtilizeOwnStack();
        m_StackChanged = true;
    }

    private void UtilizeOwnStack()
    {
    }

    private void UtilizeGeneralStack()
    {
    }

    private void InvalidateLabel()
    {
        InvalidateGeneralLabel();
        InvalidateOwnLabel();
    }

    private void InvalidateGeneralLabel()
    {
    }

    private void InvalidateOwnLabel()
    {
    }

    private void InvalidateShadow()
    {
    }

    /// <summary>
    /// Syncs m_PrevPhase and lets each chip slide to the interpolated x through Chip.DoUpdate.
    /// </summary>
    private void UpdateChipPos()
    {
        m_PrevPhase = m_EnlargePhase;
        foreach (Chip chip in m_Chips)
        {
            if (chip != null)
                chip.DoUpdate();
        }
    }
}

using UnityEngine;

/// <summary>
/// The chip tray in front of a blackjack seat: shows the seat's money as chips (Refresh) laid
/// out on the slots of the table's tray layout (TrayPositions, one TrayChips per seat); chips past
/// the last slot are laid in a straight row.
/// </summary>
public class ChipTrayBlackjack : ChipTrayBase
{
	protected ChipStoreBlackjack m_ChipStore;
	protected Blackjack m_Blackjack;
	private Transform m_SlotsRoot;
	private ChipPos[] m_Slots;

	/// <summary>
	/// _Master holds the slot layout; seat _Place uses _Master.Trays[_Place].
	/// </summary>
	public void Init(ChipStoreBlackjack _ChipStore, Blackjack _Blackjack, TrayPositions _Master, int _Place)
	{
		m_ChipStore = _ChipStore;
		m_Blackjack = _Blackjack;
		if (_Master != null && _Master.Trays != null && _Place < _Master.Trays.Length)
		{
			m_SlotsRoot = _Master.transform;
			m_Slots = _Master.Trays[_Place].Chips;
		}
		DoInit();
	}

	protected override void UtilizeStack(ChipCreatorManager.ChipStack _Stack)
	{
		_Stack.Utilize();
	}

	protected override ChipCreatorManager.ChipStack CrtStack(Vector3 _Pos)
	{
		return m_ChipStore.CreateBlackjackStack(_Pos, transform.rotation);
	}

	protected override Transform InputPosTransform()
	{
		return transform;
	}

	public override Vector3 GetInputPos(PlayerBase _Player, ChipType _ChipType = ChipType.Unknown)
	{
		return GetNextPos();
	}

	public override Quaternion GetInputRot()
	{
		return m_TrayPos.rotation;
	}

	protected override Chip CrtChip(ChipType _ChipType, PlayerBase _Player)
	{
		Chip chip = m_ChipStore.CreateBJChip(_ChipType, m_Blackjack);
		chip.Owner = _Player;
		return chip;
	}

	/// <summary>Chips lying in a tray show no nominal.</summary>
	protected override void SetupTrayChipLabel(Chip _Chip)
	{
		if (_Chip != null)
			_Chip.LabelDisabled = true;
	}

	protected override bool UseOptimizedFlow()
	{
		return false;
	}

	protected override int ChipsLimit(Chip _Chip)
	{
		return ChipsLimit();
	}

	/// <summary>One chip per layout slot.</summary>
	protected override int ChipsLimit()
	{
		return m_Slots != null && m_Slots.Length > 0 ? m_Slots.Length : BlackjackDealerTray.CAPACITY;
	}

	public override Vector3 GetNextPos()
	{
		return SlotPosition(m_Chips.Count);
	}

	protected override IChipInfoProvider ChipInfo()
	{
		return m_Blackjack;
	}

	/// <summary>Tray chips do not tilt.</summary>
	protected override AnimationClip[] GetClips()
	{
		return new AnimationClip[0];
	}

	protected override void SetupAddedChipTransform(Chip _Chip)
	{
		PlaceChip(_Chip, m_Chips.Count - 1);
	}

	protected override void SetupRemovedChip(int _Index)
	{
		PlaceChip(m_Chips[_Index], _Index);
		m_Chips[_Index].Source = m_Chips[_Index].transform.position;
		m_Chips[_Index].Target = m_Chips[_Index].transform.position;
	}

	/// <summary>
	/// World position of chip _Index: its layout slot, else the straight row from the tray origin.
	/// </summary>
	protected Vector3 SlotPosition(int _Index)
	{
		if (m_Slots != null && _Index < m_Slots.Length)
			return m_SlotsRoot.TransformPoint(m_Slots[_Index].Position);
		return m_TrayPos.position + _Index * new Vector3(CHIP_WIDTH, 0, 0);
	}

	private void PlaceChip(Chip _Chip, int _Index)
	{
		_Chip.transform.position = SlotPosition(_Index);
		_Chip.transform.rotation = (m_Slots != null && _Index < m_Slots.Length) ? m_SlotsRoot.rotation * m_Slots[_Index].Rotation : m_TrayPos.rotation;
		_Chip.transform.localScale = Vector3.one;
	}
}

/*
 * Turns a bet amount into chips, has the dealer animate taking them from a player's hand, and
 * hands them off when done. Start picks chip types from the flattened relative stacks, creates the
 * chips and starts the dealer animation with two callbacks. OnTakeChips pins each chip to a dealer
 * bone, and OnstageChips reparents the chips back, shadows the lowest one and calls Pop. Stop then
 * adds the chips to the shared buffer if the player is still in the game, and utilizes them
 * otherwise.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BlackjackHumanDealerTakeChipsAction : BlackjackAction
{
	private double m_Amount;

	private ChipStoreBlackjack m_Store;

	private IChipInfoProvider m_ChipInfo;

	private List<ChipType> m_Types;

	private List<Chip> m_ChipsBuffer;

	private List<Chip> m_AnimationChips = new List<Chip>();

	private PlayerBase m_Player;

	private Blackjack m_Blackjack;

	private Transform m_PrevParent;

	private int m_HandId;

	private Action m_OnStart;

	private Action m_OnFinish;

	private List<List<Chip>> m_RelativeChips;

	public BlackjackHumanDealerTakeChipsAction(int _HandId, Blackjack _Blackjack, PlayerBase _Player, IChipInfoProvider _ChipInfo, ChipStoreBlackjack _ChipStore, double _Amount, List<List<Chip>> _RelativeChips, bool _Insurance, List<Chip> _Chips, IBjDj _BjDj, Action _OnStart, Action _OnFinish)
	{
		m_OnStart = _OnStart;
		m_OnFinish = _OnFinish;
		m_HandId = _HandId;
		m_Blackjack = _Blackjack;
		m_Player = _Player;
		m_Amount = _Amount;
		m_Store = _ChipStore;
		m_ChipInfo = _ChipInfo;
		m_ChipsBuffer = _Chips;
		m_RelativeChips = _RelativeChips;
	}

	public override void Start()
	{
		List<Chip> list = new List<Chip>();
		if (m_RelativeChips != null)
		{
			foreach (List<Chip> relativeChip in m_RelativeChips)
			{
				if (relativeChip != null)
				{
					list.AddRange(relativeChip);
				}
			}
		}
		// The long cast truncates the amount to whole units, so 12.7 becomes 12; the dealer
		// animator's chip stack limit is passed along.
		m_Types = ChipMath.ChangeChipsRelative(m_ChipInfo, list, (long)m_Amount, m_Blackjack.DealerAnimator.ChipStackLimit);
		foreach (ChipType type in m_Types)
		{
			Chip chip = m_Store.CreateBJChip(type, m_ChipInfo);
			m_AnimationChips.Add(chip);
		}
		if (m_AnimationChips.Count > 0)
		{
			// Only the last chip carries the amount as its label; OnTakeChips disables the labels
			// of all the others.
			m_AnimationChips[m_AnimationChips.Count - 1].SetText(m_Amount);
		}
		// Reserves with a count of zero now; OnTakeChips repeats the call with the real chip
		// count.
		m_Blackjack.TableSetup.DealerTrays[1].ReservePlace4Chips(0, 3);
		BlackjackPlayerInfo blackjackPlayerInfo = m_Player.Info as BlackjackPlayerInfo;
		BlackjackBaseDealerAnimator.HandDescriptor hand = new BlackjackBaseDealerAnimator.HandDescriptor(m_Player.PlaceIndex, m_HandId, BlackjackHandInfo.GetIds(blackjackPlayerInfo.Hands));
		m_Blackjack.Dealer.TakeChips(m_AnimationChips, hand, OnTakeChips, OnstageChips, null, m_AnimationChips.Count);
		if (m_OnStart != null)
		{
			m_OnStart();
		}
	}

	public override void Update()
	{
	}

	public override void Abort()
	{
		// Unlike Stop, aborting neither fills the buffer nor calls m_OnFinish.
		m_Blackjack.Dealer.Reset();
		DestroyAnimatedChips();
	}

	public override void Stop()
	{
		for (int i = 0; i < m_AnimationChips.Count; i++)
		{
			Chip chip = m_AnimationChips[i];
			// m_PrevParent is set only in OnTakeChips, so if that callback never ran, the chips
			// keep their current parent.
			if (m_PrevParent != null)
			{
				chip.transform.parent = m_PrevParent;
			}
		}
		if (!m_Player.InGame())
		{
			DestroyAnimatedChips();
		}
		else
		{
			PushChipInBuffer();
		}
		if (m_OnFinish != null)
		{
			m_OnFinish();
		}
	}

	private void PushChipInBuffer()
	{
		m_ChipsBuffer.AddRange(m_AnimationChips);
	}

	private void DestroyAnimatedChips()
	{
		foreach (Chip animationChip in m_AnimationChips)
		{
			if (animationChip != null && !animationChip.InStore)
			{
				animationChip.Utilize();
			}
		}
	}

	private void OnTakeChips()
	{
		for (int i = 0; i < m_AnimationChips.Count; i++)
		{
			Chip chip = m_AnimationChips[i];
			if (!(chip == null) && !chip.InStore)
			{
				// Chip i goes to bone i, so the dealer needs at least as many take-chips bones as
				// there are chips.
				Transform transform = m_Blackjack.Dealer.TakeChipsBones[i];
				if (transform != null)
				{
					float y = chip.transform.localEulerAngles.y;
					m_PrevParent = chip.transform.parent;
					chip.transform.position = transform.position;
					chip.transform.rotation = transform.rotation;
					// The chip's old local Y angle is reapplied as a turn about the bone's forward
					// axis, so each chip keeps its own twist while it follows the bone.
					chip.transform.rotation *= Quaternion.AngleAxis(y, Vector3.forward);
					chip.transform.parent = transform;
					chip.LabelDisabled = i != m_AnimationChips.Count - 1;
					chip.UpdateLabelPos();
				}
			}
		}
		m_Blackjack.TableSetup.DealerTrays[1].ReservePlace4Chips(m_AnimationChips.Count, 3);
	}

	private void OnstageChips()
	{
		Chip chip = null;
		foreach (Chip animationChip in m_AnimationChips)
		{
			if (!(animationChip != null) || animationChip.InStore)
			{
				continue;
			}
			animationChip.transform.parent = m_PrevParent;
			if (chip == null)
			{
				chip = animationChip;
				continue;
			}
			// Keeps the chip with the lowest world Y, which alone gets its shadow enabled.
			Vector3 position = animationChip.transform.position;
			Vector3 position2 = chip.transform.position;
			if (position.y < position2.y)
			{
				chip = animationChip;
			}
		}
		if (chip != null)
		{
			chip.EnableShadow(_Enable: true);
		}
		// Pop comes only after every chip is back under its previous parent.
		Pop();
	}
}

/*
 * Animates a player's hand placing a bet: chips for the amount are built at the tray, carried
 * along an arc to the final position and handed to the shared chip buffer. Start picks the chip
 * types, stacks new chips under a temporary root and subscribes to the avatar's events. LateUpdate
 * waits for a staggered start, plays the avatar animation and drives the fades. The avatar's
 * take-chips event starts the flight, its stage-chips event snaps the chips into place and buffers
 * them, and its finished event calls Pop.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BlackjackHumanPlayerMakeBet : BlackjackAction
{
	private const float SPEED_UP = 1.25f;

	private const float FLY_TIME = 0.56f;

	private const float FADE_IN_TIME = 0.528f;

	private const float FADE_OUT_TIME = 0.4f;

	private Blackjack m_Blackjack;

	private IChipInfoProvider m_ChipInfo;

	private double m_Amount;

	private ChipStoreBlackjack m_Store;

	private List<ChipType> m_SpecificType;

	private List<Chip> m_ChipsBuffer;

	private List<Chip> m_AnimationChips;

	private Vector3 m_FinalPos;

	private Transform m_Root;

	private Transform m_PrevParent;

	private IChipTray m_ChipTray;

	private IChipFrom m_ChipSource;

	private PlayerBlackjack m_Player;

	private Quaternion m_StartRot;

	private Vector3 m_StartPos;

	private Quaternion m_TargetRot;

	private Vector3 m_TopOffset;

	private PlayerHandsAvatar m_Avatar;

	private Action m_OnStart;

	private Action m_OnStageChips;

	private Action m_OnFinish;

	private float m_TakeChipsTime;

	private float m_StartTime;

	private float m_StageChipsTime;

	private bool m_AnimationBegan;

	private float m_BetDelay = 0.5f;

	public BlackjackHumanPlayerMakeBet(PlayerBlackjack _Player, PlayerHandsAvatar _PlayerAnimator, Blackjack _Blackjack, IChipInfoProvider _ChipInfo, ChipStoreBlackjack _ChipStore, List<Chip> _Chips, double _Amount, Vector3 _FinalPos, IChipTray _ChipTray, IChipFrom _ChipSource, List<ChipType> _SpecificType, Action _OnStart, Action _OnStageChips, Action _OnFinish)
	{
		m_OnStageChips = _OnStageChips;
		m_Avatar = _PlayerAnimator;
		m_Player = _Player;
		m_Blackjack = _Blackjack;
		m_OnStart = _OnStart;
		m_OnFinish = _OnFinish;
		m_Amount = _Amount;
		m_Store = _ChipStore;
		m_ChipInfo = _ChipInfo;
		m_ChipsBuffer = _Chips;
		m_FinalPos = _FinalPos;
		m_ChipInfo = _ChipInfo;
		m_ChipTray = _ChipTray;
		m_ChipSource = _ChipSource;
		m_SpecificType = _SpecificType;
		m_AnimationChips = new List<Chip>();
	}

	public override void Start()
	{
		m_Avatar.OnTakeChips += OnTakeChips;
		m_Avatar.OnFinished += OnAnimationFinished;
		m_Avatar.OnStageChips += OnStageChips;
		m_Avatar.OnSound += OnSound;
		m_BetDelay = UnityEngine.Random.Range(0.4f, 0.6f);
		// -1 means the take-chips and stage-chips events have not fired yet; LateUpdate tests for
		// negative values.
		m_TakeChipsTime = -1f;
		m_StageChipsTime = -1f;
		m_Avatar.SetAlpha(0f);
		// A caller-given type list is copied, so the caller's list stays untouched; otherwise
		// ChipMath splits the truncated amount within the dealer animator's bet limit.
		List<ChipType> list = ((m_SpecificType == null) ? ChipMath.ChangeChips(m_ChipInfo, (long)m_Amount, _MinimumStack: true, m_Blackjack.DealerAnimator.MaxChipsNumForBet) : new List<ChipType>(m_SpecificType));
		m_Root = new GameObject().transform;
		for (int i = 0; i < list.Count; i++)
		{
			m_ChipTray.AddChipInTheEnd(m_Player, list[i], instant: false, decrease: false);
		}
		// Each chip is first added to the tray and then removed in reverse order, with each new
		// chip taking the tray's next position and the source's input rotation. Insert(0) keeps
		// m_AnimationChips in the same order as list, and the root takes the pose of chip 0, which
		// is handled last.
		for (int num = list.Count - 1; num >= 0; num--)
		{
			ChipType type = list[num];
			Chip chip = m_Store.CreateBJChip(type, m_ChipInfo);
			m_AnimationChips.Insert(0, chip);
			chip.LabelDisabled = true;
			m_ChipTray.RemoveChip(m_Player, type);
			Matrix4x4 mat = Matrix4x4.TRS(m_ChipTray.GetNextPos(), m_ChipSource.GetInputRot(), Vector3.one);
			if (num == 0)
			{
				m_Root.FromMatrix4x4(mat);
			}
			chip.transform.FromMatrix4x4(mat);
		}
		for (int j = 0; j < m_AnimationChips.Count; j++)
		{
			Chip chip2 = m_AnimationChips[j];
			// m_PrevParent ends up as the parent of the last chip.
			m_PrevParent = chip2.transform.parent;
			chip2.transform.parent = m_Root;
			// Chips sit one chip width apart along the root's forward axis, e.g. three chips at 0,
			// w and 2w, each with a random integer spin from -90 to 89 degrees.
			chip2.transform.localPosition = Vector3.forward * j * m_Blackjack.ChipWidth();
			chip2.transform.localEulerAngles = new Vector3(0f, 0f, UnityEngine.Random.Range(-90, 90));
		}
		m_TargetRot = Quaternion.AngleAxis(0f, Vector3.up) * Quaternion.AngleAxis(270f, Vector3.right);
		if (m_AnimationChips != null && m_AnimationChips.Count > 0)
		{
			Chip chip3 = m_AnimationChips[m_AnimationChips.Count - 1];
			if (chip3 != null && !chip3.InStore)
			{
				chip3.transform.localRotation = Quaternion.identity;
			}
		}
		BlackjackBaseDealerAnimator.FixLastBetChip(m_Player, m_ChipInfo, m_Amount, m_AnimationChips);
		m_StartPos = m_Root.position;
		m_StartRot = m_Root.rotation;
		// The arc peaks 20 chip widths above the straight path, halfway through the flight.
		m_TopOffset = m_Blackjack.ChipWidth() * 20f * Vector3.up;
		if (m_OnStart != null)
		{
			m_OnStart();
		}
	}

	public override void Update()
	{
	}

	public override void LateUpdate()
	{
		if (!m_AnimationBegan)
		{
			// The dealer animator must be a BlackjackRealDealerAnimator here.
			BlackjackRealDealerAnimator blackjackRealDealerAnimator = m_Blackjack.DealerAnimator as BlackjackRealDealerAnimator;
			// The start time is shared through the dealer animator, so bets from several players
			// begin at least m_BetDelay apart: if the last one started at 10.0 with a delay of
			// 0.5, this one starts at 10.5 or later.
			if (Time.time - blackjackRealDealerAnimator.LastBetAnimationStartTime < m_BetDelay)
			{
				return;
			}
			m_Avatar.gameObject.SetActive(value: true);
			m_Avatar.Animator.Play("PlayerMakeBet", 0, 0f);
			m_StartTime = Time.time;
			blackjackRealDealerAnimator.LastBetAnimationStartTime = Time.time;
			m_AnimationBegan = true;
		}
		if (m_TakeChipsTime >= 0f)
		{
			Move(Phase());
		}
		m_Avatar.Root.position = m_Root.position;
		if (m_TakeChipsTime < 0f)
		{
			// The avatar fades in over 0.528 s from the animation start (alpha 0.5 after 0.264 s);
			// after the stage-chips event, alpha falls from 1 to 0 over 0.4 s.
			float alpha = Mathf.Clamp01((Time.time - m_StartTime) / 0.528f);
			m_Avatar.SetAlpha(alpha);
		}
		else if (m_StageChipsTime >= 0f)
		{
			float alpha2 = Mathf.Clamp01((Time.time - m_StageChipsTime) / 0.4f);
			m_Avatar.SetAlpha(1f - alpha2);
		}
	}

	public override void Stop()
	{
		Move(1f);
		m_Avatar.OnTakeChips -= OnTakeChips;
		m_Avatar.OnFinished -= OnAnimationFinished;
		m_Avatar.OnStageChips -= OnStageChips;
		m_Avatar.OnSound -= OnSound;
		PushChipsInBuffer();
		// Destroying the root also destroys its children, so PushChipsInBuffer must reparent the
		// chips first.
		UnityEngine.Object.DestroyImmediate(m_Root.gameObject);
		m_Avatar.gameObject.SetActive(value: false);
		if (m_OnFinish != null)
		{
			m_OnFinish();
		}
	}

	public override void Abort()
	{
		m_Avatar.OnTakeChips -= OnTakeChips;
		m_Avatar.OnFinished -= OnAnimationFinished;
		m_Avatar.OnStageChips -= OnStageChips;
		m_Avatar.OnSound -= OnSound;
		// Chips already pushed by OnStageChips are no longer in the list, so only chips still in
		// flight are utilized.
		foreach (Chip animationChip in m_AnimationChips)
		{
			if (animationChip != null && !animationChip.InStore)
			{
				animationChip.Utilize();
			}
		}
		if (m_Root != null)
		{
			UnityEngine.Object.DestroyImmediate(m_Root.gameObject);
		}
		if (m_Avatar != null)
		{
			m_Avatar.gameObject.SetActive(value: false);
		}
	}

	private void PushChipsInBuffer()
	{
		foreach (Chip animationChip in m_AnimationChips)
		{
			animationChip.transform.parent = m_PrevParent;
		}
		m_ChipsBuffer.AddRange(m_AnimationChips);
		EnableShadows();
		// Clearing the list here makes a second push from Stop add nothing, and EnableShadows must
		// run before this because it walks the list.
		m_AnimationChips.Clear();
	}

	private void EnableShadows()
	{
		// Every chip's shadow is turned off, and only the lowest one in world Y gets it back.
		Chip chip = null;
		foreach (Chip animationChip in m_AnimationChips)
		{
			if (animationChip != null && !animationChip.InStore)
			{
				if (chip == null || animationChip.transform.position.y < chip.transform.position.y)
				{
					chip = animationChip;
				}
				animationChip.EnableShadow(_Enable: false);
			}
		}
		if (chip != null)
		{
			chip.EnableShadow(_Enable: true);
		}
	}

	private void Move(float _Phase)
	{
		// The height factor is a triangle: 0 at phase 0 and 1, and 1 at phase 0.5, e.g. 0.5 at
		// phase 0.25, scaling m_TopOffset.
		float num = 1f - Mathf.Abs((_Phase - 0.5f) * 2f);
		m_Root.position = Vector3.Lerp(m_StartPos, m_FinalPos, _Phase) + m_TopOffset * num;
		m_Root.rotation = Quaternion.Lerp(m_StartRot, m_TargetRot, _Phase);
	}

	private void OnAnimationFinished()
	{
		Pop();
	}

	private void OnSound()
	{
		if (m_AnimationChips.Count > 0 && !(m_AnimationChips[0] == null))
		{
			m_Blackjack.BetSound(m_AnimationChips[0].gameObject, m_AnimationChips.Count);
		}
	}

	private void OnStageChips()
	{
		Move(1f);
		PushChipsInBuffer();
		if (m_OnStageChips != null)
		{
			m_OnStageChips();
		}
		m_StageChipsTime = Time.time;
	}

	private void OnTakeChips()
	{
		if (m_AnimationChips.Count > 0 && !(m_AnimationChips[0] == null))
		{
			m_Blackjack.PutOneChipInTray(m_AnimationChips[0].gameObject);
		}
		// Setting this starts the flight; Phase measures from this time.
		m_TakeChipsTime = Time.time;
	}

	private bool Finished()
	{
		if (m_TakeChipsTime >= 0f)
		{
			return Phase() >= 1f;
		}
		return false;
	}

	private float Phase()
	{
		// Runs from 0 to 1 over 0.56 s after the take-chips event, e.g. 0.5 after 0.28 s.
		return Mathf.Clamp01((Time.time - m_TakeChipsTime) / 0.56f);
	}
}

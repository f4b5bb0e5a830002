/*
 * Animates a bet as a timed stream of chips flying onto the bet stack. Start picks the chip types
 * and scales the timing so the whole stream lasts at most one second. InternalUpdate spawns chip i
 * once i offsets have elapsed. Each spawned chip first draws toward the player, then hops in an
 * arc onto the stack. Stop, which Abort also uses, spawns any remaining chips, snaps every chip to
 * its landing pose and sets labels and costs. The caller's chip list is extended in place with
 * each new chip.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Float = System.Single;

public class BlackjackChipRainbowBetAnimation : BlackjackAction
{
	/// <summary>
	/// Per-chip flight data fixed when the chip spawns: start and landing rotations, the end point
	/// of the draw phase, and a random arc height above the landing point.
	/// </summary>
	private struct TransformPoints
	{
		public Quaternion SourceRot;
		public Quaternion TargetRot;
		public Vector3 DrawPos;

		public float Height;
	};
	private const Float MAX_ANIMATION_LEN = 1.0f; // fixed animation time, because many queued chip animations can appear (e.g. when game fell back)

	private Double m_Amount;
	private ChipStoreBlackjack m_Store;
	/// <summary>
	/// Chips spawned by this animation; index i matches m_Types[i] and its launch offset
	/// i·OffsetTime.
	/// </summary>
	private List<Chip> m_Chips;
	private Dictionary<Chip, TransformPoints> m_TransformPoints;
	private IChipInfoProvider m_ChipInfo;
	private List<ChipType> m_Types;
	private Float m_StartTime;
	private IChipTray m_ChipTray;
	private IChipFrom m_ChipSource;
	private Vector3 m_To;
	private PlayerBase m_Player;
	/// <summary>
	/// The caller's list of chips already in the bet; new chips are appended to it, so its count
	/// also sets each new chip's stacking height.
	/// </summary>
	private List<Chip> m_PreChips;
	private Double m_CostOfChips;
	/// <summary>
	/// Existing stack value plus the bet amount, shown on the top chip once the animation ends.
	/// </summary>
	private Double m_FinalAmount;
	private List<ChipType> m_SpecificTypes;
	private BlackjackBaseDealerAnimator m_Dealer;
	private Boolean m_Instant;

	private Action m_OnStart;
	private Action m_OnFinish;

	public BlackjackChipRainbowBetAnimation(PlayerBase _Player, IChipInfoProvider _ChipInfo, ChipStoreBlackjack _ChipStore, Double _Amount, IChipTray _ChipTray, IChipFrom _ChipSource, Vector3 _To, List<Chip> _Chips, List<ChipType> _SpecificTypes, IBjDj _BjDj, BlackjackBaseDealerAnimator _Dealer, Action _OnStart, Action _OnFinish, bool _Instant)
	{
		m_Instant = _Instant;
		m_OnStart = _OnStart;
		m_OnFinish = _OnFinish;

		m_Dealer = _Dealer;
		m_Amount = _Amount;
		m_Store = _ChipStore;
		m_ChipInfo = _ChipInfo;
		m_ChipTray = _ChipTray;
		m_ChipSource = _ChipSource;
		m_To = _To;
		m_Player = _Player;
		m_PreChips = _Chips;
		m_Chips = new List<Chip>();
		m_SpecificTypes = _SpecificTypes;
	}

	private float ShootTime { get; set; }

	private float OffsetTime { get; set; }

	/// <summary>
	/// Fraction of each chip's flight spent in the draw toward its DrawPos before the arc starts.
	/// </summary>
	const Single DrawPhase = 0.2f;

	public override void Start()
	{
		ShootTime = 0.3f;
		OffsetTime = 0.175f;

		// Without explicit types, the amount is broken into chip types, capped by the dealer's
		// chip limit; a given list is copied, so the caller's list stays unchanged.
		m_Types = m_SpecificTypes == null 
			? ChipMath.ChangeChips(m_ChipInfo, (Int64)m_Amount, true, m_Dealer.MaxChipsNumForBet) 
			: new List<ChipType>(m_SpecificTypes);

		m_StartTime = Time.time;
		m_TransformPoints = new Dictionary<Chip, TransformPoints>();

		// precounting chips
		m_CostOfChips = ChipMath.GetChipsAmount(m_ChipInfo, m_PreChips);
		m_FinalAmount = m_CostOfChips + m_Amount;

		// With the default timing, n chips take n·0.175 + 0.125 s, so five chips take exactly 1.0
		// s. Six take 1.175 s, so both times are scaled by 1/1.175 (shoot ≈0.255, offset ≈0.149),
		// which keeps their ratio and brings the total back to 1.0 s.
		Float time = TotalTime();
		if (time > MAX_ANIMATION_LEN)
		{
			Float coefOffset = OffsetTime/ShootTime;
			Float coefTotal = MAX_ANIMATION_LEN/time;

			ShootTime *= coefTotal;
			OffsetTime = coefOffset * ShootTime;
		}

		if (m_OnStart != null)
			m_OnStart();
		// In instant mode the action pops right after starting, with no animated frame.
		if (m_Instant)
			this.Pop();
	}

	public override void Update()
	{
		InternalUpdate(false);
        if (Finished())
        {
			Pop();
        }
	}

	Single TotalTime()
	{
		// Launch time of the last chip plus one flight; with no chip types this is 0.125 s at the
		// default timing.
		return m_Types.Count * OffsetTime + ShootTime - OffsetTime;
	}

	private void InternalUpdate(Boolean _Stop)
	{
		// When stopping, every chip is spawned; otherwise chip i appears once i·OffsetTime has
		// passed. For example, 0.4 s at offset 0.175 gives index 2, so chips 0 to 2 exist.
		Int32 maxChipIndex = _Stop ? m_Types.Count : Mathf.FloorToInt((Time.time - m_StartTime) / OffsetTime);

		while (maxChipIndex >= m_Chips.Count
			   && m_Chips.Count < m_Types.Count
			)
		{
			Chip chip = CreateChip(m_Store, m_Types[m_Chips.Count], m_ChipInfo);
			m_CostOfChips += chip.Cost + chip.FakeCost;
			chip.Source = m_ChipSource.GetInputPos(m_Player, chip.Type);
			chip.transform.rotation = m_ChipSource.GetInputRot();
			// to prevent chip overlapping chip label
			chip.Target = m_To + 0.03f * Vector3.up * m_PreChips.Count;

			// Remove chip from tray and set chip's position right to the source
			m_ChipTray.RemoveChip(m_Player, chip.Type);
			chip.transform.position = chip.Source;

			m_Chips.Add(chip);

			// Only the first chip of an empty stack gets a shadow.
			if (m_Chips.Count == 1 && m_PreChips.Count == 0)
			{
				chip.EnableShadow(true);
			}

			// Appending to the caller's list raises the next chip's target by 0.03 and makes this
			// chip part of the stack that Stop finalises.
			m_PreChips.Add(chip);

			Quaternion target = Quaternion.Euler(-90.0f, UnityEngine.Random.Range(0, 360), 0f);
			// Intermediate chips land at a random yaw; the last one is turned so its label faces
			// the player.
			if (m_Types.Count == m_Chips.Count)
			{
				target = Quaternion.Euler(
					new Vector3(-90.0f,
						ChipStoreBase.ChipLabelToPlayerRotation(m_Player).eulerAngles.z - chip.Label.transform.localEulerAngles.z,
						chip.transform.eulerAngles.z));
			}

			// DrawPos lies 0.3 along the chip's forward axis and 0.1 up from its source.
			if (!m_TransformPoints.ContainsKey(chip))
			{
				m_TransformPoints.Add(
				  chip,
				  new TransformPoints
				  {
					  SourceRot = chip.transform.rotation,
					  TargetRot = target,
					  DrawPos = chip.Source + 0.3f * chip.transform.forward + 0.1f * Vector3.up,
					  Height = UnityEngine.Random.Range(0.15f, 1.0f)
				  }
				);
			}
		}

		for (Int32 index = 0; index < m_Chips.Count; ++index)
		{
			Chip chip = m_Chips[index];

			if (chip == null || chip.InStore)
			{
				continue;
			}

			Float offset = index * OffsetTime;
			// Chip i starts i offsets after the animation start; until then its time is clamped to
			// zero and it stays at its source.
			Float time = Mathf.Max(0.0f, Time.time - (m_StartTime + offset));
			Float progress = _Stop ? 1.0f : Mathf.Clamp01(time / ShootTime);

			if (progress <= DrawPhase)
			{
				Float part = progress / DrawPhase;
				TransformPoints trPoints;

                if (m_TransformPoints.TryGetValue(chip, out trPoints))
				{
					chip.transform.position = Vector3.Lerp(
						chip.Source, trPoints.DrawPos, part);
				}

				// Source follows the chip, so the next frame lerps from here and the arc starts
				// where the draw phase ended.
				chip.Source = chip.transform.position;
			}
			
			else if (progress <= 1.0f)
			{
				Float part = (progress - DrawPhase) / (1.0f - DrawPhase);
			    Vector3 start = chip.Source;
				// The arc is computed on the ground plane; height is added separately below.
				start.Set(start.x, 0f, start.z);
			    Vector3 end = chip.Target;
				end.Set(end.x, 0f, end.z);
				Vector3 middle = (end + start) / 2;

				Vector3 flatPos = Vector3.Lerp(start, end, part);
				Float height = 0.0f;
				TransformPoints trPoints;

                if (m_TransformPoints.TryGetValue(chip, out trPoints))
				{
					height = trPoints.Height;
				    chip.transform.rotation = Quaternion.Lerp(trPoints.SourceRot, trPoints.TargetRot, part);
				}

				// The height is Target.y + h − k·d², where d is the horizontal distance to the
				// midpoint and k = h / (half span)². It meets Target.y at both ends and peaks h
				// above it. For example, a span of 2 and h of 0.5 give k = 0.5, so the midpoint is
				// 0.5 above the target.
				Float heightСoef = height / (end - middle).sqrMagnitude;
				if ((end - middle).sqrMagnitude == 0)
				{
					Print.LogError("start == end");
					Float conditionalHeight = (-(flatPos - middle).sqrMagnitude + height) + chip.Target.y;
					chip.transform.position = new Vector3(flatPos.x, conditionalHeight, flatPos.z);
				}
				else
				{
					Float conditionalHeight = (-heightСoef*(flatPos - middle).sqrMagnitude + height) + chip.Target.y;
					chip.transform.position = new Vector3(flatPos.x, conditionalHeight, flatPos.z);
				}
			}

			// The last chip shows the final bet amount once it has fully landed.
			if (Mathf.Approximately(progress, 1.0f) && index == m_Types.Count - 1)
			{
				chip.SetText(m_FinalAmount);
			}

			if (_Stop)
			{
				// to avoid freeze on last frame of animation
				if (Mathf.Approximately(progress, 1.0f) && index == m_Types.Count - 1)
				{
					chip.SetText(m_FinalAmount);
				}

				// When stopping, progress is 1, so the chip has just been placed at its landing
				// point; Source and Target are pinned there and the rotation snaps to the stored
				// landing one.
				chip.Source = chip.transform.position;
				chip.Target = chip.Source;

				TransformPoints trPoints;

                if (m_TransformPoints.TryGetValue(chip, out trPoints))
				{
					chip.transform.rotation = trPoints.TargetRot;
				}
			}
		}
	}

	public override void Stop()
    {
		InternalUpdate(true);

		double rBetChipAmount = ChipMath.GetChipsAmount(m_ChipInfo, m_PreChips);
		// Past the dealer's chip limit, the whole stack and its value are handed to the store's
		// CrtBjChipStack along with that limit.
		if (m_PreChips.Count > m_Dealer.MaxChipsNumForBet)
		{
			m_Store.CrtBjChipStack(m_PreChips, m_ChipInfo, rBetChipAmount, m_To, true, m_Dealer.MaxChipsNumForBet);
		}

		long disableCost = 0;
		int lastChipIndex = m_PreChips.Count - 1;

		// Only the top four chips are turned upright, get labels facing the player and show the
		// final amount; lower chips from this animation get their labels disabled. For example,
		// with 10 chips, indices 0–5 are disabled and 6–9 updated.
		for (int index = 0; index < m_PreChips.Count; ++index)
		{
			Chip chip = m_PreChips[index];

			if (chip == null || chip.InStore)
			{
				continue;
			}

			disableCost += chip.Cost;

			// we don't need to change label rotation for all chips to optimize a little
			if (index < lastChipIndex - 3)
			{
				if (m_Chips.Contains(chip))
				{
					chip.LabelDisabled = true;
				}
			}
			else
			{
				chip.transform.rotation = Quaternion.Euler(
					-90.0f,
					chip.transform.eulerAngles.y,
					chip.transform.eulerAngles.z);

				chip.SetLabelRotation(ChipStoreBase.ChipLabelToPlayerRotation(m_Player));
				chip.UpdateLabelPos();

				chip.SetText(m_FinalAmount);
			}

			// need to render old bet with new chips in special case
			if (index == lastChipIndex)
			{
				// If the chips are worth less than the bet amount, the top chip's fake cost is its
				// own cost plus the shortfall: a bet of 120 with chips worth 100 and a top chip
				// cost of 25 gives 45.
				Int64 rSumRBet = ChipMath.GetChipsAmount(m_ChipInfo, m_PreChips);
				if (m_Amount - rSumRBet > 0)
				{
					chip.FakeCost = m_ChipInfo.GetChipCostByType(chip.Type) + ((Int64)m_Amount - rSumRBet);
				}
			}
		}

		if (m_OnFinish != null)
			m_OnFinish();
	}

	public override void Abort()
	{
		Stop();
	}

	public bool Finished()
	{
		// True once the elapsed time reaches TotalTime; Update does one last positioning pass
		// before popping.
		return (Time.time - m_StartTime) / TotalTime() >= 1.0f;
	}

	Chip CreateChip(ChipStoreBlackjack _Store, ChipType _ChipType, IChipInfoProvider _ChipInfo)
	{
		return _Store.CreateBJChip(_ChipType, _ChipInfo);
	}
}

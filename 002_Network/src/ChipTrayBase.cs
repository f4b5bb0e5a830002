/*
 * Keeps a row of chip objects for a tray: it adds chips with a short drop-in animation, removes
 * chips and shifts the rest left, fades or clears them all, and tilts the newest ones with
 * animation clips after a quiet period. Subclasses supply chip and stack creation, positions,
 * limits, labels and clips. Refresh rebuilds the chip counts from a player's money, while the add
 * and remove calls change one chip at a time. In the optimized flow only a tail of chips is shown
 * as separate objects, and the hidden rest is drawn by a floor stack and a main stack that
 * CheckStackParams resizes after each change. Update drives the fade and push animations, and
 * LateUpdate starts and stops tilting and applies the visibility flags that CheckVisibility
 * prepares.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public abstract class ChipTrayBase : MonoBehaviour, IChipTray, IChipFrom
{
	/// <summary>
	/// Set by DoInit; CheckInit reads it through GetStackCrd, so DoInit has to run before the first
	/// public call.
	/// </summary>
	protected Transform m_TrayPos;

	/// <summary>
	/// Non-null only while a fade runs; FadeOut fills it and Update empties it and sets it back to
	/// null.
	/// </summary>
	List<Chip> m_FadeList;
	/// <summary>
	/// Zero means no action has happened yet, which keeps LateUpdate from starting a tilt.
	/// </summary>
	float m_LastActionTime = 0;
	const float FADE_TIME = 0.25f;
	const float PUSH_INT_TRAY_ANIMATION_TIME = 0.3f;
	protected const float PUSH_INT_TRAY_HEIGHT = 0.3f;
	const float MINIMUM_PUSH_ANIMATION_TIME_OFFSET = 0.005f;
	public const float CHIP_WIDTH = 0.03f; // default size of chips (used to evalute next chip's coordinates
	const int CHIPS_WITH_LABEL_NUM = 2; // minimum chips num to make label appears
	const float TILT_TIME = 2.0f; // time passed from recent bet to start tilting the chips
	/// <summary>
	/// Incremented by each add or remove; with CHANGE_CHIPS_DELTA at 1 the value is at least 1
	/// after the increment, so the early return is not taken.
	/// </summary>
	int m_PrevChipsNumCheck = 0;
	float m_FadeStartTime;
	protected bool m_Tilting = false;
	const int CHANGE_CHIPS_DELTA = 1; // minimum number of chips added/removed from stack
	/// <summary>
	/// Built in CheckInit; SplitStacks puts the first hidden chips in the floor stack and the
	/// remainder in this stack, placed after them.
	/// </summary>
	protected ChipCreatorManager.ChipStack m_Stack;
	protected ChipCreatorManager.ChipStack m_FloorStack;
	/// <summary>
	/// Once set by SplitStacks it is kept between calls and lowered by one on each removal.
	/// </summary>
	int m_FloorStackChipsNum = 0;
	bool m_Inited = false;

	/// <summary>
	/// Offset is the position before tilting minus the position at frame 0 of the clip; Euler is
	/// the rotation before tilting; LastKey records that the offset was applied once after the
	/// animation stopped.
	/// </summary>
	protected class AnimDesc
	{
		public Vector3 Offset;
		public bool LastKey;
		public Vector3 Euler;
		public AnimDesc(Vector3 _Offset, Vector3 _Euler)
		{
			Offset = _Offset;
			LastKey = false;
			Euler = _Euler;
		}
	};
	
	/// <summary>
	/// Index 0 is the oldest chip; new chips are appended, so the tail holds the newest ones that
	/// stay visible and tilt.
	/// </summary>
	protected List<Chip> m_Chips = new List<Chip>();
	/// <summary>
	/// Maps each falling chip to the time its push animation starts.
	/// </summary>
	protected Dictionary<Chip, float> m_PushChipInTrayAnimationMap = new Dictionary<Chip, float>();
	protected Dictionary<Chip, AnimDesc> m_TiltChips = new Dictionary<Chip, AnimDesc>();
	protected bool m_TiltMapChanged = true;

	List<Chip> m_VisibleList = new List<Chip>();
	bool m_SetVisibilityRequest = true;


	//
	// INTERNAL
	//

	void Awake()
	{
		DoAwake();
	}

	void Update()
	{
		////////////////////////////////////////////////////////////////////////////////////////////////////
		// fade-out clearing animation
		if (null != m_FadeList)
		{
			// Goes from 1 to 0 over FADE_TIME; 0.1s after the start it is 0.6, and the label alpha
			// is then 0.35, so labels vanish at 0.1875s while chips last until 0.25s.
			float radius = 1.0f - (Time.time - m_FadeStartTime) / FADE_TIME;
			foreach (var chip in m_FadeList)
			{
				if (chip == null)
					continue;
				var color = chip.renderer.material.color;
				color = new Color(color.r, color.g, color.b, radius);
				chip.renderer.material.color = color;

				var labelRenderer = chip.LabelRenderer;
				if (labelRenderer == null)
					continue;
				var labelColor = labelRenderer.material.color;	// labels fad faster, it is made like this beacuse label transparency better to be reached before chip disapear
				labelColor.a = Mathf.Clamp01(radius - FADE_TIME);
				labelRenderer.material.color = labelColor;
			}
			// Chips already returned to the store are skipped so they are not utilized twice.
			if (radius <= 0.0f)
			{
				foreach (var chip in m_FadeList)
				{
					if ((chip != null) && (!chip.InStore))
						chip.Utilize();
				}
				m_FadeList.Clear();
				m_FadeList = null;
			} // eof if (radius <= 0.0f)
		} // eof if (null != m_FadeList)
		
		
		//
		// push animation (new added chips)
		//
		UpdatePushAnimation();
	} // eof void Update()
	
	
	void UpdatePushAnimation(bool _Instant = false)
	{
		if (m_PushChipInTrayAnimationMap.Count == 0)
			return;

		// The first pass drops destroyed chips; the second iterates a copy so finished entries can
		// be removed from the live map.
		Dictionary<Chip, float> tmp = new Dictionary<Chip, float>();
		foreach (var pair in m_PushChipInTrayAnimationMap)
		{
			if (pair.Key != null)
				tmp[pair.Key] = pair.Value;
		}
		m_PushChipInTrayAnimationMap = tmp;

		tmp = new Dictionary<Chip, float>(m_PushChipInTrayAnimationMap);
		foreach (var pair in tmp)
		{
			Chip chip = pair.Key;
			float badge = pair.Value;
			if (chip == null)
				continue;
			// With a start of 10.0 and Time.time 10.15 this is 0.5, so the chip is halfway down
			// from Source to Target.
			float delta = _Instant ? 1.0f : Mathf.Clamp01((Time.time - badge) / PUSH_INT_TRAY_ANIMATION_TIME);
			chip.transform.position = Vector3.Lerp(chip.Source, chip.Target, delta);
			if (delta >= 1.0f)
			{
				// Source is set to Target so that a later shift by StraightChipRemoving moves both
				// points together.
				chip.Source = chip.Target;
				if (m_PushChipInTrayAnimationMap.ContainsKey(chip))
					m_PushChipInTrayAnimationMap.Remove(chip);
			} // eof if (delta >= 1.0f)
		} // eof foreach (var pair in tmp)
	} // eof void UpdatePushAnimation

	
	void LateUpdate()
	{
		// TILTING
		if (((Time.time - m_LastActionTime) > TILT_TIME)
		    && (m_LastActionTime != 0)
		    && !m_Tilting)
		{
			TiltChips();
		}
		
		// VISIBILITY
		if (m_SetVisibilityRequest)
		{
			// All chips are hidden first, then only those in m_VisibleList are shown again.
			m_SetVisibilityRequest = false;
			foreach (var chip in m_Chips)
			{
				if (chip != null)
					chip.Invisible = true;
			}
			foreach (var chip in m_VisibleList)
			{
				if (chip != null)
					chip.Invisible = false;
			}
		}
		
		// stop animations
		bool stopAnimationRequest = false;
		if (m_Tilting)
		{
			// The stop time is measured from the last action: TILT_TIME of waiting plus the length
			// of the last clip.
			if ((GetClips().Length == 0) // tille = false on main pot, but we haven't called ResetTiltChips() causes chips to be invisible
			    || (Time.time - m_LastActionTime) >= GetClips()[GetClips().Length - 1].length + TILT_TIME) // stop titlting animation ater it ends + small time offset
			{
				StopChipAnimations();
				stopAnimationRequest = true;
			}
		}
		
		// While the clip plays it rewrites the transform each frame, so the stored offset is added
		// again in each LateUpdate; after the animation stops it is added once more and LastKey
		// keeps it from being added repeatedly.
		if (m_TiltMapChanged || stopAnimationRequest || (m_Tilting && ((Time.time - m_LastActionTime) <= GetClips()[GetClips().Length - 1].length + TILT_TIME)))
		{ // if animation change or # of chips changes
			foreach (var pair in m_TiltChips)
			{
				Chip chip = pair.Key;
				if (chip == null)
					continue;
				if (chip.Animation.isPlaying || !pair.Value.LastKey)
				{
					chip.transform.position += pair.Value.Offset;
					chip.transform.Rotate(new Vector3(0, 0, 1) * pair.Value.Euler.z);
				}
				if (!pair.Value.LastKey && !chip.Animation.isPlaying)
				{
					pair.Value.LastKey = true;
				}
			} // eof foreach (var pair in m_TiltChips)

			m_TiltMapChanged = false;
		} // eof if (m_MapChanged)
	} // eof void LateUpdate()


	//
	// INTERFACE METHODS
	//

	public void Refresh(PlayerBase _Player)
	{
		CheckInit();
		// Any refresh counts as an action and restores tilted chips before the counts change.
		m_LastActionTime = Time.time;
		ResetTiltChips();
		if (_Player == null || _Player.Leave)
		{
			Clear();
			return;
		} // kill all the chips if player left or null (placeholder)

		Dictionary<ChipType, int> chipsNum = new Dictionary<ChipType, int>();
		// The money is split evenly over the affordable chip types; with 1000 money and 3 types
		// each share is about 333, and each type gets floor(share / its cost) chips.
		double cost = _Player.Money / GetActualChipTypesForChange(_Player);
		chipsNum[ChipType.Red] = Mathf.FloorToInt((float)(cost / ChipInfo().GetChipCostByType(ChipType.Red)));
		chipsNum[ChipType.Green] = Mathf.FloorToInt((float)(cost / ChipInfo().GetChipCostByType(ChipType.Green)));
		chipsNum[ChipType.Blue] = Mathf.FloorToInt((float)(cost / ChipInfo().GetChipCostByType(ChipType.Blue)));
		chipsNum[ChipType.Yellow] = Mathf.FloorToInt((float)(cost / ChipInfo().GetChipCostByType(ChipType.Yellow)));
		chipsNum[ChipType.Purple] = Mathf.FloorToInt((float)(cost / ChipInfo().GetChipCostByType(ChipType.Purple)));
			
		int totalChipsNum = 0;
		foreach (var chipPair in chipsNum.Values)
			totalChipsNum += chipPair;
		if (totalChipsNum > ChipsLimit())
		{
			// The scale factor is computed in floating point, so 25 chips against a limit of 10
			// gives 2.5, and each colour count is then divided by 2.5.
			float delta = (float)totalChipsNum / ChipsLimit();
			foreach (var chipPair in new Dictionary<ChipType, int>(chipsNum).Keys)
			{
				// CeilToInt rounds up, so the sum can end slightly above the limit; 7 / 2.5 gives
				// 3.
				chipsNum[chipPair] = Mathf.CeilToInt(chipsNum[chipPair] / delta);
			}
		}
		foreach (var chipPair in new Dictionary<ChipType, int>(chipsNum).Keys)
		{
			// Chips already in the tray are subtracted and the result is clamped at zero, so a
			// refresh only adds chips and never removes a surplus.
			chipsNum[chipPair] -= ChipNum(chipPair);
			chipsNum[chipPair] = Mathf.Max(0, chipsNum[chipPair]);
		}
				
		foreach (var chipNumPair in chipsNum.Keys)
		{
			int chipsNumber = chipsNum[chipNumPair];
			for (int i = 0; i < chipsNumber; i++)
				AddChipInTheEnd(_Player, chipNumPair, true, true);
		}

		CheckLabel();
		m_PrevChipsNumCheck = 0;
		CheckStackParams();
	} // eof Refresh()
	
	
	public void RemoveChip(PlayerBase _Player, ChipType _Type)
	{
		CheckInit();
		m_PrevChipsNumCheck++;
		if (Mathf.Abs(m_PrevChipsNumCheck) < CHANGE_CHIPS_DELTA)
			return; // to remove animation twitching
		m_PrevChipsNumCheck = 0;
		m_LastActionTime = Time.time;
				
		// An Unknown type still updates the action time but removes nothing.
		if (_Type == ChipType.Unknown)
			return;

		Chip chip = null;
		int deltaIndex = 0;
		// The first, oldest chip of the matching type is picked.
		foreach (var tmpChip in m_Chips) // we remove arbitrary chip
		{
			if (tmpChip == null)
				continue;
			if (tmpChip.Type == _Type)
			{
				chip = tmpChip;
				break;
			}
			deltaIndex++;
		}
		// For a roulette player other than the local account, the newest chip is removed whatever
		// its type.
		if (_Player is PlayerRoulette)
		{
			if (_Player != null && Account.instance != null && _Player.Info != null && _Player.Info.ID != Account.instance.ID)
			if (m_Chips.Count > 0 && m_Chips[m_Chips.Count - 1] != null)
			{
				chip = m_Chips[m_Chips.Count - 1];
			}
		}

		// If no chip was found, the private overload falls back to Refresh.
		RemoveChip(chip, _Player);
	} // eof RemoveChip()


	public void AddChipInTheEnd(PlayerBase _Player, ChipType _ChipType, bool _SequencedAnimation = true, bool _Refresh = false)
	{
		CheckInit();
		m_PrevChipsNumCheck++;
		if (Mathf.Abs(m_PrevChipsNumCheck) < CHANGE_CHIPS_DELTA && !_Refresh)
			return; // to remove animation twitching
		m_PrevChipsNumCheck = 0;
		m_LastActionTime = Time.time;
		ResetTiltChips();
		Chip chipNew = CrtChip(_ChipType, _Player);
		SetupTrayChipLabel(chipNew);

		//
		// chip creation
		//
		if (chipNew == null)
			return;
		
		// In the optimized flow the chip starts hidden and CheckVisibility decides whether it is
		// shown.
		if (UseOptimizedFlow())
			chipNew.Invisible = true;

		chipNew.transform.parent = transform;
		int chipsLimit = ChipsLimit(chipNew);
		// The oldest chip is removed only when the count is already above the limit, so with a
		// limit of 10 the tray settles at 11 chips.
		if (m_Chips.Count > chipsLimit)
		{
			for (int i = 0; i < m_Chips.Count; i++)
			{
				if (m_Chips[i] != null)
				{
					RemoveChip(m_Chips[i], chipNew.Owner);
					break;
				}
			}
		}
		m_Chips.Add(chipNew);
		// Called after the append, so the subclass sees the new chip counted in m_Chips.
		SetupAddedChipTransform(chipNew);

		if (chipNew != null)
		{
			float badge = Time.time;
			if (_SequencedAnimation)
			{
				// The start time comes from the last non-null entry the loop visits plus 0.005s,
				// so chips added in a burst begin their fall staggered.
				foreach (var pair in m_PushChipInTrayAnimationMap)
				{
					if (pair.Key == null)
						continue;
					badge = pair.Value + MINIMUM_PUSH_ANIMATION_TIME_OFFSET;
				}
				m_PushChipInTrayAnimationMap[chipNew] = badge;
				chipNew.Target = chipNew.transform.position;
				// The chip is lifted 0.3 above its slot and drops back to it in
				// UpdatePushAnimation.
				chipNew.Source = chipNew.transform.position + PUSH_INT_TRAY_HEIGHT * Vector3.up;
				chipNew.transform.position = chipNew.Source;
			}
			chipNew.LabelDisabled = false;
		} // eof if (chipNew != null)

		CheckStackParams();
	} // eof AddChipInTheEnd()
	
	
	/// <summary>
	/// Chips still fading from an earlier call are utilized at once, and the tray list is emptied
	/// right away so counts and stacks read zero during the fade.
	/// </summary>
	public void FadeOut()
	{
		m_LastActionTime = Time.time;
		
		if (m_FadeList != null)
		{
			foreach (var chip in m_FadeList)
			{
				if ((chip != null) && (!chip.InStore))
					chip.Utilize();
			}
		}
		m_FadeList = new List<Chip>(m_Chips);
		m_Chips.Clear();
		m_FadeStartTime = Time.time;
		CheckStackParams();
	}
	
	
	/// <summary>
	/// Unlike FadeOut, chips are utilized immediately with no animation.
	/// </summary>
	public void Clear()
	{
		m_PrevChipsNumCheck = 0;
		m_LastActionTime = Time.time;

		foreach (var chip in m_Chips)
		{
			if ((chip != null) && (!chip.InStore))
				chip.Utilize();
		}
		m_Chips.Clear();

		CheckStackParams();
	} // eof Clear()


	//
	// INTERFACE
	//
	
	abstract protected void UtilizeStack(ChipCreatorManager.ChipStack _Stack);
	abstract protected ChipCreatorManager.ChipStack CrtStack(Vector3 _Pos);
	abstract protected Transform InputPosTransform();
	abstract public Vector3 GetInputPos(PlayerBase _Player, ChipType _ChipType = ChipType.Unknown);
	abstract public Quaternion GetInputRot();
	abstract protected Chip CrtChip(ChipType _ChipType, PlayerBase _Player);
	abstract protected void SetupTrayChipLabel(Chip _Chip);
	abstract protected bool UseOptimizedFlow();
	abstract protected int ChipsLimit(Chip _Chip);
	abstract protected int ChipsLimit();
	abstract public Vector3 GetNextPos();
	abstract protected IChipInfoProvider ChipInfo();
	abstract protected AnimationClip[] GetClips();
	abstract protected void SetupAddedChipTransform(Chip _Chip);
	abstract protected void SetupRemovedChip(int _Index);

	
	
	//
	// INTERNAL IMPLEMENTATION
	//

	protected void DoInit()
	{
		// Awake only calls DoAwake, so a subclass has to call this itself.
		m_TrayPos = InputPosTransform();
	} // eof DoInit()

	/// <summary>
	/// Always notifies OnCollectionChanged; only the optimized flow recomputes visibility and sizes
	/// the stacks from the hidden chips, and SplitStacks then divides them between the two stacks.
	/// </summary>
	void CheckStackParams()
	{
		OnCollectionChanged();
			
		if (!UseOptimizedFlow())
			return;

		CheckVisibility();
		if (m_Stack != null)
		{
			List<Chip> invisibleChips = GetInvisibleChips();
			m_Stack.SetHeight(invisibleChips.Count, m_Stack.ChipsToColors(invisibleChips.ToArray()));
			SplitStacks();
		}
	} // eof CheckStackParams()

	/// <summary>
	/// Stops the same tail range that TiltChips animated: the last clips.Length chips.
	/// </summary>
	void StopChipAnimations()
	{
		if (!m_Tilting)
			return;

		AnimationClip[] clips = GetClips();
		if (m_Chips.Count <= clips.Length)
			return;

		for (int i = m_Chips.Count - clips.Length; i < m_Chips.Count; i++)
		{
			Chip chip = m_Chips[i];
			if (chip == null || chip.Animation == null)
				continue;
			chip.Animation.Stop();
		}
	} // eof StopChipAnimations()

	void AddExistingChipInTheEnd(Chip _Chip)
	{
		if (_Chip == null)
			return;
		m_Chips.Add(_Chip);
		_Chip.transform.position = m_TrayPos.transform.position;
		_Chip.transform.position -= new UnityEngine.Vector3(0.035f, 0, 0);
		// The third chip lands 0.055 right of the tray: -0.035 plus 3 times 0.03.
		_Chip.transform.position += m_Chips.Count * new UnityEngine.Vector3(CHIP_WIDTH, 0, 0);
		_Chip.LabelDisabled = false;
		_Chip.transform.localScale = UnityEngine.Vector3.one;
	} // eof AddExistingChipInTheEnd()

	protected virtual void DoAwake()
	{
	} // eof DoAwake()

	protected UnityEngine.Vector3 GetStackCrd()
	{
		return m_TrayPos.transform.position;
	}

	void TiltChips()
	{
		// show all chips / stop all amimation if we had started titling
		ResetTiltChips();

		AnimationClip[] clips = GetClips();
		// Tilting needs more chips than clips; otherwise nothing animates and m_Tilting stays
		// false.
		if (m_Chips.Count <= clips.Length)
			return;

		int startRange = m_Chips.Count - clips.Length;
		int clipIndex = 0;
		for (int i = startRange; i < m_Chips.Count; i++, clipIndex++)
		{
			AnimationClip clip = clips[clipIndex];
			Chip chip = m_Chips[i];
			if (chip == null)
				continue;
			if (chip.Animation == null)
			{
				chip.gameObject.AddComponent<Animation>();
			}
			chip.Animation.clip = clip;
			chip.Animation.playAutomatically = false;

			chip.Animation.AddClip(clip, "tilt");

			Vector3 crd = chip.transform.position;
			Vector3 eulerAngles = chip.transform.eulerAngles;
			// Sampling frame 0 moves the chip to the clip's start pose, so the difference from the
			// saved position is the offset LateUpdate adds back while the clip plays.
			chip.Animation.GetClip("tilt").SampleAnimation(chip.gameObject, 0);
			m_TiltChips[chip] = new AnimDesc(crd - chip.transform.position, eulerAngles);
			m_TiltMapChanged = true;

			chip.Animation.Play("tilt");
			chip.Invisible = false;
		}

		m_Tilting = true;

		CheckStackParams();
	} // eof TiltChips()
	
	/// <summary>
	/// Restores each tilted chip: frame 0 plus the offset gives its original position, the saved
	/// angles are put back, and it is hidden again for the stacks to draw.
	/// </summary>
	void ResetTiltChips()
	{
		foreach (var pair in m_TiltChips)
		{
			Chip chip = pair.Key;
			if (chip == null)
				continue;
			chip.Animation.Stop();
			chip.Animation.GetClip("tilt").SampleAnimation(chip.gameObject, 0);
			chip.Animation.Stop();
			chip.transform.position += pair.Value.Offset;
			chip.transform.eulerAngles = pair.Value.Euler;
			chip.Invisible = true;
		}
		m_TiltChips.Clear();
		m_TiltMapChanged = true;
		m_Tilting = false;
	} // eof ResetTiltChips()
	
	void CheckVisibility()
	{
		if (!UseOptimizedFlow())
			return;
		foreach (var chip in m_VisibleList)
		{
			if (chip != null)
				chip.Invisible = true;
		}
		m_VisibleList.Clear();
		// With 20 chips, 3 clips and 5 chips falling, the 5 newest chips are shown individually.
		int visibleChipsNum = Mathf.Min(m_Chips.Count, Mathf.Max(m_TiltChips.Count, m_PushChipInTrayAnimationMap.Count, GetClips().Length));
		List<Chip> tmp = new List<Chip>(m_Chips);
		
		// When the chip count does not exceed the tilt map size, nothing is removed, so no chip
		// enters the visible list.
		if (tmp.Count > m_TiltChips.Count)
			tmp.RemoveRange(tmp.Count - visibleChipsNum, visibleChipsNum);
		foreach (var chip in m_Chips)
		{
			if ((chip != null) && !tmp.Contains(chip))
				m_VisibleList.Add(chip);
		}
		// The flags are applied in the next LateUpdate.
		m_SetVisibilityRequest = true;
	} // eof CheckVisibility()
	
	void CheckLabel()
	{
		// Up to two chips all show labels; otherwise the newest two are labelled and the chip just
		// before them loses its label, so with 5 chips indexes 4 and 3 are on and 2 is off.
		if (m_Chips.Count <= CHIPS_WITH_LABEL_NUM)
		{
			foreach (var chip in m_Chips)
			{
				if (chip != null)
					chip.LabelDisabled = false;
			}
		}
		else
		{
			for (int i = m_Chips.Count - 1; i >= m_Chips.Count - CHIPS_WITH_LABEL_NUM; i--)
			{
				if (m_Chips[i] != null)
					m_Chips[i].LabelDisabled = false;
			}
			int replacedChip = m_Chips.Count - CHIPS_WITH_LABEL_NUM - 1;
			if (m_Chips[replacedChip] != null)
				m_Chips[replacedChip].LabelDisabled = true;
		}
	} // eof CheckLabel()
	
	void RemoveChip(Chip _Chip, PlayerBase _Player)
	{
		if ((_Chip != null)
		    && !_Chip.InStore)
		{
			// Pending falls are finished instantly so positions are final before the following
			// chips shift left.
			if (m_PushChipInTrayAnimationMap.ContainsKey(_Chip))
				UpdatePushAnimation(true);
			
			int _Index = 0;
			foreach (var chip in m_Chips)
			{
				if (chip == _Chip)
					break;
				_Index++;
			}
			m_Chips.Remove(_Chip);
			
			_Chip.Utilize();
			m_FloorStackChipsNum--;
			
			for (int i = _Index; i < m_Chips.Count; i++)
			{
				if (m_Chips[i] != null)
				{
					if (m_PushChipInTrayAnimationMap.ContainsKey(m_Chips[i]))
						UpdatePushAnimation(true);
					// Each chip after the removed one is moved back by the subclass, one step per
					// removal.
					SetupRemovedChip(i);
				} // eof if (m_Chips[i] != null)
			} // eof for (int i = _Index; i < m_Chips.Count; i++)
			
			// With 7 chips left and 3 tilted, this start is 4; removing index 6 gives deltaTilted
			// 2, so the first entry visited keeps its offset and the other two lose CHIP_WIDTH.
			int floatChipStartIndex = Mathf.Max(0, m_Chips.Count - m_TiltChips.Count);
			int deltaTilted = Mathf.Max(0, _Index - floatChipStartIndex);
			int currentTiltedIndex = 0 - deltaTilted;
			foreach (var pair in m_TiltChips)
			{
				if (currentTiltedIndex + 1 >= 0)
				{
					var chip = pair.Key;
					if (chip == null)
						continue;
					pair.Value.Offset -= new Vector3(CHIP_WIDTH, 0, 0);
				}
				currentTiltedIndex++;
			}
			
			CheckStackParams();
		} // eof if chip != null && not stored
		else
		{
			// A missing or stored chip triggers a full rebuild from the player's money instead.
			if (_Player != null)
				Refresh(_Player);
		}

		// Tilt is undone and labels are recomputed after every removal.
		ResetTiltChips();
		CheckLabel();
	} // eof RemoveChip()
	
	/// <summary>
	/// Counts live chips of one type; destroyed entries are skipped.
	/// </summary>
	int ChipNum(ChipType _Type)
	{
		int result = 0;
		foreach (var chip in m_Chips)
		{
			if (chip == null)
				continue;
			if (chip.Type == _Type)
				result++;
		}
		return result;
	}

	void SplitStacks()
	{
		if (m_Stack == null || m_FloorStack == null)
			return;
		
		List<Chip> invisibleChips = GetInvisibleChips();
		// The floor size is chosen when it reaches zero or below, and becomes zero whenever fewer
		// than 10 chips are hidden; with 14 hidden the floor gets 10 and the main stack 4, placed
		// 0.3 to the right.
		if (m_FloorStackChipsNum <= 0)
			m_FloorStackChipsNum = Mathf.Min(10, invisibleChips.Count);
		
		if (invisibleChips.Count < 10)
			m_FloorStackChipsNum = 0;
		
		List<Chip> floorChips = invisibleChips.GetRange(0, m_FloorStackChipsNum);
		m_FloorStack.SetHeight(floorChips.Count, m_FloorStack.ChipsToColors(floorChips));
		m_FloorStack.SetPos(GetStackCrd());
		invisibleChips.RemoveRange(0, floorChips.Count);
		
		m_Stack.SetHeight(invisibleChips.Count, m_Stack.ChipsToColors(invisibleChips));
		m_Stack.SetPos(GetStackCrd() + CHIP_WIDTH*floorChips.Count*Vector3.right);
	} // eof void SplitStacks()
	
	/// <summary>
	/// Keeps the m_Chips order, so the floor stack takes the oldest hidden chips.
	/// </summary>
	List<Chip> GetInvisibleChips()
	{
		List<Chip> invisibleChips = new List<Chip>(m_Chips);
		
		invisibleChips.RemoveAll(_Chip => m_VisibleList.Contains(_Chip));
		
		return invisibleChips;
	} // eof List<Chip> GetInvisibleChips()

	/// <summary>
	/// Runs once; any earlier stacks are handed back through UtilizeStack before two new ones are
	/// made at the tray coordinate.
	/// </summary>
	void CheckInit()
	{
		if (m_Inited)
			return;
		m_Inited = true;
		
		if (m_Stack != null)
			UtilizeStack(m_Stack);
		if (m_FloorStack != null)
			UtilizeStack(m_FloorStack);
		m_Stack = CrtStack(GetStackCrd());
		m_FloorStack = CrtStack(GetStackCrd());
		CheckStackParams();
	} // eof CheckInit()
	
	/// <summary>
	/// Measured from m_Chips.Count, so when called after the append the first chip sits at the tray
	/// origin and the fourth 0.09 to the right; the random spin is a whole number of degrees from
	/// -90 up to 89.
	/// </summary>
	protected void StraightChipAdding(Chip _NewChip)
	{
		_NewChip.transform.position = m_TrayPos.transform.position + new UnityEngine.Vector3(-1 * CHIP_WIDTH, 0, 0);
		_NewChip.transform.rotation = m_TrayPos.transform.rotation;
		_NewChip.transform.Rotate(0, 0, UnityEngine.Random.Range(-90, 90));
		_NewChip.transform.position += m_Chips.Count * new UnityEngine.Vector3(CHIP_WIDTH, 0, 0);
		_NewChip.transform.localScale = UnityEngine.Vector3.one;
	} // eof StraightChipAdding()

	/// <summary>
	/// Shifting Source and Target as well lets a chip that is still falling land in its new slot.
	/// </summary>
	protected void StraightChipRemoving(int _Index)
	{
		m_Chips[_Index].transform.position -= new UnityEngine.Vector3(CHIP_WIDTH, 0, 0);
		m_Chips[_Index].Source -= new UnityEngine.Vector3(CHIP_WIDTH, 0, 0);
		m_Chips[_Index].Target -= new UnityEngine.Vector3(CHIP_WIDTH, 0, 0);
	} // eof StraightChipRemoving()

	protected virtual void OnCollectionChanged()
	{
	} // eof OnCollectionChanged()

	/// <summary>
	/// Red always counts; each other type adds one when its cost is below the money, so if only
	/// green and blue qualify the result is 3.
	/// </summary>
	int GetActualChipTypesForChange(PlayerBase _Player)
	{
		int result = 1;
		
		if (ChipInfo().GetChipCostByType(ChipType.Green) < _Player.Money)
			result++;
		if (ChipInfo().GetChipCostByType(ChipType.Blue) < _Player.Money)
			result++;
		if (ChipInfo().GetChipCostByType(ChipType.Yellow) < _Player.Money)
			result++;
		if (ChipInfo().GetChipCostByType(ChipType.Purple) < _Player.Money)
			result++;
		
		return result;
	} // eof GetActualChipTypesForChange()
}

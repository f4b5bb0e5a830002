/*
 * Abstract base for the blackjack table animator. It keeps a lazily built map from seat index to
 * Place, and each Place holds Hands keyed by hand id. A Hand owns its cards, chip stacks,
 * insurance stacks, a status banner and its own action pool component. Init must run first: it
 * wires the card and chip stores, the dealer trays, the three player trays and the touch events,
 * and until then Update does nothing. Most public methods queue work on the dealer card pool or on
 * a hand's pool, and the queued callbacks look hands up again when they run. Subclasses supply the
 * concrete animations (deal, stack, payout, split) and the two dealer pools.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public abstract class BlackjackBaseDealerAnimator : MonoBehaviour
{
	/// <summary>
	/// Place key of the dealer, just past the player seats 0..2 that RegisterPlayer accepts. The
	/// expression DEALER_CARD_INDEX - DEALER_CARD_INDEX used throughout evaluates to 0. It serves
	/// as the dealer hand id, the first chip stack, the first insurance stack and the first card
	/// index.
	/// </summary>
	public const int DEALER_CARD_INDEX = 3;
	public const float DELAY_AFTER_DEAL = 1f;
	public const float DELAY_AFTER_DESICION = 1f;

	/// <summary>
	/// Filled in by HandDescriptor.HandMaskRoot with a one-based place, a hand mode of 1..3 and a
	/// literal "{0}" left for a later Format call. For example, place 0 with an unsplit hand gives
	/// "Card11_{0}".
	/// </summary>
	protected const string CARD_PLACE_MASK = "Card{0}{1}_{2}";
	protected const float START_ANIMATION_DEFAULT_DELAY = 1f;
	protected const float STOP_ANIMATION_DEFAULT_DELAY = 0.5f;

	protected const float FIXED_DELTA_TIME = 0.004f;

	/// <summary>
	/// FixCardIndex and FixCardYOffset use these limits. A card index wraps modulo the limit, and
	/// indices at or past the limit get the matching Y offset, so a thirteenth card lands on the
	/// first slot and sits higher.
	/// </summary>
	public const int PLAYER_CARD_PLACE_LIMIT = 12;
	public const int DEALER_CARD_PLACE_LIMIT = 12;
	public const float Y_CARD_OFFSET = 0.02f;
	public const float Y_CARD_OFFSET_DEALER = 0.008f;

	/// <summary>
	/// Filled lazily by GetPlace and GetHand, and emptied only by HardReset. Keys are 0..2 for
	/// players and DEALER_CARD_INDEX for the dealer.
	/// </summary>
	protected Dictionary<int, Place> m_Places;
	protected Blackjack m_BJ;
	protected BlackjackCardStore m_CardStore;
	protected ChipStoreBlackjack m_ChipStore;
	/// <summary>
	/// Set at the end of Init; Update returns early until then.
	/// </summary>
	private bool m_Inited;

	#region INSPECTOR_FIELDS
	[SerializeField] private Transform m_CardStatusPrefabRight;
	[SerializeField] private Transform m_CardStatusPrefabLeft;
	/// <summary>
	/// GetCardConfig searches this list by HandMode and takes the first match. Every mode a hand
	/// can get (Dealer, Default, SplitRight, SplitLeft) needs an entry, because a Hand reads its
	/// config for all layout maths.
	/// </summary>
	[SerializeField] private List<CardHandConfig> m_CardHandsConfig;
	#endregion

	#region TOP_SIDE_CLICKING_RESET_USER_BET_
	/// <summary>
	/// Screen position at touch down. OnScreenTouchUp compares it with the release point to tell a
	/// tap from a drag.
	/// </summary>
	private Vector2 m_TouchDown;
	private bool m_InTouch = false;
	#endregion

	#region PROPERTIESS
	/// <summary>
	/// MaxChipsNumForBet halves this value with integer division before flooring, so a limit of 25
	/// gives 12. Insurance uses that half as its chip-count budget.
	/// </summary>
	public abstract int ChipStackLimit { get;}
	/// <summary>
	/// Gets the max chips number for bet.
	/// </summary>
	/// <value>The max chips num for bet.</value>
	public int MaxChipsNumForBet { get { return Mathf.FloorToInt(ChipStackLimit / 2); } }
	/// <summary>
	/// Init replaces this with an empty list.
	/// </summary>
	public List<Card> DeckCards
	{
		get;
		set;
	}

	/// <summary>
	/// Sequencing queue for dealer-side work. SetClosedDealerCard, DealDiff, DealerWait, Delay and
	/// WaitForChipAnimationsAreDone all append here, and ResetCardAnimations clears it.
	/// </summary>
	protected abstract BlackjackActionsPool DealerCardsActionPool
	{
		get;
	}

	/// <summary>
	/// Queue for dealer chip actions; Idle appends here and ResetCardAnimations clears it.
	/// </summary>
	protected abstract BlackjackActionsPool DealerChipsActionPool
	{
		get;
	}
	#endregion	

	#region INITIALIZE MONO BEHAVIOUR
	/// <summary>
	/// Needs a BlackjackCardStore on this GameObject and a ChipStoreBlackjack in its children. Both
	/// stores are initialised before the dealer trays and player trays, because those receive
	/// m_ChipStore. The touch handlers are subscribed here, and m_Inited is set last.
	/// </summary>
	public virtual void Init(Blackjack _BJ)
	{
		m_BJ = _BJ;
		DeckCards = new List<Card>();

		m_Places = new Dictionary<int, Place>();
		m_CardStore = gameObject.GetComponent<BlackjackCardStore>();
		m_CardStore.Init();
		m_ChipStore = GetComponentInChildren<ChipStoreBlackjack>();
		m_ChipStore.Init(m_BJ);
		m_ChipStore.LookCamera = m_BJ.GUICamera;

		InitDealerTrays();

		// Initialises the trays for seats 0, 1 and 2, the same range RegisterPlayer accepts. Each
		// tray gets its seat index.
		for (int i = 0; i < 3; i++)
		{
			m_BJ.TableSetup.PlayerPlaces[i].TrayPlace.Init(m_ChipStore, m_BJ, m_BJ.TableSetup.TrayMaster, i);
		}		

		m_BJ.Screen.OnTouchDown += OnScreenTouchDown;
		m_BJ.Screen.OnTouchUp += OnScreenTouchUp;

		m_Inited = true;
	}
	#endregion

	#region ABSTRACT
	public abstract void Stack(PlayerBlackjack _Player, double _Bet, Action _OnStart, Action _OnFinish, bool _Instant, int _Hand);

	public abstract void WaitForDecision();

	public abstract void IdleHand(HandDescriptor _Hand);

	public abstract void Deal(int _PlaceIndex, int _Hand, int[] _Hands, CardInfo _CardInfo, Action _OnFinish, bool _Instant);

	public abstract void ViewDealerCard(Action _OnFinish, bool _Instant, bool _Insurance = false);

	public abstract void ClearBank(bool _Instant);

	public abstract void Reset(Action _OnFinish = null);

	public abstract void OpenDealerCard(Action _OnFinish, bool _Instant);

	public abstract void PayoutInsurance(PlayerBlackjack _Player, double _Amount, Action _OnStart, Action _OnFinish, Action _OnCollectWin, bool _Instant, int _Hand);

	public abstract void Payout(PlayerBlackjack _Player, double _WinAmount, int _Hand, Action _OnStart, Action _OnFinish, Action _OnCollectWin, bool _Instant);

	public abstract void GrabBustedCard(int _PlaceIndex, int _Hand, int[] _Hands, bool _Instant, Action _OnFinish = null);

	public abstract void SplitCards(PlayerBlackjack _Player, int _HandSeed, int _Hand1, int _Hand2, CardInfo[] _Cards, Action _OnFinishHand1, Action _OnFinishHand2);

	public abstract void SplitChips(PlayerBlackjack _Player, double _Bet, int _HandSeed, int _Hand1, int _Hand2, Action _OnStart, Action _OnFinish);

	public abstract void PrepareToDeal();

	public abstract void PointHand(HandDescriptor _Hand, bool _Splited, bool _Instant);

	public abstract BlackjackAction CreateBetChipAnimation(
		PlayerBlackjack _Player,
		IChipInfoProvider _ChipInfo,
		ChipStoreBlackjack _ChipStore,
		double _Amount,
		IChipTray _ChipTray,
		IChipFrom _ChipSource,
		Vector3 _To,
		List<Chip> _Chips,
		bool _Instant,
		List<ChipType> _SpecificTypes,
		Action _OnStart,
		Action _OnStageChips,
		Action _OnFinish);

	/// <summary>
	/// Bet calls this with the hand's first stack, its TargetChips, the world position of the
	/// seat's first stack place and the seat tray as the chip source.
	/// </summary>
	protected abstract void UpdateBetStack(Hand _HandOne, List<Chip> _Chips, List<ChipType> _TargetChips, PlayerBlackjack _Player, double _Bet, Action _OnStart, Action _OnFinish, bool _Instant, Vector3 _TargetPos, IChipFrom _ChipBetSource);
	#endregion

	#region PUBLIC
	/// <summary>
	/// Resets hand status.
	/// </summary>
	/// <param name="_Place">Place place to reset.</param>
	/// <param name="_DestroyHandStatus">If set to <c>true</c> _destroy hand status.</param>
	public void ResetHandStatus(int _Place, bool _DestroyHandStatus)
	{
		// An unknown place index is a no-op, so the place is not created here.
		if (!m_Places.ContainsKey(_Place))
		{
			return;
		}

		foreach (Hand hand in m_Places[_Place].Hands.Values)
		{
			// When _DestroyHandStatus is true the visibility change is passed as instant, and the
			// banner is reset to NONE before Remove.
			hand.HandStatus.SetVisibility(true, _DestroyHandStatus);
			hand.HandStatus.SetState(BlackjackHandState.NONE, null);
			if (_DestroyHandStatus)
			{
				hand.HandStatus.Remove();
			}
		}
	}

	/// <summary>
	/// Makes the top chip of a bet stack carry the whole bet as its label. If the chip values do
	/// not add up to the bet, that chip gets a FakeCost covering the gap. For example, a bet of 130
	/// on chips summing 125, with a top chip whose type cost is 25, gives deltaCost 5 and FakeCost
	/// 30. A chip still in the store is left alone.
	/// </summary>
	public static void FixLastBetChip(PlayerBlackjack _Player, IChipInfoProvider _ChipInfo, double _Bet, List<Chip> _Chips)
	{
		if (_Chips == null || _Chips.Count == 0)
		{
			return;
		}

		Chip lastChip = _Chips[_Chips.Count - 1];
		if (lastChip != null && !lastChip.InStore)
		{
			lastChip.LabelDisabled = false;
			lastChip.SetText(_Bet);
			// The bet is truncated to a whole number before the difference is taken.
			long deltaCost = (long)_Bet - ChipMath.GetChipsAmount(_ChipInfo, _Chips);
			if (deltaCost != 0)
			{
				lastChip.FakeCost = _ChipInfo.GetChipCostByType(lastChip.Type) + deltaCost;
			}
			lastChip.SetDefaultLabelPos();
			// Turns the label toward the player's side of the table, then flips it 180 degrees
			// about the up axis.
			lastChip.Label.transform.localRotation = Quaternion.AngleAxis(ChipStoreBase.ChipLabelToPlayerAngle(_Player), Vector3.forward) * Quaternion.AngleAxis(180f, Vector3.up);
		}
	}

	public GUICardStatus CreateCardStatusRight()
	{
		// Returns null when the prefab is not assigned, so callers must handle a missing status.
		return (m_CardStatusPrefabRight == null) ? null : Instantiate(m_CardStatusPrefabRight).GetComponent<GUICardStatus>();
	}

	public GUICardStatus CreateCardStatusLeft()
	{
		return (m_CardStatusPrefabLeft == null) ? null : Instantiate(m_CardStatusPrefabLeft).GetComponent<GUICardStatus>();
	}

	public float ChipWidth()
	{
		return m_ChipStore.ChipWidth();
	}

	public void ResetAnimations(PlayerBlackjack _Player, int _Hand)
	{
		Hand hand = GetHand(_Player, _Hand);
		if (hand != null)
		{
			ResetAnimations(hand);
		}
	}

	/// <summary>
	/// Checks if chip animation is done.
	/// </summary>
	/// <returns><c>true</c>, if animation is done, <c>false</c> otherwise.</returns>
	public bool ChipAnimationsAreDone()
	{
		foreach (Place place in m_Places.Values)
		{
			foreach (Hand hand in place.Hands.Values)
			{
				if (hand.Place != DEALER_CARD_INDEX && !hand.ActionPool.IsEmpty)
				{
					return false;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// GetHand creates the hand when it is missing, and a new hand has an empty pool, so an unknown
	/// hand reports false.
	/// </summary>
	public bool HandHasAnimations(PlayerBlackjack _Player, int _Hand)
	{
		Hand hand = GetHand(_Player, _Hand);
		return hand != null && !hand.ActionPool.IsEmpty;
	}

	/// <summary>
	/// Resets the action pool of every hand in every place, both player and dealer.
	/// </summary>
	public void ResetChipAnimations()
	{
		// create a copy for try from modification
		List<Place> placesCopy = new List<Place>(m_Places.Values);

		foreach (Place place in placesCopy)
		{
			ResetAnimations(place);
		}
	}

	/// <summary>
	/// Sums every stack of the hand (main and double-down) and compares it with the bet as floats
	/// through Mathf.Approximately. The stack count must also be within ChipStackLimit. For
	/// example, stacks of 100 and 50 with 6 chips, a bet of 150 and a limit of 20 give true. A hand
	/// that does not exist yet is created with no chips, so it is valid only for a bet of 0.
	/// </summary>
	public bool ChipNumIsValid(PlayerBlackjack _Player, double _Bet, int _Hand)
	{
		bool result = false;
		List<Chip> chips = GetHand(_Player, _Hand).GeneralList();
		double chipsAmount = ChipMath.GetChipsAmount(m_BJ, chips);

		result = Mathf.Approximately(0f, (float)(chipsAmount - _Bet)) && chips.Count <= ChipStackLimit;

		return result;
	}

	/// <summary>
	/// Uses the player's current HandId and returns the world position of the last chip in the last
	/// stack. When there is no chip it returns a vector with NaN x and y, so callers must test for
	/// NaN rather than zero.
	/// </summary>
	public Vector3 GetChipTopPos(PlayerBlackjack _Player)
	{
		Vector3 result = Vector3.zero;

		List<List<Chip>> chipsStack = GetHand(_Player).Chips;

		if (chipsStack != null && chipsStack.Count > 0 && chipsStack.Last() != null &&
			chipsStack.Last().Count > 0 && chipsStack.Last().Last() != null)
		{
			result = chipsStack.Last().Last().transform.position;
		}
		else
		{
			result = new Vector3(float.NaN, float.NaN);
		}

		return result;
	}

	/// <summary>
	/// Returns the top chip of the first insurance stack, or null when that stack is empty.
	/// </summary>
	public Chip GetTopChipInsurance(PlayerBlackjack _Player, int _Hand)
	{
		Chip result = null;

		List<Chip> chipsStack = GetHand(_Player, _Hand).Insurance[DEALER_CARD_INDEX - DEALER_CARD_INDEX];
		if (chipsStack.Count > 0)
		{
			result = chipsStack[chipsStack.Count - 1];
		}

		return result;
	}

	/// <summary>
	/// Reads only the first stack, so chips added by a double-down in the second stack are never
	/// returned.
	/// </summary>
	public Chip GetTopChip(PlayerBlackjack _Player, int _Hand)
	{
		Chip result = null;

		List<Chip> chipsStack = GetHand(_Player, _Hand).Chips[DEALER_CARD_INDEX - DEALER_CARD_INDEX];

		if (chipsStack.Count > 0)
		{
			result = chipsStack[chipsStack.Count - 1];
		}

		return result;
	}

	/// <summary>
	/// Gets closed dealer card.
	/// </summary>
	/// <returns>The closed dealer card.</returns>
	public Card GetClosedDealerCard()
	{
		// The closed dealer card is the second card (index 1) of dealer hand 0, and it exists only
		// after two cards are dealt. The lookup creates the dealer hand if needed.
		if (GetHand(DEALER_CARD_INDEX, DEALER_CARD_INDEX - DEALER_CARD_INDEX, null).Cards.Count >= 2)
		{
			return GetHand(DEALER_CARD_INDEX, DEALER_CARD_INDEX - DEALER_CARD_INDEX, null).Cards[DEALER_CARD_INDEX - DEALER_CARD_INDEX + 1];
		}

		return null;
	}

	/// <summary>
	/// Sets closed dealer card.
	/// </summary>
	/// <param name="_CardInfo">Card info.</param>
	public void SetClosedDealerCard(CardInfo _CardInfo)
	{
		// The card info is not assigned now. The callback waits in the dealer card pool, then
		// looks up the closed card when it runs and sets its info. If fewer than two cards are
		// there by then, it does nothing.
		BlackjackDealerCallback animation = new BlackjackDealerCallback(() =>
		{
			Card dealerCard = m_BJ.DealerAnimator.GetClosedDealerCard();

			if (dealerCard != null)
			{
				dealerCard.Info = _CardInfo;
			}
		});

		DealerCardsActionPool.Add(animation);
	}

	public void RegisterPlayer(PlayerBlackjack _Player)
	{
		if (_Player == null)
			return;

		// Only seats 0..2 are accepted; other indices are logged and ignored.
		if (_Player.PlaceIndex < 0 || _Player.PlaceIndex > 2)
		{
			Print.LogError("Invlaid player place index: " + _Player.PlaceIndex);
			return;
		}
		// Clears chips, insurance and the seat tray, then refreshes the tray from the player's
		// data.
		ClearPlace(GetPlace(_Player), _Player);
		m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace.Refresh(_Player);
	}

	public void UnregisterPlayer(PlayerBlackjack _Player)
	{
		if (_Player == null)
			return;

		// This is a soft card reset: cards stay in the hand lists and banners are only reset, not
		// removed. ClearPlace then indexes PlayerPlaces with the player's seat, so the seat must
		// be valid.
		ResetCardPlace(_Player.PlaceIndex, false);
		ClearPlace(GetPlace(_Player), _Player);
	}

	public void ResetPlace(PlayerBase _Player)
	{
		// A null player maps to the dealer place, and the place is created if it is missing.
		Place place = GetPlace(_Player);
		ResetChipPlace(place);
	}

	/// <summary>
	/// Hards the reset.
	/// </summary>
	public virtual void HardReset()
	{
		// Animations stop first, so queued card actions no longer run against cards that are
		// utilized next. The order is: card pools, cards and banners per place, the card store,
		// insurance, chip stacks, the bank (instant), then each hand's pool component. Finally all
		// places are dropped, so the next lookup builds fresh hands.
		ResetCardAnimations();

		// Reset cards stuff
		foreach (int placeIndex in m_Places.Keys)
		{
			ResetCardPlace(placeIndex, true);
		}

		m_CardStore.HardReset();

		ResetInsurancesForAll();

		// Reset chips
		List<Place> placesCopy = new List<Place>(m_Places.Values);

		foreach (Place place in placesCopy)
		{
			ResetChipPlace(place);
		}

		ClearBank(true);

		foreach (Place place in m_Places.Values)
		{
			foreach (Hand hand in place.Hands.Values)
			{
				// Destroys the hand's pool component at once; m_Places is cleared right after, so
				// no Hand keeps a destroyed pool.
				hand.Uninitialize();
			}
		}
		m_Places.Clear();
	}

	/// <summary>
	/// Utilizes insurance chips for every place and leaves each hand with one empty insurance
	/// stack.
	/// </summary>
	public void ResetInsurancesForAll()
	{
		List<Place> placesCopy = new List<Place>(m_Places.Values);
		foreach (Place place in placesCopy)
		{
			ResetInsurance(place);
		}
	}

	public void ResetCardAnimations()
	{
		// Resets both dealer pools, then each card's own pool in every hand. Hand chip pools are
		// not touched here.
		DealerCardsActionPool.Reset();
		DealerChipsActionPool.Reset();

		List<Place> placesCopy = new List<Place>(m_Places.Values);
		foreach (Place place in placesCopy)
		{
			List<Hand> handsCopy = new List<Hand>(place.Hands.Values);
			foreach (Hand hand in handsCopy)
			{
				List<Card> cardsCopy = new List<Card>(hand.Cards);
				foreach (Card card in cardsCopy)
				{
					card.ActionsPool.Reset();
				}
			}
		}
	}

	public void DealDiff(PlayerBlackjack _Player, int _Hand, CardInfo[] _Cards, Action _OnFinish, bool _Instant)
	{
		// A null player means the dealer, with no hand list. For a player, the hand numbers from
		// BjInfo select the split layout when a hand has to be created.
		int[] hands = _Player == null ? null : _Player.BjInfo.Hands.Select(hand => hand.Number).ToArray();
		DealDiff(_Player == null ? DEALER_CARD_INDEX : _Player.PlaceIndex, _Hand, hands, _Cards, _OnFinish, _Instant);
	}

	public void SetPoints(PlayerBlackjack _Player, int _Hand, BlackjackHandState _State, bool _HardHand, double _Win = -1, bool _ShowAttentionStatus = false, bool _DontShowBannerForced = false, bool _Jump = false)
	{
		// Two GetHand calls resolve the same hand, because the first creates it if it is missing.
		var handStatus = GetHand(_Player, _Hand).HandStatus;
		handStatus.Jump = _Jump;
		// The fourth argument is true only for a non-null player whose Info.IsAccount is false.
		// The banner hide reason is ManualHide for the dealer or when _DontShowBannerForced is
		// set, and ShowResult otherwise.
		handStatus.SetState(_State, GetHand(_Player, _Hand), _HardHand, _Player != null && !_Player.Info.IsAccount, _Win, (_Player == null || _DontShowBannerForced) ?
			(int)GUIBlackjackCircleTimerBank.HideReasons.ManualHide : (int)GUIBlackjackCircleTimerBank.HideReasons.ShowResult, _ShowAttentionStatus);
	}

	/// <summary>
	/// Matches by reference and counts only hands stored under the dealer place key.
	/// </summary>
	public bool HandIsDealer(Hand _Hand)
	{
		foreach (KeyValuePair<int, Place> keyVal in m_Places)
		{
			foreach (Hand hand in keyVal.Value.Hands.Values)
			{
				if (hand == _Hand && keyVal.Key == DEALER_CARD_INDEX)
				{
					return true;
				}
			}
		}

		return false;
	}

	public HandDescriptor DealerHandDesc()
	{
		// Hand id 0 with null Hands; the HandDescriptor constructor turns that into the list {0}.
		return new HandDescriptor(DEALER_CARD_INDEX, DEALER_CARD_INDEX - DEALER_CARD_INDEX, null);
	}

	public Card FetchCard(CardInfo _CardInfo)
	{
		return m_CardStore.FetchCard(_CardInfo);
	}

	/// <summary>
	/// Cards are added in reverse within each hand, while places and hands follow dictionary
	/// enumeration order.
	/// </summary>
	public List<Card> GetAllCards()
	{
		List<Card> cards = new List<Card>();

		foreach (KeyValuePair<int, Place> keyVal in m_Places)
		{
			foreach (KeyValuePair<int, Hand> hand in keyVal.Value.Hands)
			{
				for (int i = hand.Value.Cards.Count - 1; i >= 0; i--)
				{
					cards.Add(hand.Value.Cards[i]);
				}
			}
		}

		return cards;
	}

	/// <summary>
	/// Determines whether cards is animating.
	/// </summary>
	/// <returns><c>true</c> if is cards animating; otherwise, <c>false</c>.</returns>
	public bool CardsIsAnimating()
	{
		foreach (Place place in m_Places.Values)
		{
			foreach (KeyValuePair<int, Hand> hand in place.Hands)
			{
				foreach (Card card in hand.Value.Cards)
				{
					if (!card.ActionsPool.IsEmpty)
					{
						return true;
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// A null or empty list shows every hand's banner. Otherwise only hands matched by
	/// HandDescriptor.Same are shown and the rest are hidden. Same compares place, hand id and
	/// hand-list length only.
	/// </summary>
	public void EnableScoresVisibilityForHands(List<HandDescriptor> _Hands, bool _Instant)
	{
		foreach (KeyValuePair<int, Place> keyVal in m_Places)
		{
			foreach (KeyValuePair<int, Hand> keyValHand in keyVal.Value.Hands)
			{
				if (_Hands != null && _Hands.Count > 0)
				{
					bool visible = false;
					foreach (HandDescriptor hand in _Hands)
					{
						if (HandDescriptor.Same(hand, keyValHand.Value.HandDesc))
						{
							visible = true;
							break;
						}
					}
					keyValHand.Value.HandStatus.SetVisibility(visible, _Instant);
				}
				else
				{
					keyValHand.Value.HandStatus.SetVisibility(true, _Instant);
				}
			}
		}
	}

	/// <summary>
	/// Determines whether cards are valid the specified _Hand.
	/// </summary>
	/// <returns><c>true</c> if cards are valid; otherwise, <c>false</c>.</returns>
	/// <param name="_Hand">_Hand descriptor.</param>
	/// <param name="_Cards">Cards to check against current state.</param>
	public bool CardsAreValid(HandDescriptor _Hand, List<CardInfo> _Cards)
	{
		// GetHand creates the hand when it is missing, so a new hand compares as having no cards.
		Hand hand = GetHand(_Hand);

		if (hand == null)
		{
			return false;
		}

		// Cards are compared by position, and a different count fails at once.
		if (_Cards.Count != hand.Cards.Count)
		{
			return false;
		}

		for (int i = 0; i < _Cards.Count; i++)
		{
			CardInfo targetInfo = _Cards[i];
			CardInfo currInfo = hand.Cards[i].Info;

			// closed dealer card
			if (targetInfo == null && currInfo != null || targetInfo != null && currInfo == null)
			{
				return false;
			}

			if (targetInfo == null && currInfo == null)
			{
				continue;
			}

			if (targetInfo.Suite == currInfo.Suite && targetInfo.Value == currInfo.Value)
			{
				continue;
			}

			return false;
		}

		return true;
	}

	/// <summary>
	/// Example: player card index 5 gives 0, and index 12 gives Y_CARD_OFFSET (0.02). The dealer
	/// uses its own limit and the smaller 0.008 lift.
	/// </summary>
	public float FixCardYOffset(HandDescriptor _Desc, int _CardIndex)
	{
		float result;
		if (_Desc.PlaceIndex == DEALER_CARD_INDEX)
		{
			result = _CardIndex < DEALER_CARD_PLACE_LIMIT ? 0f : Y_CARD_OFFSET_DEALER;
		}
		else
		{
			result = _CardIndex < PLAYER_CARD_PLACE_LIMIT ? 0f : Y_CARD_OFFSET;
		}
		return result;
	}

	public int FixCardIndex(HandDescriptor _Desc, int _CardIndex)
	{
		// Example: player card index 13 with a limit of 12 gives slot 1.
		return _Desc.PlaceIndex == DEALER_CARD_INDEX ? _CardIndex % DEALER_CARD_PLACE_LIMIT : _CardIndex % PLAYER_CARD_PLACE_LIMIT;
	}

	public void WaitForChipAnimationsAreDone()
	{
		// Puts a BlackjackDealerWaitForChips action in the dealer card pool, in sequence with the
		// dealer card actions already queued there.
		DealerCardsActionPool.Add(new BlackjackDealerWaitForChips(m_BJ));
	}

	public void Delay(float _Delay, bool _Instant, System.Action _OnFinish = null)
	{
		DealerCardsActionPool.Add(new BlackjackCardDelay(_Delay, _Instant, _OnFinish));
	}

	public void Deal(PlayerBlackjack _Player, int _Hand, CardInfo _CardInfo, Action _OnFinish, bool _Instant)
	{
		// A null player deals to the dealer place with no hand list. Otherwise the player's hand
		// numbers choose the split layout for a newly created hand.
		int[] hands = _Player == null ? null : _Player.BjInfo.Hands.Select(hand => hand.Number).ToArray();
		Deal(_Player == null ? DEALER_CARD_INDEX : _Player.PlaceIndex, _Hand, hands, _CardInfo, _OnFinish, _Instant);
	}

	public void Idle(int _Hand, float _WaitTime, bool _Instant, Action _OnFinish)
	{
		// The idle action goes to the shared dealer chip pool, not to a hand pool.
		BlackjackChipIdleAnimation idleChip = new BlackjackChipIdleAnimation(_WaitTime, null, _OnFinish, _Instant);
		DealerChipsActionPool.Add(idleChip);
	}

	/// <summary>
	/// The bet is truncated to a whole number. Chips come from the seat tray and go to the first
	/// stack place of the seat's hand layout. A non-null player is required.
	/// </summary>
	public void Bet(PlayerBlackjack _Player, double _Bet, Action _OnStart, Action _OnFinish, bool _Instant, int _Hand)
	{
		UpdateBetStack(
			GetHand(_Player, _Hand),
			GetHand(_Player, _Hand).Chips[DEALER_CARD_INDEX - DEALER_CARD_INDEX],
			GetHand(_Player, _Hand).TargetChips,
			_Player,
			(long)_Bet,
			_OnStart,
			_OnFinish,
			_Instant,
			m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].GetHand(_Hand, _Player.BjInfo.Hands).StackPlaces[DEALER_CARD_INDEX - DEALER_CARD_INDEX].position,
			m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace);
	}

	public void Insurance(PlayerBlackjack _Player, double _Amount, Action _OnStart, Action _OnFinish, bool _Instant, int _Hand)
	{
		// The work runs only when this callback is reached in the hand's pool. At that point it
		// records the target amount and utilizes the existing insurance chips of every hand at the
		// seat.
		BlackjackDealerCallback dealerCallback = new BlackjackDealerCallback(() =>
		{
			Place place = GetPlace(_Player);
			Hand hand = GetHand(_Player, _Hand);
			hand.TargetInsurance = _Amount;
			ResetInsurance(place);

			// We should have max possible chip count for current betting
			// Get chip to store if can. If it's big count, try to change it
			// and then get chips

			float diff = Mathf.Approximately(0f, (float)_Amount) ? 1f : (float)(ChipMath.GetChipsAmount(m_BJ, hand.Chips[DEALER_CARD_INDEX - DEALER_CARD_INDEX]) / _Amount);

			int maxInsuranceChipsCountForBet = Mathf.Approximately(0f, diff) ? MaxChipsNumForBet : Mathf.RoundToInt((float)MaxChipsNumForBet / diff);

			List<ChipType> targetChips = ChipMath.ChangeChips(m_BJ, (long)_Amount, true, maxInsuranceChipsCountForBet);

			// When the amount breaks into no chips, both callbacks fire at once and nothing is
			// animated.
			if (targetChips.Count == 0)
			{
				if (_OnStart != null)
					_OnStart();
				if (_OnFinish != null)
					_OnFinish();

				return;
			}

			BlackjackAction action = CreateBetChipAnimation(_Player, m_BJ, m_ChipStore, _Amount,
				m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace, m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace,
				m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].Insurance.position, hand.Insurance[DEALER_CARD_INDEX - DEALER_CARD_INDEX], _Instant, targetChips, _OnStart, null, _OnFinish);
			// The chip animation joins the hand's pool when the callback runs, not when Insurance
			// is called.
			hand.ActionPool.Add(action);
		});
		GetHand(_Player, _Hand).ActionPool.Add(dealerCallback);
	}

	public void Doubledown(PlayerBlackjack _Player, double _Bet, Action _OnStart, Action _OnFinish, bool _Instant, int _Hand)
	{
		BlackjackDealerCallback dealerCallback = new BlackjackDealerCallback(() =>
		{
			Hand hand = GetHand(_Player, _Hand);
			// Makes sure a second stack (index 1) exists for the doubled chips.
			if (hand.Chips.Count < DEALER_CARD_INDEX - DEALER_CARD_INDEX + 2)
			{
				hand.Chips.Add(new List<Chip>());
			}

			// let's get chips type for doubledowned bet (will NOT work with multiple hands, we have to add all chips into targetChips list)
			List<ChipType> targetChips = ChipMath.ChipListToTypeList(hand.Chips[DEALER_CARD_INDEX - DEALER_CARD_INDEX]);
			hand.TargetChips.AddRange(targetChips);

			// Half of _Bet is animated, so _Bet is the total after doubling. For example, 200 puts
			// 100 onto stack 1 at StackPlaces[1].
			BlackjackAction action = CreateBetChipAnimation(
				_Player, m_BJ, m_ChipStore, 0.5 * _Bet, m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace,
				m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace,
				m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].GetHand(_Hand, _Player.BjInfo.Hands).StackPlaces[DEALER_CARD_INDEX - DEALER_CARD_INDEX + 1].position,
				hand.Chips[DEALER_CARD_INDEX - DEALER_CARD_INDEX + 1], _Instant, targetChips, _OnStart, null, _OnFinish);
			GetHand(_Player, _Hand).ActionPool.Add(action);
		});
		GetHand(_Player, _Hand).ActionPool.Add(dealerCallback);
	}

	/// <summary>
	/// Deals card to specific place diff state and completes.
	/// </summary>
	/// <param name="_PlaceIndex">Player place.</param>
	/// <param name="_Hand">Player hand number.</param>
	/// <param name="_Hands">Player current hand numbers total list needed for mobile split.</param>
	/// <param name="_TargetCards">Final state cards to show for the place.</param>
	/// <param name="_OnFinish">Oncomplete.</param>
	/// <param name="_Instant">If set to <c>true</c> instant.</param>
	public void DealDiff(int _PlaceIndex, int _Hand, int[] _Hands, CardInfo[] _TargetCards, Action _OnFinish, bool _Instant)
	{
		// The whole diff runs later, as a callback in the dealer card pool, against the hand as it
		// is at that moment.
		BlackjackDealerCallback dealerCallback = new BlackjackDealerCallback(() =>
		{
			Hand hand = GetHand(_PlaceIndex, _Hand, _Hands);
			List<Card> cards = hand.Cards;

			int offset = 0;

			// Applies when the dealer's second card is still face down and the target holds at
			// least two cards. Setting the closed card info and opening it are both queued on the
			// dealer card pool, and the opening refreshes the scores.
			if (_PlaceIndex == DEALER_CARD_INDEX &&      // dealer
				cards.Count >= 2 && _TargetCards.Length >= 2 &&  // should deal second any dealer card
				cards[1].Info == null)                           // opened dealer card
			{
				SetClosedDealerCard(_TargetCards[1]);
				OpenDealerCard(() =>
				{
					hand.HandStatus.UpdateScores(_Instant);
				}, _Instant);
			}

			// Existing cards are overwritten in place, up to the shorter of the two lengths. Cards
			// beyond the target length are left as they are.
			for (; offset < cards.Count && offset < _TargetCards.Length; offset++)
			{
				cards[offset].Info = _TargetCards[offset];
			}

			// Every missing card except the last is dealt with no callback, so _OnFinish fires
			// only once. For example, 2 shown and 4 target cards give Deal(target[2]) and then
			// Deal(target[3], _OnFinish).
			for (; offset < _TargetCards.Length - 1; offset++)
			{
				Deal(_PlaceIndex, _Hand, _Hands, _TargetCards[offset], null, _Instant);
			}

			if (offset < _TargetCards.Length)
			{
				Deal(_PlaceIndex, _Hand, _Hands, _TargetCards[offset], _OnFinish, _Instant);
			}
			else
			{
				// Nothing was left to deal, so a queued callback refreshes the scores and then
				// reports completion.
				DealerWait(() =>
				{
					hand.HandStatus.UpdateScores(_Instant);

					if (_OnFinish != null)
						_OnFinish();
				});
			}
		});

		DealerCardsActionPool.Add(dealerCallback);
	}

	public void DealerWait(Action _OnStart)
	{
		// Queues _OnStart as a callback, so it runs when the dealer card pool reaches it.
		DealerCardsActionPool.Add(new BlackjackDealerCallback(_OnStart));
	}

	public Card GetOpenedDealerCard()
	{
		// The open dealer card is index 0, returned only once both dealer cards exist.
		if (GetHand(DEALER_CARD_INDEX, DEALER_CARD_INDEX - DEALER_CARD_INDEX, null).Cards.Count >= 2)
		{
			return GetHand(DEALER_CARD_INDEX, DEALER_CARD_INDEX - DEALER_CARD_INDEX, null).Cards[DEALER_CARD_INDEX - DEALER_CARD_INDEX];
		}

		return null;
	}
	#endregion

	#region PRIVATE STATIC

	/// <summary>
	/// Per-mode layout settings for the card arc, read through GetCardConfig.
	/// </summary>
	[System.Serializable]
	public class CardHandConfig
	{
		public CardHandConfig() {}

		/// <summary>
		/// Gets the delta angle. Delta angle.
		/// For current card count (_CardCount).
		/// </summary>
		/// <returns>The delta angle.</returns>
		/// <param name="_CardCount">Card count.</param>
		public float GetDeltaAngle(int _CardCount)
		{
			// Spacing grows as the hand holds fewer cards than m_CardCount. With m_CardCount 5,
			// m_DeltaAngle 3 and m_DeltaAngleMin 10, two cards are spaced 19 degrees apart, and
			// five or more cards are spaced 10 apart.
			return Mathf.Max(0, m_CardCount - _CardCount) * m_DeltaAngle + m_DeltaAngleMin;
		}

		public HandMode Mode { get { return m_HandMode; } }

		public float CardRotationOffset { get { return m_CardRotationOffset; } }
		public float DeltaAngle2 { get { return m_DeltaAngle2; } }
		public float Radius { get { return m_Radius; } }
		public int MaxCardCount { get { return m_CardCount; } }
		public float AllCardsAngleOffset { get { return m_AllCardAngleOffset; } }
		public float SpreadDeltaAngle { get { return m_SpreadDeltaAngle; } }

		#region INSPECTOR_FIELDS
		[SerializeField] private HandMode m_HandMode;
		[SerializeField] private float m_DeltaAngle;
		[SerializeField] private float m_DeltaAngle2;
		[SerializeField] private float m_DeltaAngleMin;
		[SerializeField] private float m_AllCardAngleOffset;
		[SerializeField] private float m_CardRotationOffset;
		[SerializeField] private float m_Radius;
		[SerializeField] private int m_CardCount;
		[SerializeField] private float m_SpreadDeltaAngle;
		#endregion
	}

	/// <summary>
	/// GetHand picks Dealer for the dealer place and Default for an unsplit player hand. In a
	/// split, the first id in the hand list gets SplitRight and the others get SplitLeft.
	/// </summary>
	public enum HandMode
	{
		SplitRight = 0,
		SplitLeft,
		Default,
		Dealer
	}

	protected enum ClipSmooth
	{
		LINEAR = 0,
		LEFT,
		RIGHT
	}

	public delegate List<Chip> GetChipsDelegate();
	#endregion

	#region PRIVATE CLASSES
	public class HandDescriptor
	{
		/// <summary>
		/// A null or empty hand list is replaced by {HandId}, so Hands is never null after
		/// construction.
		/// </summary>
		public HandDescriptor(int _PlaceIndex, int _HandId, int[] _Hands) { PlaceIndex = _PlaceIndex; HandId = _HandId; if (_Hands != null && _Hands.Length > 0) Hands = _Hands; else Hands = new int[] { _HandId }; }
		public int PlaceIndex { get; set; }
		public int HandId { get; set; }
		public int[] Hands { get; set; }

		public HandDescriptor Clone() { return new HandDescriptor(PlaceIndex, HandId, Hands.Clone() as int[]); }
		public static bool Same(HandDescriptor _A, HandDescriptor _B)
		{
			if (_A == null || _B == null)
				return false;

			// Compares hand-list lengths, not contents.
			return _A.PlaceIndex == _B.PlaceIndex && _A.HandId == _B.HandId && _A.Hands.Length == _B.Hands.Length;
		}
		public bool IsSplitedHand() { return Hands != null && Hands.Length > 1; }
		/// <summary>
		/// Returns 0 for an unsplit hand and also for an id that is not found, so 0 does not tell
		/// these two cases apart.
		/// </summary>
		public int IndexOfHandId(int _Id)
		{
			if (Hands == null || Hands.Length <= 1)
				return 0;

			for (int i = 0; i < Hands.Length; i++)
			{
				if (_Id == Hands[i])
				{
					return i;
				}
			}

			return 0;
		}
		public override string ToString() { return string.Format("P:{0}, H:{1}, L:{2}", PlaceIndex, HandId, Hands.Length); }

		public string HandMaskRoot()
		{
			// Mode 1 is unsplit, 2 is the first hand of a split and 3 is any other split hand.
			// Example: place 2 with hands {4, 7} and id 7 gives "Card33_{0}".
			int handMode = 1;

			if (Hands != null && Hands.Length > 1)
			{
				if (Hands[0] == HandId)
				{
					handMode = 2;
				}
				else
				{
					handMode = 3;
				}
			}

			return string.Format(CARD_PLACE_MASK, PlaceIndex + 1, handMode, "{0}");
		}
	}

	/// <summary>
	/// One seat, or the dealer. Hands are keyed by hand id.
	/// </summary>
	public class Place
	{
		public Place() { }
		public int PlaceIndex { get; set; }

		public Dictionary<int, Hand> Hands = new Dictionary<int, Hand>();
	}

	/// <summary>
	/// Runtime state of one hand: cards, chip stacks (index 0 is the bet, index 1 the double-down),
	/// insurance stacks, banner, pool and arc layout.
	/// </summary>
	public class Hand
	{
		/// <summary>
		/// GetCardPosition lifts each later card by this step, so card n sits n * 0.002 higher.
		/// </summary>
		public const float VERTICAL_CARD_OFFSET = 0.002f;
		private const float CARD_WIDTH = 0.55f;
		private const float CARD_HEIGHT = 0.73f;

		public int Id;
		public int Place;
		private CardHandConfig m_CardConfig;
		private Func<HandMode, CardHandConfig> m_ConfigRequest;
		private Blackjack m_Bj;
		/// <summary>
		/// Starts at the scores place position in BottomPoint's local frame. Update then eases it
		/// toward the last visible card.
		/// </summary>
		private Vector3 m_UpPos;

		public HandDescriptor HandDesc { get; private set; }
		public Transform CardRoot { get; private set; }
		public Transform UpperPoint { get; private set; }
		public Transform BottomPoint { get; private set; }
		public HandMode Mode { get; private set; }
		public List<Card> Cards = new List<Card>();
		public GUIHandStatus HandStatus { get; private set; }
		public Transform ScoresPlace { get; private set; }
		public List<ChipType> TargetChips { get; set; }
		public double TargetInsurance { get; set; }
		public List<List<Chip>> Chips { get; set; }
		public BlackjackActionsPool ActionPool { get; set; }
		public List<List<Chip>> Insurance { get; set; }

		public Hand(Transform _CardRoot, Transform _UpperPoint, Transform _BottomPoint, HandMode _HandMode, Func<HandMode, CardHandConfig> _ConfigRequest,
			GUIHandStatus _HandStatus, Transform _ScoresPlace, HandDescriptor _Desc, Blackjack _Bj)
		{
			HandDesc = _Desc;
			CardRoot = _CardRoot;
			UpperPoint = _UpperPoint;
			BottomPoint = _BottomPoint;
			Mode = _HandMode;
			HandStatus = _HandStatus;
			ScoresPlace = _ScoresPlace;
			m_Bj = _Bj;
			m_ConfigRequest = _ConfigRequest;
			// The config is resolved once, here. Mode has a private setter, so it never changes
			// afterwards.
			m_CardConfig = m_ConfigRequest(CurrMode());

			m_UpPos = GetCentralPoint();

			Chips = new List<List<Chip>>();
			Chips.Add(new List<Chip>());
			// Each hand adds its own pool component to the dealer animator's GameObject, and
			// Uninitialize removes it.
			ActionPool = m_Bj.DealerAnimator.gameObject.AddComponent<BlackjackActionsPool>();

			TargetChips = new List<ChipType>();
			Insurance = new List<List<Chip>>();
			Insurance.Add(new List<Chip>());
		}

		public void Reset()
		{
			Cards.Clear();
			HandStatus.SetState(BlackjackHandState.NONE, this);
		}

		public void Update()
		{
			// Moves m_UpPos toward a point fixed relative to the last card shown in the hand. It
			// does nothing while no card is visible.
			int lastIndex = IndexOfLastViewCardInHand();

			if (lastIndex != -1)
			{
				Matrix4x4 cardLocalToWorld = Matrix4x4.TRS(Cards[lastIndex].transform.localPosition, Cards[lastIndex].transform.localRotation, Vector3.one);
				// The offset is applied in the card's own frame, so the target follows the card's
				// rotation.
				Matrix4x4 fix = Matrix4x4.TRS(new Vector3(-0.288f, 0f, -0.322f), Quaternion.identity, Vector3.one);
				Matrix4x4 fixedCardLocalToWorld = cardLocalToWorld * fix;
				Vector3 target = fixedCardLocalToWorld.GetPosition();
				Vector3 diff = target - m_UpPos;
				float magn = diff.magnitude;
				// Within 0.05 the point snaps to the target. Otherwise it moves at most 3 units
				// per second (10 * 0.3 * deltaTime), which is about 0.05 per frame at 60 fps.
				if (magn < 0.05f)
				{
					m_UpPos = target;
				}
				else
				{
					diff.Normalize();
					m_UpPos = m_UpPos + diff * Mathf.Min(magn, 10f * 0.3f * Time.deltaTime);
				}
			}
		}

		/// <summary>
		/// Destroys the action pool.
		/// </summary>
		public void Uninitialize()
		{
			if (ActionPool != null)
			{
				UnityEngine.Object.DestroyImmediate(ActionPool);
			}
		}

		public Quaternion ToCamQuaternion()
		{
			// Camera rotation, then 180 degrees about Y, then 90 degrees about X.
			return m_Bj.GUICamera.transform.rotation * Quaternion.AngleAxis(180f, new Vector3(0f, 1f, 0f)) * Quaternion.AngleAxis(90f, new Vector3(1f, 0f, 0f));
		}

		public Vector3 GetHandStatusPos(bool _Right = true)
		{
			return HumanHandStatusPlace(_Right);
		}

		/// <summary>
		/// Builds the local transform of one card on the arc. It uses the arc angle and position,
		/// plus an extra SpreadDeltaAngle yaw on selected cards.
		/// </summary>
		public Matrix4x4 RoundInterpolateMethod(int _CardIndex, int _CardCount)
		{
			float angle = GetAngle(_CardIndex, _CardCount, CurrMode());
			Vector3 pos = GetCardPosition(_CardIndex, _CardCount, CurrMode());

			int mult = 0;

			// With a positive spread, every card except the first gets the extra yaw. When the
			// hand overflows MaxCardCount, only indices past count minus max get it. For example,
			// max 5 and count 7 give the yaw to index 3 but not to index 2.
			if (m_CardConfig.SpreadDeltaAngle > 0f)
			{
				if (_CardCount > m_CardConfig.MaxCardCount)
				{
					if (_CardIndex > _CardCount - m_CardConfig.MaxCardCount)
						mult = 1;
				}
				else
				{
					if (_CardIndex != 0)
						mult = 1;
				}
			}
			// With a negative spread, every card except the last gets the extra yaw.
			if (m_CardConfig.SpreadDeltaAngle < 0f)
			{
				if (_CardIndex != _CardCount - 1)
					mult = 1;
			}
			Quaternion deltaDistance = Quaternion.AngleAxis(mult * m_CardConfig.SpreadDeltaAngle, Vector3.up);

			Quaternion cardRotation = GetCardRotation(angle, CurrMode()) * deltaDistance;
			Matrix4x4 transform = new Matrix4x4();
			transform.SetTRS(pos, cardRotation, Vector3.one);

			return transform;
		}

		public Quaternion GetCardRotation(int _CardIndex, int _CardCount)
		{
			return GetCardRotation(GetAngle(_CardIndex, _CardCount, CurrMode()), CurrMode());
		}

		public Quaternion GetCardRotation(float _Angle, HandMode _Mode)
		{
			// Yaw by the arc angle, followed by the config's fixed rotation offset, both about the
			// up axis.
			return Quaternion.AngleAxis(_Angle, Vector3.up) * Quaternion.AngleAxis(m_CardConfig.CardRotationOffset, Vector3.up);
		}

		public HandMode CurrMode()
		{
			return Mode;
		}

		/// <summary>
		/// Generals list with chips for all splited stacks.
		/// </summary>
		/// <returns>The list.</returns>
		public List<Chip> GeneralList()
		{
			// A new list with every stack's chips in stack order.
			List<Chip> result = new List<Chip>();
			foreach (List<Chip> chipsStack in Chips)
			{
				result.AddRange(chipsStack);
			}
			return result;
		}

		/// <summary>
		/// Returns a world point beside the outermost column of visible cards. It returns
		/// Vector3.zero when there are no cards or none is visible.
		/// </summary>
		public Vector3 CardsScoresPlace(bool _Right)
		{
			if (Cards.Count == 0)
			{
				return Vector3.zero;
			}

			float currX = Cards[0].transform.localPosition.x;
			float threshold = 0.03f;
			List<Card> closestCards = new List<Card>();
			foreach (Card card in Cards)
			{
				if (!card.ViewInHand)
				{
					continue;
				}

				// Cards within 0.03 in local x of the current column join it. A card further out
				// toward the requested side starts a new column: smaller x for the right, larger x
				// for the left.
				float currDeltaX = card.transform.localPosition.x - currX;
				if (Mathf.Abs(currDeltaX) <= threshold)
				{
					closestCards.Add(card);
				}
				else if (currDeltaX < 0 && _Right || currDeltaX > 0 && !_Right)
				{
					closestCards.Clear();
					closestCards.Add(card);
					currX = card.transform.localPosition.x;
				}
			}

			if (closestCards.Count == 0)
			{
				return Vector3.zero;
			}

			// Uses the card of that column with the largest local z.
			Card highestCard = closestCards[0];
			foreach (Card card in closestCards)
			{
				if (card.transform.localPosition.z > highestCard.transform.localPosition.z)
				{
					highestCard = card;
				}
			}

			var deltaV = new Vector3(-1f * 0.55f / 2, 0f, 0.73f / 2);

			if (_Right)
			{
				Vector3 targetRight = deltaV;

				Vector3 checkVect = Vector3.up;
				Vector3 rotated = highestCard.transform.rotation * checkVect;

				// If the card's up axis points downward, the right offset uses the opposite z
				// edge.
				if (Vector3.Dot(checkVect, rotated) < 0f)
				{
					targetRight = new Vector3(-1f * 0.55f / 2, 0f, -1f * 0.73f / 2);
				}

				return highestCard.transform.position + highestCard.transform.rotation * targetRight;
			}
			else
			{
				Vector3 targetLeft = new Vector3(1f * 0.55f / 2, 0f, 0.73f / 2);
				return highestCard.transform.position + highestCard.transform.rotation * targetLeft;
			}
		}

		/// <summary>
		/// Works like CardsScoresPlace with different limits. Cards more than 0.09 away in z from
		/// the first card are ignored, and columns use a 0.09 x tolerance. It takes the first card
		/// of the column and offsets to its negative-z edge, pulled in by 0.055 on both axes.
		/// </summary>
		private Vector3 HumanHandStatusPlace(bool _Right)
		{
			if (Cards.Count == 0 || Cards[0] == null)
			{
				return Vector3.zero;
			}

			const float amendment = 0.055f;
			float currZ = Cards[0].transform.localPosition.z;
			float currX = Cards[0].transform.localPosition.x;
			float threshold = 0.09f;
			List<Card> closestCards = new List<Card>();
			foreach (Card card in Cards)
			{
				if (!card.ViewInHand)
				{
					continue;
				}

				if (Mathf.Abs(card.transform.localPosition.z - currZ) > threshold)
					continue;

				float currDeltaX = card.transform.localPosition.x - currX;
				if (Mathf.Abs(currDeltaX) <= threshold)
				{
					closestCards.Add(card);
				}
				else if (currDeltaX < 0 && _Right || currDeltaX > 0 && !_Right)
				{
					closestCards.Clear();
					closestCards.Add(card);
					currX = card.transform.localPosition.x;
				}
			}

			if (closestCards.Count == 0)
			{
				return Vector3.zero;
			}

			Card card0 = closestCards[0];

			Vector3 tv;
			if (_Right)
			{
				tv = card0.transform.rotation * new Vector3(-1f * 0.55f / 2 + amendment, 0f, -1f * 0.73f / 2 + amendment);
			}
			else
			{
				tv = card0.transform.rotation * new Vector3(1f * 0.55f / 2 - amendment, 0f, -1f * 0.73f / 2 + amendment);
			}

			return card0.transform.position + tv;
		}

		/// <summary>
		/// Gets the most up point of the hand in wolrld coordinates.
		/// </summary>
		/// <returns>The central point.</returns>

		private Vector3 GetCentralPoint()
		{
			Matrix4x4 worldToBottomPoint = BottomPoint.localToWorldMatrix.inverse;
			Matrix4x4 worldScoreToLocalScore = ScoresPlace.localToWorldMatrix;
			Matrix4x4 bottomScore = worldToBottomPoint * worldScoreToLocalScore;

			return bottomScore.GetPosition();
		}

		/// <summary>
		/// Gets the card position.
		/// </summary>
		/// <returns>The card position.</returns>
		/// <param name="_CardIndex">_Card index.</param>
		/// <param name="_CardCount">_Card count.</param>
		/// <param name="_Mode">_Mode.</param>
		private Vector3 GetCardPosition(int _CardIndex, int _CardCount, HandMode _Mode)
		{
			Vector3 yOffset = Vector3.up * _CardIndex * VERTICAL_CARD_OFFSET;
			// The arc position plus the per-index lift, so higher indices are drawn above lower
			// ones.
			return GetCardPosition(GetAngle(_CardIndex, _CardCount, _Mode), m_CardConfig.Radius) + yOffset;
		}

		/// <summary>
		/// Gets the card position.
		/// </summary>
		/// <returns>The card position.</returns>
		/// <param name="_Angle">Angle.</param>
		/// <param name="_Radius">Radius.</param>
		private Vector3 GetCardPosition(float _Angle, float _Radius)
		{
			// Degrees to radians. The point lies on a circle of radius R that touches the origin:
			// 0 degrees gives (0, 0, 0), and 90 degrees gives (-R, 0, R).
			const float Rad = 0.017453292f;
			float rad = Rad * _Angle;

			return new Vector3(-Mathf.Sin(rad), 0f, 1 - Mathf.Cos(rad)) * _Radius;
		}

		/// <summary>
		/// Gets the angle.
		/// </summary>
		/// <returns>The angle.</returns>
		/// <param name="_CardIndex">_Card index.</param>
		/// <param name="_CardCount">_Card count.</param>
		/// <param name="_Mode">_Mode.</param>
		private float GetAngle(int _CardIndex, int _CardCount, HandMode _Mode)
		{
			float allCardsAngle,
			  currCardAngle;

			// Example config: max 5, delta 3, minimum 10, DeltaAngle2 4, offset 0.5. Three cards
			// use a spacing of 16 and a span of 32, so card 1 gets 16 - 16 = 0, which centres the
			// fan.
			if (_CardCount <= m_CardConfig.MaxCardCount)
			{
				allCardsAngle = (_CardCount - 1) * m_CardConfig.GetDeltaAngle(_CardCount);
				currCardAngle = _CardIndex * m_CardConfig.GetDeltaAngle(_CardCount);
			}
			else
			{
				// Overflow example with seven cards: num = 2 and spacing 10. The span is 4 * 10 +
				// 2 * 4 = 48, and card 3 gets 2 * 4 + 1 * 10 = 18, shifted by -24, so -6. The
				// first num cards are packed at DeltaAngle2.
				int num = Mathf.Max(0, _CardCount - m_CardConfig.MaxCardCount);
				allCardsAngle = (m_CardConfig.MaxCardCount - 1) * m_CardConfig.GetDeltaAngle(_CardCount) + num * m_CardConfig.DeltaAngle2;
				currCardAngle = Mathf.Min(_CardIndex, num) * m_CardConfig.DeltaAngle2 + Mathf.Max(0, _CardIndex - num) * m_CardConfig.GetDeltaAngle(_CardCount);
			}

			return currCardAngle - allCardsAngle * m_CardConfig.AllCardsAngleOffset;
		}

		/// <summary>
		/// Indexes the of last view card in hand.
		/// Works only if cards visible completes one by one.
		/// </summary>
		/// <returns>The of last view card in hand.</returns>
		private int IndexOfLastViewCardInHand()
		{
			// Example: visibility [true, true, false, true] gives 1. It gives -1 when the first
			// card is hidden or the hand has no cards.
			int result = -1;

			foreach (Card card in Cards)
			{
				if (!card.ViewInHand)
				{
					return result;
				}

				++result;
			}

			return result;
		}
	}
	#endregion

	#region EVENTS_
	/// <summary>
	/// Drives each hand's up-point easing every frame, once Init has run.
	/// </summary>
	private void Update()
	{
		if (!m_Inited)
			return;

		foreach (KeyValuePair<int, Place> place in m_Places)
		{
			foreach (KeyValuePair<int, Hand> hand in place.Value.Hands)
			{
				hand.Value.Update();
			}
		}
	}

	/// <summary>
	/// Raises the screen touch down event.
	/// </summary>
	/// <param name="_Event">Event.</param>
	private void OnScreenTouchDown(UIEvent _Event)
	{
		m_TouchDown = _Event.Position;
		m_InTouch = true;
	}

	/// <summary>
	/// Raises the screen touch up event.
	/// </summary>
	/// <param name="_Event">Event.</param>
	private void OnScreenTouchUp(UIEvent _Event)
	{
		// Only the local account's player counts, and only while in game. A release less than 35
		// units from the touch-down point counts as a tap.
		if (m_InTouch)
		{
			PlayerBlackjack player = m_BJ.GetPlayerByID<PlayerBlackjack>(Account.instance.ID);

			if (player != null && PlayerBaseExtension.InGame(player))
			{
				float movingLength = (_Event.Position - m_TouchDown).magnitude;

				if (movingLength < 35f)
				{
					// The release point becomes a ray from the GUI camera, tested only against
					// hands at the player's own seat.
					Vector3 wposCamera = UICamera.Camera.WorldToScreenPoint(_Event.Position);
					IntersectionMathUtils.Line clicklLine = IntersectionMathUtils.CameraLine(m_BJ.GUICamera.Camera, wposCamera);

					foreach (Place place in m_Places.Values)
					{
						if (place.PlaceIndex != player.PlaceIndex)
						{
							continue;
						}
						foreach (Hand hand in place.Hands.Values)
						{
							// Tests the first bet stack and the first insurance stack of each hand
							// as capsules. The first hit shows the values and returns.
							if (hand.Chips.Count > 0 && hand.Chips[0].Count > 0 && IntersectionMathUtils.TestLineCapsuleIntersection(clicklLine, IntersectionMathUtils.Chips2Capsule(hand.Chips[0])))
							{
								ShowTempStackValues(place);
								return;
							}
							else if (hand.Insurance.Count > 0 && hand.Insurance[0].Count > 0 && IntersectionMathUtils.TestLineCapsuleIntersection(clicklLine, IntersectionMathUtils.Chips2Capsule(hand.Insurance[0])))
							{
								ShowTempStackValues(place);
								return;
							}
						}
					}
				}
			}
		}
		m_InTouch = false;
	}
	#endregion

	#region PRIVATE_
	private void ShowTempStackValues(Place _Place)
	{
		// Looks the seat's player up again and shows nothing unless that player is in game.
		PlayerBlackjack player = m_BJ.GetPlayerByPlace<PlayerBlackjack>(_Place.PlaceIndex);
		if (player == null || !PlayerBaseExtension.InGame(player))
		{
			return;
		}

		m_BJ.Miscellaneous.ShowStackValue(player, true);
		m_BJ.Miscellaneous.ShowInsuranceValue(player);
	}

	protected void TransferChips(PlayerBlackjack _Player, int _HandFrom, int _HandTo)
	{
		// The destination's current chips are utilized first. The destination then takes a new
		// outer list holding the same stack lists as the source, and the source gets one fresh
		// empty stack. Target chips are copied and the insurance target is moved, but insurance
		// chips stay where they are.
		foreach (List<Chip> chipsStack in GetHand(_Player, _HandTo).Chips)
		{
			foreach (Chip chip in chipsStack)
			{
				if (chip != null && !chip.InStore)
				{
					chip.Utilize();
				}
			}
		}

		GetHand(_Player, _HandTo).Chips = new List<List<Chip>>(GetHand(_Player, _HandFrom).Chips);

		GetHand(_Player, _HandFrom).Chips.Clear();
		GetHand(_Player, _HandFrom).Chips.Add(new List<Chip>());

		GetHand(_Player, _HandTo).TargetChips = new List<ChipType>(GetHand(_Player, _HandFrom).TargetChips);
		GetHand(_Player, _HandTo).TargetInsurance = GetHand(_Player, _HandFrom).TargetInsurance;
		GetHand(_Player, _HandFrom).TargetChips = new List<ChipType>();
		GetHand(_Player, _HandFrom).TargetInsurance = 0d;
	}

	/// <summary>
	/// Gets the card config.
	/// </summary>
	/// <returns>The card config.</returns>
	/// <param name="_Mode">_Mode.</param>
	private CardHandConfig GetCardConfig(HandMode _Mode)
	{
		// Returns the first entry whose Mode matches, or null when there is none.
		foreach (CardHandConfig config in m_CardHandsConfig)
		{
			if (config.Mode == _Mode)
			{
				return config;
			}
		}

		return null;
	}

	private void InitDealerTrays()
	{
		// Ten start values drawn from the first five chip categories in the order 0, 1, 2, 3, 4,
		// 2, 1, 0, 4, 3. ChipCategories must return at least five entries.
		long[] startValues = new long[10];
		long[] chipCategories = m_BJ.ChipCategories();
		startValues[0] = chipCategories[0];
		startValues[1] = chipCategories[1];
		startValues[2] = chipCategories[2];
		startValues[3] = chipCategories[3];
		startValues[4] = chipCategories[4];
		startValues[5] = chipCategories[2];
		startValues[6] = chipCategories[1];
		startValues[7] = chipCategories[0];
		startValues[8] = chipCategories[4];
		startValues[9] = chipCategories[3];

		int i = 0;
		foreach (BlackjackDealerTray tray in m_BJ.TableSetup.DealerTrays)
		{
			double startValue = 0;
			if (startValues.Length > i)
			{
				startValue = startValues[i];
			}
			tray.Initialize(m_BJ, m_ChipStore, startValue);
			// Trays past the tenth wrap around, so tray 10 gets the same value as tray 0.
			++i;
			if (i == startValues.Length)
				i = 0;
		}
	}

	/// <summary>
	/// Gets the hand.
	/// </summary>
	/// <returns>The hand.</returns>
	/// <param name="_Hand">_Hand.</param>
	protected Hand GetHand(HandDescriptor _Hand)
	{
		// Creates the hand if it is missing, using the descriptor's hand list.
		return GetHand(_Hand.PlaceIndex, _Hand.HandId, _Hand.Hands);
	}

	protected Hand GetHand(PlayerBlackjack _Player, int _HandId)
	{
		if (_Player == null)
		{
			// A null player means the dealer, with a one-element hand list, so the dealer hand is
			// never split.
			return GetHand(DEALER_CARD_INDEX, _HandId, new int[] { _HandId });
		}
		int[] hands = _Player.BjInfo.Hands.Select(_Hand => _Hand.Number).ToArray();
		return GetHand(_Player.PlaceIndex, _HandId, hands);
	}

	protected Hand GetHand(PlayerBlackjack _Player)
	{
		// A null player maps to dealer hand 0. A player maps to its current HandId.
		if (_Player == null)
		{
			return GetHand(DEALER_CARD_INDEX, 0, new int[1]);
		}
		int[] hands = _Player.BjInfo.Hands.Select(_Hand => _Hand.Number).ToArray();
		return GetHand(_Player.PlaceIndex, _Player.HandId, hands);
	}

	protected Place GetPlace(int _PlaceIndex)
	{
		// Any index is accepted and gets a new empty Place.
		if (!m_Places.ContainsKey(_PlaceIndex))
		{
			// for current place index
			m_Places.Add(_PlaceIndex, new Place() { PlaceIndex = _PlaceIndex });
		}
		return m_Places[_PlaceIndex];
	}

	protected Place GetPlace(PlayerBase _Player)
	{
		if (_Player == null)
		{
			return GetPlace(DEALER_CARD_INDEX);
		}
		return GetPlace(_Player.PlaceIndex);
	}

	/// <summary>
	/// Every lookup path ends here, and a missing hand is built on the spot. Building it creates a
	/// CardRoot object at the card place, instantiates a banner, picks the mode, then registers and
	/// shows the hand. The hand list matters only at creation; a hand found by id keeps its first
	/// mode and descriptor.
	/// </summary>
	protected Hand GetHand(int _PlaceIndex, int _HandId, int[] _Hands)
	{
		Place place = GetPlace(_PlaceIndex);

		if (!place.Hands.ContainsKey(_HandId))
		{
			GameObject newCardRoot = new GameObject("CardRoot");
			// cardIn is where the cards rest and becomes BottomPoint. cardTo becomes UpperPoint.
			Transform cardIn = _PlaceIndex == DEALER_CARD_INDEX ? m_BJ.TableSetup.DealersHand : m_BJ.TableSetup.PlayerPlaces[_PlaceIndex].GetHand(_HandId, _Hands).CardPlace;
			Transform cardTo = _PlaceIndex == DEALER_CARD_INDEX ? m_BJ.TableSetup.DealerCardUpPoint : m_BJ.TableSetup.UpPlayerPoint;
			newCardRoot.transform.parent = transform;
			newCardRoot.transform.position = cardIn.position;
			newCardRoot.transform.rotation = cardIn.rotation;
			GUIHandStatus banner = GUIHandStatus.Instantiate(m_BJ);

			HandMode handMode = _PlaceIndex == DEALER_CARD_INDEX ? HandMode.Dealer : HandMode.Default;

			if (_Hands != null && _Hands.Length > 1)
			{
				if (_Hands[0] == _HandId)
				{
					handMode = HandMode.SplitRight;
				}
				else
				{
					handMode = HandMode.SplitLeft;
				}
			}

			Transform handScorePlace = _PlaceIndex == DEALER_CARD_INDEX ? m_BJ.TableSetup.DealerScoresPlace : m_BJ.TableSetup.PlayerPlaces[_PlaceIndex].GetHand(_HandId, _Hands).ScoresPlace;

			HandDescriptor desc = new HandDescriptor(_PlaceIndex, _HandId, _Hands);
			Hand hand = new Hand(
				newCardRoot.transform, cardTo, cardIn,
				handMode, GetCardConfig, banner, handScorePlace, desc, m_BJ
			);
			hand.Id = _HandId;
			hand.Place = _PlaceIndex;

			m_Places[_PlaceIndex].Hands.Add(_HandId, hand);
			hand.HandStatus.SetVisibility(true, false);
		}

		return m_Places[_PlaceIndex].Hands[_HandId];
	}

	private void ClearPlace(Place _Place, PlayerBase _Player)
	{
		// Needs a non-null player, because the seat tray is indexed by its PlaceIndex.
		ResetChipPlace(_Place);
		m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace.Clear();
	}

	protected void ResetHand(Hand _Hand)
	{
		// The pool is reset first, then each chip not in the store is utilized. The hand is left
		// with exactly one empty stack and no targets, which keeps Chips[0] valid.
		ResetAnimations(_Hand);
		foreach (List<Chip> chips in _Hand.Chips)
		{
			foreach (Chip chip in chips)
			{
				if (chip != null && !chip.InStore)
				{
					chip.Utilize();
				}
			}

			chips.Clear();
		}
		_Hand.Chips.Clear();
		_Hand.Chips.Add(new List<Chip>());

		_Hand.TargetChips.Clear();
		_Hand.TargetInsurance = 0d;
	}

	private void ResetAnimations(Place _Place)
	{
		// create a copy for try from modification
		List<Hand> handsCopy = new List<Hand>(_Place.Hands.Values);

		foreach (Hand hand in handsCopy)
		{
			ResetAnimations(hand);
		}
	}

	private void ResetAnimations(Hand _Hand)
	{
		_Hand.ActionPool.Reset();
	}

	private void ResetChipPlace(Place _Place)
	{
		// Clears insurance for every hand at the place, then resets each hand's chips.
		ResetInsurance(_Place);

		foreach (Hand hand in _Place.Hands.Values)
		{
			ResetHand(hand);
		}
	}

	protected void ResetInsurance(Place _Place)
	{
		// Leaves each hand with exactly one empty insurance stack, so Insurance[0] stays valid.
		foreach (Hand hand in _Place.Hands.Values)
		{
			foreach (List<Chip> chips in hand.Insurance)
			{
				foreach (Chip chip in chips)
				{
					if (chip != null && !chip.InStore)
					{
						chip.Utilize();
					}
				}
				chips.Clear();
			}
			hand.Insurance.Clear();
			hand.Insurance.Add(new List<Chip>());
		}
	}

	/// <summary>
	/// Resets the state of the player.
	/// Can hard reset/instant clear cards.
	/// </summary>
	/// <param name="_Place">Place index.</param>
	/// <param name="_Hard">If set to <c>true</c> _hard.</param>
	private void ResetCardPlace(int _Place, bool _Hard)
	{
		// An unknown place is a no-op and is not created.
		if (!m_Places.ContainsKey(_Place))
		{
			return;
		}

		// A hard reset utilizes every card and empties the lists. A soft reset leaves cards in
		// place. Either way banners are reset, and a hard reset also removes them.
		if (_Hard)
		{
			foreach (Hand hand in m_Places[_Place].Hands.Values)
			{
				foreach (Card card in hand.Cards)
				{
					if (card != null)
					{
						card.Utilize();
					}
				}

				hand.Cards.Clear();
			}
		}

		ResetHandStatus(_Place, _Hard);
	}

	#endregion
}

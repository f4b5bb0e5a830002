using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// Implements dealer animations for real scene
/// </summary>
public class BlackjackRealDealerAnimator : BlackjackBaseDealerAnimator
{
	/// <summary>
	/// Last time we won, we need to grab cards after the win replay
	/// </summary>
	public float LastBetAnimationStartTime
	{
		get;
		set;
	}

	private BlackjackActionsPool m_DealerPool;

	/// <summary>
	/// Win payouts whose combined chip count goes past this number are taken back as a separate
	/// stack (see PayoutWin).
	/// </summary>
	public override int ChipStackLimit
	{
	    get { return 12; }
	}

	protected override BlackjackActionsPool DealerCardsActionPool
	{
		get
		{
			return m_DealerPool;
		}
	}

	protected override BlackjackActionsPool DealerChipsActionPool
	{
		get
		{
			return m_DealerPool;
		}
	}

	private Dictionary<string, Transform> m_CardPlaces = new Dictionary<string, Transform>();

	//player hands avatars, found under PlayerHands
	private List<PlayerHandsAvatar> m_PlayerHands = new List<PlayerHandsAvatar>();

	private Dealer Dealer
	{
		get { return m_BJ.Dealer; }
	}

	/// <summary>
	/// Call it from state that returns lo layer PreDeal, we can preload cards before deal
	/// </summary>
	public Card PrefetchCard(CardValue _Value, CardSuite _Suite)
	{
		return m_CardStore.FetchCard(new CardInfo(_Suite, _Value));
	}

	public void UtilizeCard(Card _Card)
	{
	    m_CardStore.UtilizeCard(_Card);
	}

    /// <summary>
    /// Generates origin point for a card on deck
    /// </summary>
    public Vector3 TopOrigin()
    {
        return new Vector3(0f, 0f, -2.86f);
    }

	public override void HardReset()
	{
		base.HardReset();
		m_BJ.Dealer.Reset();
	}

	/// <summary>
	/// Initialize the dealer - feching all components, needed to work with the cards/chips animations
	/// </summary>
    public override void Init(Blackjack _BJ)
    {
		base.Init(_BJ);

        // This expects at least three children under PlayerHands, one avatar per seat, in
        // PlaceIndex order. m_PlayerHands is later indexed by _Player.PlaceIndex.
        Transform PlayerHands = this.transform.FindChild("PlayerHands");
        m_PlayerHands.Add(PlayerHands.GetChild(0).GetComponent<PlayerHandsAvatar>());
        m_PlayerHands.Add(PlayerHands.GetChild(1).GetComponent<PlayerHandsAvatar>());
        m_PlayerHands.Add(PlayerHands.GetChild(2).GetComponent<PlayerHandsAvatar>());

        m_DealerPool = this.gameObject.AddComponent<BlackjackActionsPool>();
        
		Transform CardPlaces = this.transform.FindChild("CardPlaces");

        // Places 1 to 3 are player seats with up to three hands each, and place 4 is the dealer.
        // Each hand has card slots 01 to 12, and a missing slot is logged and skipped rather than
        // stopping the init.
        for (int p = 1; p <= 4; p++)
            for (int h = 1; h <= 3; ++h)
            {
                //the dealer place has a single hand only
                if (p == 4 && h > 1)
                    continue;

                //card places have to be consistent
                for (int c = 1; c <= 12; ++c)
                {
                    // The slot number is padded to two digits, so slot 7 becomes "07". This has to
                    // match the padding done in GetCardPlace, or lookups miss.
                    string Place = c < 10 ? "0" + c : c.ToString();

                    string Name = string.Format(CARD_PLACE_MASK, p, h, Place);
                    Transform CardPlace = CardPlaces.FindChild(Name);

                    if (CardPlace == null)
                    {
                        Print.LogError("Couldn't find card place: " + Name);
                        continue;
                    }

                    m_CardPlaces[Name] = CardPlace;

                    //load closed card, applicable to dealer hand only
                    if (p == 4)
                    {
                        string ClosedName = Name + "Closed";
                        CardPlace = CardPlaces.FindChild(ClosedName);
                        if (CardPlace != null)
                            m_CardPlaces[ClosedName] = CardPlace;
                    }
                }
            }
    }

    /// <summary>
    /// Returns an existing transform name for the selected place
    /// </summary>
    public Transform GetCardPlace(HandDescriptor _Desc, int _CardIndex)
    {
        //if card place is out of bounds - use the last cardplace as source
        _CardIndex = FixCardIndex(_Desc, _CardIndex);
        // _CardIndex is zero-based but slot names are one-based and two digits. Index 8 maps to
        // "09" and index 9 maps to "10".
        string Place = string.Format(_Desc.HandMaskRoot(), _CardIndex < 9 ? "0" + (_CardIndex + 1).ToString() : (_CardIndex + 1).ToString());
        if (!m_CardPlaces.ContainsKey(Place) || m_CardPlaces[Place] == null)
        {
            Print.LogError("GetCardPlace is null: " + Place);
            return null;
        }

        return m_CardPlaces[Place];
    }
	
	/// <summary>
	/// Physical dealer animations
	/// Point cards and bet
	/// </summary>
    public override void PointHand(HandDescriptor _Hand, bool _Splited, bool _Instant)
    {
        // The seed gets its own instant flag when it runs, which can differ from _Instant. That is
        // why the dealer call uses _InstantExit.
        BlackjackDealerSeed Seed = new BlackjackDealerSeed(m_BJ, (Action _Exit, bool _InstantExit) =>
        {
            Dealer.PointHand(_Hand, _Splited, _InstantExit, delegate()
                {
                    _Exit();
                });
        }, _Instant);

        DealerCardsActionPool.Add(Seed);
    }

	/// <summary>
	/// Raise dealer hand at wait for decision position
	/// </summary>
	public override void WaitForDecision()
	{
		BlackjackDealerSeed Seed = new BlackjackDealerSeed(m_BJ, (Action _Exit, bool _Instant)=>
		{
			Dealer.WaitForDecision(_Exit);
		}, false);
		
		DealerCardsActionPool.Add(Seed);
	}

	/// <summary>
	/// Dealer raises the hand to make cards more distinguishable
	/// </summary>
    public override void IdleHand(HandDescriptor _Hand)
    {
        BlackjackDealerSeed Seed = new BlackjackDealerSeed(m_BJ, (Action _Exit, bool _Instant) =>
        {
            Dealer.IdleHand(_Hand, _Exit);
        }, false);
        DealerCardsActionPool.Add(Seed);
    }
	
	/// <summary>
	/// Collects cards from the dealer table and returns them to deck
	/// </summary>
	public override void Reset(Action _OnFinish = null)
	{
        // This raises the dealer hand first so that collection starts from the decision pose. The
        // wait then holds the queue until the actions queued earlier have finished.
        WaitForDecision();

        BlackjackDealerWait PwardOutWait = new BlackjackDealerWait(m_BJ);
        BlackjackCardDelay CardDelay = new BlackjackCardDelay(0.5f, false);
        BlackjackHumanDealerCollectCardsAction CollectAction = new BlackjackHumanDealerCollectCardsAction(m_BJ, GetAllCards, () =>
        {
            // Hand models and their score and status displays are cleared only after every card
            // has been collected, so they don't vanish while the cards are still moving.
            foreach (KeyValuePair<int, Place> P in m_Places)
                foreach (Hand C in P.Value.Hands.Values)
                    C.Reset();

            //just clear top layer
            EnableScoresVisibilityForHands(null, false);

            foreach (KeyValuePair<int, BlackjackBaseDealerAnimator.Place> Place in m_Places)
                foreach (BlackjackBaseDealerAnimator.Hand Hand in Place.Value.Hands.Values)
                    Hand.HandStatus.SetState(BlackjackHandState.NONE, Hand, false, false);
        }
        , _OnFinish);

        DealerCardsActionPool.Add(PwardOutWait);
        DealerCardsActionPool.Add(CardDelay);
        DealerCardsActionPool.Add(CollectAction);
    }

	/// <summary>
	/// All cards are cleared
	/// </summary>
	public override void ClearBank(bool _Instant)
	{
	}
	
	/// <summary>
    /// Show closed card to dealer (called after dealer deal if dealer doesn't have blackjack)
	/// </summary>
	public override void ViewDealerCard(Action _OnFinish, bool _Instant, bool _Insurance = false)
    {
        // Without _Insurance, only the wait-for-insurance pose is queued and _OnFinish is never
        // called from this path.
        if (!_Insurance)
        {
            //show wait insurance animation
            BlackjackDealerSeed Seed = new BlackjackDealerSeed(m_BJ, (Action _Exit, bool _InstantAction) =>
                {
                    Dealer.Insurance(_InstantAction, _Exit);
                }, _Instant);
            
            DealerCardsActionPool.Add(Seed);
            return;
        }
        
        //view insurance cards exactly like the view dealer card
        BlackjackDealerCallback Callback = new BlackjackDealerCallback(() =>
        {
            
            // _Insurance is always true here because of the early return above, so the closed
            // dealer card is the one used.
            Card C = _Insurance ? GetClosedDealerCard() : m_Places[3].Hands[0].Cards[0];

            // With no card to view, _OnFinish is still called so the waiting caller is not left
            // hanging.
            if (C == null)
            {
                if (_OnFinish != null) _OnFinish();
                return;
            }

            BlackjackHumanDealerViewCardAction Action = new BlackjackHumanDealerViewCardAction(Dealer, _Instant, () =>
            {
                if (_OnFinish != null) _OnFinish();

            });

            DealerCardsActionPool.Add(Action);
        });
        
        DealerCardsActionPool.Add(Callback);
    }

    /// <summary>
    /// Open close card and add it to the opened hand
    /// </summary>
    public override void OpenDealerCard(Action _OnFinish, bool _Instant)
    {
        // The cards are looked up when the callback runs, not when it is queued, so deals queued
        // earlier are already in place.
        BlackjackDealerCallback Callback = new BlackjackDealerCallback(() =>
        {
            
            Card Closed = GetClosedDealerCard();
            Card Opened = GetOpenedDealerCard();

            if (Closed == null || Opened == null)
            {
                if (_OnFinish != null) _OnFinish();
                return;
            }

            BlackjackHumanDealerOpenCardAction Action = new BlackjackHumanDealerOpenCardAction(Closed, Opened, Dealer, _Instant, _OnFinish);
            DealerCardsActionPool.Add(Action);

        });
        
        DealerCardsActionPool.Add(Callback);
    }
    
    /// <summary>
    /// Delas the card from the dealer's deck to the desired hand
    /// </summary>
    /// <param name="_OnFinish">Action to call incase the card is in its place</param>
    public override void Deal(int _PlaceIndex, int _Hand, int[] _Hands, CardInfo _CardInfo, Action _OnFinish, bool _Instant)
    {
        //fetch from the pool
        BlackjackHumanDealerDealAction Adding = new BlackjackHumanDealerDealAction(m_BJ, _CardInfo, null, () =>
        {
            //update scores for current hand
            GetHand(_PlaceIndex, _Hand, _Hands).HandStatus.UpdateScores(_Instant, true);
            
            if (_OnFinish != null)
                _OnFinish();
        }, _Instant, GetHand(_PlaceIndex, _Hand, _Hands));
        
        DealerCardsActionPool.Add(Adding);
    }

    /// <summary>
    /// Splits the cards into 2 new hands
    /// </summary>
    public override void SplitCards(PlayerBlackjack _Player, int _HandSeed, int _Hand1, int _Hand2, CardInfo[] _Cards, Action _OnFinishHand1, Action _OnFinishHand2)
    {
        Hand SeedHand = GetHand(_Player, _HandSeed);
        Hand CardHand0 = GetHand(_Player, _Hand1);
        Hand CardHand1 = GetHand(_Player, _Hand2);

        BlackjackDealerWait Wait = new BlackjackDealerWait(m_BJ, null, () =>
        {
            // A split needs exactly two cards in the seed hand. Otherwise both finish callbacks
            // fire at once so the flow can go on.
            if (SeedHand == null ||
                SeedHand.Cards == null ||
                SeedHand.Cards.Count != 2)
            {
                if (_OnFinishHand1 != null)
                    _OnFinishHand1();

                if (_OnFinishHand2 != null)
                    _OnFinishHand2();

                return;
            }

            BlackjackHumanDealerSplitCardsAction Split = new BlackjackHumanDealerSplitCardsAction(SeedHand, CardHand0, CardHand1, Dealer);
            // Only the first dealt card passes true as its last argument. The second card passes
            // false.
            BlackjackHumanDealerDealAction DealCard0 = new BlackjackHumanDealerDealAction(m_BJ, _Cards[0], null, _OnFinishHand1, false, CardHand0, true);
            BlackjackHumanDealerDealAction DealCard1 = new BlackjackHumanDealerDealAction(m_BJ, _Cards[1], null, _OnFinishHand2, false, CardHand1, false);

            // The order matters: the cards are separated first, then one card is dealt onto each
            // new hand.
            DealerCardsActionPool.Add(Split);
            DealerCardsActionPool.Add(DealCard0);
            DealerCardsActionPool.Add(DealCard1);

        }, false);
        DealerCardsActionPool.Add(Wait);
    }

	/// <summary>
    /// Prepares dealer  to the deal, hides idle cards
	/// </summary>
	public override void PrepareToDeal()
    {
        BlackjackDealerSeed Seed = new BlackjackDealerSeed(m_BJ, (Action _Exit, bool _Instant) =>
        {
            Dealer.PrepareToDeal(_Exit);
        }, false);
        DealerCardsActionPool.Add(Seed);
    }
	
	/// <summary>
	/// Move busted player card to the dealer deck
	/// </summary>
	public override void GrabBustedCard(int _PlaceIndex, int _Hand, int[] _Hands, bool _Instant, Action _OnFinish = null)
	{
        BlackjackDealerWait Wait = new BlackjackDealerWait(m_BJ);
        BlackjackHumanDealerCollectCardsAction Collect = new BlackjackHumanDealerCollectCardsAction(m_BJ, ()=>
        {
            Hand H = GetHand(_PlaceIndex, _Hand, _Hands);
            // The list is copied and reversed, so the top card is collected first and the hand's
            // own list is not changed.
            List<Card> Cards = new List<Card>(H.Cards);
            Cards.Reverse();
            return Cards;
        }, null, () =>
        {
            // The hand is looked up again when the action finishes, and a null hand is tolerated.
            Hand H = GetHand(_PlaceIndex, _Hand, _Hands);
            if (H != null)
                H.Reset();

            if (_OnFinish != null)
                _OnFinish();
        });

        DealerCardsActionPool.Add(Wait);
        DealerCardsActionPool.Add(Collect);
	}
	
	/// <summary>
	/// Add chips from the players tray to the current hand
	/// </summary>
	public override BlackjackAction CreateBetChipAnimation(PlayerBlackjack _Player, IChipInfoProvider _ChipInfo, ChipStoreBlackjack _ChipStore, double _Amount,
	                                    IChipTray _ChipTray, IChipFrom _ChipSource, Vector3 _To, List<Chip> _Chips, bool _Instant, List<ChipType> _SpecificTypes, Action _OnStart, Action _OnStageChips, Action _OnFinish)
	{       
	    //point at the hand that placed bet
		PlayerHandsAvatar Hands = m_PlayerHands[_Player.PlaceIndex];
        return new BlackjackHumanPlayerMakeBet(_Player, Hands, m_BJ, _ChipInfo, m_ChipStore, _Chips, _Amount, _To, _ChipTray, _ChipSource, _SpecificTypes, _OnStart, _OnStageChips, _OnFinish);
	}


    /// <summary>
    /// Called by dealer when animated stack update is required
    /// </summary>
    public override void Stack(PlayerBlackjack _Player, double _Bet, Action _OnStart, Action _OnFinish, bool _Instant, int _Hand)
    {
        //update the first / second chips set
        List<Chip> Chips = GetHand(_Player, _Hand).Chips[0];

        BlackjackHumanPlayerUpdateBetAction Update = new BlackjackHumanPlayerUpdateBetAction(m_BJ, this, _Hand, _Player, m_ChipStore, Chips, 
            m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].GetHand(_Hand, _Player.BjInfo.Hands).StackPlaces[0].position, _Bet, m_BJ, m_PlayerHands[_Player.PlaceIndex], 
            m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace, m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace, 
            _OnStart, _OnFinish, _Instant);

        GetHand(_Player, _Hand).ActionPool.Add(Update);
    }
    
    /// <summary>
    /// Payout insurance
    /// </summary>
    public override void PayoutInsurance(PlayerBlackjack _Player, double _Amount, Action _OnStart, Action _OnFinish, Action _OnCollectWin, bool _Instant, int _Hand)
    {
        BlackjackDealerCallback Callback = new BlackjackDealerCallback(()=>
        {
            if (_Instant)
            {
                if (_OnStart != null)
                    _OnStart();
                
                if (_OnCollectWin != null)
                    _OnCollectWin();

                ResetInsurance(GetPlace(_Player));

                if (_OnFinish != null)
                    _OnFinish();
                return;
            }

            Place Place = GetPlace(_Player);
            Hand HandObj = GetHand(_Player, _Hand);

            // TargetInsurance is read before it is zeroed below, because the win is worked out
            // against it.
            double Target = GetHand(_Player, _Hand).TargetInsurance;

            // If there is nothing to pay and no insurance chips are on the table, only the start
            // and finish callbacks run.
            if ((Target == 0 && _Amount == 0) || HandObj.Insurance[0] == null || HandObj.Insurance[0].Count == 0)
            {
                if (_OnStart != null)
                    _OnStart();
                                                
                if (_OnFinish != null)
                    _OnFinish();
                
                return;
            }

            //clear insurance
            HandObj.TargetInsurance = 0;

            // The insurance stake is taken off the amount: paying 30 on a 10 stake gives a win of
            // 20. A negative result means the insurance was lost. A result of 0 still goes to
            // PayoutWin, which then only returns the stake.
            double WinAmount = _Amount - Target;

            bool WinCollectable = WinAmount >= 0;


            //this is wait
            //wait for the animations end
            WaitForDecision();
            if (WinCollectable)
            {
                //need to pay only + stack has to be split if >12 chips
                Transform FinalPos = m_BJ.TableSetup.PlayerPlaces[Place.PlaceIndex].InsurancePay;

                PayoutWin(_Player, HandObj, FinalPos, new List<List<Chip>>() { HandObj.Insurance[0] }, WinAmount, 
                    _OnStart, _OnFinish, _OnCollectWin, true);
            }
            else
            {
                PayoutLose(_Player, _Hand, HandObj.Insurance[0], null, 0, true, _OnStart, _OnFinish, false, false);
            }
        });

        m_DealerPool.Add(Callback);
    }

    /// <summary>
    /// Win for players hand
    /// </summary>
    public override void Payout(PlayerBlackjack _Player, double _WinAmount, int _Hand, Action _OnStart, Action _OnFinish, Action _OnCollectWin, bool _Instant)
    {
        //Stop here until chip animations are completed
        WaitForChipAnimationsAreDone();

        BlackjackDealerCallback Callback = new BlackjackDealerCallback(()=>
            {
            if (_Instant)
            {
                if (_OnStart != null)
                    _OnStart();

                if (_OnCollectWin != null)
                    _OnCollectWin();

                ResetHand(GetHand(_Player, _Hand));

                if (_OnFinish != null)
                    _OnFinish();
                return;
            }

            //get previous bet (multichip support)
            double CurrentStackBet = 0;
            // This adds up every stack already on the hand, because splits and earlier wins can
            // leave more than one stack.
            foreach (List<Chip> Stack in GetHand(_Player, _Hand).Chips)
                CurrentStackBet += ChipMath.GetChipsAmount(m_BJ, Stack);

                double AmountToPay = _WinAmount;

                // The target chips are cleared before the payout, so later stack updates start
                // from empty.
                GetHand(_Player, _Hand).TargetChips = new List<ChipType>();

                bool Win = AmountToPay > 0;

                //winning
                if (Win)
                {
                    //calculte the win amount, which doesn't include the previously bet chips
                    double Diff = AmountToPay - CurrentStackBet;
                    if (Diff < 0)
                        Diff = 0;

                    Transform FinalPos = m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].GetHand(_Hand, _Player.BjInfo.Hands).StackPlaces[WinPlaceStackIndex()];

                    PayoutWin(_Player, GetHand(_Player, _Hand), FinalPos,
                        GetHand(_Player, _Hand).Chips,
                        Diff, _OnStart, _OnFinish, _OnCollectWin, false);
                }
                else
                {
                    Hand FinalHand = GetHand(_Player, _Hand);

                    PayoutLose(_Player, _Hand, 
                        FinalHand.Chips[0],
                        FinalHand.Chips.Count > 1 ? FinalHand.Chips[1] : null,
                        0, false, _OnStart, _OnFinish, true, false);
                }

            });

        m_DealerPool.Add(Callback);
    }

    /// <summary>
    /// Split chips from one hand to another
    /// </summary>
    public override void SplitChips(PlayerBlackjack _Player, double _Bet, int _HandSeed, int _Hand1, int _Hand2, Action _OnStart, Action _OnFinish)
    {
        BlackjackDealerCallback Callback = new BlackjackDealerCallback(() =>
        {
           
            //Update final stack

            bool Hand1Finished = false;
            bool Hand2Finished = false;
            
            //now it's ready to transfer chips
            TransferChips(_Player, _HandSeed, _Hand1);
            // The second hand copies the first hand's targets after the transfer, so both split
            // hands start with the same bet state.
            GetHand(_Player, _Hand2).TargetChips = new List<ChipType>(GetHand(_Player, _Hand1).TargetChips);
            GetHand(_Player, _Hand2).TargetInsurance = GetHand(_Player, _Hand1).TargetInsurance;
            
            // Each finish callback sets its own flag. _OnFinish fires only once both hands have
            // finished, whichever order they finish in.
            Action Hand1OnFinish = () =>
            {
                Hand1Finished = true;
                if (Hand1Finished && Hand2Finished)
                    if (_OnFinish != null) _OnFinish();
            };

            //animate seed hand
            PointHand(new HandDescriptor(_Player.PlaceIndex, _HandSeed, new int[] { _HandSeed }), true, false);

            //BlackjackHumanDealerSplitChipsAction
            BlackjackHumanDealerSplitChipsAction Action = new BlackjackHumanDealerSplitChipsAction(Dealer, _Hand1, _Player, GetHand(_Player, _Hand1).Chips[0], m_BJ, m_ChipStore,
                m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].GetHand(_Hand1, _Player.BjInfo.Hands).StackPlaces[0], 0.5f, _Bet, null, Hand1OnFinish);

            DealerCardsActionPool.Add(Action);

            Action Hand2OnFinish = () =>
            {
                Hand2Finished = true;
                if (Hand1Finished && Hand2Finished)
                    if (_OnFinish != null) _OnFinish();
            };

            BlackjackAction Create = CreateBetChipAnimation(_Player, m_BJ, m_ChipStore, _Bet, 
                m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace, m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace,
                m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].GetHand(_Hand2, _Player.BjInfo.Hands).StackPlaces[0].position, GetHand(_Player, _Hand2).Chips[0],
                false, ChipMath.ChipListToTypeList(GetHand(_Player, _Hand1).Chips[0]), _OnStart, null, Hand2OnFinish);

            GetHand(_Player, _Hand2).ActionPool.Add(Create);
        });

        DealerCardsActionPool.Add(Callback);
    }

    protected override void UpdateBetStack(
        Hand _HandOne, List<Chip> _Chips, List<ChipType> _TargetChips,
        PlayerBlackjack _Player, double _Bet, Action _OnStart, Action _OnFinish,
        bool _Instant, Vector3 _TargetPos, IChipFrom _ChipBetSource)
    {
        Stack(_Player, _Bet, _OnStart, _OnFinish, _Instant, _HandOne.HandDesc.HandId);
    }

    /// <summary>
    /// Pays the player hand and takes lose chips to the dealer bank
    /// </summary>
    private void PayoutWin(PlayerBlackjack _Player, Hand _Hand, Transform _FinalPos, List<List<Chip>> _WonStacks, double _Diff, 
        Action _OnStart, Action _OnFinish, Action _OnCollectWin, bool _Insurance)
    {
        //something wrong happened with chips stack, or the chips we bet make player double the stack
        if (_Diff <= 0)
        {
            Action Finish = () =>
            {
                if (_OnCollectWin != null)
                    _OnCollectWin();

                if (_OnStart != null)
                    _OnStart();
            };
            
            BlackjackHumanPlayerTakeBetAction Take = new BlackjackHumanPlayerTakeBetAction(_Player, m_PlayerHands[_Player.PlaceIndex], _WonStacks,
                m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace, this, m_BJ, true, false, Finish, null, _OnFinish, 1.0f, 0f);

            m_DealerPool.Add(Take);
        }
        else
        {
            //1) Dealer gives the chips to the player's hand
            //2) Player's hand takes chips to his tray
            List<Chip> WinChips = new List<Chip>();
            // The new win stack is attached to the hand, or to its insurance, so it is tracked
            // like the other stacks while it is animating.
            if (!_Insurance)
                _Hand.Chips.Add(WinChips);
            else
                _Hand.Insurance.Add(WinChips);

            BlackjackHumanDealerTakeChipsAction TakeChips = new BlackjackHumanDealerTakeChipsAction(_Hand.Id, m_BJ, _Player, m_BJ, m_ChipStore, _Diff, 
                _WonStacks, _Insurance, WinChips, m_BJ, _OnStart, null);
            
            Action ChipsReady = () =>
            {
                //remove chips from hand and restore layout
                //this is not actually needed since we reset the hank during next round
                Action FinalFeedback = () =>
                {
                    // The win stack is removed once it has gone back to the tray, so the hand's
                    // stack list is left as it was before.
                    if (_Hand.Chips.Contains(WinChips))
                        _Hand.Chips.Remove(WinChips);                            
                    
                    if (_OnFinish != null)
                        _OnFinish();
                };

                //the win stack is taken separately when the whole stack gets too tall
                List<List<Chip>> PayChipsStacks = new List<List<Chip>>();
                int WinChipsCount = WinChips.Count;
                foreach (List<Chip> Stack in _WonStacks)
                {
                    if (Stack != WinChips)
                    {
                        //that's to count multi chips
                        WinChipsCount += Stack.Count;
                        PayChipsStacks.Add(Stack);
                    }
                }

                // Example: a bet of 8 chips plus a win of 6 chips gives 14, which is over 12. The
                // win stack is then taken in a second, separate action.
                bool SplitWinStack = WinChipsCount > ChipStackLimit;
                if (!SplitWinStack)
                    PayChipsStacks.Add(WinChips);

                //take them back
                BlackjackHumanPlayerTakeBetAction TakeOld = new BlackjackHumanPlayerTakeBetAction(_Player, m_PlayerHands[_Player.PlaceIndex], PayChipsStacks,
                    m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace, this, m_BJ, true, SplitWinStack, null, null, 
                    SplitWinStack ? null : FinalFeedback);
                m_DealerPool.Add(TakeOld);

                //take rest one by one
                //note: this count is confusing because its quick fix replay for split stack
                if (SplitWinStack)
                {
                    BlackjackHumanPlayerTakeBetAction Take = new BlackjackHumanPlayerTakeBetAction(_Player, m_PlayerHands[_Player.PlaceIndex], new List<List<Chip>>() {WinChips},
                        m_BJ.TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace, this, m_BJ, false, false, null, null, 
                        FinalFeedback);
                    
                    m_DealerPool.Add(Take);
                }

            };

            BlackjackHumanDealerMoveWinChipsAction Moving = new BlackjackHumanDealerMoveWinChipsAction(Dealer, _Player, _Hand.Id, WinChips, WinPlaceStackIndex(),
                _FinalPos, m_BJ, _Insurance, _OnCollectWin, null, ChipsReady);

            // TakeChips is queued before Moving, so the win chips exist before the dealer moves
            // them.
            m_DealerPool.Add(TakeChips);
            m_DealerPool.Add(Moving);
        }
    }


    /// <summary>
    /// Pays the player hand and takes lose chips to the dealer bank
    /// </summary>
    private void PayoutLose(PlayerBase _Player, int _HandId, List<Chip> _LoseChips, List<Chip> _LoseChips2, int _StackIndex, bool _Insurance, Action _OnStart, Action _OnFinish, bool _StartDelay, bool _StopDelay)
    {
        // A lost main bet waits 1 second before its chips move. Insurance losses start at once.
        float StartDelay = _StartDelay ? 1f : 0f;
        float StopDelay = _StopDelay ? 0.5f : 0f;

        BlackjackHumanDealerMoveLoseChipsAction Action = new BlackjackHumanDealerMoveLoseChipsAction(Dealer, m_BJ, _Player,
            GetHand(_Player as PlayerBlackjack, _HandId).HandDesc, _LoseChips, _LoseChips2,
            _StackIndex, m_BJ, _Insurance, _OnStart, _OnFinish, StartDelay, StopDelay);

        DealerCardsActionPool.Add(Action);
    }

    /// <summary>
    /// Defines a stack index that should be used when win chips are stacked
    /// </summary>
    private int WinPlaceStackIndex()
    {
        return 2;
    }
}

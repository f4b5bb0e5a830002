/*
 * Drives an animated blackjack dealer. Public actions such as Deal, Hit, Split, TakeChips and the
 * chip moves set Animator triggers and queue callbacks. Animation events raised by
 * DealerAnimationEvents later run those callbacks, which swap cards into the dealer's hands, place
 * them on the table and report completion. Each event handler only defers its drain into
 * m_LateUpdateDeferred, which CheckEvents empties from Update and from the IK system's update
 * hook. While m_C1 or m_C2 holds a card, that card is hidden and its materials are shown on a hand
 * mesh until a staged callback places it. Init must be called before any action, and Reset drops
 * pending card and chip callbacks and returns to the start pose.
 */
using UnityEngine;
using System.Collections.Generic;

using AnimationState = UnityEngine.AnimatorStateInfo;

public class Dealer : MonoBehaviour
{
    public const int DEALER_TRAY_INDEX      = 3;
    public const int DEALER_TRAY_INDEX_WIN  = 1;

    /// <summary>
    /// Raised from LateUpdate right after the full-body IK solve, so subscribers see the pose
    /// solved this frame.
    /// </summary>
    public event System.Action OnAfterIkUpdate;

    /// <summary>
    /// Hand mesh that stands in for the card in m_C1: Substitute enables it and copies the card's
    /// materials while a card is held, and disables it otherwise.
    /// </summary>
    [SerializeField]
    SkinnedMeshRenderer             m_Mesh1;
    /// <summary>
    /// Same role as m_Mesh1 for the card in m_C2.
    /// </summary>
    [SerializeField]
    SkinnedMeshRenderer             m_Mesh2;
    /// <summary>
    /// Instantiated once in Start. The clone, not this prefab, is what DropChipsPrefab returns, and
    /// OnDestroy destroys it.
    /// </summary>
    [SerializeField]
    Transform                       m_DropChipsPrefab;
    Transform                       m_DropChipsClone;
    /// <summary>
    /// Cloned in Start, with the clone destroyed in OnDestroy. GetChipsPrefab returns this prefab
    /// itself.
    /// </summary>
    [SerializeField]
    Transform                       m_GetCHipsPrefab;
    Transform                       m_GetChipsClone;
    [SerializeField]
    List<Transform>                 m_TakeChipBones;
    [SerializeField]
    Transform                       m_ChipsNode;
    /// <summary>
    /// Node that one card of a collected pile follows from the first card-1 take event of
    /// ResetCards onward.
    /// </summary>
    [SerializeField]
    Transform                       m_StoreCardsTopNode;

    Blackjack                       m_Blackjack;
    DealerAnimationEvents           m_Events;
    Animator                        m_DealerAnimator;
    /// <summary>
    /// Callbacks waiting for a named animator state. StateEnterEvent moves a state's whole list
    /// into m_EnteredStates and removes the key, so each callback runs at most once.
    /// </summary>
    Dictionary<string, List<System.Action>>
                                    m_StateEnterCallbacks = new Dictionary<string, List<System.Action>>();
    /// <summary>
    /// Direct children of the animator transform keyed by name, filled in Start. ResetCards looks
    /// up keys such as Pl1_1_C001. Duplicate child names make Dictionary.Add throw in Start.
    /// </summary>
    Dictionary<string, Transform>   m_ResetCardNodes = new Dictionary<string, Transform>();
    /// <summary>
    /// Non-null only from ResetCards until its card-1 staged callback. While it is set, LateUpdate
    /// snaps each card to its node every frame.
    /// </summary>
    Dictionary<Card, Transform>     m_CardsFollowMap;
    /// <summary>
    /// Take lists run when a hand grabs a card or chips, and staged lists run when it sets them
    /// down. Each list is drained by its event handler. A callback added during a drain lands in
    /// the emptied list and waits for the next event of that kind, which is how the take-then-stage
    /// chains in Deal, Hit, Split and the chip moves work.
    /// </summary>
    List<System.Action>             m_Card1TakeCallbacks    = new List<System.Action>();
    List<System.Action>             m_Card1StagedCallbacks  = new List<System.Action>();
    List<System.Action>             m_Card2TakeCallbacks    = new List<System.Action>();
    List<System.Action>             m_Card2StagedCallbacks  = new List<System.Action>();
    /// <summary>
    /// Drains queued by the animation event handlers, run and cleared by the next CheckEvents.
    /// </summary>
    List<System.Action>             m_LateUpdateDeferred    = new List<System.Action>();
    List<System.Action>             m_Chips1TakeCallbacks   = new List<System.Action>();
    List<System.Action>             m_Chips1StagedCallbacks = new List<System.Action>();
    /// <summary>
    /// Run once at the next OnSound animation event, then cleared.
    /// </summary>
    List<System.Action>             m_SoundCallbacks        = new List<System.Action>();
    /// <summary>
    /// Callbacks whose state has been entered, run and cleared by HandleStateEnterQueue.
    /// </summary>
    List<System.Action>             m_EnteredStates         = new List<System.Action>();

    /// <summary>
    /// Cards currently held in the first and second hand. IKUpdate hides them and shows them
    /// through m_Mesh1 and m_Mesh2.
    /// </summary>
    Card                            m_C1;
    Card                            m_C2;

    IKAnimatorSetup                 m_Setup;
    RootMotion.FinalIK.FullBodyBipedIK
                                    m_BipedIK;

    /// <summary>
    /// Every trigger set since the last ResetTriggers, kept so that all of them can be cleared
    /// before the next trigger is set.
    /// </summary>
    HashSet<string>                 m_UsedTriggers = new HashSet<string>();
    string                          m_LastTrigger;
    
    public List<Transform>  TakeChipsBones  { get { return m_TakeChipBones; } }
    public Transform        GetChipsPrefab  { get { return m_GetCHipsPrefab; } }
    public Transform        DropChipsPrefab { get { return m_DropChipsClone; } }
    public Transform        ChipsPos        { get { return m_ChipsNode; } }

    #region ENGINE CBs

    void Start()
    {
        m_BipedIK = GetComponentInChildren<RootMotion.FinalIK.FullBodyBipedIK>();
        if (m_GetCHipsPrefab != null)
            m_GetChipsClone = Instantiate(m_GetCHipsPrefab);
        if (m_DropChipsPrefab != null)
            m_DropChipsClone = Instantiate(m_DropChipsPrefab);
        

        // Needs a DealerAnimationEvents, an Animator and an IKAnimatorSetup somewhere among the
        // children. Each animation event only queues a drain of its callback list.
        m_Events                    = GetComponentInChildren<DealerAnimationEvents>();
        m_Events.OnCard1Staged      += OnCard1Staged;
        m_Events.OnCard2Staged      += OnCard2Staged;
        m_Events.OnTakeCard1        += OnTakeCard1;
        m_Events.OnTakeCard2        += OnTakeCard2;
        m_Events.OnChipsStaged1     += OnChipsStaged1;
        m_Events.OnChipsTaked1      += OnChipsTaked1;
        m_Events.OnSound            += OnSound;
        m_DealerAnimator            = GetComponentInChildren<Animator>();


        m_Setup                     = GetComponentInChildren<IKAnimatorSetup>();
        m_Setup.Init();
        // CheckEvents also runs from this hook, so queued callbacks can run inside the IK pass as
        // well as in Update.
        m_Setup.InteractionSystem.OnUpdate += IKUpdate;

        // Only direct children are enumerated, so ResetCards cannot find deeper nodes.
        foreach (Transform t in m_DealerAnimator.transform)
        {
            m_ResetCardNodes.Add(t.name, t);
        }
    }

    /// <summary>
    /// Deferred callbacks run first, so a card that a take callback assigns to m_C1 or m_C2 is
    /// moved onto the hand mesh in the same pass.
    /// </summary>
    void IKUpdate()
    {
        CheckEvents();

        Substitute(m_C1, m_Mesh1);
        Substitute(m_C2, m_Mesh2);        
    }

    /// <summary>
    /// DestroyImmediate removes the chip clones at once rather than at the end of the frame. The
    /// event unsubscriptions mirror the ones in Start.
    /// </summary>
    void OnDestroy()
    {
        if (m_DropChipsClone != null)
            DestroyImmediate(m_DropChipsClone.gameObject);
        if (m_GetChipsClone != null)
            DestroyImmediate(m_GetChipsClone.gameObject);
        m_Events.OnCard1Staged      -= OnCard1Staged;
        m_Events.OnCard2Staged      -= OnCard2Staged;
        m_Events.OnTakeCard1        -= OnTakeCard1;
        m_Events.OnTakeCard2        -= OnTakeCard2;
        m_Events.OnSound            -= OnSound;
        m_Events.OnChipsStaged1     -= OnChipsStaged1;
        m_Events.OnChipsTaked1      -= OnChipsTaked1;
    }

    /// <summary>
    /// Runs queued callbacks every frame, including frames where the IK hook does not fire.
    /// </summary>
    void Update()
    {
        CheckEvents();
    }

    /// <summary>
    /// IK is updated and solved before OnAfterIkUpdate is raised and before cards copy their nodes,
    /// so both see the pose after this frame's solve.
    /// </summary>
    void LateUpdate()
    {
        m_Setup.UpdateIK();

        m_BipedIK.Solve();

        if (OnAfterIkUpdate != null)
            OnAfterIkUpdate();

        if (m_CardsFollowMap != null)
        foreach (KeyValuePair<Card, Transform> pair in m_CardsFollowMap)
        {
            if (pair.Key == null)
                continue;

            // The card copies the node's pose and then turns 90 degrees about local X. A card with
            // null Info gets an extra 180-degree turn, the same rule PlaceCard uses.
            pair.Key.transform.position = pair.Value.transform.position;
            pair.Key.transform.rotation = pair.Value.transform.rotation;
            pair.Key.transform.rotation *= Quaternion.AngleAxis(90.0f, Vector3.right);
            if (pair.Key.Info == null)
                pair.Key.transform.rotation *= Quaternion.AngleAxis(180.0f, Vector3.right);
        }       
    }

    /// <summary>
    /// Both modifier queries pass straight through to the IK setup.
    /// </summary>
    public Transform GetModifierForCurrentState(BlackjackBaseDealerAnimator.HandDescriptor _HandDesc, int _CardIndex)
    {
        return m_Setup.GetModifierForCurrentState(_HandDesc, _CardIndex);
    }
    
    public Transform Modifier()
    {
        return m_Setup.LastModifier;
    }

    #endregion

    #region DEBUG

    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    void D(string _Msg)
    {
    }

    #endregion

    #region PUBLIC

    public void Unfreeze()
    {
        m_DealerAnimator.speed = 1.0f;
    }

    /// <summary>
    /// Slows the animator to a near-zero speed rather than zero. Unfreeze and Reset restore a speed
    /// of 1.
    /// </summary>
    public void Freeze()
    {
        m_DealerAnimator.speed = 0.00001f;
    }

    /// <summary>
    /// Plays the collect animation for every non-null card. It flags which places hold cards so the
    /// animator can choose branches, then maps each card to a named node that it follows in
    /// LateUpdate. The first card-1 take event moves one card onto m_StoreCardsTopNode. The first
    /// card-1 staged event utilizes all cards, stops the following and calls _OnFinish.
    /// </summary>
    public void ResetCards(List<Card> _Cards, System.Action _OnFinish)
    {
        bool r1 = false, r2 = false, r3 = false, r4 = false;

        foreach (Card card in _Cards)
        {
            if(card == null)
                continue;

            // Places 0 to 2 are player seats and place 3 is the dealer. Any other index sets no
            // flag.
            r1 |= card.PlacedHand.PlaceIndex == 0;
            r2 |= card.PlacedHand.PlaceIndex == 1;
            r3 |= card.PlacedHand.PlaceIndex == 2;
            r4 |= card.PlacedHand.PlaceIndex == 3;
        }

        m_DealerAnimator.SetBool("ResetCardsP1", r1);
        m_DealerAnimator.SetBool("ResetCardsP2", r2);
        m_DealerAnimator.SetBool("ResetCardsP3", r3);
        m_DealerAnimator.SetBool("ResetCardsDealer", r4);
        Trigger("ResetCards");

        string format = "Pl{0}_{1}_C0{2}";

        m_CardsFollowMap = new Dictionary<Card, Transform>();
        Dictionary<int, List<Card>> cardsPerPlace = new Dictionary<int, List<Card>>();
        int maxPlayerPlace = -1;
        foreach (Card card in _Cards)
        {
            if(card == null)
                continue;

            if (!cardsPerPlace.ContainsKey(card.PlacedHand.PlaceIndex))
                cardsPerPlace[card.PlacedHand.PlaceIndex] = new List<Card>();
            cardsPerPlace[card.PlacedHand.PlaceIndex].Add(card);

            if (card.PlacedHand.PlaceIndex > maxPlayerPlace && card.PlacedHand.PlaceIndex != 3)
                maxPlayerPlace = card.PlacedHand.PlaceIndex;

            int cardInd = card.PlaceIndexInHand;
            // The card index becomes one-based and two digits wide: index 0 gives 01, index 8
            // gives 09 and index 9 gives 10.
            string cardIndStr = cardInd > 8 ? (cardInd+1).ToString() : "0" + (cardInd+1);
            
            // The one-based hand index, shifted by one more when the place has several hands. A
            // lone hand gives 1, and with two hands the indices 0 and 1 give 2 and 3. Example:
            // place 0, a lone hand and card 0 give the key Pl1_1_C001.
            int handPos = card.PlacedHand.IndexOfHandId(card.PlacedHand.HandId) + 1;
            if (card.PlacedHand.Hands != null && card.PlacedHand.Hands.Length > 1)
            {
                ++handPos;
            }

            string key  = string.Format(format, card.PlacedHand.PlaceIndex + 1, handPos, cardIndStr);
            // A card with no matching node is logged and left out of the follow map. It stays
            // where it is but is still utilized at the end.
            if (!m_ResetCardNodes.ContainsKey(key))
            {
                Print.LogError("No transform for card reset place: " + key);
                continue;
            }

            Transform node = m_ResetCardNodes[key];
            m_CardsFollowMap.Add(card, node);
            card.Static = true;
        }

        // The action adds itself back after running, so the collect sound plays at every sound
        // event until the staged callback clears m_SoundCallbacks.
        System.Action collectSound = null;
        collectSound = () =>
        {
            m_Blackjack.CollectCardsSound(m_Mesh1.gameObject);
            m_SoundCallbacks.Add(collectSound);
        };
        m_SoundCallbacks.Add(collectSound);

        // Picks the first card at the highest player place. When only the dealer place holds
        // cards, it picks _Cards[0], which is skipped if null.
        m_Card1TakeCallbacks.Add(() =>
        {
            Card cards = null;
            if (_Cards.Count > 0)
            {
                if (maxPlayerPlace == -1)
                    cards = _Cards[0];
                else
                    cards = cardsPerPlace[maxPlayerPlace][0];
            }
            
            if (cards != null)
                m_CardsFollowMap[cards] = m_StoreCardsTopNode;
        });

        m_Card1StagedCallbacks.Add(() =>
        {
            // Clearing here ends the self-re-adding collect sound.
            m_SoundCallbacks.Clear();
            m_Blackjack.DeckCardSound(m_Blackjack.TableSetup.DeckBox.gameObject);

            foreach (Card card in _Cards)
            {
                if(card == null)
                    continue;

                card.Utilize();
            }

            // Nulling the map stops LateUpdate from moving the utilized cards.
            m_CardsFollowMap = null;

            if (_OnFinish != null)
                _OnFinish();
        });
    }

    public void TakeChips(List<Chip> _Chips, BlackjackBaseDealerAnimator.HandDescriptor _Hand, System.Action _OnTakeChips, System.Action _OnStageChips, System.Action _OnFinish, int _ChipsNum)
    {
        int layer = 2;
        // The weight falls linearly with stack size. With a ChipStackLimit of 5, one chip gives
        // 1.0, three chips give 0.5 and five chips give 0.0. Layer 4 later receives the
        // complementary weight.
        float weight = 1.0f - (_ChipsNum - 1) / ((float)m_Blackjack.DealerAnimator.ChipStackLimit - 1.0f);
        m_DealerAnimator.SetLayerWeight(layer, weight);
        Trigger("TakePayChips");
        
        m_SoundCallbacks.Add(() => {
            if (_Chips != null && _Chips.Count > 0 && _Chips[0] != null)
                m_Blackjack.BetSound(_Chips[0].gameObject, _Chips.Count);
        });

        // The chips take event runs _OnTakeChips and only then queues the staged callback, so
        // _OnStageChips and _OnFinish wait for the next chips staged event.
        m_Chips1TakeCallbacks.Add(() =>
        {
            if (_OnTakeChips != null)
                _OnTakeChips();

            // hack for counting chips
            if (_Chips != null && _Chips.Count > 0 && _Chips[0] != null)
            {
                m_Blackjack.PutOneChipInTray(_Chips[0].gameObject);
            }

            m_Chips1StagedCallbacks.Add(() =>
            {
                int stagedLayer = 4;
                m_DealerAnimator.SetLayerWeight(stagedLayer, 1.0f - weight);

                if (_OnStageChips != null)
                    _OnStageChips();
                if (_OnFinish != null)
                    _OnFinish();
            });
        });
    }

    /// <summary>
    /// Completes at once if already in StartPoseIdle. Otherwise it clears pending triggers,
    /// registers _OnFinish for StartPoseIdle and sets the trigger.
    /// </summary>
    public void WaitForDecision(System.Action _OnFinish)
    {
        if (InState(DealerStateNames.StartPoseIdle))
        {
            if (_OnFinish != null)
                _OnFinish();
            return;
        }

        ResetTriggers();
        AddStateEnterCallback(DealerStateNames.StartPoseIdle, () => 
        {
            if (_OnFinish != null)
                _OnFinish();
        });
        Trigger(DealerStateTriggers.WaitForDecision, true);
    }

    public void ViewDealerCard(bool _Instant, System.Action _OnFinish)
    {
        if (_Instant)
        {
            if (_OnFinish != null)
                _OnFinish();
            return;
        }

        // The non-instant path plays its sound at the next sound event and finishes at the next
        // card-2 staged event.
        m_SoundCallbacks.Add(() => { m_Blackjack.DealersAceSound(m_Mesh2.gameObject); });
        m_Card2StagedCallbacks.Add(() =>
        {
            if (_OnFinish != null)
                _OnFinish();
        });

        Trigger("CheckCard");
    }

    public void Insurance(bool _Instant, System.Action _OnFinish)
    {
        if (InState(DealerStateNames.InsuranceStartIdle02))
        {
            if (_OnFinish != null)
                _OnFinish();

            return;
        }

        // The instant path calls Reset, which drops every pending card and chip callback, then
        // jumps straight to the state on layer 0 from its start.
        if (_Instant)
        {
            Reset();

            m_DealerAnimator.Play(DealerStateNames.InsuranceStartIdle02, 0, 0);

            if (_OnFinish != null)
                _OnFinish();
        }
        else
        {
            AddStateEnterCallback(DealerStateNames.InsuranceStartIdle02, () =>
            {
                m_Blackjack.DealerInsureSound(m_Mesh2.gameObject);
                if (_OnFinish != null)
                    _OnFinish();
            });
            Trigger("Insurance");
        }
    }

    public void IdleHand(BlackjackBaseDealerAnimator.HandDescriptor _Desc, System.Action _OnFinish)
    {
        string state = "PointIdle";
        // Skips only when both the current state and the reserved hand match the request.
        // Otherwise card slot 0 of the hand is reserved for IK before triggering.
        if (InState(state) && BlackjackBaseDealerAnimator.HandDescriptor.Same(_Desc, m_Setup.HandDesc))
        {
            if (_OnFinish != null)
                _OnFinish();

            return;
        }

        m_Setup.ReserveHandAndCard(_Desc, 0);
        AddStateEnterCallback(state, () =>
        {
            if (_OnFinish != null)
                _OnFinish();
        });

        Trigger("PointIdle");
    }

    public void PointHand(BlackjackBaseDealerAnimator.HandDescriptor _Desc, bool _Split, bool _Instant = false, System.Action _OnFinish = null)
    {
        string state = _Split ? "PointSplit" : "Point";
        // The state lives in a per-player sub-state machine: place 1 with _Split gives
        // DecisionsPlayer2.PointSplit.
        state = string.Format("DecisionsPlayer{0}.{1}", _Desc.PlaceIndex + 1, state);

        if (_Instant)
        {
            Reset();

            m_Setup.ReserveHandAndCard(_Desc, 0);
            m_DealerAnimator.Play(state, 0, 0);
            if (_OnFinish != null)
                _OnFinish();
            return;
        }

        if (InState(state) && BlackjackBaseDealerAnimator.HandDescriptor.Same(_Desc, m_Setup.HandDesc))
        {
            if (_OnFinish != null)
                _OnFinish();
            return;
        }

        m_Setup.ReserveHandAndCard(_Desc, 0);
        AddStateEnterCallback(state, () =>
        {
            if (_OnFinish != null)
                _OnFinish();
        });
        // The place index is set before the trigger, so it is already in place when the trigger is
        // consumed.
        m_DealerAnimator.SetInteger("PlaceIndex", _Desc.PlaceIndex);
        string trigger = _Split ? "PointSplit" : "Point";

        Trigger(trigger);
    }

    /// <summary>
    /// Drops all queued card, chip and state callbacks, and with them the _OnFinish calls they
    /// hold. Sound callbacks, deferred drains and the follow map are left untouched.
    /// </summary>
    public void Reset()
    {
        Unfreeze();
        m_DealerAnimator.speed = 1.0f;

        StopAllCoroutines();
        ResetTriggers();

        m_DealerAnimator.Play(DealerStateNames.StartPoseIdle, 0, 0);

        m_StateEnterCallbacks.Clear();
        m_EnteredStates.Clear();
        m_Card1StagedCallbacks.Clear();
        m_Card2StagedCallbacks.Clear();
        m_Card1TakeCallbacks.Clear();
        m_Card2TakeCallbacks.Clear();
        m_Chips1StagedCallbacks.Clear();
        m_Chips1TakeCallbacks.Clear();

        m_EnteredStates.Clear();

        m_C1 = null;
        m_C2 = null;
    }

    /// <summary>
    /// Must run before any action, since nearly every path uses m_Blackjack.
    /// </summary>
    public void Init(Blackjack _Blackjack)
    {
        m_Blackjack = _Blackjack;
    }

    /// <summary>
    /// The hands cross over: hand 1 carries _C2 to _Hand2 and hand 2 carries _C1 to _Hand1. The
    /// shared finished flag lets _OnFinish run only after the second of the two staged callbacks,
    /// in either order.
    /// </summary>
    public void Split(BlackjackBaseDealerAnimator.HandDescriptor _Desc, BlackjackBaseDealerAnimator.HandDescriptor _Hand1, BlackjackBaseDealerAnimator.HandDescriptor _Hand2, Card _C1, Card _C2, System.Action _OnFinish)
    {
        m_C1 = null;
        m_C2 = null;

        bool finished = false;

        Trigger("Split");
        m_Card1TakeCallbacks.Add(() =>
        {
            m_C1 = _C2;
            m_Blackjack.SplitSound(m_Mesh1.gameObject);

            m_Card1StagedCallbacks.Add(() =>
            {
                PlaceCard(m_C1, _Hand2, 0, false);
                m_C1 = null;
                if (!finished)
                    finished = true;
                else if (_OnFinish != null)
                    _OnFinish();
            });
        });

        m_Card2TakeCallbacks.Add(() =>
        {
            m_C2 = _C1;

            m_Card2StagedCallbacks.Add(() =>
            {
                PlaceCard(m_C2, _Hand1, 0, false);
                m_C2 = null;
                if (!finished)
                    finished = true;
                else if (_OnFinish != null)
                    _OnFinish();
            });
        });
    }

    /// <summary>
    /// The hidden card gets its Info at the card-2 take event, while it is shown in the hand. At
    /// the staged event both dealer cards are re-placed in slots 0 and 1, and with Info set the
    /// opened card gets no extra flip.
    /// </summary>
    public void OpenDealerCard(CardInfo _CardInfo, Card _CardToOpen, Card _OpenedCard, bool _Instant, System.Action _OnFinish)
    {
        BlackjackBaseDealerAnimator.HandDescriptor handDesc = m_Blackjack.DealerAnimator.DealerHandDesc();

        m_C2 = null;
        if (_Instant)
        {
            PlaceCard(_OpenedCard, handDesc, 0, false);
            _CardToOpen.Info = _CardInfo;
            PlaceCard(_CardToOpen, handDesc, 1, false);

            if (_OnFinish != null)
                _OnFinish();
            return;
        }

        Trigger("OpenDealerCard");
        m_Card2TakeCallbacks.Add(() =>
        {
            m_C2 = _CardToOpen;
            m_Blackjack.OpenDealerCardSound(m_Mesh2.gameObject);
            _CardToOpen.Info = _CardInfo;
                                                
            m_Card2StagedCallbacks.Add(() =>
            {
                m_C2 = null;
                m_Blackjack.PutCardSound(m_Mesh2.gameObject);
                PlaceCard(_OpenedCard, handDesc, 0, false);
                PlaceCard(_CardToOpen, handDesc, 1, false);
                if (_OnFinish != null)
                    _OnFinish();
            });
        });
    }

    /// <summary>
    /// Completes at once if already in StartDeal. Otherwise it waits for that state and triggers
    /// it.
    /// </summary>
    public void PrepareToDeal(System.Action _OnFinish)
    {
        string state = "StartDeal";
        if (InState(state))
        {
            if (_OnFinish != null)
                _OnFinish();
            return;
        }

        AddStateEnterCallback(state, () =>
        {
            if (_OnFinish != null)
                _OnFinish();
        });

        Trigger("StartDeal");
    }

    /// <summary>
    /// Same chain as TakeChips: move-start runs at the chips take event, and move-finished and
    /// _OnFinish run at the following chips staged event.
    /// </summary>
    public void SplitChips(BlackjackBaseDealerAnimator.HandDescriptor _Hand, List<Chip> _Chips, int _PlayerPlaceIndex, System.Action _OnFinish, System.Action _OnMoveChipsStart, System.Action _OnMoveChipsFinished)
    {
        string trigger = DealerStateTriggers.SplitChipsPlayer;
        m_Chips1TakeCallbacks.Add(() =>
        {
            if (_OnMoveChipsStart != null)
                _OnMoveChipsStart();

            if (_Chips != null && _Chips.Count > 0 && _Chips[0] != null)
            {
                m_Blackjack.MoveChipsSplitSound(_Chips[0].gameObject);
            }

            m_Chips1StagedCallbacks.Add(() =>
            {
                if (_OnMoveChipsFinished != null)
                    _OnMoveChipsFinished();

                if (_OnFinish != null)
                    _OnFinish();
            });
        });

        Trigger(trigger);
    }

    public void MoveChipsLose(BlackjackBaseDealerAnimator.HandDescriptor _Hand, int _PlayerIndex, List<Chip> _LoseChips, int _StackIndex, bool _Insurance, System.Action _OnFinish, System.Action _OnMoveChipsStart = null, System.Action _OnMoveChipsFinished = null)
    {
        // Player index 0 with _Insurance gives the trigger MoveChipsPlayer1LoseInsurance.
        // _LoseChips must not be null, because Count is read before any null check.
        string trigger = string.Format("MoveChipsPlayer{0}Lose", _PlayerIndex + 1);
        if(_Insurance)
            trigger = trigger + "Insurance";

        if (_LoseChips.Count > 0)
        {
        m_Setup.ReserveHandAndCard(_Hand, _StackIndex);
         
        }

        m_Chips1TakeCallbacks.Add(() =>
        {
            Print.Log("Move chips lose chips1Take");
            if (_OnMoveChipsStart != null)
                _OnMoveChipsStart();

            if (_LoseChips != null && _LoseChips.Count > 0 && _LoseChips[0] != null)
            {
                m_Blackjack.ChipsInHandSound(_LoseChips[0].gameObject);
            }

            m_Chips1StagedCallbacks.Add(() =>
            {
                Print.Log("Move chips lose chips1Stage");
                if ( _LoseChips != null && _LoseChips.Count > 0 && _LoseChips[0] != null)
                {
                    m_Blackjack.PutOneChipInTray(_LoseChips[0].gameObject);
                }

                if (_OnMoveChipsFinished != null)
                    _OnMoveChipsFinished();

                if (_OnFinish != null)
                    _OnFinish();
            });
        });

        Trigger(trigger);
    }

    public void MoveChipsWin(BlackjackBaseDealerAnimator.HandDescriptor _Hand, int _PlayerIndex, List<Chip> _WonChips, int _StackIndex, bool _Insurance, System.Action _OnFinish, System.Action _OnMoveChipsStart = null, System.Action _OnMoveChipsFinished = null)
    {
        string trigger = string.Format("MoveChipsPlayer{0}Win", _PlayerIndex + 1);
        if(_Insurance)
            trigger = trigger + "Insurance";
        if (_WonChips == null || _WonChips.Count == 0)
            Print.Log("won chips count == 0");
        if (_WonChips != null && _WonChips.Count > 0)
        {
        // Picks row 1 of Hands when the place has several hands and row 0 otherwise. Example:
        // place 2, a lone hand with index 0 and stack 1 give
        // PlayerPlaces[2].Hands[0][0].StackPlaces[1]. With _Insurance the target is the place's
        // InsurancePay node instead.
        int hands = _Hand.Hands != null && _Hand.Hands.Length > 1 ? 1 : 0;
        var target = m_Blackjack.TableSetup.PlayerPlaces[_Hand.PlaceIndex].Hands[hands][_Hand.IndexOfHandId(_Hand.HandId)].StackPlaces[_StackIndex];
        if (_Insurance)
            target = m_Blackjack.TableSetup.PlayerPlaces[_Hand.PlaceIndex].InsurancePay;

            m_Setup.ReserveHandAndCard(_Hand, 0, target );
        }

        m_Chips1TakeCallbacks.Add(() =>
        {
            if (_WonChips != null && _WonChips.Count > 0 && _WonChips[0] != null)
            {
                m_Blackjack.MoveChipsToPlayerSound(_WonChips[0].gameObject, _Insurance);
            }
            if (_OnMoveChipsStart != null)
                _OnMoveChipsStart();
            m_Chips1StagedCallbacks.Add(() =>
            {
                if (_OnMoveChipsFinished != null)
                    _OnMoveChipsFinished();

                if (_OnFinish != null)
                    _OnFinish();
            });
        });

        Trigger(trigger);
    }

    public void Hit(BlackjackBaseDealerAnimator.HandDescriptor _Desc, int _CardIndex, Card _Card, bool _TakeCardAfterHit, bool _Instant, System.Action _OnFinish)
    {

        // FixCardIndex remaps the index used for animation and IK. trueIndex keeps the table slot
        // that PlaceCard uses.
        int trueIndex = _CardIndex;
        _CardIndex = m_Blackjack.DealerAnimator.FixCardIndex(_Desc, trueIndex);

        m_C1 = null;
        if (_Instant)
        {
            PlaceCard(_Card, _Desc, trueIndex, false);
            if (_OnFinish != null)
                _OnFinish();
            return;
        }

        Trigger("TakeCard");
        string takeProp = "TakeCardAfterHit";

        m_Setup.ReserveHandAndCard(_Desc, _CardIndex);
        // The card stays hidden until the take event puts it in hand 1. That event sets
        // TakeCardAfterHit and triggers DealCard, which clears every earlier trigger.
        _Card.Static = false;
        _Card.gameObject.SetActive(false);
        m_Card1TakeCallbacks.Add(() =>
        {
            m_DealerAnimator.SetBool(takeProp, _TakeCardAfterHit);
            m_C1 = _Card;            
            m_Blackjack.GetCardSound(m_Mesh1.gameObject);
            Trigger("DealCard");
            m_SoundCallbacks.Add(() => {
                m_Blackjack.PutCardSound(m_Mesh1.gameObject);
            });
            m_Card1StagedCallbacks.Add(() =>
            {
                if (_TakeCardAfterHit)
                    m_DealerAnimator.ResetTrigger("TakeCard");
                PlaceCard(m_C1, _Desc, trueIndex, false);
                m_C1 = null;
                if (_OnFinish != null)
                    _OnFinish();
            });
        });
    }

    /// <summary>
    /// With _TurnCard, hand 1 carries _TurnCard and hand 2 carries _Card. The stage action then
    /// puts _TurnCard in slot 0 and _Card in slot 1 with the extra flip, and it runs only after
    /// both staged events through the shared finished flag. Without _TurnCard, only hand 1 moves
    /// and the stage action runs at its staged event.
    /// </summary>
    public void Deal(Card _Card, Card _TurnCard, BlackjackBaseDealerAnimator.HandDescriptor _Hand, int _CardIndex, bool _Instant, System.Action _OnFinish)
    {
        
        m_C1 = null;
        m_C2 = null;
        if (_Instant)
        {
            if (_TurnCard == null)
            {
                PlaceCard(_Card, _Hand, _CardIndex, _CardIndex == 0 && _Hand.PlaceIndex == 3);
            }
            else
            {
                PlaceCard(_TurnCard, _Hand, 0, false);
                PlaceCard(_Card, _Hand, 1, false);
            }
            if (_OnFinish != null)
                _OnFinish();
            return;
        }

        Card transfCard1 = _TurnCard == null ? _Card : _TurnCard;
        Card transfCard2 = _TurnCard == null ? null : _Card;

        // Places 0 to 2 trigger DealPlayer1 to DealPlayer3, and place 3 triggers DealDealer.
        string trigger = "DealPlayer" + (_Hand.PlaceIndex + 1).ToString();
        if (_Hand.PlaceIndex == 3)
            trigger = "DealDealer";

        bool finished = false;
        if (_Card != null)
        {
            _Card.Static = false;
            _Card.gameObject.SetActive(false);
        }
        m_Setup.ReserveHandAndCard(_Hand, _CardIndex);
        // The dealer's first card (place 3, index 0) gets the extra flip, a closed-card pickup
        // sound and no put-down sound.
        bool firstDealerCard = _CardIndex == 0 && _Hand.PlaceIndex == 3;
        System.Action stage = () =>
        {
            m_C1 = null;
            m_C2 = null;
            if (_TurnCard == null)
            {
                PlaceCard(_Card, _Hand, _CardIndex, firstDealerCard);
            }
            else
            {
                PlaceCard(_TurnCard, _Hand, 0, false);
                PlaceCard(_Card, _Hand, 1, true);
            }
            if (_OnFinish != null)
                _OnFinish();
        };

        m_Card1TakeCallbacks.Add(() =>
        {
            m_C1 = transfCard1;

            if (firstDealerCard)
            {
                m_Blackjack.GetClosedCardSound(m_Mesh1.gameObject);
            }
            else if (_TurnCard != null)
            {
                m_Blackjack.OpenDealerCardSound(m_Mesh1.gameObject);
            }
            else
            {
                m_Blackjack.GetCardSound(m_Mesh1.gameObject);
            }

            m_SoundCallbacks.Add(() => {
                if (!firstDealerCard)
                    m_Blackjack.PutCardSound(m_Mesh1.gameObject);
            });

            m_Card1StagedCallbacks.Add(() =>
            {
                if (!finished && _TurnCard != null)
                    finished = true;
                else
                    stage();
            });
        });

        if (_TurnCard != null)
        {
            m_Card2TakeCallbacks.Add(() =>
            {
                m_C2 = transfCard2;
                m_Blackjack.GetClosedCardSound(m_Mesh2.gameObject);

                m_Card2StagedCallbacks.Add(() =>
                {
                    if (!finished && _TurnCard != null)
                        finished = true;
                    else
                        stage();
                });
            });
        }

        Trigger(trigger);
    }

    #endregion

    #region PRIVATE

    /// <summary>
    /// Checks only the current state of layer 0, so a state that is still being transitioned into
    /// does not match.
    /// </summary>
    bool InState(string _Target)
    {
        return m_DealerAnimator.GetCurrentAnimatorStateInfo(0).IsName(_Target);
    }

    /// <summary>
    /// Copies and then clears the list before running it, so drains queued during the run wait for
    /// the next call instead of changing the list being enumerated.
    /// </summary>
    void CheckEvents()
    {
        if (m_LateUpdateDeferred.Count > 0)
        {
            List<System.Action> callbacks = new List<System.Action>(m_LateUpdateDeferred);
            m_LateUpdateDeferred.Clear();
            foreach (System.Action callback in callbacks)
                callback();
        }

        HandleStateEnterQueue();
    }

    /// <summary>
    /// Same hand-position rule as ResetCards, except that an unknown hand id gives 1.
    /// </summary>
    int HandINdex(BlackjackBaseDealerAnimator.HandDescriptor _Desc)
    {
        int index = _Desc.IndexOfHandId(_Desc.HandId);
        if (index == -1)
            return 1;

        int ind = index + 1;
        if (_Desc.Hands != null && _Desc.Hands.Length >= 2 && index >= 0)
            ++ind;

        return ind;
    }

    /// <summary>
    /// Shows the card and snaps it to its table slot, raised by FixCardYOffset. It then records the
    /// hand and the fixed index on the card. DealerAnimator must be a BlackjackRealDealerAnimator,
    /// or the as cast yields null and GetCardPlace cannot be called.
    /// </summary>
    void PlaceCard(Card _Card, BlackjackBaseDealerAnimator.HandDescriptor _Desc, int _CardIndex, bool _UpSide)
    {
        _Card.Static = true;
        _Card.gameObject.SetActive(true);
        Transform place = (m_Blackjack.DealerAnimator as BlackjackRealDealerAnimator).GetCardPlace(_Desc, _CardIndex);
        _Card.transform.position = place.position + new Vector3(0, m_Blackjack.DealerAnimator.FixCardYOffset(_Desc, _CardIndex), 0);
        _Card.transform.rotation = place.rotation;
        _Card.transform.rotation *= Quaternion.AngleAxis(90.0f, Vector3.right);

        _Card.PlacedHand = _Desc.Clone();
        _Card.PlaceIndexInHand = m_Blackjack.DealerAnimator.FixCardIndex(_Desc, _CardIndex);

        // A card with null Info, or one placed with _UpSide, gets the extra 180-degree turn.
        if (_Card.Info == null || _UpSide)
            _Card.transform.rotation *= Quaternion.AngleAxis(180.0f, Vector3.right);
    }

    /// <summary>
    /// Runs at every IK update: while a card is held, its object stays inactive and non-static and
    /// its materials are copied to the hand mesh again.
    /// </summary>
    void Substitute(Card _C, SkinnedMeshRenderer _Mr)
    {
        if (_C != null)
        {
            _Mr.enabled = true;
            _C.Static = false;

            _C.CopyMaterials(_Mr);
            _C.gameObject.SetActive(false);
        }
        else
        {
            _Mr.enabled = false;
        }
    }

    void SetAnimCardInfo(Card _C1, Card _C2)
    {
        m_C1 = _C1;
        m_C2 = _C2;
    }

    /// <summary>
    /// Several callbacks may wait on one state, and they all run together when it is entered.
    /// </summary>
    void AddStateEnterCallback(string _State, System.Action _Callback)
    {
        if (!m_StateEnterCallbacks.ContainsKey(_State))
            m_StateEnterCallbacks[_State] = new List<System.Action>();

        m_StateEnterCallbacks[_State].Add(_Callback);
    }

    /// <summary>
    /// Takes the first registered state name that matches _Info, moves its callbacks into
    /// m_EnteredStates and removes the key. With no match, nothing moves.
    /// </summary>
    void StateEnterEvent(AnimationState _Info)
    {
        string enterState = string.Empty;
        foreach (KeyValuePair<string, List<System.Action>> pair in m_StateEnterCallbacks)
        {
            if (_Info.IsName(pair.Key))
            {
                enterState = pair.Key;
                break;
            }
        }

        if (m_StateEnterCallbacks.ContainsKey(enterState))
        {
            m_EnteredStates.AddRange(m_StateEnterCallbacks[enterState]);
            m_StateEnterCallbacks.Remove(enterState);
        }
    }

    /// <summary>
    /// Runs a snapshot, so callbacks queued while these run wait for the next call.
    /// </summary>
    void HandleStateEnterQueue()
    {
        List<System.Action> actions = new List<System.Action>(m_EnteredStates);
        m_EnteredStates.Clear();

        foreach (System.Action callback in actions)
        {
            if (callback != null)
                callback();
        }
    }

    /// <summary>
    /// Every event handler from here down follows one pattern: it defers a drain that snapshots and
    /// clears its list before running it. Callbacks added during the drain therefore wait for the
    /// next event of the same kind.
    /// </summary>
    void OnCard1Staged()
    {
        m_LateUpdateDeferred.Add(() =>
        {
            List<System.Action> actions = new List<System.Action>(m_Card1StagedCallbacks);
            m_Card1StagedCallbacks.Clear();

            foreach (System.Action callback in actions)
            {
                if (callback != null)
                    callback();
            }
        });        
    }

    void OnCard2Staged()
    {
        m_LateUpdateDeferred.Add(() =>
        {
            List<System.Action> actions = new List<System.Action>(m_Card2StagedCallbacks);
            m_Card2StagedCallbacks.Clear();

            foreach (System.Action callback in actions)
            {
                if (callback != null)
                    callback();
            }
        });       
    }

    void OnTakeCard1()
    {
        m_LateUpdateDeferred.Add(() =>
        {
            List<System.Action> actions = new List<System.Action>(m_Card1TakeCallbacks);
            m_Card1TakeCallbacks.Clear();

            foreach (System.Action callback in actions)
            {
                if (callback != null)
                    callback();
            }
        });
    }

    void OnTakeCard2()
    {
        m_LateUpdateDeferred.Add(() =>
        {
            List<System.Action> actions = new List<System.Action>(m_Card2TakeCallbacks);
            m_Card2TakeCallbacks.Clear();

            foreach (System.Action callback in actions)
            {
                if (callback != null)
                    callback();
            }
        });
    }

    void OnChipsTaked1()
    {
        m_LateUpdateDeferred.Add(() =>
        {
            List<System.Action> actions = new List<System.Action>(m_Chips1TakeCallbacks);
            m_Chips1TakeCallbacks.Clear();

            foreach (System.Action callback in actions)
            {
                if (callback != null)
                    callback();
            }
        });
    }

    void OnChipsStaged1()
    {
        m_LateUpdateDeferred.Add(() =>
        {
            List<System.Action> actions = new List<System.Action>(m_Chips1StagedCallbacks);
            m_Chips1StagedCallbacks.Clear();

            foreach (System.Action callback in actions)
            {
                if (callback != null)
                    callback();
            }
        });
    }

    void OnSound()
    {
        m_LateUpdateDeferred.Add(() =>
        {
            List<System.Action> actions = new List<System.Action>(m_SoundCallbacks);
            m_SoundCallbacks.Clear();

            foreach (System.Action callback in actions)
            {
                if (callback != null)
                    callback();
            }
        });
    }

    /// <summary>
    /// Clears every earlier trigger before setting the new one, so at most one trigger set by this
    /// class is pending. Because ResetTriggers empties m_LastTrigger, a callback chain can set the
    /// same trigger again.
    /// </summary>
    void Trigger(string _Key, bool _CheckLast = false)
    {
        if (_CheckLast && m_LastTrigger == _Key)
            return;

        ResetTriggers();

        m_LastTrigger = _Key;

        if (!m_UsedTriggers.Contains(_Key))
        {
            m_UsedTriggers.Add(_Key);
        }

        m_DealerAnimator.SetTrigger(_Key);
        
    }

    /// <summary>
    /// Clears every trigger set since the last call, along with the memory of the last one.
    /// </summary>
    void ResetTriggers()
    {
        foreach (string trg in m_UsedTriggers)
        {
            m_DealerAnimator.ResetTrigger(trg);
        }
        m_UsedTriggers.Clear();
        m_LastTrigger = string.Empty;
    }

    #endregion
}

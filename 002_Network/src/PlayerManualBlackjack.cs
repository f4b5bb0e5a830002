/*
 * Drives the local player's betting and playing controls. Query methods decide which control-bar
 * buttons are available and what value strings they show. Command methods send the matching packet
 * and update the hand amount, DAmount and Money locally at once, without waiting for a reply. They
 * then start the chip animation. Server calls to SetActions run any deferred action the player
 * chose and refresh the control bar. Update polls each frame for round or action changes.
 * EnableHandAction schedules an automatic deal when the countdown ends and a sound or vibration
 * alert near the end of the turn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerManualBlackjack : PlayerBlackjack
{
    /// <summary>
    /// Fraction of the turn timeout left when the alert fires.
    /// </summary>
    const float ALERT_PERCENT_TIMEOUT = 0.25f;
    const float NEXT_ROUND_LABEL_LATENCY = 2;
    /// <summary>
    /// Last positive chip amount added, used by CancelBet to take that chip back off.
    /// </summary>
    private double m_LastBet;
    /// <summary>
    /// Total of the last confirmed bet, set by ConfirmBet and reset to 0 by CreateBet. Repeat and
    /// double therefore work only until a chip is placed by hand.
    /// </summary>
    private double m_LastTotalBet;
    /// <summary>
    /// Set by Stand, Hit, Split and DobleDown, and cleared by CheckControlState once the round
    /// leaves Decisions.
    /// </summary>
    private bool m_MadeDecision;

    /// <summary>
    /// Round and actions seen by the last CheckControlState call, so the control bar is refreshed
    /// only when one of them changes.
    /// </summary>
    private BlackjackTableInfo.RoundType m_PrevRound;
    private BlackjackPlayerAction m_PrevAction;

    public override PlayerType Type { get { return PlayerType.Manual; } }
    public bool PlayerHasNotActions { get; private set; }
    public BlackjackDeferedAction DeferredAction { get; private set; }
    public override bool ZoomOnPayout { get { return true; } }
    public override bool MuteAchiviementsOnDeal { get { return true; } }

    /// <summary>
    /// A double down costs the current hand's bet, so the hand amount is shown.
    /// </summary>
    public string DoubleDownValue()
    {
        if ((this.m_Actions & BlackjackPlayerAction.Double) == 0 || GetCurrHand() == null)
        {
            return string.Empty;
        }

        return GetCurrHand().Amount.ToDisplayCurrencyString();
    }

    public string SplitValue()
    {
        if ((this.m_Actions & BlackjackPlayerAction.Split) == 0 || GetCurrHand() == null)
        {
            return string.Empty;
        }

        return GetCurrHand().Amount.ToDisplayCurrencyString();
    }

    public string DoubleBetValue()
    {
        if (!DoubleBetAvaible())
        {
            return string.Empty;
        }

        // Example: after a confirmed 50 this shows 100.
        return (2d * m_LastTotalBet).ToDisplayCurrencyString();
    }

    public bool DoubleBetAvaible()
    {
        // True only when a confirmed total exists and twice that amount passes BetAvaible.
        return !(m_LastTotalBet <= 0 || !BetAvaible(2 * m_LastTotalBet));
    }

    public bool CancelBetAvaible()
    {
        // The negative amount must itself pass BetAvaible. The hand must end at zero or stay at or
        // above the smallest chip.
        return (!m_Table.DealerAnimator.HandHasAnimations(this, m_HandID) && BetAvaible(-m_LastBet));
    }

    public bool RemoveAllAvaible()
    {
        return (!m_Table.DealerAnimator.HandHasAnimations(this, m_HandID) && HasAction(BlackjackPlayerAction.Bet) && GetBetForHand(m_HandID) > 0);
    }

    public string InsuranceValue()
    {
        if (!InsuranceAvailable() || GetCurrHand() == null)
        {
            return string.Empty;
        }

        // Insurance is half the hand bet rounded up, e.g. 25 gives 12.5 and shows 13.
        return (System.Math.Ceiling(0.5 * GetCurrHand().Amount)).ToDisplayCurrencyString();
    }

    public bool InsuranceAvailable()
    {
        return (this.m_Actions & BlackjackPlayerAction.Insurance) != 0;
    }

    public string RepeatValue()
    {
        if (!RepeatBetAvaible())
        {
            return string.Empty;
        }

        return m_LastTotalBet.ToDisplayCurrencyString();
    }

    public bool RepeatBetAvaible()
    {
        return !(m_LastTotalBet <= 0 || !BetAvaible(m_LastTotalBet));
    }

    public void DoubleBet()
    {
        if (DoubleBetAvaible())
        {
            ConfirmBet(2 * m_LastTotalBet);
        }
    }

    public void CancelBet()
    {
        if (CancelBetAvaible())
        {
            CreateBet(-m_LastBet);
        }
    }

    public void RemoveAll()
    {
        if (RemoveAllAvaible())
        {
            // Brings the hand total to exactly zero, which BetAvaible accepts as an empty bet.
            CreateBet(-GetBetForHand(m_HandID));
        }
    }

    public void MakeMinBet()
    {
        double minBet = MinBetValue();
        if (BetAvaible(minBet))
        {
            // The value is confirmed as the whole hand total, not added as a chip.
            ConfirmBet(minBet);
        }
    }

    public void MakeMaxBet()
    {
        double maxBet = MaxBetValue();
        if (BetAvaible(maxBet))
        {
            ConfirmBet(maxBet);
        }
    }

    public void RepeatBet()
    {
        if (RepeatBetAvaible())
            ConfirmBet(this.m_LastTotalBet);
    }

    #region Server Events

    /// <summary>
    /// Runs the base first so m_Actions is current for the deferred-action and control-bar checks.
    /// A deferred action can call SetActions again with None, where none of the checks match, so it
    /// does not loop.
    /// </summary>
    public override void SetActions(long _DealID, int _HandID, BlackjackPlayerAction _Actions, float _Timeout = 0, float _Countdown = 0)
    {
        base.SetActions(_DealID, _HandID, _Actions, _Timeout, _Countdown);

        CheckDeferedAction();

        CheckControlState();

        this.PlayerHasNotActions = _Actions == BlackjackPlayerAction.None;
        m_Table.UpdateProgressAvailabilities();
    }

    public double LastBetValue()
    {
        double minBet = MinBetValue();
        // Example: with a minimum of 10, a last total of 0 or 5 gives 10, and a last total of 40
        // gives 40.
        return m_LastTotalBet == 0 ? minBet : System.Math.Max(minBet, m_LastTotalBet);
    }

    public double MinBetValue()
    {
        if ((this.m_Actions & BlackjackPlayerAction.Bet) == 0)
        {
            return 0;
        }

        if (GetCurrHand() == null)
            return 0;

        double MinBet = GetTableInfo().Category.MinBet;

        // A balance below the table minimum reports 0, meaning no minimum bet is possible.
        if (m_Info.DAmount < MinBet)
            return 0;

        return MinBet;
    }

    public double MaxBetValue()
    {
        if ((this.m_Actions & BlackjackPlayerAction.Bet) == 0)
        {
            return 0;
        }

        if (GetCurrHand() == null)
            return 0;

        double MaxBet = GetTableInfo().Category.Total;

        // Example: with a table total of 500 and a balance of 120 this gives 120.
        return System.Math.Min(MaxBet, m_Info.DAmount);
    }

    /// <summary>
    /// _Bet is a change to the current hand's bet and may be negative to take chips off. Any
    /// negative amount passes the balance check.
    /// </summary>
    public bool BetAvaible(double _Bet)
    {
        if ((this.m_Actions & BlackjackPlayerAction.Bet) == 0)
        {
            return false;
        }

        if (GetCurrHand() == null)
            return false;

        double MaxBet        = GetTableInfo().Category.Total;
        double MinBet        = GetTableInfo().Category.Chips[0];
        double currBetHand   = GetBetForHand(m_HandID);
        double tmpBet        = currBetHand + _Bet;

        if (_Bet > m_Info.DAmount )
            return false;
        
        if(tmpBet > MaxBet)
            return false;

        // Approximately allows for float rounding when chips are removed down to nothing. Example:
        // with a smallest chip of 5 and 20 on the hand, -20 is allowed but -18 leaves 2 and is
        // refused.
        bool emptyBet = _Bet < 0 && Mathf.Approximately(0, (float)(currBetHand + _Bet));
        if (tmpBet < MinBet && !emptyBet)
            return false;

        return true;
    }

    public override void Initialize(Table _Table, PlayerInfo _Info, bool _Created)
    {
        // Starts true, as no actions are held yet.
        PlayerHasNotActions = true;
        base.Initialize(_Table, _Info, _Created);

        m_Table.GUICamera.ShowPlace(PlaceIndex);

        // A player who was not just created joins a round in progress, so the wait balloon may be
        // needed.
        if (!_Created)
            CheckNextRoundBaloon(false);
    }

    public void CheckNextRoundBaloon(bool _CheckCountdown)
    {
        // A player who already has a bet on the current hand is in this round and gets no balloon.
        if ( GetCurrHand() != null && GetCurrHand().Amount > 0 )
            return;

        BlackjackTableInfo info = this.Table.Session.Table as BlackjackTableInfo;

        // The balloon shows in any round other than Bets or None. With _CheckCountdown it also
        // shows in Bets when less than 2 seconds remain of a running timeout.
        if ((info.Round == BlackjackTableInfo.RoundType.Bets && _CheckCountdown && info.Countdown < NEXT_ROUND_LABEL_LATENCY && info.Timeout > 0.001f) ||
              (info.Round != BlackjackTableInfo.RoundType.Bets && info.Round != BlackjackTableInfo.RoundType.None))
        {
            m_Table.Miscellaneous.ShowWaitForNextRoundBaloon();
        }
    }

    public override void Unitialize()
    {
        base.Unitialize();
        m_Table.GUICamera.Spectate();

        // Passing true forces the round to None, which hides the control bar.
        UpdateControlBar(true);
    }

    public override void TryShowHand(bool _NewHand, bool _Instant)
    {
        base.TryShowHand(_NewHand, _Instant);

        if (ActionHasDecisions(m_Actions))
        {
            m_Table.ShowPlace(true);
        }
    }

    #endregion

    #region Unity Events
    void Update()
    {
        // This polling is cheap, as CheckControlState does nothing unless the round or the actions
        // changed.
        CheckControlState();
    }
    #endregion

    #region Commands
    bool ActionHasDecisions(BlackjackPlayerAction _Action)
    {
        return (((_Action & BlackjackPlayerAction.Hit) != 0 ||
         (_Action & BlackjackPlayerAction.Double) != 0 ||
         (_Action & BlackjackPlayerAction.Stand) != 0 ||
         (_Action & BlackjackPlayerAction.Split) != 0));
    }

    public void CreateBet(ChipType _ChipType, bool _Instant = false)
    {
        CreateBet(m_Table.GetChipCostByType(_ChipType), _Instant);
    }

    public void CreateBet(double _Bet, bool _Instant = false)
    {
        if (BetAvaible(_Bet))
        {
            // NewBet is the hand's new total, and the packet carries that total rather than the
            // change.
            double NewBet = GetBetForHand(m_HandID) + _Bet;

            GameClient.instance.Send(new Network.Packets.BlackjackCreateBet(this.Table.Session.Table.ID, ((ulong)NewBet), this.PlaceIndex + 1, m_DealID));

            // When chips are taken off, the stack label changes as the animation starts. When
            // chips are added, it changes after the animation ends. Example: adding 10 to 20 shows
            // 30 at the end, taking 10 off 30 shows the label at the start, and taking all 20 off
            // removes the label at the start.
            bool removeValue = NewBet == 0;
            bool changeStackValueOnStart = _Bet <= 0 || removeValue;
            m_Table.DealerAnimator.Bet(this, NewBet, 
                //Start
                () => 
                {
                    if (!this.InGame())
                        return;

                    if (changeStackValueOnStart && !removeValue)
                        m_Table.Miscellaneous.ShowStackValue(this);

                    if (removeValue)
                        m_Table.Miscellaneous.RemoveStackValue(this, _Instant);

                },
                //End
                () =>
                {
                    if (!this.InGame())
                        return;

                    UpdateStackValue();
                    if (!changeStackValueOnStart)
                        m_Table.Miscellaneous.ShowStackValue(this);

                }, _Instant: _Instant, _Hand: m_HandID);
            GetCurrHand().Amount = NewBet;
            m_Info.DAmount -= _Bet;
            Money       -= _Bet;

            if (_Bet > 0)
                m_LastBet = _Bet;
            // Clearing the last total turns off repeat and double until the next confirmation.
            m_LastTotalBet = 0;

            UpdateControlBar();
        }
    }

    public bool DealAvaible()
    {
        // The balance is not checked here, because placed chips were already taken from it.
        double NewBet = GetBetForHand(m_HandID);
        if (NewBet <= 0)
            return false;

        if ((this.m_Actions & BlackjackPlayerAction.Bet) == 0)
        {
            return false;
        }

        if (GetCurrHand() == null)
            return false;

        double MaxBet = GetTableInfo().Category.Total;
        double MinBet = GetTableInfo().Category.Chips[0];

        if (NewBet > MaxBet)
            return false;

        if (NewBet < MinBet)
            return false;

        return true;
    }

    public void Deal()
    {
        if (DealAvaible())
        {
            ConfirmBet(GetBetForHand(m_HandID));
        }
    }

    public void ConfirmBet(double _Bet)
    {
        // Only the difference from what is already on the hand is taken from the balance. Example:
        // 30 on the hand confirmed as 50 takes 20, and Deal confirms the current amount and takes
        // 0.
        double BetDifference = _Bet - GetBetForHand(m_HandID);
        m_Info.DAmount -= BetDifference;
        Money -= BetDifference;
        GetCurrHand().Amount = _Bet;

        // Actions are cleared locally before the packet goes out, so the bet controls stop at
        // once.
        SetActions(m_DealID, m_HandID, BlackjackPlayerAction.None);

        GameClient.instance.Send(new Network.Packets.BlackjackConfirmBet(this.Table.Session.Table.ID, (ulong)_Bet, this.PlaceIndex + 1, m_DealID));

        m_Table.DealerAnimator.Bet(this, _Bet, null, () =>
        {
            if (!this.InGame())
                return;

            m_Table.DealerAnimator.Stack(this, _Bet, null, null, false, m_HandID);
            m_Table.Miscellaneous.ShowStackValue(this);
        }, _Instant: false, _Hand: m_HandID);

        // This total is what repeat and double use in the next Bets round.
        m_LastTotalBet = _Bet;

        UpdateControlBar();
        SetConfirm(true);
    }

    public void Stand()
    {
        GameClient.instance.Send(new Network.Packets.BlackjackStand(this.Table.Session.Table.ID, m_HandID, this.PlaceIndex + 1, m_DealID));
        m_MadeDecision = true;
        SetActions(m_DealID, m_HandID, BlackjackPlayerAction.None, 0, this.Countdown);
    }

    public void Hit()
    {        
        GameClient.instance.Send(new Network.Packets.BlackjackHit(this.Table.Session.Table.ID, m_HandID, this.PlaceIndex + 1, m_DealID));
        m_MadeDecision = true;
        // Hit waits for the next card instead of clearing actions. The current countdown is passed
        // on, with a timeout of 0.
        SetActions(m_DealID, m_HandID, BlackjackPlayerAction.Waiting, 0, this.Countdown);
    }

    public void Split()
    {
        GameClient.instance.Send(new Network.Packets.BlackjackSplit(this.Table.Session.Table.ID, m_HandID, this.PlaceIndex + 1, m_DealID));
        m_MadeDecision = true;
        SetActions(m_DealID, m_HandID, BlackjackPlayerAction.None, 0, this.Countdown);
    }

    public void DobleDown()
    {
        GameClient.instance.Send(new Network.Packets.BlackjackDoubleDown(this.Table.Session.Table.ID, m_HandID, this.PlaceIndex + 1, m_DealID));
        m_MadeDecision = true;
        SetActions(m_DealID, m_HandID, BlackjackPlayerAction.None, 0, this.Countdown);
    }

    /// <summary>
    /// Insurance does not set m_MadeDecision.
    /// </summary>
    public void Insure(bool _Insurance)
    {
        GameClient.instance.Send(new Network.Packets.BlackjackInsure(this.Table.Session.Table.ID, this.PlaceIndex + 1, m_DealID, _Insurance));
        SetActions(m_DealID, m_HandID, BlackjackPlayerAction.None);
    }

    public void SetDeferredAction(BlackjackDeferedAction _Action)
    {
        this.DeferredAction = _Action;
    }

    #endregion

    #region Overrides
    protected override bool ShouldShowProgress()
    {
        return true;
    }

    protected override void PlayWinSound()
    {
        m_Table.SimpleWinSound();
        m_Table.ChipsComeSound();
    }

    protected override void InvokeResetAction()
    {
        // Plays the missed-bet sound when betting was still open and the hand has no chips.
        if ( ( m_Actions & BlackjackPlayerAction.Bet ) != 0 && GetCurrHand().Amount == 0)
        {
            SoundManager.instance.PlaySfx2D("BetMissed");
        }

        base.InvokeResetAction();
    }

    protected override void OnCardActionBegin()
    {
        // Game events are held back while cards are being acted on.
        EventManager.instance.StartDelayEvents(EventManager.GameEventTypes);
    }

    protected override void OnCardActionEnd()
    {        
        m_Table.DealerAnimator.DealerWait(() => 
        {
            BlackjackTableInfo.RoundType info = (this.m_Table.Session.Table as BlackjackTableInfo).Round ;
            // Held events are released after the dealer wait, except in the Bets and Result
            // rounds.
            if (info != BlackjackTableInfo.RoundType.Bets && info != BlackjackTableInfo.RoundType.Result)
                EventManager.instance.StopDelayEvents(EventManager.GameEventTypes); 
        });        
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Each deferred choice fires only in its own round and only when the server has granted the
    /// matching action. DeferredAction is not cleared here, so a Repeat choice applies in each Bets
    /// round while it stays set.
    /// </summary>
    void CheckDeferedAction()
    {
        if ((this.Table.Session.Table as BlackjackTableInfo).Round == BlackjackTableInfo.RoundType.Insurance && (m_Actions & BlackjackPlayerAction.Insurance) != 0 && (DeferredAction & BlackjackDeferedAction.Insurance) != 0)
        {
            Insure(true);
        }

        if ((this.Table.Session.Table as BlackjackTableInfo).Round == BlackjackTableInfo.RoundType.Decisions && (m_Actions & BlackjackPlayerAction.Split) != 0 && (DeferredAction & BlackjackDeferedAction.Split) != 0)
        {
            Split();
        }

        if ((this.Table.Session.Table as BlackjackTableInfo).Round == BlackjackTableInfo.RoundType.Bets && (m_Actions & BlackjackPlayerAction.Bet) != 0 && (DeferredAction & BlackjackDeferedAction.Repeat) != 0)
        {
            RepeatBet();
        }
    }

    void CheckControlState()
    {
        if (m_PrevRound != (this.m_Table.Session.Table as BlackjackTableInfo).Round || m_PrevAction != m_Actions)
        {
            m_PrevRound     = (this.m_Table.Session.Table as BlackjackTableInfo).Round;
            m_PrevAction    = m_Actions;

            // In Decisions with no actions but a running countdown, the bar is left alone unless
            // this player already made a decision this round.
            bool IsOutOfTimeRound = m_PrevRound == BlackjackTableInfo.RoundType.Decisions && m_PrevAction == BlackjackPlayerAction.None  && Countdown > 0;
            if (m_PrevRound != BlackjackTableInfo.RoundType.Decisions)
            {
                m_MadeDecision = false;
            }            

            if (!IsOutOfTimeRound || m_MadeDecision)
            {
                UpdateControlBar();
            }
        }
    }

    /// <summary>
    /// Returns 0 when no hand has that number.
    /// </summary>
    protected double GetBetForHand(int _HandId)
    {
        foreach (var hand in m_Info.Hands)
        {
            if (hand.Number == _HandId)
                return hand.Amount;
        }

        return 0;
    }

    private BlackjackTableInfo GetTableInfo()
    {
        return (this.m_Table.Session.Table as BlackjackTableInfo);
    }

    protected override void EnableHandAction(BlackjackPlayerAction _Action, float _Timeout, float _Countdown)
    {
        base.EnableHandAction(_Action, _Timeout, _Countdown);
        // The automatic deal is rescheduled for the end of the countdown, and the earlier pending
        // call is cancelled so only one remains.
        if ( ( m_Actions & BlackjackPlayerAction.Bet ) != 0 )
        {
            CancelInvoke("InvokeDeal");
            Invoke("InvokeDeal", _Countdown);
        }

        // The insurance balloon is not shown when insurance is already chosen as a deferred
        // action.
        if ( ( m_Actions & BlackjackPlayerAction.Insurance ) != 0 && (DeferredAction & BlackjackDeferedAction.Insurance) == 0 )
        {
            m_Table.Miscellaneous.ShowInsurranceBalloon();
        }

        if (_Timeout > 0 && _Countdown > 0)
        {
            CancelInvoke("InvokeAlert");
            // The alert fires when a quarter of the timeout remains. Example: with a timeout of 20
            // and a countdown of 15 it fires after 10 seconds. A countdown of 5 or less schedules
            // no alert.
            if (_Countdown > _Timeout * ALERT_PERCENT_TIMEOUT)
                Invoke("InvokeAlert", _Countdown - _Timeout * ALERT_PERCENT_TIMEOUT);
        }
    }

    protected override void DisableHandAction()
    {
        base.DisableHandAction();
        CancelInvoke("InvokeDeal");
        CancelInvoke("InvokeAlert");
    }

    private void InvokeDeal()
    {
        // These run from Invoke, so the player may have left the game by then.
        if (!this.InGame())
            return;

        if (DealAvaible())
        {
            ConfirmBet(GetTotalBetForAllHands());
        }
    }

    private void InvokeAlert()
    {
        if (!this.InGame())
            return;

        SoundManager.instance.PlaySfx2D("PlayerTurn");

        if (Account.instance.EnableVibration)
            Handheld.Vibrate();
    }

    private void UpdateControlBar( bool _Hide = false)
    {
        // The bar's round is None when hiding, or in Insurance without the insurance action. With
        // no actions it is also None unless the round is Decisions with a running countdown.
        BlackjackTableInfo.RoundType roundType = ( _Hide ? BlackjackTableInfo.RoundType.None : (this.Table.Session.Table as BlackjackTableInfo).Round);
        if(roundType == BlackjackTableInfo.RoundType.Insurance && (this.m_Actions & BlackjackPlayerAction.Insurance) == 0)
        {
            roundType = BlackjackTableInfo.RoundType.None;
        }
        if (m_Actions == BlackjackPlayerAction.None)
        {
            if (roundType != BlackjackTableInfo.RoundType.Decisions || Countdown <= 0)
            {
                roundType = BlackjackTableInfo.RoundType.None;
            }
        }
        m_Table.ControlBar.UpdateActions(m_Actions, this, roundType);
    }

    #endregion   
}

/*
 * Applies bet updates that arrive through EventSink to the non-local (host-type) player seated at
 * this table place. Initialize subscribes the handler and StopListening removes it. A matching
 * event that arrives outside the Bets round is queued. SetActions replays the queue once the Bet
 * action is granted. An accepted event sets the hand amount and balance and animates the chips. A
 * confirmed bet also clears the player's actions.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class PlayerHostBlackjack : PlayerBlackjack
{
    /// <summary>
    /// Holds bet events that arrived outside the Bets round. They are replayed from SetActions, and
    /// their DealID is checked only then.
    /// </summary>
    private Queue<BlackjackPlayerBetEventArgs> m_DefferedBets = new Queue<BlackjackPlayerBetEventArgs>();

    public override PlayerType Type { get { return PlayerType.Host; } }

    public override void Initialize(Table _Table, PlayerInfo _Info, bool _Created)
    {
        base.Initialize(_Table, _Info, _Created);
        EventSink.BlackjackPlayerBet += EventSink_Bet;
    }

    public override void StopListening()
    {
        base.StopListening();
        EventSink.BlackjackPlayerBet -= EventSink_Bet;
    }

    public override void Unitialize()
    { base.Unitialize(); }

    void EventSink_Bet(BlackjackPlayerBetEventArgs _Args)
    {

        if (_Args.TableID != this.Table.Session.Table.ID)  return;

        if (_Args.PlaceID != this.m_Info.Place)            return;
        // The round check comes before the deal check, so an early event is kept whatever its deal
        // ID and is judged again on replay.
        if ((this.Table.Session.Table as BlackjackTableInfo).Round != BlackjackTableInfo.RoundType.Bets)
        {
            this.m_DefferedBets.Enqueue(_Args);
            return;
        }            

        if (_Args.DealID != m_DealID)                      return;



        foreach (BlackjackHandInfo hand in this.m_Info.Hands)
        {
            if (hand.Number == _Args.HandID)
            {
                // The event carries the remaining balance, so DAmount and Money are overwritten
                // with it rather than adjusted.
                this.m_Info.DAmount = _Args.DAmount;
                hand.Amount = _Args.Amount;
                this.Money = _Args.DAmount;
                m_Table.DealerAnimator.Bet(this, hand.Amount, null, () =>
                    {
                        // The callback runs after the animation and may find the player already
                        // gone from the game.
                        if (!this.InGame())
                            return;

                        UpdateStackValue();
                        m_Table.Miscellaneous.ShowStackValue(this);
                    }, _Instant: false, _Hand: hand.Number );
                SetConfirm(_Args.Confirmed);

                if (_Args.Confirmed)
                    SetActions(m_DealID, _Args.HandID, BlackjackPlayerAction.None);
            }
        }
    }

    public override void SetActions(long _DealID, int _HandID, BlackjackPlayerAction _Actions, float _Timeout = 0, float _Countdown = 0)
    {
        base.SetActions(_DealID, _HandID, _Actions, _Timeout, _Countdown);

        if (HasAction(BlackjackPlayerAction.Bet))
        {
            // Works on a copy and clears the queue first, because a replayed event can be queued
            // again and a Queue cannot be changed while it is being enumerated.
            Queue<BlackjackPlayerBetEventArgs> tempBets = new Queue<BlackjackPlayerBetEventArgs>(this.m_DefferedBets);
            this.m_DefferedBets.Clear();

            foreach (var b in tempBets)
            {
                this.EventSink_Bet(b);
            }
        }
    }

    protected override List<BlackjackBaseDealerAnimator.HandDescriptor> GetVisibleStatusHandList()
    {
        List<BlackjackBaseDealerAnimator.HandDescriptor> list = base.GetVisibleStatusHandList();

        // The local manual player's hands are added unless that player is leaving. Each descriptor
        // gets the full id list of that player's hands.
        if (m_Table.ManualPlayer != null && !m_Table.ManualPlayer.Leave)
        {
            int[] Ids = BlackjackHandInfo.GetIds(m_Table.ManualPlayer.BjInfo.Hands);
            foreach (BlackjackHandInfo _Hand in m_Table.ManualPlayer.BjInfo.Hands)
            {
                list.Add(new BlackjackBaseDealerAnimator.HandDescriptor(m_Table.ManualPlayer.PlaceIndex, _Hand.Number, Ids));
            }
        }

        return list;
    }

    protected override bool ShouldShowProgress()
    {
        // Progress shows when the player has an action other than Bet or Insurance. It also shows
        // when the player has Bet or Insurance and the manual player has no actions.
        return (!HasAction(BlackjackPlayerAction.Bet) && !HasAction(BlackjackPlayerAction.Insurance) && this.m_Actions != BlackjackPlayerAction.None) ||
               ((HasAction(BlackjackPlayerAction.Insurance) || HasAction(BlackjackPlayerAction.Bet)) && m_Table.PlayerManualHasNotActions());    
    }
}

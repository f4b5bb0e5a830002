/*
 * Has the dealer reveal a card. Start invokes m_OnStart and calls OpenDealerCard with the instant
 * flag, and the action pops when the dealer reports completion. Stop invokes m_OnFinish, and Abort
 * resets the dealer.
 */
using System;
using UnityEngine;

public class BlackjackHumanDealerOpenCardAction : BlackjackAction
{
    private Dealer m_Dealer = null;

    private Card m_Card = null;

    private Card m_OpenedCard = null;
    
    private bool m_Instant = false;
    
    private Action m_OnStart = null;
    
    private Action m_OnFinish = null;
    
    public BlackjackHumanDealerOpenCardAction(Card _Card, Card _OpenedCard, Dealer _Dealer, bool _Instant, Action _OnFinish, Action _OnStart = null)
    {
        m_Dealer = _Dealer;

        m_Card = _Card;
        
        m_OpenedCard = _OpenedCard;
        
        m_Instant = _Instant;
        
        m_OnStart = _OnStart;
        
        m_OnFinish = _OnFinish;
    }

    public override void Start()
    {   
        if(m_OnStart != null)
        {
            m_OnStart();
        }

        m_Dealer.OpenDealerCard(m_Card.Info, m_Card, m_OpenedCard, m_Instant, delegate()
        {
            Pop();
        });
    }

    public override void Stop()
    {   
        if(m_OnFinish != null)
        {
            m_OnFinish();
        }
    }

    /// <summary>
    /// All progress comes from the OpenDealerCard callback, so there is no per-frame work.
    /// </summary>
    public override void Update()
    {
        
    }
    
    public override void Abort()
    {
        m_Dealer.Reset();
    }
}

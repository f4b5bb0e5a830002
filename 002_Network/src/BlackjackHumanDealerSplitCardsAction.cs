/*
 * Splits a pair of cards into two hands. The seed hand's second card goes to the first new hand
 * and its first card to the second, and each card is reparented under its new hand's card root.
 * Each root is placed so it keeps the same offset from its hand's bottom point that the seed root
 * had from the seed's bottom point. The seed is then emptied and its status hidden. Finally the
 * dealer's split animation runs, and the action pops when it completes.
 */
using UnityEngine;

public class BlackjackHumanDealerSplitCardsAction : BlackjackAction
{
    private BlackjackBaseDealerAnimator.Hand m_SeedHand;
    
    private BlackjackBaseDealerAnimator.Hand m_Hand1;
    
    private BlackjackBaseDealerAnimator.Hand m_Hand2;

    private Dealer m_Dealer;

    public BlackjackHumanDealerSplitCardsAction(BlackjackBaseDealerAnimator.Hand _SeedHand, BlackjackBaseDealerAnimator.Hand _Hand1, BlackjackBaseDealerAnimator.Hand _Hand2, Dealer _Dealer)
    {
        m_SeedHand = _SeedHand;
        
        m_Hand1 = _Hand1;
        
        m_Hand2 = _Hand2;

        m_Dealer = _Dealer;
    }

    public override void Start()
    {    
        // The seed must hold at least two cards. The new hands are read at index 0, so each is
        // expected to start empty.
        m_Hand1.Cards.Add(m_SeedHand.Cards[1]);
        
        m_Hand1.Cards[0].transform.parent = m_Hand1.CardRoot;
        
        m_Hand2.Cards.Add(m_SeedHand.Cards[0]);
        
        m_Hand2.Cards[0].transform.parent = m_Hand2.CardRoot;
        
        InitHandPos(m_Hand1);
        
        InitHandPos(m_Hand2);
        
        m_SeedHand.Cards.Clear();

        m_SeedHand.HandStatus.SetVisibility(false);
        
        m_Hand1.HandStatus.SetVisibility(true);
        
        m_Hand2.HandStatus.SetVisibility(true);

        m_Dealer.Split(m_SeedHand.HandDesc, m_Hand1.HandDesc, m_Hand2.HandDesc, m_Hand1.Cards[0], m_Hand2.Cards[0], delegate()
        {
            Pop();
        });
    }

    public override void Stop()
    {
    }

    public override void Abort()
    {
        this.m_Dealer.Reset();
    }

    public override void Update()
    {
    }

    private void InitHandPos(BlackjackBaseDealerAnimator.Hand _Hand)
    {
        Matrix4x4 srcHand1 = m_SeedHand.BottomPoint.localToWorldMatrix;
        
        Matrix4x4 dstHand2 = _Hand.BottomPoint.localToWorldMatrix;
                
        // The new root = seedRoot × seedBottom⁻¹ × newBottom. For example, if the seed root
        // coincides with the seed's bottom point, the new root lands exactly on the new hand's
        // bottom point.
        Matrix4x4 relativeTransformHand1 = srcHand1.inverse * dstHand2;
        
        _Hand.CardRoot.FromMatrix4x4(m_SeedHand.CardRoot.localToWorldMatrix * relativeTransformHand1);
    }
}

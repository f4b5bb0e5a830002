/*
 * Splits a two-card seed hand into two hands. The seed's second card goes to the first hand and
 * its first card to the second hand. Each card is reparented under its new hand's card root, which
 * InitHandPos places beforehand. Update then moves and rotates both cards from their old world
 * poses to the new roots over 0.2 s and pops when done.
 */
using UnityEngine;

public class BlackjackDealerSplitAnimation : BlackjackAction
{
	private BlackjackBaseDealerAnimator.Hand m_SeedHand;
	private BlackjackBaseDealerAnimator.Hand m_Hand1;
	private BlackjackBaseDealerAnimator.Hand m_Hand2;

	private float m_StartMoveTime;
	private Vector3 m_Card1StartPos;
	private Vector3 m_Card2StartPos;
	private Vector3 m_Card1EndPos;
	private Vector3 m_Card2EndPos;
	private Quaternion m_Card1StartRot;
	private Quaternion m_Card2StartRot;
	private Quaternion m_Card1EndRot;
	private Quaternion m_Card2EndRot;

	private float m_StartSwitchTime;

	public BlackjackDealerSplitAnimation(BlackjackBaseDealerAnimator.Hand _SeedHand, BlackjackBaseDealerAnimator.Hand _Hand1, BlackjackBaseDealerAnimator.Hand _Hand2)
	{
		m_SeedHand = _SeedHand;
		m_Hand1 = _Hand1;
		m_Hand2 = _Hand2;
	}

	public override void Start()
	{
		// move
		m_Hand1.Cards.Add(m_SeedHand.Cards[1]);
		m_Card1StartRot = m_Hand1.Cards[0].transform.rotation;
		m_Card1StartPos = m_Hand1.Cards[0].transform.position;
		// Start poses are taken before the roots move; Update sets world poses every frame, so a
		// card does not stay where its new parent carries it.
		m_Hand1.Cards[0].transform.parent = m_Hand1.CardRoot;

		// switching seed card
		m_Hand2.Cards.Add(m_SeedHand.Cards[0]);
		m_Card2StartPos = m_Hand2.Cards[0].transform.position;
		m_Card2StartRot = m_Hand2.Cards[0].transform.rotation;
		m_Hand2.Cards[0].transform.parent = m_Hand2.CardRoot;

		InitHandPos(m_Hand1);
		InitHandPos(m_Hand2);

		// End poses must be read after InitHandPos has placed the roots.
		m_Card1EndPos = m_Hand1.CardRoot.position;
		m_Card2EndPos = m_Hand2.CardRoot.position;
		m_Card1EndRot = m_Hand1.CardRoot.rotation;
		m_Card2EndRot = m_Hand2.CardRoot.rotation;

		// remove seed hand
		m_SeedHand.Cards.Clear();
		m_SeedHand.HandStatus.SetVisibility(false, false);

		m_StartMoveTime = Time.time;

		m_Hand1.HandStatus.SetVisibility(true, false);
		m_Hand2.HandStatus.SetVisibility(true, false);
	}

	public override void Stop()
	{
	}

	public override void Update()
	{
		// Clamp01 makes progress reach exactly 1 after 0.2 s, which the pop check relies on.
		float progress = Mathf.Clamp01((Time.time - m_StartMoveTime) / 0.2f);

		// moving
		m_Hand1.Cards[0].transform.position = Vector3.Lerp(m_Card1StartPos, m_Card1EndPos, progress);
		m_Hand1.Cards[0].transform.rotation = Quaternion.Lerp(m_Card1StartRot, m_Card1EndRot, progress);

		// switching
		m_Hand2.Cards[0].transform.position = Vector3.Lerp(m_Card2StartPos, m_Card2EndPos, progress);
		m_Hand2.Cards[0].transform.rotation = Quaternion.Lerp(m_Card2StartRot, m_Card2EndRot, progress);

		if (Mathf.Approximately(1, progress))
		{
			Pop();
		}
	}

	public override void Abort()
	{
	}

	/// <summary>
	/// Applies to the seed hand's card root the same local-space offset that maps the seed hand's
	/// bottom point onto this hand's bottom point. If the two bottom points coincide, the offset is
	/// the identity and the root takes the seed root's pose.
	/// </summary>
	void InitHandPos(BlackjackBaseDealerAnimator.Hand _Hand)
	{
		Matrix4x4 handOne = m_SeedHand.BottomPoint.localToWorldMatrix;
		Matrix4x4 handTwo = _Hand.BottomPoint.localToWorldMatrix;

		Matrix4x4 diff = handOne.inverse * handTwo;

		_Hand.CardRoot.FromMatrix4x4(m_SeedHand.CardRoot.localToWorldMatrix * diff);
	}
}

/*
 * A balloon that shows a currency amount next to the top chip of one player's hand, either the bet
 * stack or the insurance stack. Create stores the player, the hand and the value, then picks which
 * side the balloon sits on before calling the base Create. The overridden members give the base
 * balloon its text, its target position and its minimum show time. A temporary balloon calls
 * Disappear once 1.5 seconds have passed since it was created.
 */
using System;
using UnityEngine;

public class GUIStackValue : GUIBlackjackInfoBaloon {
	public const float SHOW_TOTAL_BET_TIME = 0.8f;

	private double					m_Value;
	private PlayerBlackjack			m_Player;
	private Int32					m_Hand;
	private bool					m_Temporary;
	private float					m_StartTime;
	private bool					m_Insurance;

	private string StrValue {
		get { return m_Value.ToDisplayCurrencyString(true, false, false, true); }
	}

	public double CurrValue {
		get { return m_Value; }
	}

	public static GUIStackValue Instantiate(UINode _Group, string _ID, Rect _Rect, double _Value, PlayerBlackjack _Player, Int32 _Hand,
                                            Blackjack _Blackjack, bool _Animate, bool _Temporary, bool _Insurance) {
        GUIStackValue Instance = UITools.CreateObject<GUIStackValue>(_Group, _ID);
        Instance.Create(_Rect, _Value, _Player, _Hand, _Blackjack, _Animate, _Temporary, _Insurance);
        return Instance;
    }
	
	#region GUIBlackjackInfoBaloon redefined
	protected override bool JumpOnStart {
		get { return false; }
	}

	protected override void DoUpdate() {
		base.DoUpdate();
		// Clearing the flag stops this branch from running again, so Disappear is called only
		// once. The NaN start time also makes the comparison false.
		if(m_Temporary && Time.time - m_StartTime > 1.5f) {
			m_StartTime = Single.NaN;
			m_Temporary = false;
			Disappear();
		}
	}

	protected override float MinShowValue {
		get { return SHOW_TOTAL_BET_TIME; }
	}

	protected override Vector3 GetTargetPos() {
        // Two markers can come back. A zero vector means there is no player or the player is not
        // in the game. An all-NaN vector means there is no top chip or the chip is in store.
        if(m_Player == null || !m_Player.InGame()) {
            return Vector3.zero;
        }
		Chip TopChip = m_Insurance ? m_Bj.DealerAnimator.GetTopChipInsurance(m_Player, m_Hand) : m_Bj.DealerAnimator.GetTopChip(m_Player, m_Hand);
        if(TopChip == null || TopChip.InStore) {
            return new Vector3(Single.NaN, Single.NaN, Single.NaN);
		}
		// The balloon is placed one chip width above the top chip.
		return TopChip.transform.position + Vector3.up * m_Bj.ChipWidth();
	}

	protected override string GetValue() {
		return StrValue;
	}
	
	#endregion
	
	private void Create(Rect _Rect, double _Value, PlayerBlackjack _Player, Int32 _Hand, Blackjack _Blackjack, bool _Animate, bool _Temporary, bool _Insurance) {
		m_Insurance =  _Insurance;
		m_Temporary = _Temporary;
		m_Player =  _Player;
		m_Hand = _Hand;
		m_Value = _Value;
		m_StartTime = Time.time;

		// m_Hand must already be set here, because StackValueIsLeft compares hand numbers against
		// it.
		bool Left = StackValueIsLeft(_Blackjack, _Player);
		Create(_Rect, _Blackjack, Left, _Animate);
	}

	/// <summary>
	/// The local account's seat decides the side when it is seated. With several hands, only the
	/// first hand goes right (false). With one hand, place 0 gives right, place 2 gives left, and
	/// place 1 gives right unless the shown player sits at place 2. For example, local place 1 and
	/// player place 2 leave Left true. With no local seat, the shown player's hands or place decide
	/// instead, and a null player stays left.
	/// </summary>
	private bool StackValueIsLeft(Blackjack _Blackjack, PlayerBlackjack _Player) {
		bool Left = true;
		PlayerBlackjack MyPlayer = _Blackjack.GetPlayerByID(Account.instance.ID) as PlayerBlackjack;
        if(MyPlayer != null) {
            if(MyPlayer.BjInfo.Hands.Length > 1) {
                Left = MyPlayer.BjInfo.Hands[0].Number != m_Hand; 
            } else {
                switch(MyPlayer.PlaceIndex) {
                    case 0:
                        Left = false;
                        break;
                    case 1:
                        if(_Player != null && _Player.PlaceIndex != 2) {
                            Left = false;
                        }
                        break;
                    case 2:
                        Left = true;
                        break;
                }
            }
		} else {
			if(_Player != null && _Player.BjInfo.Hands.Length > 1) {
				Left = _Player.BjInfo.Hands[0].Number != m_Hand; 
			} else {
				if(_Player != null && _Player.PlaceIndex != 2) {
					Left = false;
				}
            }
        }
		return Left;
	}
}

/*
 * The Blackjack raise-bet control supplies its own localization keys, shows the maximum transfer
 * and uses an uppercase confirm button. Its minimum-value rect has a y of the control's height
 * minus 50.
 */
using UnityEngine;

public class UIRaiseBetSDBlackjack : UIRaiseBetSD {

	protected override string RaiseValueKey {
		get {
			return "BLACKJACK_CONTROL_RAISE_BET_VALUE";
		}
	}

	protected override string InitialRaiseButtonLanguageKey {
		get {
			return "BLACKJACK_CONTROL_RAISE_BET";
		}
	}

	protected override bool ShowMaxTransfer {
		get { return true; }
	}

	protected override bool ConfirmButtonUpperCase {
		get {
			return true;
		}
	}

	protected override Rect MinValueRect {
		get {
			return new Rect(65f, Rect.height - 50f, 102f, 43f);
		}
	}
}

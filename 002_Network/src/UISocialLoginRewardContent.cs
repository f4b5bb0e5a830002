/*
 * Lays out a sign-in reward panel: a flag with the bonus chip amount, a gift picture, a sign-in
 * button with a social logo and separator, and a bottom note. Pressing the button runs the
 * caller's return callback first, then asks the social manager to log in again.
 */
using UnityEngine;

public class UISocialLoginRewardContent : UINode {
	#region Private Fields

	System.Action m_Return;
	long m_Amount;

	#endregion

	#region Interface

	public static UISocialLoginRewardContent Create(UINode _Group, string _ID, Rect _Rect, System.Action _Return, long _Amount) {
		UISocialLoginRewardContent obj = UITools.CreateObject<UISocialLoginRewardContent>(_Group, _ID);
		obj.Create(_Rect, _Return, _Amount);
		return obj;
	}

	#endregion

	#region Functionality

	void Create(Rect _Rect, System.Action _Return, long _Amount) {
		Create(_Rect);

		m_Return = _Return;
		m_Amount = _Amount;

		// The bottom background starts 128 above the bottom and is 140 tall, so it runs 12 units
		// past the node's edge; the bottom text uses the same 12 offset.
		UIImage.Create(this, "bottom_bg", new Rect(0, Rect.height - 140f + 12, Rect.width, 140), UIRender.GetStyle("dialog_enable_notifications_bg"));

		UIImage.Create(this, "flag", new Rect(0f, 30f, Rect.width - 10f, 108), UIRender.GetStyle("social_login_reward_flag"));
		CreateFlagText(new Rect(0f, 30f, Rect.width, 108));

		UIImage.Create(this, "gift", new Rect(-130, -80, Rect.width, Rect.height), UIRender.GetStyle("social_login_reward_gift"));

		float width = 400f;
		// A 400-wide button centered horizontally, with its top 180 above the bottom of the node.
		CreateButton(new Rect(Rect.width * 0.5f - width * 0.5f, Rect.height - 90f - 90, width, 90));

		UIText.Create(this, "bottom_text", new Rect(0f, Rect.height - 60f + 12f, Rect.width, 60), Language.Get("WE_NOT_PUBLISH_SOCIAL_INFO"), UIRender.GetStyle("social_login_reward_not_publish_info"));
	}

	void CreateButton(Rect _Rect) {
		UIStyle style = UIRender.GetStyle("social_login_reward_signin_button");
		UIButton.Create(this, "sign_in_button", _Rect, Language.Get("MENU_BASE_SIGNIN"), style, () => {
			if (m_Return != null) {
				m_Return();
			}

			SocialManager.Instance.ReloginWithSocial();
		}, UIButtonHoverModificator.BelowTextAppearingEffect);

		// A 2-wide rect 80 units into the button, stripped of the button style's padding, gives
		// the vertical span shared by the separator and by the 80-wide logo at the button's left.
		Rect btnRect = new Rect(_Rect.x + 80f, _Rect.y, 2, _Rect.height);
		Rect SignImageRect = style.RemovePaddingFromRect(btnRect);

		UIImage.Create(this, "button_tes", new Rect(_Rect.x + 80f + style.Padding.left, SignImageRect.y, 2, SignImageRect.height), UIRender.GetStyle("social_login_reward_button_tes"));
		UIImage.Create(this, "social_logo", new Rect(_Rect.x + style.Padding.left, SignImageRect.y, 80, SignImageRect.height), UIRender.GetStyle("social_login_reward_social_logo"));
	}

	void CreateFlagText(Rect _Rect) {

		float FLAG_BUTTON_WIDHT = 200;
		float FLAG_BUTTON_OFFSET = 50;
		float OFFSET = 50;

		// The text starts 250 in. Its width is the flag width minus the node's own x and 300 of
		// reserved space, so an 800-wide flag at x 0 gives 500.
		Rect smallRect = new Rect(_Rect.x + 250f, _Rect.y + 10f, _Rect.width - Rect.x - FLAG_BUTTON_WIDHT - OFFSET - FLAG_BUTTON_OFFSET, 60f);


		// The amount is formatted as currency, placed into the localized template and uppercased.
		string text = Utility.ToDisplayCurrencyString(m_Amount);
		UIText.Create(this, "flag_text", smallRect, Utility.StringFormat(Language.Get("NOTIFICATION_BONUS_CHIPS_VALUE"), text).ToUpperInvariant(), UIRender.GetStyle("social_login_reward_free_chips"));

		UIText.Create(this, "flag_text_bottom", new Rect(smallRect.x, smallRect.y + smallRect.height, smallRect.width, 30f), Language.Get("WHEN_YOU_SOCIAL_LOGIN"), UIRender.GetStyle("social_login_reward_when_social"));
	}
	#endregion
}

/*
 * Builds and animates one tile of the daily bonus marathon. The tile's look depends on the item's
 * flags (IsAdv, IsCurrent, IsPrevious), on its remaining seconds and on whether the VIP skin is
 * on. Create lays out every part at once and hides the ones that are revealed later, then starts
 * two coroutines. AnimateContent reveals the hidden parts in a fixed order: the clickable
 * background with its glow, then the badge, then the flag. With the force flag set, each part
 * appears instantly instead. TickTack counts the timer down once per second, rewrites the badge
 * text and fires the expiry callback.
 */
using System;
using System.Collections;
using UnityEngine;

public class UIMarathonBonusItem : UINode
{
    private MarathonBonusItem m_Item;
    /// <summary>
    /// Countdown in seconds, copied from m_Item.LeftTime and decremented only by TickTack. The
    /// style and animation choices read m_Item.LeftTime instead, so they stay as they were at
    /// creation while this value runs down.
    /// </summary>
    private double m_LeftTime;

    private UIButton m_AnimatedButton;
    private UINode m_WhiteFrame;
    private UINode m_GlowFrame;
    private UINode m_Description;
    private UIImage m_BadgeImage;
    private UIText m_BadgeText;
    private UIImage m_FlagImage;
    private UIText m_FlagText;

    /// <summary>
    /// Seconds AnimateContent waits before revealing the tile. It applies only to current or
    /// counting items and only when m_ForceAnimationDelay is false.
    /// </summary>
    private float m_StartAnimationDelay;
    /// <summary>
    /// When true, every reveal coroutine skips its animation and shows its part immediately.
    /// </summary>
    private bool m_ForceAnimationDelay;
    private Action m_Action;
    private Action m_TimeExpiredAction;
    private SoundStore m_SoundStore;

    public UIMarathonBonusItem()
    {
    }

	public static UIMarathonBonusItem Create(UINode _Group, string _ID, Rect _Rect, MarathonBonusItem _Item, Action _Action, Action _TimeExpiredAction, SoundStore _SoundStore, float _StartAnimationDelay = 0, bool _ForceAnimation = false) {
		UIMarathonBonusItem node = UITools.CreateObject<UIMarathonBonusItem>(_Group, _ID);
		node.Create(_Rect, _Item, _Action, _TimeExpiredAction, _StartAnimationDelay, _ForceAnimation, _SoundStore);
		return node;
	}

    public UINode BackGlow {
        get { return m_GlowFrame; }
    }

    public UINode FlagText {
        get { return m_FlagText; }
    }

    public UINode FlagImage {
        get { return m_FlagImage; }
    }

    private bool TimerExpired
    {
        get { return m_LeftTime <= 0; }
    }

    /// <summary>
    /// The flags are tested in order IsAdv, IsCurrent, IsPrevious, so the first match wins. For
    /// example, with the VIP skin an item that is both current and previous gets green.
    /// </summary>
    private UIStyle ItemStyle
    {
        get
        {
            if (Account.instance.EnableVipSkin)
            {
                if (m_Item.IsAdv)
                    return UIRender.GetStyle("marathon_item_purple");
                if (m_Item.IsCurrent)
                    return UIRender.GetStyle("marathon_item_green");
                if (m_Item.IsPrevious)
                    return UIRender.GetStyle("marathon_item_brown");
                return UIRender.GetStyle("marathon_item_yellow");
            }
            else
            {
                if (m_Item.IsAdv)
                    return UIRender.GetStyle("marathon_item_yellow");
                if (m_Item.IsCurrent)
                    return UIRender.GetStyle("marathon_item_green");
                if (m_Item.IsPrevious)
                    return UIRender.GetStyle("marathon_item_gray");
                return UIRender.GetStyle("marathon_item_blue");
            }
        }
    }

    /// <summary>
    /// Same precedence as ItemStyle. Items that are neither adv, current nor previous are split by
    /// m_Item.LeftTime: a positive value gets the counting colour (green in VIP, yellow otherwise),
    /// zero or less gets the plain one.
    /// </summary>
    private UIStyle BadgeBgStyle
    {
        get
        {
            if (Account.instance.EnableVipSkin)
            {
                if (m_Item.IsAdv)
                    return UIRender.GetStyle("marathon_badge_purple");
                if (m_Item.IsCurrent)
                    return UIRender.GetStyle("marathon_badge_red");
                if (m_Item.IsPrevious)
                    return UIRender.GetStyle("marathon_badge_brown");
                if (m_Item.LeftTime > 0)
                    return UIRender.GetStyle("marathon_badge_green");
                return UIRender.GetStyle("marathon_badge_yellow");
            }
            else
            {
                if (m_Item.IsAdv)
                    return UIRender.GetStyle("marathon_badge_purple");
                if (m_Item.IsCurrent)
                    return UIRender.GetStyle("marathon_badge_red");
                if (m_Item.IsPrevious)
                    return UIRender.GetStyle("marathon_badge_gray");
                if (m_Item.LeftTime > 0)
                    return UIRender.GetStyle("marathon_badge_yellow");
                return UIRender.GetStyle("marathon_badge_blue");
            }
        }
    }

    /// <summary>
    /// Adv items show a fixed caption, and current and previous items show the day number. Other
    /// items show the countdown while m_LeftTime is positive and fall back to the day number once
    /// it runs out.
    /// </summary>
    private string TopText
    {
        get
        {
            if (m_Item.IsAdv)
                return Language.Get("DAILY_BONUS_MARAPHON_GET_BONUS_EVERY_DAY");
            else if (m_Item.IsCurrent)
                return DayNumberText;
            else if (!m_Item.IsPrevious && m_LeftTime > 0)
            {
                // For example, m_LeftTime 3725 gives 1 h 2 min 5 s, which prints as "01:02:05".
                // Only the hours component is printed, so 90000 s (1 day 1 h) prints as
                // "01:00:00".
                TimeSpan ts = TimeSpan.FromSeconds(m_LeftTime);
                return string.Format("{0:00}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds);
            }
            else
                return DayNumberText;
        }
    }

    private string DayNumberText
    {
        get { return Utility.StringFormat(Language.Get("DAILY_BONUS_MARAPHON_DAY"), m_Item.DayNumber.ToString().ToUpperInvariant()); }
    }

    private string Amount
    {
        get
        {
            // The caption is passed as both the lookup key and the fallback text.
            return m_Item != null ? Language.Get(m_Item.CaptionBig, "DAILY_BONUS", true, m_Item.CaptionBig) : string.Empty;
        }
    }

    private string Description
    {
        get
        {
            // Builds the lookup key from the item type, so a Type of "chips" looks up
            // DAILY_BONUS_MARAPHON_ITEM_CHIPS.
            if (m_Item.IsAdv)
                return string.Empty;
            else if (m_Item.IsPrevious)
                return Language.Get("DAILY_BONUS_MARAPHON_COLLECTED");
            else
                return m_Item != null ? Language.Get(Utility.StringFormat("DAILY_BONUS_MARAPHON_ITEM_{0}", m_Item.Type.ToUpperInvariant())) : string.Empty;
        }
    }

	private void Create(Rect _Rect, MarathonBonusItem _Item, Action _Action, Action _TimeExpiredAction, float _StartAnimationDelay, bool _ForceAnimation, SoundStore _SoundStore) {
        base.Create(_Rect);

        m_Item = _Item;
        m_LeftTime = m_Item.LeftTime;

        m_StartAnimationDelay = _StartAnimationDelay;
        m_ForceAnimationDelay = _ForceAnimation;

        m_Action = _Action;
        m_SoundStore = _SoundStore;
        m_TimeExpiredAction = _TimeExpiredAction;

        float topTextHeight = 60;

        // The HD build halves bounceFix. That gives topOffset 2+5=7 and iconOffset 2+6=8 on HD,
        // against 9 and 10 otherwise. The badge and top label sit at y = -topOffset, so they
        // overhang the tile's top edge.
        float bounceFix = 4f;
        if(AppConfig.IS_HD) {
            bounceFix = bounceFix * 0.5f;
        }
        float frameOffest = 5f;
        float topOffset = bounceFix + frameOffest;
        float iconOffset = bounceFix + 6;

        // This base tile never takes input and has an empty action. For the current item it uses
        // the blue style, and m_AnimatedButton, styled with ItemStyle, later fades in on top of
        // it.
        UIButton contentNode = UIButton.Create(this, "content", new Rect(0, 0, this.Rect.width, this.Rect.height),
            true, true, false, string.Empty, delegate (UINode _GroupNode) {
				CreateIcon(_GroupNode, _Rect, 50);
			}, m_Item.IsCurrent ? UIRender.GetStyle("marathon_item_blue") : ItemStyle, () => { },
            UIButtonHoverModificator.AppearingEffect, UIRender.GetStyle("marathon_button_item_shine"));
        contentNode.IgnoreEvents = true;

        // Current and counting items get a static day-number label underneath the badge. Its
        // height is the text height plus the style borders, but at least 60.
        if (m_Item.IsCurrent || m_Item.LeftTime > 0)
        {
            UIStyle topStyle = UIRender.GetStyle("marathon_badge_blue");
            float topHeight = topStyle.CalcHeight(DayNumberText, Rect.width - 20) +
                topStyle.Border.top + topStyle.Border.bottom;
            UILabel.Create(this, "top_label", new Rect(10f, -topOffset, Rect.width - 20, Mathf.Max(topHeight, topTextHeight)), 
                DayNumberText, topStyle);
        }

        if (m_Item.IsCurrent)
        {
            UIStyle whiteFrameStyle = UIRender.GetStyle("marathon_white_frame");
            // Created hidden. AnimateGlow shows it and fades it out quickly.
            m_WhiteFrame = UIFrame.Create(this, "white_frame", whiteFrameStyle.AddPaddingToRect(RectInLCS), whiteFrameStyle);
            m_WhiteFrame.gameObject.SetActive(false);

            UIStyle glowFrameStyle = UIRender.GetStyle("marathon_frame_glow");
            float padding = 20;
            // This pivot is placed at the tile's centre, so when AnimateGlow scales it the glow
            // grows from the middle. The image inside is shifted back by half the size and padded
            // 20 on each side, so a 200x300 tile gets a 240x340 glow centred on it.
            m_GlowFrame = UINode.Create(this, "glow_pivot", new Rect(RectInLCS.x + RectInLCS.width * 0.5f, RectInLCS.y + RectInLCS.height * 0.5f, RectInLCS.width, RectInLCS.height));
            UIImage.Create(m_GlowFrame, "glow_frame", new Rect(m_GlowFrame.RectInLCS.x - m_GlowFrame.RectInLCS.width * 0.5f - padding,
                m_GlowFrame.RectInLCS.y - m_GlowFrame.RectInLCS.height * 0.5f - padding, m_GlowFrame.RectInLCS.width + padding * 2,
                m_GlowFrame.RectInLCS.height + padding * 2), glowFrameStyle);
            m_GlowFrame.gameObject.SetActive(false);

            // This is the only part of the tile that invokes m_Action. It stays hidden and blocked
            // until AnimateBg reveals it.
            m_AnimatedButton = UIButton.Create(this, "content", RectInLCS,
                true, true, false, string.Empty, delegate (UINode n) {
					CreateIcon(n, _Rect, 50);
                }, ItemStyle, () => {
                    if (m_Action != null)
                    {
                        m_Action();
                    }
                }, UIButtonHoverModificator.AppearingEffect, UIRender.GetStyle("marathon_button_shine"));

            m_AnimatedButton.gameObject.SetActive(false);
        }

        float bgHeight = BadgeBgStyle.CalcHeight(TopText, Rect.width - 20) +
            BadgeBgStyle.Border.top + BadgeBgStyle.Border.bottom;
        // The badge image and text are created hidden and shown by AnimateBadge. TickTack keeps
        // m_BadgeText's text current in the meantime.
        m_BadgeImage = UIImage.Create(this, "top_image", new Rect(10f, -topOffset, Rect.width - 20, Mathf.Max(bgHeight, topTextHeight)), BadgeBgStyle);
        m_BadgeImage.IgnoreEvents = true;
        m_BadgeText = UIText.Create(this, "top_text", new Rect(10f, -topOffset, Rect.width - 20, Mathf.Max(bgHeight, topTextHeight)), TopText, BadgeBgStyle);
        m_BadgeImage.gameObject.SetActive(false);
        m_BadgeText.gameObject.SetActive(false);

        // The description sits 60 above the tile's bottom, and previous items get the gray style.
        m_Description = UIText.Create(this, "description", new Rect(0, _Rect.height - 60, _Rect.width, 40), Description,
            m_Item.IsPrevious ? UIRender.GetStyle("marathon_gray_amount_description_text") : UIRender.GetStyle("marathon_amount_description_text"));

        if(m_Item.IsCurrent)
        {
            // The flag exists only for the current item. It occupies the description's area, and
            // AnimateFlag hides the description when it shows the flag. The flag text is inset 30
            // from the flag's left edge and 7 from its top.
            m_FlagImage = UIImage.Create(this, "flag", new Rect(-iconOffset, Rect.height - 60, Rect.width, 56), UIRender.GetStyle("marathon_flag"));
            m_FlagText = UIText.Create(this, "flag_text", new Rect(m_FlagImage.Rect.x + 30, m_FlagImage.Rect.y + 7, m_FlagImage.Rect.width - 50, m_FlagImage.Rect.height - 20),
                Language.Get("DAILY_BONUS_MARAPHON_GET_YOUR_DAY"), UIRender.GetStyle("marathon_flag"));
            m_FlagImage.IgnoreEvents = true;
            m_FlagImage.gameObject.SetActive(false);
            m_FlagText.gameObject.SetActive(false);
        }

        if (!m_Item.IsAdv)
        {
            UIText.Create(this, "amount", new Rect(0, _Rect.height - 110, _Rect.width, 40), Amount, m_Item.IsPrevious ? UIRender.GetStyle("marathon_amount_gray_text") : UIRender.GetStyle("marathon_amount_text"));
        }

        // These start only after every node exists, because TickTack dereferences m_BadgeText.
        // Unity runs a coroutine synchronously up to its first yield, so TickTack's first
        // decrement happens inside Create.
        StartCoroutine(AnimateContent());
        StartCoroutine(TickTack());
    }

	/// <summary>
	/// Runs as the content callback of the button builders. Icons are added to this tile, and _Rect
	/// supplies the width used for centring.
	/// </summary>
	private void CreateIcon(UINode _Node, Rect _Rect, float _LabelHeight) {
		if (m_Item.IsAdv) {
			// With _LabelHeight 50 the adv icon starts at y 30 and is 50 shorter than the tile.
			UIImage.Create(this, "adv_icon", new Rect(5, _LabelHeight - 20, Rect.width - 10, Rect.height - _LabelHeight), UIRender.GetStyle("marathon_adv_icon"));
		} else {
			UIStyle iconStyle = null;
			Rect iconRect = new Rect();
			// Gift and property icons come from the shop entry whose type ID equals m_Item.Id. If
			// no entry is found, an error is logged, iconStyle stays null and no icon is drawn.
			if (m_Item.IsGift || m_Item.IsProperty) {
				ShopItem iconItem = ShopManager.instance.GetItemByTypeID(m_Item.Id);
				if (iconItem == null) {
					Print.LogError("Couldn't get shopItem for gift: " + m_Item.Id);
				} else {
					iconStyle = AtlasManager.instance.PrefetchStoreItemIcon(iconItem.Icon);
				}
				int size = 120;
				// Centred horizontally: on a 200-wide tile the 120 icon starts at x 40, and the
				// 150 daily bonus icon below starts at x 25.
				iconRect = new Rect((_Rect.width - size) * 0.5f, 50, size, size);
			} else {
				iconStyle = AtlasManager.instance.PrefetchDailyBonusIcon(m_Item.Id);
				int size = 150;
				iconRect = new Rect((_Rect.width - size) * 0.5f, 40, size, size);
			}

			if (iconStyle != null)
			{
				UINode iconNode = UIWebImage.Create(this, "icon", iconRect, iconStyle, false, true);
				iconNode.IgnoreEvents = true;

				if (m_Item.IsPrevious)
				{
					// Collected items show their icon at 40% of its alpha.
					iconNode.Color = new Color(iconNode.Color.r, iconNode.Color.g, iconNode.Color.b, iconNode.Color.a * 0.4f);
				}
			}
		}
	}

    private IEnumerator AnimateContent()
    {
        // The start delay is skipped when forced and for previous items. Among the rest, only
        // current and counting items wait.
        if (!m_ForceAnimationDelay && !m_Item.IsPrevious)
        {
            if (m_Item.IsCurrent || m_Item.LeftTime > 0)
            {
                yield return new WaitForSeconds(m_StartAnimationDelay);
            }
        }

        // Started without waiting, so the background runs in parallel with the badge 0.1 s later.
        // Non-current items are forced, but they have no animated button, so AnimateBg just
        // returns.
        StartCoroutine(AnimateBg(m_ForceAnimationDelay || !m_Item.IsCurrent));

        yield return new WaitForSeconds(0.1f);

        // The badge is shown without animation when forced, for previous items, and for
        // non-current items with less than 1 second left. Only current and counting items get the
        // sound and the bounce.
        yield return StartCoroutine(AnimateBadge(m_ForceAnimationDelay 
            || m_Item.IsPrevious || (!m_Item.IsCurrent && m_Item.LeftTime < 1)));

        yield return StartCoroutine(AnimateFlag(m_ForceAnimationDelay || !m_Item.IsCurrent));
    }

    private IEnumerator TickTack()
    {
        // The loop ends once m_LeftTime reaches zero or for previous items, so the callback fires
        // at most once. For example, LeftTime 2 becomes 1 and then 0, and the callback fires on
        // the second tick. A value such as 0.5 drops to -0.5 on the first tick and fires there.
        while (m_LeftTime > 0 && !m_Item.IsPrevious)
        {
            m_LeftTime--;

            if (m_BadgeText.IsNotNULL())
            {
                m_BadgeText.Text = TopText;
            }

            if (TimerExpired && m_TimeExpiredAction != null)
                m_TimeExpiredAction();

            yield return new WaitForSeconds(1);
        }

        yield break;
    }

    private IEnumerator AnimateBg(bool _ForceAnimation = false, float _StartDelay = 0)
    {
        // Only the current item has an animated button.
        if (m_AnimatedButton.IsNULL())
            yield break;

        // Input stays blocked during the wait and the fade, so the action can only be triggered
        // once the button is fully opaque.
        m_AnimatedButton.IgnoreEvents = true;

        if (!_ForceAnimation)
        {
            yield return new WaitForSeconds(_StartDelay);
        }
        else
        {
            // The forced path makes the button visible and clickable at once and skips the glow.
            m_AnimatedButton.IgnoreEvents = false;
            m_AnimatedButton.gameObject.SetActive(true);
            yield break;
        }

        // The button starts at alpha 0.1 and fades to 1 over one second while the glow plays in
        // parallel.
        m_AnimatedButton.Color = new Color(m_AnimatedButton.Color.r, m_AnimatedButton.Color.g, m_AnimatedButton.Color.b, 0.1f);
        m_AnimatedButton.gameObject.SetActive(true);

        StartCoroutine(AnimateGlow(_ForceAnimation));

        yield return StartCoroutine(Coroutines.ColorLerp(m_AnimatedButton, m_AnimatedButton.Color,
            new Color(m_AnimatedButton.Color.r, m_AnimatedButton.Color.g, m_AnimatedButton.Color.b, 1f), 1f));

        m_AnimatedButton.IgnoreEvents = false;
    }

    private IEnumerator AnimateGlow(bool _ForceAnimation = false, float _StartDelay = 0)
    {
        if (_ForceAnimation)
            yield break;

        // The white frame flashes: it is shown, then faded to alpha 0 in 0.04 s.
        if (m_Item.IsCurrent && m_WhiteFrame.IsNotNULL())
            m_WhiteFrame.gameObject.SetActive(true);

        yield return StartCoroutine(Coroutines.ColorLerp(m_WhiteFrame, m_WhiteFrame.Color,
            new Color(m_WhiteFrame.Color.r, m_WhiteFrame.Color.g, m_WhiteFrame.Color.b, 0f), 0.04f));

        yield return new WaitForSeconds(0.1f);

        if (m_GlowFrame.IsNotNULL())
            m_GlowFrame.gameObject.SetActive(true);

        // The glow fades from alpha 0.3 to 0 over 0.9 s while it scales from 1 to 1.3 over 1 s.
        // The wait is on the scale, so the glow is hidden only after both are done.
        StartCoroutine(Coroutines.ColorLerp(m_GlowFrame,
            new Color(m_GlowFrame.Color.r, m_GlowFrame.Color.g, m_GlowFrame.Color.b, 0.3f),
            new Color(m_GlowFrame.Color.r, m_GlowFrame.Color.g, m_GlowFrame.Color.b, 0f), 0.9f));
        yield return StartCoroutine(Coroutines.ScaleLerp(m_GlowFrame.transform, new Vector3(1f, 1f, 1f), new Vector3(1.3f, 1.3f, 1.3f), 1f));

        if (m_GlowFrame.IsNotNULL())
            m_GlowFrame.gameObject.SetActive(false);
    }

    private IEnumerator AnimateFlag(bool _ForceAnimation = false, float _StartDelay = 0)
    {
        // Non-current items have no flag, so they stop here.
        if (m_FlagImage.IsNULL() || m_FlagText.IsNULL())
            yield break;

        if (_ForceAnimation)
        {
            m_FlagImage.gameObject.SetActive(true);
            m_FlagText.gameObject.SetActive(true);
            m_Description.gameObject.SetActive(false);

            yield break;
        }

        yield return new WaitForSeconds(_StartDelay);

        // The description gives way to the flag, because both occupy the same area at the tile's
        // bottom.
        m_Description.gameObject.SetActive(false);
       
        m_FlagImage.gameObject.SetActive(true);

        // The flag unfolds horizontally from 10% to full width in 0.12 s, and its text appears
        // only after that. An elastic settle then runs from 1.06 width back to the current scale.
        yield return StartCoroutine(Coroutines.ScaleLerp(m_FlagImage.transform, new Vector3(0.1f, 1f, 1f), new Vector3(1f, 1f, 1f), 0.12f));

        m_FlagText.gameObject.SetActive(true);

        yield return StartCoroutine(Coroutines.ScaleEaseOutElastic(m_FlagImage.transform, new Vector3(1.06f, 1f, 1f), m_FlagImage.transform.localScale, 0.52f));
    }

    private IEnumerator AnimateBadge(bool _ForceAnimation = false, float _StartDelay = 0)
    {
        if (m_BadgeText.IsNULL() || m_BadgeImage.IsNULL())
            yield break;

        if (!_ForceAnimation)
        {
            yield return new WaitForSeconds(_StartDelay);
        }
        else
        {
            m_BadgeImage.gameObject.SetActive(true);
            m_BadgeText.gameObject.SetActive(true);
            yield break;
        }

        // Current items play prize_fly and counting items play touch_probe. Other unforced items
        // stay silent.
        if (m_SoundStore != null && m_Item != null)
        {
            if (m_Item.IsCurrent)
            {
                m_SoundStore.PlaySfx2D("prize_fly");
            }
            else if (m_Item.LeftTime > 0)
            {
                m_SoundStore.PlaySfx2D("touch_probe");
            }
        }

        m_BadgeImage.gameObject.SetActive(true);
        m_BadgeText.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.1f);

        // Only the badge image is scaled: first stretched vertically to 1.12 in 0.1 s, then given
        // an elastic settle from 1.18 back to 1 over 0.56 s.
        yield return StartCoroutine(Coroutines.ScaleLerp(m_BadgeImage.transform, new Vector3(1, 1, 1), new Vector3(1, 1.12f, 1), 0.1f));
        yield return StartCoroutine(Coroutines.ScaleEaseOutElastic(m_BadgeImage.transform, new Vector3(1, 1.18f, 1), new Vector3(1, 1, 1), 0.56f));
    }
}

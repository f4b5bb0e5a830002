/*
 * Builds a settings panel that turns card hints on or off and shows a sample row of seven cards
 * illustrating the effect. A framed container is made once, and CreatTabContents fills it with a
 * label, a toggle, the card row and a caption. Switching the toggle stores the value on the
 * account, then clears and rebuilds the container's contents with it, so the row flips between its
 * hinted and plain looks.
 */
using UnityEngine;

public class UISettingsCards : UINode
{
	private UINode m_Container;

	public static UISettingsCards Create(UINode _Parent, string _ID, Rect _Rect)
	{
		UISettingsCards uISettingsCards = UITools.CreateObject<UISettingsCards>(_Parent, _ID);
		uISettingsCards.Create(_Rect);
		return uISettingsCards;
	}

	public override void Create(Rect _Rect)
	{
		base.Create(_Rect);
		this.CreateView();
	}

	private void CreateView()
	{
		// The frame leaves 53 units free at the bottom; m_Container is only set inside the
		// callback, and CreatTabContents reads it on the next line.
		Rect frameArea = new Rect(0f, 0f, this.RectInLCS.width, this.RectInLCS.height - 53f);
		UIUtils.CreateInnerFrame(this, frameArea, delegate(Rect _Area)
		{
			this.m_Container = UINode.Create(this, "container", _Area, false);
		}, false);
		this.CreatTabContents(Account.instance.EnableCardHints);
	}

	private void CreatTabContents(bool _Enabled)
	{
		Rect rectInLCS = this.m_Container.RectInLCS;
		// groupY centres a 256-unit-high block vertically, e.g. a 456-high container gives groupY
		// = 100.
		float groupY = (rectInLCS.height - 256f) * 0.5f;
		// Label and toggle share a 500-wide band centred across the container: the label starts at
		// its left edge, the 144-wide toggle ends at its right edge.
		UIText.Create(this.m_Container, "enable_card_hints_label", new Rect(rectInLCS.xMin + (rectInLCS.width - 500f) / 2f, groupY - 19f, 254f, 68f), Language.Get("SETTINGS_CARDS_HINTS_ENABLE", false, null), UIRender.GetStyle("settings_param_label"), false, null);
		UINode uIToggle = UIUtils.CreateToggle(this.m_Container, new Rect(rectInLCS.xMax - (rectInLCS.width - 500f) / 2f - 144f, groupY - 5f, 144f, 44f), _Enabled, delegate(bool _Value)
		{
			// Without this check an unchanged value would still wipe and rebuild the container;
			// with a change, every node, this toggle included, is recreated for the new value.
			if (Account.instance.EnableCardHints != _Value)
			{
				Account.instance.EnableCardHints = _Value;
				this.m_Container.RemoveAllNodes();
				this.CreatTabContents(_Value);
			}
			return true;
		});
		// The row starts 44 below groupY, and CreateCards adds 20 more.
		this.CreateCards(rectInLCS, groupY + 44f, _Enabled);
		UIStyle style = UIRender.GetStyle((!AppConfig.IS_HD) ? "settings_cards_pair_label" : "settings_cards_pair_label_hd");
		string text = Language.Get("SETTINGS_CARDS_PAIR", false, null);
		float textWidth = style.CalcWidth(text);
		// The caption box is the measured text width plus 200, then centred, and sits 200 below
		// groupY.
		float width = 200f + textWidth;
		UIText.Create(this.m_Container, "pair_label", new Rect((rectInLCS.xMax - rectInLCS.xMin - width) / 2f, groupY + 200f, width, 25f), text, style, false, null);
	}

	private void CreateCards(Rect _Area, float _Offset, bool _Enabled)
	{
		// rowLeft centres a 630-wide row, e.g. an 830-wide area gives rowLeft = 100.
		float rowLeft = (_Area.xMax - _Area.xMin - 630f) / 2f;
		float rowTop = _Area.yMin + _Offset + 20f;
		// Enabled: every card gets an overlay, highlights on FourHearts and FourDiamonds, dark on
		// the other five. Disabled: only EightSpades and TwoClubs are darkened.
		if (_Enabled)
		{
			this.CreateDarkCard("EightSpades", new Rect(rowLeft, rowTop, 84f, 112f), UIRender.GetStyle("EightSpades"));
			this.CreateDarkCard("JackDiamonds", new Rect(rowLeft + 90f, rowTop, 84f, 112f), UIRender.GetStyle("JackDiamonds"));
			this.CreateDarkCard("TwoClubs", new Rect(rowLeft + 180f, rowTop, 84f, 112f), UIRender.GetStyle("TwoClubs"));
			this.CreateHighlightedCard("FourHearts", new Rect(rowLeft + 270f, rowTop, 84f, 112f), UIRender.GetStyle("FourHearts"));
			this.CreateDarkCard("KingClubs", new Rect(rowLeft + 360f, rowTop, 84f, 112f), UIRender.GetStyle("KingClubs"));
			// This card keeps the even 90-unit step, so the row spans
			// 540 + 84 = 624 of the 630 units used for centring.
			this.CreateHighlightedCard("FourDiamonds", new Rect(rowLeft + 450f, rowTop, 84f, 112f), UIRender.GetStyle("FourDiamonds"));
			this.CreateDarkCard("AceClubs", new Rect(rowLeft + 540f, rowTop, 84f, 112f), UIRender.GetStyle("AceClubs"));
		}
		else
		{
			this.CreateDarkCard("EightSpades", new Rect(rowLeft, rowTop, 84f, 112f), UIRender.GetStyle("EightSpades"));
			UIImage.Create(this.m_Container, "JackDiamonds", new Rect(rowLeft + 90f, rowTop, 84f, 112f), UIRender.GetStyle("JackDiamonds"));
			this.CreateDarkCard("TwoClubs", new Rect(rowLeft + 180f, rowTop, 84f, 112f), UIRender.GetStyle("TwoClubs"));
			UIImage.Create(this.m_Container, "FourHearts", new Rect(rowLeft + 270f, rowTop, 84f, 112f), UIRender.GetStyle("FourHearts"));
			UIImage.Create(this.m_Container, "KingClubs", new Rect(rowLeft + 360f, rowTop, 84f, 112f), UIRender.GetStyle("KingClubs"));
			UIImage.Create(this.m_Container, "FourDiamonds", new Rect(rowLeft + 450f, rowTop, 84f, 112f), UIRender.GetStyle("FourDiamonds"));
			UIImage.Create(this.m_Container, "AceClubs", new Rect(rowLeft + 540f, rowTop, 84f, 112f), UIRender.GetStyle("AceClubs"));
		}
	}

	private void CreateDarkCard(string _Title, Rect _Rect, UIStyle _Style)
	{
		UIImage.Create(this.m_Container, _Title, _Rect, _Style);
		// The overlay uses the card's rect and is created after it, at 0.3 alpha.
		UIImage uIImage = UIImage.Create(this.m_Container, "card_dark", _Rect, UIRender.GetStyle("Card_dark"));
		uIImage.SetAlpha(0.3f);
	}

	private void CreateHighlightedCard(string _Title, Rect _Rect, UIStyle _Style)
	{
		UIImage.Create(this.m_Container, _Title, _Rect, _Style);
		UIImage.Create(this.m_Container, "card_highlight", _Rect, UIRender.GetStyle("Card_highlight"));
	}
}

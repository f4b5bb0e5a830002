/*
 * Builds a bubble with question text and Yes/No buttons that call the given actions. Create first
 * sets the node rect, then places a background over it. The label and button rects are then
 * derived from the node's local rect and the margin properties, so base.Create must run first.
 */
using UnityEngine;
using System;

public class UIMessageQuestion : UINode
{
	public static UIMessageQuestion Create(UINode _Group, string _ID, Rect _Rect, string _Text, Action _YesButtonAction, Action _NoButtonAction)
	{
		UIMessageQuestion question = UITools.CreateObject<UIMessageQuestion>(_Group, _ID);
		question.Create(_Rect, _Text, _YesButtonAction, _NoButtonAction);

		return question;
	}

	int TopMargin { get { return AppConfig.IS_HD ? 18 : 18; } }
	int BottomMargin { get { return AppConfig.IS_HD ? 22 : 22; } }
	int RightMargin { get { return 42; } }
	int HorizontalMargin { get { return 5; } }
	int ButtonWidth { get { return AppConfig.IS_HD ? 145 : 110; } }
	int TextHeight { get { return Mathf.FloorToInt(RectInLCS.height) - (TopMargin + BottomMargin); } }

	Rect YesButtonRect
	{
		// Yes is placed RightMargin from the right edge; e.g. for a non-HD rect 600 wide at x = 0,
		// x = 600 - 110 - 42 = 448. Both buttons are TextHeight + 1 tall, e.g. 80 - 40 + 1 = 41
		// for a rect 80 high.
		get { return new Rect(RectInLCS.xMax - ButtonWidth - RightMargin, RectInLCS.y + TopMargin, ButtonWidth, TextHeight + 1.0f); }
	}

	Rect NoButtonRect
	{
		// No sits left of Yes with a 5-unit gap: 600 - 220 - 42 - 5 = 333 in the same example.
		get { return new Rect(RectInLCS.xMax - ButtonWidth*2 - RightMargin - HorizontalMargin, RectInLCS.y + TopMargin, ButtonWidth, TextHeight + 1.0f); }
	}

	Rect LabelRect
	{
		// The width is NoButtonRect.xMin, so for a rect starting at x = 0 the label ends where the
		// No button begins; y is shifted by the difference between the bubble's top and bottom
		// padding.
		get { return new Rect(RectInLCS.xMin, RectInLCS.yMin - BubbleStyle.Padding.bottom + BubbleStyle.Padding.top, NoButtonRect.xMin, RectInLCS.height); }
	}

	UIStyle BubbleStyle
	{
		get 
		{
			string style = "messages_newmsg_bubble";
			if (AppConfig.IS_HD) style += "_hd";
			return UIRender.GetStyle(style);
		}
	}

	public void Create(Rect _Rect, string _Text, Action _YesButtonAction, Action _NoButtonAction)
	{
		base.Create(_Rect);

		UIImage.Create(this, "background", RectInLCS, BubbleStyle);
		UIText.Create(this, "text", LabelRect, _Text, UIRender.GetStyle("message_question_text"));
		UIButton.Create(this, "yes_button", YesButtonRect, Language.Get("DIALOG_QUIT_YES").ToUpperInvariant(), UIRender.GetStyle("messages_question_button"), _YesButtonAction, null);
		UIButton.Create(this, "no_button", NoButtonRect, Language.Get("DIALOG_QUIT_NO").ToUpperInvariant(), UIRender.GetStyle("messages_question_button"), _NoButtonAction, null);
	}
}

/*
 * Builds the friend-invite dialog: a title, a framed block of explanatory text beside the invite
 * icon, a star counter showing invite progress, and a row of invite buttons for the channels that
 * are available. Layout uses fixed pixel offsets inside RectInLCS. The SMS and e-mail buttons are
 * placed at once, each taking a 165-pixel slot from left to right; the social button is added
 * later, from the callback of an asynchronous installed check, into the next free slot. Each
 * button passes the invite's Redeem value to the matching InviteManager call.
 */
using System;
using System.Linq;
using UnityEngine;

public class UIInvite : UINode
{
	#region Implementation

    public static new string        ID { get { return "UIContentInvite"; } }

    #endregion

    #region Static

    public new static UIInvite      Create(UINode _Group, string _ID, Rect _Rect, InviteInfo _Info)
    {
		UIInvite node = UITools.CreateObject<UIInvite>(_Group, _ID);
        node.Create(_Rect, _Info);
        return node;
    }

    #endregion

    #region UINode implementation

    public void                     Create(Rect _Rect, InviteInfo _Info)
    {
        base.Create(_Rect);
        
        UIText.Create(this, "title", new Rect(0f, 0f, RectInLCS.width, 63f),
            Utility.StringFormat(Language.Get("FRIENDS_INVITE_DIALOG_TITLE"), _Info.Descr),
            UIRender.GetStyle("friends_invite_dialog_title"));

        Rect innerFrameRect = new Rect(0f, 79f, RectInLCS.width, 309f);
        UIUtils.CreateInnerFrame(this, innerFrameRect);
        // Without an icon style the icon size is zero, so the image column shrinks to the 60-pixel
        // gap and the text column starts 60 pixels in.
        UISize iconSize = _Info.IconStyle != null && _Info.IconStyle != UIStyle.none ? _Info.IconStyle.SpriteSize : UISize.Zero;
        UIText.Create(this, "data0", new Rect(innerFrameRect.x, innerFrameRect.y + 14f, innerFrameRect.width, 48f), Language.Get("FRIENDS_INVITE_DIALOG_PRE_TEXT"),
            UIRender.GetStyle("friends_invite_dialog_info"));
        UIImage.Create(this, "data1", new Rect(innerFrameRect.x, innerFrameRect.y + 62f, iconSize.width + 60f, 162f), _Info.IconStyle);
        // The text takes the frame width left after the icon column; for example, a 50-pixel icon
        // in a 600-wide frame leaves 600 - 110 = 490.
        UIText.Create(this, "data2", new Rect(innerFrameRect.x + iconSize.width + 60f, innerFrameRect.y + 62f, innerFrameRect.width - (iconSize.width + 60f), 162f), _Info.Text,
            UIRender.GetStyle("friends_invite_dialog_text"));
        UIText.Create(this, "data3", new Rect(innerFrameRect.x, innerFrameRect.y + 229f, innerFrameRect.width, 80f), Language.Get("FRIENDS_INVITE_DIALOG_POST_TEXT"),
            UIRender.GetStyle("friends_invite_dialog_tips"));

        
        Rect counterFrameRect = new Rect(RectInLCS.x, RectInLCS.y + 413f, 189f, 130f);
        UIUtils.CreateInnerFrame(this, counterFrameRect);
        DrawCounters("counter", counterFrameRect, _Info);
        UIText.Create(this, "counter_title", new Rect(counterFrameRect.x, counterFrameRect.yMax, counterFrameRect.width, 33f), Language.Get("FRIENDS_INVITE_DIALOG_INVITE_FRIENDS"),
            UIRender.GetStyle("friends_invite_dialog_counter_title"));

        // Reserves one 165-pixel slot for each available channel so the row can be centred. The
        // social slot is counted here even though its button appears only if the check below
        // reports the app installed.
        float buttonsWidth =
            (InviteManager.IsSMSAvailable ? 165f : 0f) +
            (InviteManager.IsEmailAvailable ? 165f : 0f) +
            (InviteManager.IsSocialAbailable ? 165f : 0f);
        float buttonsHeight = 185f;

        // The area to the right of the counter frame starts 221 pixels in and stops 56 pixels
        // short of the right edge.
        Rect buttonsRect = new Rect(RectInLCS.x + 221, RectInLCS.y + 398f, RectInLCS.width - 221f - 56f, buttonsHeight);

        // Centres the slots in that area; for example, width 800 gives a 523-wide area, and two
        // channels (330) leave 96.5 on the left.
        float xOffset = buttonsRect.x + (buttonsRect.width - buttonsWidth) * .5f;

        if (InviteManager.IsSMSAvailable)
        {
            // Buttons are 123 wide with a 21-pixel inset inside their slot; the vertical centring
            // term is zero while the area height stays 185.
            Rect rectButtonSMS = new Rect(xOffset + 21f, buttonsRect.y + (buttonsRect.height - 185f) * .5f + 19f, 123f, 122f);

			UIButton.Create(this, "button_sms", rectButtonSMS, true, true, true, "SMS",
                            (_GroupNode) => { UIImage.Create(_GroupNode, "icon_sms", _GroupNode.RectInLCS, UIRender.GetStyle("friends_invite_dialog_button_sms_icon")); },
                            UIRender.GetStyle("friends_invite_dialog_button_sms"),
                            () => { InviteManager.InviteBySMS(_Info.Redeem); },
                            UIButtonHoverModificator.AppearingEffect);
   
            // Moves to the next slot so a following button sits to the right.
            xOffset += 165f;
        }
        if (InviteManager.IsEmailAvailable)
        {
            Rect rectButtonEMail = new Rect(xOffset + 21f, buttonsRect.y + (buttonsRect.height - 185f) * .5f + 19f, 123f, 122f);

            UIButton.Create(this, "button_email", rectButtonEMail, true, true, true, "E-mail",
                            (_GroupNode) => { UIImage.Create(_GroupNode, "icon_email", _GroupNode.RectInLCS, UIRender.GetStyle("friends_invite_dialog_button_email_icon")); },
                            UIRender.GetStyle("friends_invite_dialog_button_email"),
                            () => { InviteManager.InviteByEMail(_Info.Redeem); },
                            UIButtonHoverModificator.AppearingEffect);

            xOffset += 165f;
        }
		(SocialManager.Instance as TangoSocialManager).GetInstalled().OnSuccess(isInstalled =>
		{
			// Runs later, so the xOffset read here already includes the advances made for SMS and
			// e-mail.
			if (isInstalled)
			{
        		var inviter = SocialManager.Instance as IFriendsInviter;
	            // The IsNotNULL test skips adding the button if the dialog was destroyed before
	            // the check returned.
	            if (inviter != null && this.IsNotNULL())
                {
    	            Rect rectButtonSocial = new Rect(xOffset + 21f, buttonsRect.y + (buttonsRect.height - 185f) * .5f + 19f, 123f, 122f);
	                UIButton.Create(this, "button_social", rectButtonSocial, true, true, true, inviter.InviteFriendsLabel,
	                                (_GroupNode) => { UIImage.Create(_GroupNode, "icon_social", _GroupNode.RectInLCS, inviter.InviteFriendsIcon); },
	                                inviter.InviteFriendsStyle,
	                                () => { InviteManager.InviteBySocial(_Info.Redeem); },
	                                UIButtonHoverModificator.AppearingEffect);
				}
			}
		});
    }
    
    /// <summary>
    /// Centres a star image and a "progress/max" label as one vertical block in the frame. For
    /// example, a 130-high frame with a 60-high star and 30-high text puts the star 20 below the
    /// top and the text right under it.
    /// </summary>
    void                            DrawCounters(string _ID, Rect _Rect, InviteInfo _Info)
    {
        string text = string.Format("{0}/{1}", _Info.Progress, _Info.Max);
        UIStyle starStyle = UIRender.GetStyle("friends_invite_dialog_star");
        UIStyle textStyle = UIRender.GetStyle("friends_invite_dialog_counter");

        float textHeight = textStyle.CalcHeight(text, _Rect.width);
        float iconHeight = starStyle.SpriteSize.height + textHeight;
        Rect iconRect = new Rect(_Rect.x, _Rect.y + (_Rect.height - iconHeight) * .5f, _Rect.width, starStyle.SpriteSize.height);

        UIImage.Create(this, _ID + ".image", iconRect, starStyle);
        UIText.Create(this, _ID + ".text", new Rect(_Rect.x, iconRect.yMax, _Rect.width, textHeight), text, textStyle);
    }

    #endregion
}

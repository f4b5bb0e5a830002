/*
 * Shows the invite offers page. It first shows a loading message that fills the page and asks
 * InviteManager for the offers. On success it swaps the message for one button per offer, and on
 * failure it keeps the message and changes its text. Both callbacks check that their node still
 * exists, because the load can finish after the page is gone.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The Invite page: loads the invite offers and shows one button per offer; a button opens the
/// offer's invite dialog (progress and the SMS, e-mail and social channels).
/// </summary>
public class UIFriendsInvite : UINode
{
    private const float BUTTON_HEIGHT = 90f;

    public static string ID
    {
        get { return "UIContentFriendsInvite"; }
    }

    public static UIFriendsInvite Create(UINode _Group, string _ID, Rect _Rect)
    {
        UIFriendsInvite page = UITools.CreateObject<UIFriendsInvite>(_Group, _ID);
        page.Create(_Rect);
        return page;
    }

    public override void Create(Rect _Rect)
    {
        base.Create(_Rect);
        UIText status = UIText.Create(this, "status", new Rect(0f, 0f, RectInLCS.width, RectInLCS.height), Language.Get("FRIENDS_UPDATE_FRIENDS_PROCESS"),
            UIRender.GetStyle("friends_invite_dialog_info"));
        InviteManager.LoadInviteInfo((List<InviteInfo> _Infos) =>
        {
            // The page may already be removed when the offers arrive, and then nothing is drawn.
            if (this.IsNULL())
                return;
            status.Remove();
            ShowOffers(_Infos);
        }, () =>
        {
            // On failure only the status text is needed, so it is the status node that is checked.
            if (status.IsNotNULL())
                status.Text = Language.Get("FRIENDS_INVITE_LOAD_FAILED");
        });
    }

    private void ShowOffers(List<InviteInfo> _Infos)
    {
        float y = 0f;
        foreach (InviteInfo info in _Infos)
        {
            // The offer is copied so that each button opens its own offer's dialog.
            InviteInfo offer = info;
            // An offer without its own button style uses the shared offer button style.
            UIButton.Create(this, "offer_" + offer.Name, new Rect(0f, y, RectInLCS.width, BUTTON_HEIGHT), offer.Descr, offer.ButtonStyle ?? UIRender.GetStyle("friends_invite_offer_button"),
                () => UIDialogInvite.Instantiate(offer));
            // Buttons stack every 100 units: 90 units of height and a 10-unit gap.
            y += BUTTON_HEIGHT + 10f;
        }
    }
}

/*
 * Gives the HD main menu a blackjack lobby controller and lays out its right column from top to
 * bottom, with each control's y starting where the previous one ended.
 */
using UnityEngine;

/// <summary>
/// The HD blackjack lobby: the MenuMainHD layout with the blackjack lobby controller, and in the
/// right column the Play Now button, the count of players online and the mini buttons.
/// </summary>
[AddComponentMenu("Scripts/Menu/MainHDBlackjack")]
public class MenuMainHDBlackjack : MenuMainHD
{
    private const float ONLINE_COUNTER_HEIGHT = 40f;

    private BlackjackLobbyController m_LobbyController = null;

    public override UILobbyController LobbyController
    {
        get
        {
            // The controller is added on first read and cached, so repeated reads never attach a
            // second one.
            if (m_LobbyController == null)
                m_LobbyController = gameObject.AddComponent<BlackjackLobbyController>();
            return m_LobbyController;
        }
    }

    protected override void CreateRightColumnButtons()
    {
        float x = UICamera.width - ColumnMargin - RightColumnWidth;
        float y = MenuOffset;
        float height = UICamera.height - MenuOffset - ColumnMargin;

        m_PlayNowButton = UIButton.Create(m_UnderAdNode, "button_playnow", new Rect(x, y, RightColumnWidth, PlayNowButtonHeight), true, true, false, Language.Get("MAIN_PLAY_NOW"),
            (UINode _Group) => { UIImage.Create(_Group, "button_playnow_icon", _Group.RectInLCS, UIRender.GetStyle("blackjack_button_play_now_icon")); },
            UIRender.GetStyle("poker_play_now_button"), PlayNow, UIButtonHoverModificator.AppearingEffect);
        y += PlayNowButtonHeight;

        m_OnlineCounter = UIOnlineCounter.Create(m_UnderAdNode, "online_counter", new Rect(x, y, RightColumnWidth, ONLINE_COUNTER_HEIGHT));
        y += ONLINE_COUNTER_HEIGHT + MiniButtonsOffset;

        UIMiniButtons buttons = UITools.CreateObject<UIMiniButtons>(m_UnderAdNode, "mini_buttons");
        // The height equals UICamera.height - ColumnMargin - y, the space left down to the bottom
        // margin. Each button is half the column minus the margin wide, so two fit per row: a 300
        // wide column with a 10 margin gives 145 each.
        buttons.Create(new Rect(x, y, RightColumnWidth, MenuOffset + height - y), (RightColumnWidth - MiniButtonsMargin) * 0.5f, MiniButtonsMargin);
        m_MiniButtonsContainer = buttons;
    }
}

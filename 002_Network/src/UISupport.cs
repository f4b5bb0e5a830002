using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The Support page: the topics of support questions; a topic shows its answer and a button
/// that opens a message to the support team (the VIP team for VIP players).
/// </summary>
public class UISupport : UINode
{
    private const float ROW_HEIGHT = 70f;

    /// <summary>
    /// The topics, in the order shown.
    /// </summary>
    public static readonly SupportItem[] Items =
    {
        new SupportItem("SUPPORT_PAYMENT_TITLE", "SUPPORT_PAYMENT_TEXT", SupportQuestionType.Payment),
        new SupportItem("SUPPORT_GAME_TITLE", "SUPPORT_GAME_TEXT", SupportQuestionType.Game),
        new SupportItem("SUPPORT_ACCOUNT_TITLE", "SUPPORT_ACCOUNT_TEXT", SupportQuestionType.Account),
        new SupportItem("SUPPORT_OTHER_TITLE", "SUPPORT_OTHER_TEXT", SupportQuestionType.Other),
    };

    private UINode m_Answer;

    public static UISupport Create(UINode _Group, string _ID, Rect _Rect)
    {
        UISupport page = UITools.CreateObject<UISupport>(_Group, _ID);
        page.Create(_Rect);
        return page;
    }

    /// <summary>
    /// Who support questions go to: the VIP support team for VIP players.
    /// </summary>
    public static PlayerInfo SupportPlayer(PlayerInfo _Account)
    {
        return new PlayerInfo { ID = _Account != null && _Account.Vip ? PlayerInfo.VIP_SUPPORT_ID : PlayerInfo.SUPPORT_ID, Nick = Language.Get("MESSAGES_SUPPORT_PAGE") };
    }

    public override void Create(Rect _Rect)
    {
        base.Create(_Rect);
        float listWidth = Mathf.Round(_Rect.width * 0.35f);
        for (int i = 0; i < Items.Length; ++i)
        {
            SupportItem item = Items[i];
            UIButton.Create(this, "topic_" + item.QuestionType, new Rect(0f, i * ROW_HEIGHT, listWidth, ROW_HEIGHT), Language.Get(item.NameKey), UIRender.GetStyle("support_topic"),
                () => ShowAnswer(item));
        }
        m_Answer = UINode.Create(this, "answer", new Rect(listWidth, 0f, _Rect.width - listWidth, _Rect.height), false);
        ShowAnswer(Items[0]);
    }

    private void ShowAnswer(SupportItem _Item)
    {
        m_Answer.RemoveAllNodes();
        Rect area = m_Answer.RectInLCS;
        UISupportComplainPage.Create(m_Answer, "text", new Rect(0f, 0f, area.width, area.height - ROW_HEIGHT), Language.Get(_Item.DescriptionKey));
        UIButton.Create(m_Answer, "button_ask", new Rect(0f, area.height - ROW_HEIGHT, area.width, ROW_HEIGHT), Language.Get("SUPPORT_ASK_BUTTON"), UIRender.GetStyle("support_ask_button"),
            () => MenuSignals.Instantiate(UISignals.PageType.Messages, SupportPlayer(Account.instance.Info)));
    }
}

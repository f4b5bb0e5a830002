using System;
using Network.Packets;
using UnityEngine;

/// <summary>
/// The scratch lottery: the ticket's prize coefficients and multipliers, hidden until the player
/// scratches it. Scratching spends a ticket (USELOTTERYTICKET); the cells that came up are then
/// shown and the win arrives from the server as a balance update. With tickets left the player can
/// take the next one (SEELOTTERYTICKET); without any, the store's lottery page is offered.
/// </summary>
public class UILottery : UINode
{
    /// <summary>
    /// The look of the lottery: its skin's styles replace the common ones of the same name.
    /// </summary>
    public class UISettings
    {
        public UISkin Skin { get; set; }
    }

    private const float LINE_HEIGHT = 70f;
    private const float BUTTON_WIDTH = 300f;

    private LotteryDesc m_Lottery;
    private UISettings m_Settings;
    private Action m_Close;
    private UINode m_Content;

    public static UILottery Instantiate(UINode _Group, string _ID, Rect _Rect, LotteryDesc _Lottery, UISettings _Settings, Action _Close, UINode _Pivot)
    {
        UILottery node = UITools.CreateObject<UILottery>(_Group, _ID);
        node.Create(_Rect, _Lottery, _Settings, _Close);
        return node;
    }

    private void Create(Rect _Rect, LotteryDesc _Lottery, UISettings _Settings, Action _Close)
    {
        base.Create(_Rect);
        m_Settings = _Settings;
        m_Close = _Close;
        Show(_Lottery, false);
    }

    /// <summary>
    /// The lottery skin's style of that name, else the shared one (the lottery skin holds only the ticket's cells).
    /// </summary>
    private UIStyle GetStyle(string _Name)
    {
        UIStyle style = m_Settings != null && m_Settings.Skin != null ? m_Settings.Skin.Styles.Find(_Style => _Style != null && _Style.Name == _Name) : null;
        return style ?? UIRender.GetStyle(_Name);
    }

    /// <summary>
    /// Builds the ticket; _Scratched shows its values and what came up.
    /// </summary>
    private void Show(LotteryDesc _Lottery, bool _Scratched)
    {
        m_Lottery = _Lottery;
        if (m_Content.IsNotNULL())
            m_Content.Remove();
        m_Content = UINode.Create(this, "content", RectInLCS);

        float width = RectInLCS.width;
        int tickets = Account.instance.Info.LotteryTicketsNum;
        UIText.Create(m_Content, "title", new Rect(0f, 0f, width, LINE_HEIGHT), Language.Get("LOTTERY_TITLE"), GetStyle("dialog_title"));
        UIText.Create(m_Content, "tickets", new Rect(0f, LINE_HEIGHT, width, LINE_HEIGHT), Utility.StringFormat(Language.Get("LOTTERY_TICKETS"), tickets), GetStyle("dialog_notification_label"));

        float y = 2f * LINE_HEIGHT;
        if (m_Lottery == null)
        {
            UIText.Create(m_Content, "error", new Rect(0f, y, width, LINE_HEIGHT), Language.Get("LOTTERY_UNAVAILABLE"), GetStyle("menu_message_label"));
        }
        else
        {
            UIText.Create(m_Content, "max_win", new Rect(0f, y, width, LINE_HEIGHT), Utility.StringFormat(Language.Get("LOTTERY_MAX_WIN"), Utility.ToDisplayCurrencyString(Account.instance.MaxLotteryWin)), GetStyle("dialog_notification_label"));
            y += LINE_HEIGHT;
            CreateCells("coefficient", m_Lottery.Coefficients, y, _Scratched, "{0:0.##}");
            y += LINE_HEIGHT;
            CreateCells("multiplier", m_Lottery.Multipliers, y, _Scratched, "x{0:0.##}");
        }

        Rect buttonRect = new Rect((width - BUTTON_WIDTH) * 0.5f, RectInLCS.height - LINE_HEIGHT - 10f, BUTTON_WIDTH, LINE_HEIGHT);
        if (tickets <= 0)
        {
            UIButton.Create(m_Content, "buy", buttonRect, Language.Get("LOTTERY_BUY_TICKETS"), UIContentButton.ButtonType.Positive.ToStyle(), () =>
            {
                m_Close();
                MenuStore.Instantiate(UIStore.PageType.Other);
            });
        }
        else if (m_Lottery != null && !_Scratched)
        {
            UIButton.Create(m_Content, "scratch", buttonRect, Language.Get("LOTTERY_SCRATCH"), UIContentButton.ButtonType.Positive.ToStyle(), Scratch);
        }
        else
        {
            UIButton.Create(m_Content, "more", buttonRect, Language.Get("LOTTERY_PLAY_MOTE"), UIContentButton.ButtonType.Positive.ToStyle(), NextTicket);
        }
    }

    private void CreateCells(string _Name, System.Collections.Generic.List<LotteryDesc.Entry> _Entries, float _Y, bool _Scratched, string _Format)
    {
        float cellWidth = RectInLCS.width / Mathf.Max(1, _Entries.Count);
        for (int i = 0; i < _Entries.Count; i++)
        {
            LotteryDesc.Entry entry = _Entries[i];
            string text = _Scratched ? string.Format(System.Globalization.CultureInfo.InvariantCulture, _Format, entry.Value) : "?";
            UIText.Create(m_Content, _Name + "_" + i, new Rect(i * cellWidth, _Y, cellWidth, LINE_HEIGHT), text,
                GetStyle(_Scratched && entry.Happened ? "lottery_cell_won" : "lottery_cell"));
        }
    }

    private void Scratch()
    {
        UIProcessing.Instantiate();
        GameClient.instance.Send(new UseLotteryTicket(_TicketsLeft =>
        {
            UIProcessing.DestroyInstance();
            Account.instance.Info.LotteryTicketsNum = _TicketsLeft;
            if (this.IsNotNULL())
                Show(m_Lottery, true);
        }, () =>
        {
            UIProcessing.DestroyInstance();
            UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("LOTTERY_USE_TICKET_ERROR"));
        }));
    }

    private void NextTicket()
    {
        UIProcessing.Instantiate();
        GameClient.instance.Send(new SeeLotteryTicket(_Lottery =>
        {
            UIProcessing.DestroyInstance();
            if (this.IsNotNULL())
                Show(_Lottery, false);
        }, _Error =>
        {
            UIProcessing.DestroyInstance();
            if (this.IsNotNULL())
                Show(null, false);
        }));
    }
}

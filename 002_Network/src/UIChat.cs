using System;
using System.Collections.Generic;
using Network.Packets;
using UnityEngine;

/// <summary>
/// A table's chat: the messages said at the table (newest at the bottom), a field to type a
/// message that is sent to the table (ChatAdd), voice input where the device has it, a button to
/// mute players and a close button.
/// </summary>
public class UIChat : UINode
{
    private const float INPUT_HEIGHT = 60f;
    private const float LINE_HEIGHT = 36f;

    private Table m_Table;
    private int m_MaxLines;
    private UIStyle m_TextStyle;
    private List<string> m_Lines = new List<string>();
    private UILinkedList m_History;
    private UIDraggable m_Scroll;
    private UITextField m_Input;

    /// <summary>
    /// _MaxLines caps the lines kept (0: no cap); null styles use the chat's own; _Compact gives
    /// the narrow layout of the HD blackjack control bar (no mute button).
    /// </summary>
    public static UIChat Create(UINode _Group, string _ID, Rect _Rect, Table _Table, int _MaxLines, UIStyle _Background, UIStyle _TextStyle, Action _Close, bool _Compact)
    {
        UIChat chat = UITools.CreateObject<UIChat>(_Group, _ID);
        chat.Create(_Rect, _Table, _MaxLines, _Background, _TextStyle, _Close, _Compact);
        return chat;
    }

    public void Create(Rect _Rect, Table _Table, int _MaxLines, UIStyle _Background, UIStyle _TextStyle, Action _Close, bool _Compact)
    {
        base.Create(_Rect);
        m_Table = _Table;
        m_MaxLines = _MaxLines;
        m_TextStyle = _TextStyle ?? UIRender.GetStyle("chat_text");

        Rect area = new Rect(0f, 0f, _Rect.width, _Rect.height);
        UIImage.Create(this, "background", area, _Background ?? UIRender.GetStyle("chat_background"));
        Rect historyRect = new Rect(0f, 0f, area.width, area.height - INPUT_HEIGHT);
        m_Scroll = UIDraggable.CreateVerticalList(this, "history", historyRect, "lines");
        m_History = (UILinkedList)m_Scroll.Movable;

        bool speech = Account.instance.EnableSpeechKit;
        float buttons = (_Compact ? INPUT_HEIGHT : INPUT_HEIGHT * 2f) + (speech ? INPUT_HEIGHT : 0f);
        m_Input = UITextField.Create(this, "input", new Rect(0f, historyRect.height, area.width - buttons, INPUT_HEIGHT), string.Empty, Language.Get("CHAT_PLACEHOLDER"),
            UIRender.GetStyle("chat_input"), 140, false, UIKeyboardType.Message);
        m_Input.OnCommitChanges += Send;
        if (!_Compact)
            UIButton.Create(this, "button_mute", new Rect(area.width - INPUT_HEIGHT * 2f, historyRect.height, INPUT_HEIGHT, INPUT_HEIGHT), string.Empty, UIRender.GetStyle("chat_button_mute"),
                () => UIDialogChatBlock.Instantiate(m_Table));
        if (speech)
        {
            // Voice input: the recognised text is sent to the table.
            Rect mic = new Rect(area.width - buttons, historyRect.height, INPUT_HEIGHT, INPUT_HEIGHT);
            UIButton.Create(this, "button_speech", mic, string.Empty, UIRender.GetStyle("chat_button_speech"),
                () => UISpeechRec.Instantiate(this, new Vector2(mic.center.x, mic.y), m_Table));
        }
        UIButton.Create(this, "button_close", new Rect(area.width - INPUT_HEIGHT, historyRect.height, INPUT_HEIGHT, INPUT_HEIGHT), string.Empty, UIRender.GetStyle("dialog_button_close"), _Close);

        m_Table.ChatHistoryUpdated += OnChatHistoryUpdated;
    }

    protected override void DoDestroy()
    {
        if (m_Table.IsNotNULL())
            m_Table.ChatHistoryUpdated -= OnChatHistoryUpdated;
        base.DoDestroy();
    }

    /// <summary>
    /// The lines shown, oldest first.
    /// </summary>
    public IList<string> Lines
    {
        get { return m_Lines.AsReadOnly(); }
    }

    public void SetText(string _Text)
    {
        m_Input.Text = _Text ?? string.Empty;
    }

    /// <summary>
    /// Puts the typing focus in the message field.
    /// </summary>
    public void BeginChating()
    {
        if (m_Input.IsNotNULL() && !m_Input.IsEditing)
            m_Input.BeginEditing();
    }

    /// <summary>
    /// Sends a non-empty message to the table and empties the field; the table echoes it back
    /// into the history.
    /// </summary>
    private void Send(string _Text)
    {
        string text = _Text != null ? _Text.Trim() : null;
        if (string.IsNullOrEmpty(text))
            return;
        GameClient.instance.Send(new ChatAdd(m_Table.Session.Table.ID, text, null, Print.LogError));
        m_Input.Text = string.Empty;
    }

    private void OnChatHistoryUpdated(ChatEntity _Entity)
    {
        ChatText text = _Entity as ChatText;
        if (text != null)
        {
            AddLine(string.IsNullOrEmpty(text.Nick) ? text.Text : text.Nick + ": " + text.Text, null);
            return;
        }
        ChatAction action = _Entity as ChatAction;
        if (action != null)
            AddLine(action.Label, action.Action);
    }

    private void AddLine(string _Text, Action _Action)
    {
        m_Lines.Add(_Text);
        Rect rect = new Rect(0f, 0f, m_History.RectInLCS.width, LINE_HEIGHT);
        if (_Action != null)
            UIButton.Create(m_History, "line", rect, _Text, UIRender.GetStyle("chat_action"), _Action);
        else
            UIText.Create(m_History, "line", rect, _Text, m_TextStyle);
        if (m_MaxLines > 0 && m_Lines.Count > m_MaxLines)
        {
            m_Lines.RemoveAt(0);
            List<UINode> lines = m_History.GetChilds();
            if (lines.Count > 0)
                lines[0].Remove();
        }
        m_History.CommitChanges();
        m_Scroll.Recenter(m_History.GetChilds()[m_History.GetChilds().Count - 1], false);
    }
}

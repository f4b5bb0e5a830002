/*
 * Shows the player's message threads on the left and the chosen thread on the right, with a field
 * to answer and buttons to remove messages or threads. Every refresh goes through
 * m_Threads.SearchAgainUsingLastQuery. That query uses FindThreads to fetch the threads from the
 * server, and CreateView draws each row. The list then reports its items through UpdateItems,
 * which picks a thread by m_Player or m_Thread. ShowThread or ShowNewThread then rebuild the right
 * side through BuildThread. The static s_UnreadCount is shared by every page: each fetch resets
 * it, showing a thread lowers it, and a message received while hidden raises it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Network.Packets;
using UnityEngine;

/// <summary>
/// The Messages page: the player's message threads (GetMessageThreads) on the left, the chosen
/// thread on the right with a field to answer (PostMessage). A thread can be removed
/// (RemoveMessageThread), and a message of the player's own by a tap on it (RemoveMessage).
/// Opened for a player, it shows the thread with that player, or starts one.
/// </summary>
public class UIMessages : UINode, UIObjectsList.ISelector
{
    /// <summary>
    /// ROW_HEIGHT is for thread rows and LINE_HEIGHT for message lines. BAR_HEIGHT sizes the
    /// new-thread button, the title bar, the square remove button and the input field.
    /// </summary>
    private const float ROW_HEIGHT = 75f;
    private const float LINE_HEIGHT = 50f;
    private const float BAR_HEIGHT = 60f;

    /// <summary>
    /// Static, so it outlives the page and is shared between instances.
    /// </summary>
    private static int s_UnreadCount = 0;

    private UIPlayersList m_Threads;
    private UINode m_ThreadNode;
    /// <summary>
    /// The thread on the right, or null for a new or empty thread. UpdateItems uses it to find the
    /// same thread again after a refresh.
    /// </summary>
    private MessageThread m_Thread;
    /// <summary>
    /// The player to open on. ShowThread clears it once their thread is shown, so later refreshes
    /// follow m_Thread instead.
    /// </summary>
    private PlayerInfo m_Player;
    /// <summary>
    /// Set by OnShow and OnHide. It decides whether an incoming message triggers a refresh or only
    /// raises the counter.
    /// </summary>
    private bool m_Shown;

    /// <summary>
    /// Unread messages in all threads, as of the last thread list.
    /// </summary>
    public static int UnreadCount
    {
        get { return s_UnreadCount; }
    }

    /// <summary>
    /// Counts the unread messages of _Threads.
    /// </summary>
    public static int CountUnread(MessageThread[] _Threads)
    {
        int unread = 0;
        if (_Threads != null)
        {
            foreach (MessageThread thread in _Threads)
                unread += thread.Unread;
        }
        return unread;
    }

    public static UINode Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, Action _Close)
    {
        UIMessages page = UITools.CreateObject<UIMessages>(_Group, _ID);
        page.Create(_Rect, _Player, _Close);
        return page;
    }

    public void Create(Rect _Rect, PlayerInfo _Player, Action _Close)
    {
        base.Create(_Rect);
        m_Player = _Player;
        // The list takes 35% of the width, rounded: for a page 1000 wide, the list is 350 and the
        // thread area 650.
        float listWidth = Mathf.Round(RectInLCS.width * 0.35f);
        UIButton.Create(this, "button_new", new Rect(0f, 0f, listWidth, BAR_HEIGHT), Language.Get("MESSAGES_NEW_THREAD"), UIRender.GetStyle("messages_button"),
            () => UIDialogCreateThread.Instantiate(OpenWith));
        m_Threads = UIPlayersList.Create(this, "threads", new Rect(0f, BAR_HEIGHT, listWidth, RectInLCS.height - BAR_HEIGHT), FindThreads, CreateView, this, "table_cell_dark_lite",
            Language.Get("MESSAGES_NO_THREADS"));
        m_ThreadNode = UINode.Create(this, "thread", new Rect(listWidth, 0f, RectInLCS.width - listWidth, RectInLCS.height), false);
        // Paired with the removal in DoDestroy, so a destroyed page is no longer called.
        EventSink.MessageReceive += OnMessageReceive;
        m_Threads.SearchAgainUsingLastQuery(true);
    }

    protected override void DoDestroy()
    {
        EventSink.MessageReceive -= OnMessageReceive;
        base.DoDestroy();
    }

    /// <summary>
    /// The page came on screen: the threads are asked for again.
    /// </summary>
    public void OnShow()
    {
        m_Shown = true;
        // Guards against OnShow arriving before Create has built the list.
        if (m_Threads.IsNotNULL())
            m_Threads.SearchAgainUsingLastQuery(true);
    }

    public void OnHide()
    {
        m_Shown = false;
    }

    private void OnMessageReceive(MessageReceiveEventArgs _Args)
    {
        // While hidden, no request is sent. Each message adds one, and the next fetch overwrites
        // the count with the server's sum.
        if (m_Shown)
            m_Threads.SearchAgainUsingLastQuery(true);
        else
            ++s_UnreadCount;
    }

    private static void FindThreads(string _Query, int _QueryID, bool _Reset, UIObjectsList.ResponseDelegate _Response)
    {
        // Both callbacks answer with the caller's _QueryID and _Reset. A null array becomes an
        // empty list, and an error still answers with an empty list.
        GameClient.instance.Send(new GetMessageThreads((MessageThread[] _Threads) =>
        {
            s_UnreadCount = CountUnread(_Threads);
            if (_Response != null)
                _Response(new ArrayList(_Threads ?? new MessageThread[0]), _QueryID, _Reset);
        }, (string _Error) =>
        {
            Print.LogError("UIMessages: " + _Error);
            if (_Response != null)
                _Response(new ArrayList(), _QueryID, _Reset);
        }));
    }

    /// <summary>
    /// The other player of _Thread (the first one that is not the account).
    /// </summary>
    public static PlayerInfo Partner(MessageThread _Thread)
    {
        // If every player is the account, the first player is returned. An empty Players list
        // gives null.
        foreach (PlayerInfo player in _Thread.Players)
        {
            if (!player.IsAccount)
                return player;
        }
        return _Thread.Players.Count > 0 ? _Thread.Players[0] : null;
    }

    private UIObjectsListItem CreateView(UINode _Group, string _ObjectStyle, object _Item, int _Index)
    {
        MessageThread thread = (MessageThread)_Item;
        // A missing partner becomes a blank PlayerInfo, so the row can still be built.
        PlayerInfo partner = Partner(thread) ?? new PlayerInfo();
        return UIPlayersListItem.Create(_Group, "thread_" + thread.ID, new Rect(0f, 0f, _Group.RectInLCS.width, ROW_HEIGHT), partner, _ObjectStyle,
            PlayerInfo.PropertyFlag.Nick | PlayerInfo.PropertyFlag.Online);
    }

    public void SelectItem(UIObjectsListItem _View, object _Item)
    {
        ShowThread(_Item as MessageThread);
    }

    public void DisplayView(UIObjectsListItem _View, object _Item)
    {
    }

    /// <summary>
    /// Shows the thread with the player the page was opened for (or a new one), else the thread
    /// shown before, else the newest.
    /// </summary>
    public void UpdateItems(ArrayList _Items, bool _Reset)
    {
        MessageThread shown = null;
        foreach (object item in _Items)
        {
            MessageThread thread = (MessageThread)item;
            PlayerInfo partner = Partner(thread);
            // With m_Player set, a thread matches by its partner's ID; otherwise it matches by the
            // ID of the thread shown before. If several match, the last one wins.
            if (m_Player != null ? (partner != null && partner.ID == m_Player.ID) : (m_Thread != null && thread.ID == m_Thread.ID))
                shown = thread;
        }
        // Falls back to the first item only when no player was asked for. With a player and no
        // thread, ShowNewThread draws an empty thread for them.
        if (shown == null && m_Player == null && _Items.Count > 0)
            shown = (MessageThread)_Items[0];
        if (shown != null)
            ShowThread(shown);
        else
            ShowNewThread(m_Player);
    }

    private void OpenWith(PlayerInfo _Player)
    {
        m_Player = _Player;
        m_Threads.SearchAgainUsingLastQuery(true);
    }

    private void ShowThread(MessageThread _Thread)
    {
        m_Thread = _Thread;
        m_Player = null;
        if (_Thread == null)
        {
            m_ThreadNode.RemoveAllNodes();
            return;
        }
        // For example, with a count of 7 and a thread holding 3 unread, the count becomes 4. Max
        // keeps it at 0 or above when the count is stale.
        s_UnreadCount = Mathf.Max(0, s_UnreadCount - _Thread.Unread);
        _Thread.Unread = 0;
        BuildThread(_Thread.Messages, Partner(_Thread));
        // Added after BuildThread, which clears the node. It fills the square the title leaves
        // free at the top right.
        UIButton.Create(m_ThreadNode, "button_remove", new Rect(m_ThreadNode.RectInLCS.width - BAR_HEIGHT, 0f, BAR_HEIGHT, BAR_HEIGHT), string.Empty,
            UIRender.GetStyle("messages_button_remove"), () => RemoveThread(_Thread));
    }

    private void ShowNewThread(PlayerInfo _Player)
    {
        m_Thread = null;
        if (_Player != null)
            BuildThread(new List<Message>(), _Player);
        else
            m_ThreadNode.RemoveAllNodes();
    }

    private void BuildThread(List<Message> _Messages, PlayerInfo _Partner)
    {
        m_ThreadNode.RemoveAllNodes();
        float width = m_ThreadNode.RectInLCS.width;
        float height = m_ThreadNode.RectInLCS.height;
        UIText.Create(m_ThreadNode, "title", new Rect(0f, 0f, width - BAR_HEIGHT, BAR_HEIGHT), _Partner != null ? _Partner.Nick : string.Empty, UIRender.GetStyle("messages_title"));

        // The list lies between the title bar and the input: a 600-high area gives a list from 60
        // to 540, 480 high.
        Rect listRect = new Rect(0f, BAR_HEIGHT, width, height - BAR_HEIGHT * 2f);
        UILinkedList lines = (UILinkedList)UIDraggable.CreateVerticalList(m_ThreadNode, "messages", listRect, "lines").Movable;
        foreach (Message message in _Messages)
        {
            if (message.Deleted)
                continue;
            // A separate variable per iteration, so each button's lambda removes its own message.
            Message shown = message;
            bool own = message.PlayerID == Account.instance.ID;
            Rect rect = new Rect(0f, 0f, width, LINE_HEIGHT);
            if (own)
                UIButton.Create(lines, "message_" + message.ID, rect, message.Text, UIRender.GetStyle("messages_own"), () => RemoveOwnMessage(shown));
            else
                UIText.Create(lines, "message_" + message.ID, rect, message.Text, UIRender.GetStyle("messages_other"));
        }
        lines.CommitChanges();

        UITextField input = UITextField.Create(m_ThreadNode, "input", new Rect(0f, height - BAR_HEIGHT, width, BAR_HEIGHT), string.Empty, Language.Get("MESSAGES_PLACEHOLDER"),
            UIRender.GetStyle("messages_input"), 500, false, UIKeyboardType.Message);
        // A new thread is posted by partner ID with a null thread ID; an existing thread is posted
        // by thread ID only. Both values are fixed when the field is built.
        ulong? playerID = m_Thread == null && _Partner != null ? (ulong?)_Partner.ID : null;
        ulong? threadID = m_Thread != null ? (ulong?)m_Thread.ID : null;
        input.OnCommitChanges += (string _Text) => Post(playerID, threadID, _Text);
    }

    /// <summary>
    /// Sends a non-empty answer and asks for the threads again to show it.
    /// </summary>
    private void Post(ulong? _PlayerID, ulong? _ThreadID, string _Text)
    {
        // Text that is empty or only whitespace is ignored. Sent text is trimmed.
        if (string.IsNullOrEmpty(_Text) || string.IsNullOrEmpty(_Text.Trim()))
            return;
        // POSTMESSAGE is not a request (no reply); the thread list asked for after it already
        // holds the message, since the server answers in order.
        GameClient.instance.Send(new PostMessage(_PlayerID, _ThreadID, _Text.Trim()));
        m_Threads.SearchAgainUsingLastQuery(true);
    }

    private void RemoveOwnMessage(Message _Message)
    {
        // Marked locally, so the rebuild from m_Thread.Messages skips it at once.
        _Message.Deleted = true;
        GameClient.instance.Send(new RemoveMessage(_Message.ID));
        if (m_Thread != null)
            ShowThread(m_Thread);
    }

    private void RemoveThread(MessageThread _Thread)
    {
        GameClient.instance.Send(new RemoveMessageThread(_Thread.ID));
        // With m_Thread and m_Player both null, the refresh's UpdateItems shows the first
        // remaining thread, or nothing.
        m_Thread = null;
        m_ThreadNode.RemoveAllNodes();
        m_Threads.SearchAgainUsingLastQuery(true);
    }
}

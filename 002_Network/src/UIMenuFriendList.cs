using System;
using System.Collections.Generic;
using Network.Packets;
using UnityEngine;

/// <summary>
/// The lobby's strip of friend avatars: a grid of cells filled with the online friends first,
/// then the other friends, then players the server suggests (strangers) for the cells left.
/// A tap on a cell runs the action of its kind; a kind without an action is not tappable.
/// </summary>
public class UIMenuFriendList : UINode
{
    /// <summary>
    /// What a cell shows.
    /// </summary>
    public enum CellKind
    {
        OnlineFriend,
        Friend,
        Stranger
    }

    private float m_CellSize;
    private int m_Columns;
    private int m_Rows;
    private Action<PlayerInfo> m_OnlineFriendSelected;
    private Action<PlayerInfo> m_FriendSelected;
    private Action<PlayerInfo> m_StrangerSelected;

    private PlayerInfo[] m_Strangers = new PlayerInfo[0];

    public static UIMenuFriendList Create(UINode _Group, string _ID, Vector2 _Offset, float _CellSize, int _Columns, int _Rows,
        Action<PlayerInfo> _OnlineFriendSelected, Action<PlayerInfo> _FriendSelected, Action<PlayerInfo> _StrangerSelected)
    {
        UIMenuFriendList list = UITools.CreateObject<UIMenuFriendList>(_Group, _ID);
        list.Create(_Offset, _CellSize, _Columns, _Rows, _OnlineFriendSelected, _FriendSelected, _StrangerSelected);
        return list;
    }

    public void Create(Vector2 _Offset, float _CellSize, int _Columns, int _Rows, Action<PlayerInfo> _OnlineFriendSelected, Action<PlayerInfo> _FriendSelected, Action<PlayerInfo> _StrangerSelected)
    {
        base.Create(new Rect(_Offset.x, _Offset.y, _CellSize * _Columns, _CellSize * _Rows));
        m_CellSize = _CellSize;
        m_Columns = _Columns;
        m_Rows = _Rows;
        m_OnlineFriendSelected = _OnlineFriendSelected;
        m_FriendSelected = _FriendSelected;
        m_StrangerSelected = _StrangerSelected;
        FriendManager.OnUpdateList += Rebuild;
        FriendManager.OnUpdateStatus += OnUpdateStatus;
        Rebuild();
    }

    protected override void DoDestroy()
    {
        FriendManager.OnUpdateList -= Rebuild;
        FriendManager.OnUpdateStatus -= OnUpdateStatus;
        base.DoDestroy();
    }

    /// <summary>
    /// Friends who only came online or went offline move between the online and offline cells.
    /// </summary>
    private void OnUpdateStatus(List<PlayerInfo> _Friends)
    {
        Rebuild();
    }

    /// <summary>
    /// Redraws the friends and, when cells are left over, asks the server for strangers to fill
    /// them.
    /// </summary>
    public void UpdateFriendList()
    {
        Rebuild();
        if (FriendManager.instance.Friends.Count < m_Columns * m_Rows)
        {
            GameClient.instance.Send(new GetStrangers((PlayerInfo[] _Strangers) =>
            {
                if (this.IsNULL())
                    return;
                m_Strangers = _Strangers ?? new PlayerInfo[0];
                Rebuild();
            }, (string _Error) => Print.LogError("UIMenuFriendList: " + _Error)));
        }
    }

    /// <summary>
    /// The cells for _Friends and _Strangers, in display order, at most _Capacity of them: online
    /// friends, offline friends, then strangers who are not friends.
    /// </summary>
    public static List<KeyValuePair<CellKind, PlayerInfo>> Fill(List<PlayerInfo> _Friends, PlayerInfo[] _Strangers, int _Capacity = int.MaxValue)
    {
        List<KeyValuePair<CellKind, PlayerInfo>> cells = new List<KeyValuePair<CellKind, PlayerInfo>>();
        foreach (PlayerInfo friend in _Friends)
        {
            if (friend.Online)
                cells.Add(new KeyValuePair<CellKind, PlayerInfo>(CellKind.OnlineFriend, friend));
        }
        foreach (PlayerInfo friend in _Friends)
        {
            if (!friend.Online)
                cells.Add(new KeyValuePair<CellKind, PlayerInfo>(CellKind.Friend, friend));
        }
        foreach (PlayerInfo stranger in _Strangers)
        {
            if (!_Friends.Exists((PlayerInfo _Friend) => _Friend.ID == stranger.ID))
                cells.Add(new KeyValuePair<CellKind, PlayerInfo>(CellKind.Stranger, stranger));
        }
        if (cells.Count > _Capacity)
            cells.RemoveRange(_Capacity, cells.Count - _Capacity);
        return cells;
    }

    private void Rebuild()
    {
        if (this.IsNULL())
            return;
        RemoveAllNodes();
        List<KeyValuePair<CellKind, PlayerInfo>> cells = Fill(FriendManager.instance.Friends, m_Strangers, m_Columns * m_Rows);
        for (int i = 0; i < m_Columns * m_Rows; ++i)
        {
            Rect cell = new Rect((i % m_Columns) * m_CellSize, (i / m_Columns) * m_CellSize, m_CellSize, m_CellSize);
            if (i >= cells.Count)
            {
                UIImage.Create(this, "empty_" + i, cell, UIRender.GetStyle("main_friend_empty"));
                continue;
            }
            PlayerInfo player = cells[i].Value;
            Action<PlayerInfo> action = cells[i].Key == CellKind.OnlineFriend ? m_OnlineFriendSelected : cells[i].Key == CellKind.Friend ? m_FriendSelected : m_StrangerSelected;
            UIButton button = UIButton.Create(this, "cell_" + i, cell, string.Empty, action != null, UIRender.GetStyle("main_friend_cell"), () => action(player));
            UIPlayerAvatar.Create(button, "avatar", new Rect(4f, 4f, m_CellSize - 8f, m_CellSize - 8f), player, cells[i].Key != CellKind.Stranger);
        }
    }
}

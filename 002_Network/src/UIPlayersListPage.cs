using System.Collections;
using UnityEngine;

/// <summary>
/// A friends page: a list of players on the left, below a bar of the given height, and the profile
/// of the chosen player on the right.
/// </summary>
public abstract class UIPlayersListPage : UINode, UIObjectsList.ISelector
{
    private const float ROW_HEIGHT = 75f;

    protected UIPlayersList m_List;
    protected PlayerInfo m_Selected;
    private UINode m_ProfileNode;
    private PlayerInfo.PropertyFlag m_Properties;

    /// <summary>
    /// _Player is the one to show; the rows show the players' _Properties.
    /// </summary>
    protected void Create(Rect _Rect, PlayerInfo _Player, float _BarHeight, UIPlayersList.FindMethod _Find, string _EmptyText, PlayerInfo.PropertyFlag _Properties)
    {
        base.Create(_Rect);
        m_Selected = _Player;
        m_Properties = _Properties;

        float listWidth = Mathf.Round(RectInLCS.width * 0.4f);
        m_List = UIPlayersList.Create(this, "list", new Rect(0f, _BarHeight, listWidth, RectInLCS.height - _BarHeight), _Find, CreateView, this, "table_cell_dark_lite", _EmptyText);
        m_ProfileNode = UINode.Create(this, "profile", new Rect(listWidth, 0f, RectInLCS.width - listWidth, RectInLCS.height), false);
    }

    private UIObjectsListItem CreateView(UINode _Group, string _ObjectStyle, object _Item, int _Index)
    {
        return UIPlayersListItem.Create(_Group, "player", new Rect(0f, 0f, _Group.RectInLCS.width, ROW_HEIGHT), (PlayerInfo)_Item, _ObjectStyle, m_Properties);
    }

    public void SelectItem(UIObjectsListItem _View, object _Item)
    {
        ShowProfile(_Item as PlayerInfo);
    }

    public void DisplayView(UIObjectsListItem _View, object _Item)
    {
    }

    public abstract void UpdateItems(ArrayList _Items, bool _Reset);

    protected void ShowProfile(PlayerInfo _Player)
    {
        m_ProfileNode.RemoveAllNodes();
        if (_Player != null)
            UIPlayerProfileCompact.Create(m_ProfileNode, "profile", new Rect(0f, 0f, m_ProfileNode.RectInLCS.width, m_ProfileNode.RectInLCS.height), _Player);
    }
}

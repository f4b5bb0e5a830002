using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The sibling games: one button per game with its icon and title; a tap opens the game (or its
/// store page when it is not installed).
/// </summary>
public class UIMoreGames : UINode
{
    private const float ROW_HEIGHT = 110f;

    public static UIMoreGames Create(UINode _Group, string _ID, Rect _Rect, List<GameInfo> _Games)
    {
        UIMoreGames view = UITools.CreateObject<UIMoreGames>(_Group, _ID);
        view.Create(_Rect, _Games);
        return view;
    }

    public void Create(Rect _Rect, List<GameInfo> _Games)
    {
        base.Create(_Rect);
        Rect area = new Rect(0f, 0f, _Rect.width, _Rect.height);
        UILinkedList rows = (UILinkedList)UIDraggable.CreateVerticalList(this, "games", area, "rows").Movable;
        foreach (GameInfo game in _Games)
        {
            GameInfo shown = game;
            UIButton button = UIButton.Create(rows, "game_" + shown.Name, new Rect(0f, 0f, area.width, ROW_HEIGHT), shown.Title, UIRender.GetStyle("more_games_button"),
                () => ExternalApp.Open(shown.ID));
            UIWebImage.Create(button, "icon", new Rect(5f, 5f, ROW_HEIGHT - 10f, ROW_HEIGHT - 10f), AtlasManager.instance.PrefetchGameIcon(shown.IconID));
        }
        rows.CommitChanges();
    }
}

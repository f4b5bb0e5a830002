using Network.Packets;
using UnityEngine;

/// <summary>
/// The achievements section of a profile: the icons of the player's achievements in rows of
/// _CellSize cells, asked from the server (GetAchievements) unless the player's info already
/// holds them. Achievements not yet reached are dimmed.
/// </summary>
public class UIPlayerAchievement : UINode
{
    private PlayerInfo m_Player;
    private float m_CellSize;

    public static UIPlayerAchievement Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, float _CellSize)
    {
        UIPlayerAchievement section = UITools.CreateObject<UIPlayerAchievement>(_Group, _ID);
        section.Create(_Rect, _Player, _CellSize);
        return section;
    }

    public void Create(Rect _Rect, PlayerInfo _Player, float _CellSize)
    {
        base.Create(new Rect(_Rect.x, _Rect.y, _Rect.width, 0f));
        m_Player = _Player;
        m_CellSize = _CellSize;
        if (_Player.Achievements != null)
        {
            Show(_Player.Achievements.ToArray());
            return;
        }
        GameClient.instance.Send(new GetAchievements(_Player.ID, (Achievement[] _Achievements) =>
        {
            m_Player.Achievements = new System.Collections.Generic.List<Achievement>(_Achievements ?? new Achievement[0]);
            if (this.IsNotNULL())
                Show(_Achievements);
        }, (string _Error) => Print.LogError("UIPlayerAchievement: " + _Error)));
    }

    /// <summary>
    /// Lays the icons out row by row and fits the section's height to the rows.
    /// </summary>
    public void Show(Achievement[] _Achievements)
    {
        RemoveAllNodes();
        int columns = Mathf.Max(1, Mathf.FloorToInt(RectInLCS.width / m_CellSize));
        int count = _Achievements == null ? 0 : _Achievements.Length;
        for (int i = 0; i < count; ++i)
        {
            Achievement achievement = _Achievements[i];
            UIWebImage icon = UIWebImage.Create(this, "achievement_" + achievement.ID, new Rect((i % columns) * m_CellSize, (i / columns) * m_CellSize, m_CellSize, m_CellSize),
                AtlasManager.instance.PrefetchAchievementIcon(achievement.Icon));
            if (!achievement.Achieved)
                icon.SetAlpha(0.3f);
        }
        int rows = (count + columns - 1) / columns;
        Rect = new Rect(Rect.x, Rect.y, Rect.width, rows * m_CellSize);
    }
}

using System;
using UnityEngine;

/// <summary>
/// The choice of default avatars: a grid of the pictures the resource host offers. Choosing one
/// makes it the player's avatar (uploaded by its address, then SaveAvatar) and closes.
/// </summary>
public class UIDefaultAvatar : UINode
{
    /// <summary>
    /// How many default avatars the host offers, numbered from 1.
    /// </summary>
    public const int COUNT = 12;

    private const float CELL_SIZE = 130f;

    private static string SOURCE = "http://resource.{0}/poker/data/avatars/default/{1}.png";

    public static string ID
    {
        get { return "UIDefaultAvatar"; }
    }

    /// <summary>
    /// The address of default avatar _Number.
    /// </summary>
    public static string AvatarUrl(int _Number)
    {
        return string.Format(SOURCE, AppConfig.AUTOMATION_DOMAIN_NAME, _Number);
    }

    public static UIDefaultAvatar Create(UINode _Group, string _ID, Rect _Rect, Action _Close)
    {
        UIDefaultAvatar avatars = UITools.CreateObject<UIDefaultAvatar>(_Group, _ID);
        avatars.Create(_Rect, _Close);
        return avatars;
    }

    public void Create(Rect _Rect, Action _Close)
    {
        base.Create(_Rect);
        int columns = Mathf.Max(1, Mathf.FloorToInt(_Rect.width / CELL_SIZE));
        for (int i = 0; i < COUNT; ++i)
        {
            int number = i + 1;
            UIButton button = UIButton.Create(this, "avatar_" + number, new Rect((i % columns) * CELL_SIZE, (i / columns) * CELL_SIZE, CELL_SIZE, CELL_SIZE), string.Empty,
                UIRender.GetStyle("default_avatar_cell"), () =>
                {
                    GameManager.instance.UpdateAvatar(AvatarUrl(number));
                    if (_Close != null)
                        _Close();
                });
            UIWebImage.Create(button, "image", new Rect(5f, 5f, CELL_SIZE - 10f, CELL_SIZE - 10f), AtlasManager.instance.PrefetchGenericImage(AvatarUrl(number)));
        }
    }
}

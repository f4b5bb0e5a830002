using UnityEngine;

/// <summary>
/// An image of a whole texture that is not in an atlas (a downloaded picture in an HTML page,
/// a debug box). The texture stands in for the atlas of a sprite covering all of it, so the
/// image is meshed like any other UIImage.
/// </summary>
public class UITextureImage : UIImage
{
    private Texture2D m_Texture = null;

    public static UITextureImage Create(UINode _Parent, string _ID, Rect _Rect, Texture2D _Texture, UIScaleMode _ScaleMode)
    {
        UITextureImage image = UITools.CreateObject<UITextureImage>(_Parent, _ID);
        image.Create(_Rect, _Texture, _ScaleMode);
        return image;
    }

    private void Create(Rect _Rect, Texture2D _Texture, UIScaleMode _ScaleMode)
    {
        m_Texture = _Texture;
        UIStyle style = new UIStyle(UIStyle.none);
        style.StateNormal.ScaleMode = _ScaleMode;
        base.Create(_Rect, UIStyleStateType.Normal, false, style);

        UIAtlasRect sprite = new UIAtlasRect(_ScaleMode);
        sprite.Atlas = new UIAtlas();
        sprite.Atlas.Texture = _Texture;
        sprite.UVs = new Rect(0f, 0f, 1f, 1f);
        sprite.PixelSize = new UISize(_Texture.width, _Texture.height);
        sprite.Format = _Texture.format;
        sprite.Loaded = true;
        sprite.Valid = true;
        OnSpriteUpdate(sprite);
    }

    /// <summary>
    /// The texture's own size, since no style names the picture.
    /// </summary>
    protected override UISize GetSpriteSize(UIStyle _Style, UIStyleStateType _State)
    {
        return new UISize(m_Texture.width, m_Texture.height);
    }
}

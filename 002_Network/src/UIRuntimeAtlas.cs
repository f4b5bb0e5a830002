using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Packs loose textures into atlas textures at run time. Each sprite (UIAtlasRect) gets the atlas,
/// its UV rect and the packer rectangle id when its texture is packed, and turns valid.
/// Pixels are written right away; the atlas textures upload once per frame in UpdateQueue.
/// When nothing has room, a repackaging atlas grows its last texture (keeping every rectangle in
/// place), a NewAtlasBehaviour atlas opens another texture, and finally FreeableSprites are
/// purged one by one until the texture fits. Defragmentation drops every atlas and lets the
/// subclass pack the sprites still in use again, closing the holes.
/// </summary>
public abstract class UIRuntimeAtlas : MonoBehaviour
{
    /// <summary>
    /// One texture waiting to be packed into the sprite Img under Key. MaxWidth limits the packed
    /// width (the height follows the aspect); Clean disposes of the source texture afterwards.
    /// </summary>
    public class TexturePackOrder
    {
        public TexturePackOrder(string _Key, Texture2D _Texture, UIAtlasRect _Img, int _MaxWidth, Action<Texture2D> _Clean)
        {
            Key = _Key;
            Texture = _Texture;
            Img = _Img;
            MaxWidth = _MaxWidth;
            Clean = _Clean;
        }

        public string Key { get; private set; }
        public Texture2D Texture { get; private set; }
        public UIAtlasRect Img { get; private set; }
        public int MaxWidth { get; private set; }
        public Action<Texture2D> Clean { get; private set; }

        /// <summary>
        /// For textures made by the atlas owner (decoded bytes, downloads).
        /// </summary>
        public static void Destroy(Texture2D _Texture)
        {
            if (_Texture != null)
                UnityEngine.Object.Destroy(_Texture);
        }

        /// <summary>
        /// For textures owned by Resources.
        /// </summary>
        public static void Unload(Texture2D _Texture)
        {
            if (_Texture != null)
                Resources.UnloadAsset(_Texture);
        }
    }

    /// <summary>
    /// One atlas texture with the packer that manages its area.
    /// </summary>
    protected class AtlasPage
    {
        public UIAtlas Atlas = new UIAtlas();
        public RectanglePacker Packer;
        public Texture2D Texture;
        public bool Dirty;
    }

    /// <summary>
    /// Growing atlases start at this side and double.
    /// </summary>
    private const int MIN_ATLAS_SIZE = 256;

    /// <summary>
    /// Each packed image keeps a one-pixel frame of its own edge pixels, so filtering at the
    /// sprite border never picks up a neighbour.
    /// </summary>
    private const int PADDING = 1;

    protected Dictionary<string, UIAtlasRect> m_Sprites = new Dictionary<string, UIAtlasRect>();

    protected List<AtlasPage> m_AtlasList = new List<AtlasPage>();

    private bool m_Inited = false;

    /// <summary>
    /// Largest side of an atlas texture.
    /// </summary>
    protected abstract int AtlasSize { get; }

    /// <summary>
    /// Whether atlases start small and double when full (only when the atlas can carry its
    /// rectangles into a larger packer, see IUIRepackagingAtlas).
    /// </summary>
    protected abstract bool GrowUpBehaviour { get; }

    /// <summary>
    /// Whether another atlas texture is opened when every atlas is full.
    /// </summary>
    protected abstract bool NewAtlasBehaviour { get; }

    /// <summary>
    /// Bytes held by the atlas textures (4 per pixel).
    /// </summary>
    public int TotalAtlasSize
    {
        get
        {
            int size = 0;
            foreach (AtlasPage page in m_AtlasList)
            {
                size += page.Texture.width * page.Texture.height * 4;
            }
            return size;
        }
    }

    /// <summary>
    /// Defragments every runtime atlas in the scene.
    /// </summary>
    public static void DefragmentateAtlases(bool _Force)
    {
        foreach (UnityEngine.Object atlas in FindObjectsOfType(typeof(UIRuntimeAtlas)))
        {
            ((UIRuntimeAtlas)atlas).Defragmentation(_Force);
        }
    }

    /// <summary>
    /// Runs DoInit once.
    /// </summary>
    public void Init()
    {
        if (m_Inited)
            return;
        m_Inited = true;
        DoInit();
    }

    protected virtual void DoInit()
    {
    }

    protected virtual void LateUpdate()
    {
        Init();
        UpdateQueue();
    }

    /// <summary>
    /// Uploads the atlas textures changed since the last call.
    /// </summary>
    protected virtual void UpdateQueue()
    {
        ApplyDirtyPages();
    }

    private void ApplyDirtyPages()
    {
        foreach (AtlasPage page in m_AtlasList)
        {
            if (page.Dirty)
            {
                page.Texture.Apply();
                page.Dirty = false;
            }
        }
    }

    /// <summary>
    /// Drops every atlas and sprite placement, then lets the subclass pack again what it still
    /// needs (OnImageClear).
    /// </summary>
    protected virtual void Defragmentation(bool _Force = true)
    {
        ClearImagesFromMemory();
    }

    /// <summary>
    /// Called after each packing attempt; _Failed when the texture found no room.
    /// </summary>
    protected abstract void OnImageLoaded(TexturePackOrder _Item, bool _Failed);

    /// <summary>
    /// Called after all sprites were dropped from the atlases.
    /// </summary>
    protected abstract void OnImageClear();

    /// <summary>
    /// Sprites that may be purged to make room, most expendable first.
    /// </summary>
    protected abstract IEnumerable<UIAtlasRect> FreeableSprites();

    protected abstract RectanglePacker CrtRectanglePacker(int _Width, int _Height);

    /// <summary>
    /// Packs a batch, largest area first, which leaves fewer holes.
    /// </summary>
    protected void PackQueue(List<TexturePackOrder> _Queue)
    {
        List<TexturePackOrder> queue = new List<TexturePackOrder>(_Queue);
        queue.Sort((_A, _B) => (_B.Texture.width * _B.Texture.height).CompareTo(_A.Texture.width * _A.Texture.height));
        foreach (TexturePackOrder order in queue)
        {
            Pack(order);
        }
    }

    /// <summary>
    /// Packs one texture and uploads the atlas at once.
    /// </summary>
    protected void FlushImmidiate(TexturePackOrder _Order)
    {
        Pack(_Order);
        ApplyDirtyPages();
    }

    /// <summary>
    /// Destroys every atlas texture. Sprites keep their old placement until
    /// ClearImagesFromMemory resets them.
    /// </summary>
    protected void RemoveAllAtlases()
    {
        foreach (AtlasPage page in m_AtlasList)
        {
            UnityEngine.Object.Destroy(page.Texture);
        }
        m_AtlasList.Clear();
    }

    /// <summary>
    /// Drops the atlases and turns every sprite invalid (its users hide it), then calls
    /// OnImageClear.
    /// </summary>
    protected void ClearImagesFromMemory()
    {
        RemoveAllAtlases();
        foreach (UIAtlasRect sprite in new List<UIAtlasRect>(m_Sprites.Values))
        {
            if (sprite == null)
                continue;
            sprite.Atlas = null;
            sprite.Packer = null;
            sprite.Valid = false;
        }
        OnImageClear();
    }

    private void Pack(TexturePackOrder _Order)
    {
        bool packed = false;
        if (_Order.Texture != null)
        {
            UIAtlasRect sprite = _Order.Img;
            // A sprite packed again gives back its old area first.
            if (sprite.Packer != null)
            {
                sprite.Packer.RemoveRect(sprite.AtlasRectId);
                sprite.Packer = null;
            }

            int width, height;
            GetPackedSize(_Order, out width, out height);
            packed = TryPlace(_Order, width, height);
            if (!packed)
                sprite.Valid = false;
        }

        if (_Order.Clean != null && _Order.Texture != null)
            _Order.Clean(_Order.Texture);
        OnImageLoaded(_Order, !packed);
    }

    /// <summary>
    /// The packed image size: at most MaxWidth wide and never larger than an atlas, keeping the
    /// aspect ratio.
    /// </summary>
    private void GetPackedSize(TexturePackOrder _Order, out int _Width, out int _Height)
    {
        float width = _Order.Texture.width;
        float height = _Order.Texture.height;
        float scale = 1f;
        if (_Order.MaxWidth < width)
            scale = _Order.MaxWidth / width;
        int limit = AtlasSize - 2 * PADDING;
        if (Mathf.Max(width, height) * scale > limit)
            scale = limit / Mathf.Max(width, height);
        _Width = Mathf.Max(1, Mathf.RoundToInt(width * scale));
        _Height = Mathf.Max(1, Mathf.RoundToInt(height * scale));
    }

    private bool TryPlace(TexturePackOrder _Order, int _Width, int _Height)
    {
        foreach (AtlasPage page in m_AtlasList)
        {
            if (TryPackInto(page, _Order, _Width, _Height))
                return true;
        }

        if (m_AtlasList.Count > 0)
        {
            AtlasPage last = m_AtlasList[m_AtlasList.Count - 1];
            while (Grow(last))
            {
                if (TryPackInto(last, _Order, _Width, _Height))
                    return true;
            }
        }

        if (NewAtlasBehaviour || m_AtlasList.Count == 0)
        {
            AtlasPage page = CreatePage(_Width + 2 * PADDING, _Height + 2 * PADDING);
            while (true)
            {
                if (TryPackInto(page, _Order, _Width, _Height))
                    return true;
                if (!Grow(page))
                    break;
            }
        }

        // The list is taken first: purging fires sprite callbacks that may register sprites.
        foreach (UIAtlasRect sprite in new List<UIAtlasRect>(FreeableSprites()))
        {
            if (sprite == null || sprite == _Order.Img || sprite.Packer == null)
                continue;
            AtlasPage page = m_AtlasList.Find(_Page => _Page.Packer == sprite.Packer);
            if (page == null)
                continue;
            sprite.PurgeFromAtlas();
            sprite.Packer = null;
            sprite.Atlas = null;
            if (TryPackInto(page, _Order, _Width, _Height))
                return true;
        }
        return false;
    }

    private bool IsGrowable
    {
        get { return GrowUpBehaviour && this is IUIRepackagingAtlas; }
    }

    /// <summary>
    /// A growing atlas starts at the smallest power of two holding the first image (at least
    /// MIN_ATLAS_SIZE); any other starts at AtlasSize.
    /// </summary>
    private AtlasPage CreatePage(int _Width, int _Height)
    {
        int size = AtlasSize;
        if (IsGrowable)
        {
            size = MIN_ATLAS_SIZE;
            while (size < AtlasSize && (size < _Width || size < _Height))
                size *= 2;
        }

        AtlasPage page = new AtlasPage();
        page.Texture = CreateTexture(size);
        page.Atlas.Texture = page.Texture;
        page.Packer = CrtRectanglePacker(size, size);
        page.Dirty = true;
        m_AtlasList.Add(page);
        return page;
    }

    private Texture2D CreateTexture(int _Size)
    {
        Texture2D texture = new Texture2D(_Size, _Size, TextureFormat.ARGB32, false);
        texture.name = name + " atlas " + _Size;
        texture.wrapMode = TextureWrapMode.Clamp;
        texture.SetPixels(new Color[_Size * _Size]);
        return texture;
    }

    /// <summary>
    /// Doubles a page in place: the packer is carried over, the pixels are copied to the same
    /// place, and the UVs of its sprites are rescaled to the new size.
    /// </summary>
    private bool Grow(AtlasPage _Page)
    {
        int size = _Page.Texture.width;
        if (!IsGrowable || size >= AtlasSize)
            return false;

        int newSize = Mathf.Min(size * 2, AtlasSize);
        RectanglePacker packer = ((IUIRepackagingAtlas)this).CrtRectanglePacker(newSize, newSize, _Page.Packer);
        if (packer == null)
            return false;

        Texture2D texture = new Texture2D(newSize, newSize, TextureFormat.ARGB32, false);
        texture.name = _Page.Texture.name;
        texture.wrapMode = TextureWrapMode.Clamp;
        Color[] source = _Page.Texture.GetPixels();
        Color[] pixels = new Color[newSize * newSize];
        for (int y = 0; y < size; ++y)
        {
            System.Array.Copy(source, y * size, pixels, y * newSize, size);
        }
        texture.SetPixels(pixels);

        float ratio = (float)size / newSize;
        foreach (UIAtlasRect sprite in m_Sprites.Values)
        {
            if (sprite == null || sprite.Packer != _Page.Packer)
                continue;
            sprite.Packer = packer;
            sprite.UVs = new Rect(sprite.UVs.x * ratio, sprite.UVs.y * ratio, sprite.UVs.width * ratio, sprite.UVs.height * ratio);
        }

        UnityEngine.Object.Destroy(_Page.Texture);
        _Page.Texture = texture;
        _Page.Atlas.Texture = texture;
        _Page.Packer = packer;
        _Page.Dirty = true;
        return true;
    }

    private bool TryPackInto(AtlasPage _Page, TexturePackOrder _Order, int _Width, int _Height)
    {
        Point placement;
        if (!_Page.Packer.TryPack(_Width + 2 * PADDING, _Height + 2 * PADDING, out placement))
            return false;

        Blit(_Order.Texture, _Page.Texture, placement.X, placement.Y, _Width, _Height);
        _Page.Dirty = true;

        float size = _Page.Texture.width;
        UIAtlasRect sprite = _Order.Img;
        sprite.Atlas = _Page.Atlas;
        sprite.Packer = _Page.Packer;
        sprite.AtlasRectId = placement.RectId;
        sprite.UVs = new Rect((placement.X + PADDING) / size, (placement.Y + PADDING) / size, _Width / size, _Height / size);
        sprite.Valid = true;
        return true;
    }

    /// <summary>
    /// Writes the source, resampled bilinearly to _Width x _Height, into the block at (_X, _Y),
    /// with the padding frame repeating its edge pixels.
    /// </summary>
    private static void Blit(Texture2D _Source, Texture2D _Target, int _X, int _Y, int _Width, int _Height)
    {
        int sourceWidth = (int)_Source.width;
        int sourceHeight = (int)_Source.height;
        Color[] source = _Source.GetPixels();
        int blockWidth = _Width + 2 * PADDING;
        int blockHeight = _Height + 2 * PADDING;

        for (int y = 0; y < blockHeight; ++y)
        {
            int ty = Mathf.Clamp(y - PADDING, 0, _Height - 1);
            for (int x = 0; x < blockWidth; ++x)
            {
                int tx = Mathf.Clamp(x - PADDING, 0, _Width - 1);
                _Target.SetPixel(_X + x, _Y + y, Sample(source, sourceWidth, sourceHeight, tx, ty, _Width, _Height));
            }
        }
    }

    private static Color Sample(Color[] _Source, int _SourceWidth, int _SourceHeight, int _X, int _Y, int _Width, int _Height)
    {
        if (_Width == _SourceWidth && _Height == _SourceHeight)
            return _Source[_Y * _SourceWidth + _X];

        float u = Mathf.Clamp((_X + 0.5f) * _SourceWidth / _Width - 0.5f, 0f, _SourceWidth - 1);
        float v = Mathf.Clamp((_Y + 0.5f) * _SourceHeight / _Height - 0.5f, 0f, _SourceHeight - 1);
        int x0 = (int)u, y0 = (int)v;
        int x1 = Mathf.Min(x0 + 1, _SourceWidth - 1), y1 = Mathf.Min(y0 + 1, _SourceHeight - 1);
        float fu = u - x0, fv = v - y0;

        Color bottom = Color.Lerp(_Source[y0 * _SourceWidth + x0], _Source[y0 * _SourceWidth + x1], fu);
        Color top = Color.Lerp(_Source[y1 * _SourceWidth + x0], _Source[y1 * _SourceWidth + x1], fu);
        return Color.Lerp(bottom, top, fv);
    }
}

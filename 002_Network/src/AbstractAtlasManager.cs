/*
 * Keeps a runtime texture atlas of UI sprites and hands each sprite to the callbacks registered
 * for its key. The sprites come from bundled resources or from web images. Register creates a
 * placeholder UIAtlasRect for the key, then either delivers it at once or queues work for it.
 * UpdateQueue drains three queues in a fixed order: keys waiting to load, web image requests that
 * start LoadImage coroutines, and loaded textures that are handed to the base class's PackQueue.
 * The base class's OnImageLoaded and OnImageClear callbacks push results back to every
 * SpriteRequest of a key. Web images are read from a local file cache when an entry exists and are
 * downloaded over HTTP otherwise; the Prefetch methods wrap such requests in UIStyles.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Linq;
using UrlTools;
using UnityEngine;

public class AbstractAtlasManager : UIRuntimeAtlas, IUIRepackagingAtlas
{
    /// <summary>
    /// Wraps one update callback. It remembers the last sprite it delivered so repeats are dropped,
    /// and the last valid sprite so a fallback sprite cannot replace real content. NewBorn stays
    /// true until the first Fulfill.
    /// </summary>
    private class SpriteRequest
    {
        private Action<UIAtlasRect> m_Callback;
        private UIAtlasRect m_LastValidSprite;
        private UIAtlasRect m_PrevFullfiledSprite;

        public SpriteRequest(Action<UIAtlasRect> _Callback)
        {
            m_Callback = _Callback;
            NewBorn = true;
        }

        public bool NewBorn { get; private set; }

        /// <summary>
        /// Called through RegisterRequest.OnDefaultSpriteUpdate to deliver the fallback image.
        /// Example: the request already received valid sprite A and fallback D arrives, so D is
        /// skipped; if A has since become invalid, D is delivered.
        /// </summary>
        public void FullFillDefaultSprite(UIAtlasRect _Sprite)
        {
            // Если есть и не та и валидна - не обновляем
            if (m_LastValidSprite != null && m_LastValidSprite != _Sprite && m_LastValidSprite.Valid)
                return;
            Fulfill(_Sprite);
        }

        public void Fulfill(UIAtlasRect _Sprite)
        {
            // Delivering the same sprite twice in a row does not invoke the callback again.
            if (m_PrevFullfiledSprite == _Sprite)
                return;
            m_PrevFullfiledSprite = _Sprite;

            NewBorn = false;
            // An invalid sprite clears the remembered valid one, so a later fallback sprite gets
            // through again.
            if (!_Sprite.Valid)
                m_LastValidSprite = null;
            else
                m_LastValidSprite = _Sprite;

            if (m_Callback != null)
                m_Callback(_Sprite);
        }

        public bool CompareCallbacks(Action<UIAtlasRect> _Callback)
        {
            return _Callback == m_Callback;
        }
    }

    /// <summary>
    /// One entry of m_Registry per key. ImageRequest is null for bundled resource sprites and set
    /// for web images. SpriteRequestList holds every requester of that key.
    /// </summary>
    private class RegisterRequest
    {
        public ImageRequest ImageRequest { get; set; }

        public UIAtlasRect DefaultSprite;

        public List<SpriteRequest> SpriteRequestList = new List<SpriteRequest>();

        public void OnDefaultSpriteUpdate(UIAtlasRect _Sprite)
        {
            DefaultSprite = _Sprite;

            // Iterates over a snapshot because the callbacks may register or unregister, which
            // changes the live list.
            var copy = new List<SpriteRequest>(SpriteRequestList);

            foreach (var request in copy)
                request.FullFillDefaultSprite(_Sprite);
        }
    }

    /// <summary>
    /// A loaded texture that is waiting to be packed. Clean is the delegate that releases it, and
    /// Scale shrinks it when it is packed (1 keeps the native size).
    /// </summary>
    private class BakeTexture
    {
        public BakeTexture(Texture2D _Tex, Action<Texture2D> _Clean, float _Scale)
        {
            Tex = _Tex;
            Clean = _Clean;
            Scale = _Scale;
        }

        public Texture2D Tex { get; private set; }
        public Action<Texture2D> Clean { get; private set; }
        public float Scale { get; set; }
    }

    /// <summary>
    /// Seconds. A non-forced Defragmentation does nothing until this much real time has passed
    /// since the previous one.
    /// </summary>
    private const float FORCE_DEFRAGMENTATION_DELAY = 60f;

    /// <summary>
    /// Each template takes the domain from AppConfig as {0} and an id or name as {1}.
    /// </summary>
    private static string AVATAR_SOURCE = "http://resource.{0}/poker/data/avatars/{1}.png";
    private static string ACHIEVEMENT_SOURCE = "http://resource.{0}/poker/data/achievements/{1}.png";
    private static string STORE_GROUP_SOURCE = "http://resource.{0}/poker/data/gifts/{1}.png";
    private static string STORE_ITEM_SOURCE = "http://resource.{0}/poker/data/gifts/{1}.png";
    private static string DAILY_BONUS_SOURCE = "http://resource.{0}/poker/data/dailybonus/{1}.png";
    private static string QUESTS_SOURCE = "http://resource.{0}/poker/data/quests/{1}.png";
    private static string NOTIFICATION_SOURCE = "http://resource.{0}/poker/data/unity_remote_data/{1}.png";
    private static string GAME_ICONS_SOURCE = "http://resource.{0}/poker/data/gameicons/{1}.png";
    private static string GAME_BANNERS_SOURCE = "http://resource.{0}/poker/data/gamebanners/{1}.jpg";
    /// <summary>
    /// Inserted just before the file extension: _qd is used for WebImageScale.DOUBLE, _hd for
    /// NORMAL, and neither for HALF.
    /// </summary>
    private static string HD_SUFFIX = "_hd";
    private static string QD_SUFFIX = "_qd";

    private UIStyle m_DefaultAvatar;

    /// <summary>
    /// Key is the ImageRequest.ImageKey for web images and the sprite name for resource sprites
    /// (see MakeKey).
    /// </summary>
    private Dictionary<string, RegisterRequest> m_Registry = new Dictionary<string, RegisterRequest>();

    /// <summary>
    /// Maps each callback to the request list it was last added to, so Unregister can find it. If
    /// the same callback is registered under two keys, only the last list is remembered.
    /// </summary>
    private Dictionary<Action<UIAtlasRect>, List<SpriteRequest>> m_CallbacksMap = new Dictionary<Action<UIAtlasRect>, List<SpriteRequest>>();

    /// <summary>
    /// Web requests waiting for UpdateQueue to start their LoadImage coroutine.
    /// </summary>
    private Dictionary<string, ImageRequest> m_LoadImageQueue = new Dictionary<string, ImageRequest>();
    /// <summary>
    /// Keys whose texture still has to be loaded. BakeSprite enqueues a key only if it is not
    /// already queued.
    /// </summary>
    private Queue<string> m_StartLoadTextureQuque = new Queue<string>();
    /// <summary>
    /// Loaded textures waiting to be packed, keyed by sprite, so each key is packed at most once
    /// per pass.
    /// </summary>
    private Dictionary<string, BakeTexture> m_TryBakeQueue = new Dictionary<string, BakeTexture>();

    /// <summary>
    /// Keys whose LoadImage coroutine was started and has not yet finished successfully. While a
    /// key is here, KeyIsNOTInQueues blocks a second load of it.
    /// </summary>
    private HashSet<string> m_CoroutineSet = new HashSet<string>();
    /// <summary>
    /// Keys whose load failed. Defragmentation removes them from m_CoroutineSet so they can be
    /// requested again.
    /// </summary>
    private HashSet<string> m_FailedCoroutines = new HashSet<string>();

    public event Action OnPrepare
    {
        add { m_OnPrepare.Event += value; }
        remove { m_OnPrepare.Event -= value; }
    }
    /// <summary>
    /// Raised once per LateUpdate, before the base class update runs.
    /// </summary>
    private CustomEventList m_OnPrepare = new CustomEventList();

    /// <summary>
    /// Forces a Defragmentation and then drops every registration. m_CallbacksMap is left as it is.
    /// </summary>
    public void ClearRegistry()
    {
        Defragmentation();
        m_Registry.Clear();
    }

    /// <summary>
    /// Returns null for an empty key or a key with no atlas entry. It does not check Valid, so a
    /// placeholder that is not yet baked can be returned.
    /// </summary>
    public UIAtlasRect GetLoadedSprite(string _SpriteName, ImageRequest _Request)
    {
        string key = MakeKey(_SpriteName, _Request);
        if (string.IsNullOrEmpty(key))
            return null;

        if (!SpriteIsLoaded(key))
            return null;

        return m_Sprites[key];
    }

    /// <summary>
    /// _SizeRequest makes the load happen inside this call (BakeSprite with the request) rather
    /// than later in UpdateQueue, so the callback receives a sprite whose PixelSize is already
    /// measured.
    /// </summary>
    public void Register(string _SpriteName,
                        UIScaleMode _ScaleMode,
                        ImageRequest _Request,
                        Action<UIAtlasRect> _UpdateCallback,
                        bool _SizeRequest = false)
    {
        string key = MakeKey(_SpriteName, _Request);
        if (string.IsNullOrEmpty(key))
            return;

        if (!m_Registry.ContainsKey(key))
            m_Registry.Add(key, new RegisterRequest { ImageRequest = _Request });

        SpriteRequest request = new SpriteRequest(_UpdateCallback);
        m_Registry[key].SpriteRequestList.Add(request);

        // Stores the whole list, not the single request, so Unregister can remove every entry that
        // uses this callback.
        m_CallbacksMap[_UpdateCallback] = m_Registry[key].SpriteRequestList;

        InitSprite(key, _ScaleMode);

        UIAtlasRect sprite = GetSprite(key);
        // An invalid sprite is loaded now only if it is on screen or sizes were asked for.
        // Otherwise the current sprite, possibly an invalid placeholder, is delivered at once, and
        // the priority handler added in InitSprite bakes it once it becomes OnScreen.
        if (!sprite.Valid && (_SizeRequest || sprite.GetPriority() == UIAtlasRect.Priority.OnScreen))
        {
            // A null request sends the key through m_StartLoadTextureQuque; with a request, the
            // load runs immediately.
            BakeSprite(sprite, _SizeRequest ? request : null);
        }
        else
        {
            request.Fulfill(sprite);
        }
    }

    /// <summary>
    /// Removes every SpriteRequest that holds this callback from the key's list, then forgets the
    /// mapping. Unknown callbacks are ignored.
    /// </summary>
    public void Unregister(Action<UIAtlasRect> _UpdateCallback)
    {
        if (m_CallbacksMap.ContainsKey(_UpdateCallback))
        {
            if (m_CallbacksMap[_UpdateCallback] != null)
                m_CallbacksMap[_UpdateCallback].RemoveAll(_SpriteRequest => _SpriteRequest.CompareCallbacks(_UpdateCallback));

            m_CallbacksMap.Remove(_UpdateCallback);
        }
    }

    public UISuffixSet GetCurrentSuffixes()
    {
        UISuffix suffix = UISuffix.None;
        if (AppConfig.IS_HD)
            suffix |= UISuffix.Retina;
        // The HD suffix is always set. Retina follows the HD setting and VIP follows the
        // account.
        suffix |= UISuffix.HD;
        // VIP is added only while an Account instance exists with the VIP skin enabled.
        if (Account.instance != null && Account.instance.EnableVipSkin)
            suffix |= UISuffix.VIP;

        return new UISuffixSet(suffix);
    }

    /// <summary>
    /// Atlas pages are 2048 pixels; LoadSpriteTex also uses this value as the limit for a single
    /// texture.
    /// </summary>
    protected override sealed int AtlasSize { get { return 2048; } }
    protected override sealed bool GrowUpBehaviour { get { return true; } }
    protected override bool NewAtlasBehaviour { get { return true; } }

    /// <summary>
    /// Steps in order and repeats until all three queues stay empty in the same pass. Loading a key
    /// can fill m_LoadImageQueue (web images) or m_TryBakeQueue (resources), and Register calls
    /// made during loading can add new keys, so a single pass may not settle everything.
    /// </summary>
    protected override sealed void UpdateQueue()
    {
        // bake & load queue has to be runned in the particular order
        while (m_TryBakeQueue.Count > 0 || m_StartLoadTextureQuque.Count > 0 || m_LoadImageQueue.Count > 0)
        {
            // Sprites
            while (m_StartLoadTextureQuque.Count > 0)
            {
                string sprite = m_StartLoadTextureQuque.Dequeue();
                // Keys that no longer have any requester (all unregistered) are dropped without
                // loading.
                if (m_Registry.ContainsKey(sprite) && m_Registry[sprite].SpriteRequestList.Count > 0)
                    StartLoadTextureAndBake(sprite, null);

            }
            // LoadSprites
            while (m_LoadImageQueue.Count > 0)
            {
                // Reads the first value and key of the same unmodified dictionary; both
                // enumerations follow the same order, so they belong to one entry.
                var request = m_LoadImageQueue.Values.FirstOrDefault();
                var key = m_LoadImageQueue.Keys.FirstOrDefault();
                m_LoadImageQueue.Remove(key);
                BeginImageRequestRoutine(request);
            }
            // Pack
            while (m_TryBakeQueue.Count > 0)
            {
                // The fourth argument is the width to pack at: the texture width times Scale,
                // rounded, or int.MaxValue when Scale is about 1. Example: Scale 0.5 and a 300 px
                // wide texture give 150.
                List<TexturePackOrder> bakeQueue = m_TryBakeQueue.Select(p => new TexturePackOrder(p.Key, p.Value.Tex, GetSprite(p.Key),
                                                                                                   !Mathf.Approximately(p.Value.Scale, 1f) ? Mathf.RoundToInt(p.Value.Scale * p.Value.Tex.width) : int.MaxValue,
                                                                                                   p.Value.Clean)).ToList();
                // Cleared before PackQueue so that textures added while packing are handled by the
                // next loop iteration instead of being lost.
                m_TryBakeQueue.Clear();
                PackQueue(bakeQueue);
            }
        }

        // Runs after packing, so cache writes queued by LoadImage during this frame are processed
        // here.
        CacheManager.UpdateCacheQueue();

        base.UpdateQueue();
    }

    /// <summary>
    /// Both pausing and resuming force a defragmentation, since _Force defaults to true.
    /// </summary>
    void OnApplicationPause(bool _Pause)
    {
        Defragmentation();
    }

    protected override void LateUpdate()
    {
        m_OnPrepare.InvokeEvent();
        base.LateUpdate();
    }

    /// <summary>
    /// Starts a coroutine only if the key is not queued, waiting to be packed or already loading.
    /// Adding the key to m_CoroutineSet first keeps a second call from starting a duplicate
    /// download.
    /// </summary>
    private void BeginImageRequestRoutine(ImageRequest _ImageRequest)
    {
        if (KeyIsNOTInQueues(_ImageRequest.ImageKey))
        {
            m_CoroutineSet.Add(_ImageRequest.ImageKey);

            StartCoroutine(LoadImage(_ImageRequest.ImageKey, new Image(_ImageRequest.Style), _ImageRequest.Url, _ImageRequest.WebImageScale,
                                     _ImageRequest.AsReadable, _ImageRequest.DataHash, _ImageRequest.RemoteHashRequered, int.MaxValue,  _ImageRequest.ClearUrl, _IgnoreProxy: _ImageRequest.IgnoreProxy));
        }
    }

    private float m_LastDefragmentationTime = 0;

    /// <summary>
    /// Clears atlases and cached images. Forced calls always run; non-forced calls run only after
    /// FORCE_DEFRAGMENTATION_DELAY seconds. Keys of failed loads are released from m_CoroutineSet
    /// here, which makes them eligible for another download.
    /// </summary>
    protected override sealed void Defragmentation(bool _Force = true)
    {
        Print.LogWarning(name + " defragmentation");
        if (_Force || Time.realtimeSinceStartup - m_LastDefragmentationTime >= FORCE_DEFRAGMENTATION_DELAY)
        {
            m_LastDefragmentationTime = Time.realtimeSinceStartup;
            RemoveAllAtlases();
            foreach (var f in m_FailedCoroutines)
                if (m_CoroutineSet.Contains(f))
                    m_CoroutineSet.Remove(f);
            m_FailedCoroutines.Clear();
            ClearImagesFromMemory();
        }
    }

    /// <summary>
    /// Web images are keyed by their ImageKey, and resource sprites by name.
    /// </summary>
    private string MakeKey(string _SpriteName, ImageRequest _Request)
    {
        return _Request == null ? _SpriteName : _Request.ImageKey;
    }

    /// <summary>
    /// Finds the key by a reverse lookup on the sprite instance, and returns quietly if the sprite
    /// is not in the atlas map. Without a request the key is queued for UpdateQueue. With a
    /// request, a texture already waiting to be packed fulfills it at once; otherwise the load
    /// starts immediately.
    /// </summary>
    private void BakeSprite(UIAtlasRect _Sprite, SpriteRequest _SpriteRequest)
    {
        string key = GetSpriteKey(_Sprite);
        if (string.IsNullOrEmpty(key))
            return;

        if (_SpriteRequest == null)
        {
            if (!m_StartLoadTextureQuque.Contains(key))
                m_StartLoadTextureQuque.Enqueue(key);
        }
        else
        {
            Texture2D tex = TexFromQueue(key);
            if (tex == null)
            {
                StartLoadTextureAndBake(key, _SpriteRequest);
            }
            else
            {
                _SpriteRequest.Fulfill(_Sprite);
            }
        }
    }

    private Texture2D TexFromQueue(string _Key)
    {
        if (m_TryBakeQueue.ContainsKey(_Key))
            return m_TryBakeQueue[_Key].Tex;
        return null;
    }

    /// <summary>
    /// Linear scan over all sprites that compares by instance; returns null if the sprite is not in
    /// the map.
    /// </summary>
    private string GetSpriteKey(UIAtlasRect _Sprite)
    {
        return m_Sprites.Where(entry => entry.Value == _Sprite).Select(entry => entry.Key).FirstOrDefault();
    }

    private void LogAtlasError(string _Str)
    {
        Print.LogError(string.Format("[AtlasManager] {0}", _Str));
    }

    protected override sealed void DoInit()
    {
        m_DefaultAvatar = UIRender.GetStyle("default_avatar");
    }

    /// <summary>
    /// True only if the key is in none of the four queues or sets, so each key has at most one load
    /// in flight.
    /// </summary>
    private bool KeyIsNOTInQueues(string _Key)
    {
        return !m_StartLoadTextureQuque.Contains(_Key) && !m_TryBakeQueue.ContainsKey(_Key) && !m_CoroutineSet.Contains(_Key) && !m_LoadImageQueue.ContainsKey(_Key);
    }

    /// <summary>
    /// Handles both kinds of key. For a resource sprite (no ImageRequest) it loads the texture, or
    /// reuses the one already waiting to be packed. For a web image it registers the style's normal
    /// image as a separate resource sprite that serves as the fallback, then queues the web
    /// download. async means a caller is waiting on _SpriteRequest.
    /// </summary>
    private void StartLoadTextureAndBake(string _SpriteName, SpriteRequest _SpriteRequest)
    {
        bool async = _SpriteRequest != null;
        var imageRequest = m_Registry.ContainsKey(_SpriteName) ? m_Registry[_SpriteName].ImageRequest : null;

        BakeTexture result = null;
        if (imageRequest == null)
            result = !m_TryBakeQueue.ContainsKey(_SpriteName) ? LoadSpriteTex(_SpriteName) : m_TryBakeQueue[_SpriteName];

        if (imageRequest != null && imageRequest.Style != null && !string.IsNullOrEmpty(imageRequest.Style.StateNormal.ImageName))
        {
            // Queued path: fallback updates go to OnDefaultSpriteUpdate, which passes them to
            // every requester of the web key. Waiting path: the fallback goes straight to the
            // waiting request, with a size request so it is loaded now.
            if (!async)
                Register(imageRequest.Style.StateNormal.ImageName, GetSprite(_SpriteName).ScaleMode, null, m_Registry[_SpriteName].OnDefaultSpriteUpdate);
            else
                Register(imageRequest.Style.StateNormal.ImageName, GetSprite(_SpriteName).ScaleMode, null, _SpriteRequest.Fulfill, true);
        }

        if (imageRequest == null)
        {
            UIAtlasRect atlasRect = GetSprite(_SpriteName);
            if (atlasRect == null)
            {
                Print.LogError("sprite is null!");
                return;
            }

            if (result != null && result.Tex != null)
            {
                if (atlasRect != null)
                {
                    // Multiplies the existing scale set by LoadSpriteTex. PixelSize is the packed
                    // size: a 512x256 texture at Scale 0.5 gives 256x128.
                    atlasRect.Scale *= result.Scale;
                    atlasRect.PixelSize = new UISize(result.Scale * result.Tex.width, result.Scale * result.Tex.height);
                }

                // The queued path hands the texture over for packing. The waiting path only
                // reports the measured rect and does not queue the texture here.
                if (!async)
                    m_TryBakeQueue[_SpriteName] = result;
                else
                    _SpriteRequest.Fulfill(atlasRect);
            }
            else
            {
                // A resource that cannot be found leaves the sprite with zero size and marked
                // invalid.
                atlasRect.PixelSize = new UISize(0f, 0f);
                atlasRect.Valid = false;

                if (async)
                    _SpriteRequest.Fulfill(null);
            }
        }

        // Only the queued path starts a web download, and only if no load for that ImageKey is
        // already pending or running.
        if (imageRequest != null && _SpriteRequest == null && KeyIsNOTInQueues(imageRequest.ImageKey))
        {
            imageRequest.InvalidatedCache = true;
            m_LoadImageQueue.Add(imageRequest.ImageKey, imageRequest);
        }
    }

    /// <summary>
    /// Creates an empty entry with no ImageRequest if the key is unknown. Returns a copy, so
    /// callbacks run over the result may change the registry freely.
    /// </summary>
    private List<SpriteRequest> GetRequestsForSprite(string _SpriteKey)
    {
        if (!m_Registry.ContainsKey(_SpriteKey))
            m_Registry[_SpriteKey] = new RegisterRequest();
        return new List<SpriteRequest>(m_Registry[_SpriteKey].SpriteRequestList);
    }

    /// <summary>
    /// Names that contain the retina suffix, in its "@" form, are treated as 2x images; all others
    /// as 1x.
    /// </summary>
    private float GetScaleByName(string _Name)
    {
        if (string.IsNullOrEmpty(_Name))
            return 1f;

        if (_Name.Contains(UISuffix.Retina.ToFilenameSuffix("@")))
            return 2f;

        return 1f;
    }

    /// <summary>
    /// Creates the placeholder only once per name. Its priority handler bakes the sprite through
    /// the queue as soon as it becomes OnScreen while still invalid.
    /// </summary>
    private void InitSprite(string _Name, UIScaleMode _ScaleMode)
    {
        if (string.IsNullOrEmpty(_Name))
            return;

        if (!SpriteIsLoaded(_Name))
        {
            UIAtlasRect atlasRect = new UIAtlasRect(_ScaleMode);
            atlasRect.OnPriorityChanged += (_Sprite) =>
            {
                if (_Sprite.GetPriority() == UIAtlasRect.Priority.OnScreen && !_Sprite.Valid)
                    BakeSprite(_Sprite, null);
            };
            m_Sprites[_Name] = atlasRect;
        }
    }

    /// <summary>
    /// Logs an error and creates a ScaleToFit placeholder rather than failing when the sprite was
    /// never initialised.
    /// </summary>
    private UIAtlasRect GetSprite(string _Name)
    {
        if (string.IsNullOrEmpty(_Name))
            return null;

        if (!SpriteIsLoaded(_Name))
        {
            Print.LogError("Try to GetSprite before it was inited: " + _Name);
            InitSprite(_Name, UIScaleMode.ScaleToFit);
        }

        return m_Sprites[_Name];
    }

    private bool SpriteIsLoaded(string _Name)
    {
        return !string.IsNullOrEmpty(_Name) && m_Sprites.ContainsKey(_Name) && m_Sprites[_Name] != null;
    }

    private bool SpriteIsBaked(string _Name)
    {
        return SpriteIsLoaded(_Name) && GetSprite(_Name).Valid;
    }

    /// <summary>
    /// Tries the suffix variants from DowngradedVersionsForSprites in order and uses the first
    /// resource found. The pack scale is scaleFactor divided by 2 for retina files, capped at 1; a
    /// scale factor of 1 with a retina file gives 0.5. Returns null if no variant exists.
    /// </summary>
    private BakeTexture LoadSpriteTex(string _Name)
    {
        UISuffixSet suffixes = GetCurrentSuffixes();
        foreach (UISuffixSet suffix in suffixes.DowngradedVersionsForSprites())
        {
            string name = "Atlases/" + _Name + suffix.ToString();

            Texture2D tex;
            TextureFormat format;
            Action<Texture2D> clean;
            if (LoadTexture(name, out tex, out format, out clean))
            {
                UIAtlasRect rect = GetSprite(_Name);
                if (rect != null)
                {
                    rect.SuffixSet = suffixes;
                    rect.Scale = GetScaleByName(name);
                    rect.Format = format;
                    rect.Loaded = true;
                }

                BakeTexture result = new BakeTexture(tex, clean, Mathf.Min(UICamera.scaleFactor.ToValue() / (suffix.HasRetina ? 2f : 1f), 1f));
                // Oversized textures get their scale replaced. Example: Scale 1 and a 4096 px side
                // give 0.5 * 2048 / 4096 = 0.25, so the side becomes 1024.
                if (result.Scale * Mathf.Max(tex.width, tex.height) > AtlasSize)
                {
                    result.Scale = .5f * (AtlasSize / Mathf.Max(result.Scale * tex.width, result.Scale * tex.height));
                    Print.LogError("Achtung! Texture size is much more that max atlas size! " + _Name);
                }

                return result;
            }
        }
        Print.LogError("Couldn't find resource: " + _Name);
        return null;
    }

    /// <summary>
    /// Loads a resource path. Raw image bytes stored as a TextAsset are decoded into a new texture,
    /// which LoadImage resizes from its 2x2 start; such a texture is released with Destroy and the
    /// asset is unloaded. A Texture2D asset is used directly and released with Unload. Any other
    /// asset type, or bytes that fail to decode, return false.
    /// </summary>
    private bool LoadTexture(string _FileName, out Texture2D _Texture, out TextureFormat _Format, out Action<Texture2D> _Clean)
    {
        _Texture = null;
        _Clean = null;
        _Format = TextureFormat.ARGB32;
        UnityEngine.Object resource = Resources.Load(_FileName);
        if (resource == null)
            return false;

        if (resource is TextAsset)
        {
            _Texture = new Texture2D(2, 2, TextureFormat.RGB24, false);
            if (_Texture.LoadImage((resource as TextAsset).bytes))
            {
                _Format = (resource as TextAsset).bytes.GetImageFormat();
                _Clean = TexturePackOrder.Destroy;
                Resources.UnloadAsset(resource);
                return true;
            }
        }
        else if (resource is Texture2D)
        {
            _Texture = (resource as Texture2D);
            _Format = _Texture.format;
            _Clean = TexturePackOrder.Unload;
            return true;
        }

        return false;
    }
    /// <summary>
    /// A failed pack clears all images from memory. A successful one delivers the packed rect to
    /// every requester of the key.
    /// </summary>
    protected override sealed void OnImageLoaded(TexturePackOrder _Item, bool _Failed)
    {
        if (_Failed)
            ClearImagesFromMemory();
        else
            FulfillSprite(_Item.Key, _Item.Img);
    }

    private void FulfillSprite(string _Key, UIAtlasRect _Sprite)
    {
        foreach (SpriteRequest request in GetRequestsForSprite(_Key))
        {
            if (request != null) request.Fulfill(_Sprite);
        }
    }

    /// <summary>
    /// First hands every requester its current sprite, then drops all pending work and sends every
    /// sprite back through the queue. UpdateQueue later skips keys that no longer have any
    /// requester.
    /// </summary>
    protected override sealed void OnImageClear()
    {
        foreach (string key in m_Sprites.Keys)
        {
            if (SpriteIsLoaded(key))
            {
                foreach (SpriteRequest request in GetRequestsForSprite(key))
                {
                    if (request != null) request.Fulfill(GetSprite(key));
                }
            }
        }

        m_TryBakeQueue.Clear();
        m_StartLoadTextureQuque.Clear();
        m_LoadImageQueue.Clear();

        var sprites = new List<UIAtlasRect>(m_Sprites.Values);
        foreach (UIAtlasRect sprite in sprites)
        {
            BakeSprite(sprite, null);
        }
    }

    /// <summary>
    /// Yields sprites in the order they may be freed: Disabled first, then OnScreen, then Enabled.
    /// </summary>
    protected override sealed IEnumerable<UIAtlasRect> FreeableSprites()
    {
        UIAtlasRect.Priority[] highPriorities = new UIAtlasRect.Priority[] { UIAtlasRect.Priority.OnScreen,
                                                                                  UIAtlasRect.Priority.Enabled};

        // Disabled sprites are offered for freeing first. On-screen and enabled sprites follow
        // only if none of their requests is still waiting for its first sprite.
        foreach (var infoPair in m_Sprites.Where(s => s.Value.GetPriority() == UIAtlasRect.Priority.Disabled))
            yield return infoPair.Value;

        for (int priorityIndex = 0; priorityIndex < highPriorities.Length; ++priorityIndex)
        {
            var priority = highPriorities[priorityIndex];
            var highExpectedPriorityImages = m_Sprites.Where(s => s.Value.GetPriority() == priority);

            foreach (var infoPair in highExpectedPriorityImages)
            {
                var key = infoPair.Key;
                var requests = GetRequestsForSprite(key);

                // NewBorn requests have never received a sprite, so freeing that sprite now would
                // leave them with nothing.
                if (!requests.Exists(r => r.NewBorn))
                    yield return infoPair.Value;
            }
        }
    }

    protected override sealed RectanglePacker CrtRectanglePacker(int _Width, int _Height)
    {
        return new ArevaloRectanglePacker(_Width, _Height);
    }

    /// <summary>
    /// Builds a packer of the new size from an existing ArevaloRectanglePacker's state; any other
    /// packer type logs an error and returns null.
    /// </summary>
    public RectanglePacker CrtRectanglePacker(int _Width, int _Height, RectanglePacker _SourcePacker)
    {
        if (_SourcePacker is ArevaloRectanglePacker)
            return new ArevaloRectanglePacker(_Width, _Height, (ArevaloRectanglePacker)_SourcePacker);

        Print.LogError("Expected ArevaloRectanglePacker!");
        return null;
    }

    /// <summary>
    /// Plain HTTP fetch with no local cache and no atlas. A failure passes the error text, or an
    /// empty string, to _Fail.
    /// </summary>
    public void LoadTexture(string _Url, bool _Readable, Action<string> _Fail, Action<Texture2D> _Success)
    {
        HttpManager.GET("load texture from web",
                        _Url,
                        (response) =>
                        {
                            bool failed = IsFailed(response);

                            if (failed)
                            {
                                if (_Fail != null) { _Fail((!string.IsNullOrEmpty(response.error)) ? response.error: string.Empty); }
                            }
                            else
                            {
                                if (_Success != null) { _Success(_Readable ? response.texture : response.textureNonReadable); }
                            }
                        });
    }

    /// <summary>
    /// An empty URL calls back with null at once. Otherwise the texture goes to _Callback and is
    /// not packed into the atlas.
    /// </summary>
    public void LoadTextureOrGetFromCache(ImageRequest _Request, Action<Texture2D> _Callback)
    {
        if(string.IsNullOrEmpty(_Request.Url))
        {
            if (null != _Callback)
                _Callback(null);
        }
        else
        {
            StartCoroutine(LoadImage(_Request.ImageKey, new Image(_Request.Style), _Request.Url, _Request.WebImageScale,
                                 _Request.AsReadable, _Request.DataHash, _Request.RemoteHashRequered, int.MaxValue, _Request.ClearUrl, _Callback, _Request.IgnoreProxy));
        }               
    }

    /// <summary>
    /// Example: a path whose hash code is 12345 with data hash "abc" gives "12345abc"; with no data
    /// hash the key is just "12345".
    /// </summary>
    private string CacheKey(string _Path, string _DataHash)
    {
        // INFO: Managing local cache.
        // INFO: You must change the hash if you want to cache the same image with different hash

        return _Path.GetHashCode() + (string.IsNullOrEmpty(_DataHash) ? string.Empty : _DataHash);
    }

    /// <summary>
    /// Adjusts the path for the requested scale, reads from the local cache if there is an entry
    /// for the path and data hash, and downloads otherwise. On success the texture either goes to
    /// _OnSuccess or is queued for packing under _Key. A cache read that fails deletes the entry
    /// and retries, and a failed download records the key as failed.
    /// </summary>
    private IEnumerator LoadImage(string _Key, Image _Image, string _Path, WebImageScale _WebImageScale, bool _AsReadable, string _DataHash, bool _RemoteHashRequired, int _MaxWidth, bool _ClearUrl, Action<Texture2D> _OnSuccess = null, bool _IgnoreProxy = false)
    {
        // A request that requires a remote hash but has none is marked failed without any
        // download.
        if (string.IsNullOrEmpty(_DataHash) && _RemoteHashRequired)
        {
            if (!m_FailedCoroutines.Contains(_Key))
                m_FailedCoroutines.Add(_Key);
            yield break;
        }

        string originPath = _Path;
        // Example for "a_hd.png": DOUBLE removes _hd and adds _qd, giving "a_qd.png"; NORMAL adds
        // _hd only if it is missing; HALF strips both suffixes, giving "a.png".
        switch (_WebImageScale)
        {
            case WebImageScale.DOUBLE: RemoveSuffix(ref _Path, HD_SUFFIX);
                AddSuffix(ref _Path, QD_SUFFIX);
                break;
            case WebImageScale.NORMAL: RemoveSuffix(ref _Path, QD_SUFFIX);
                AddSuffix(ref _Path, HD_SUFFIX);
                break;
            case WebImageScale.HALF: RemoveSuffix(ref _Path, QD_SUFFIX);
                RemoveSuffix(ref _Path, HD_SUFFIX);
                break;
            case WebImageScale.NONE: break;
        }

        string cacheKey = CacheKey(_Path, _DataHash);
        string cacheUrl = CacheManager.GetCachedFileUrl(cacheKey);
        // Unless _ClearUrl is set, the remote URL gets a random "hash" query parameter.
        string remoteUrl = _ClearUrl ? _Path : _Path.AddParam("hash", Utility.RandomHash());

        bool loadDataFromTheFSCache = !string.IsNullOrEmpty(cacheUrl);

        if(loadDataFromTheFSCache)
            _Path = cacheUrl;

        string finalUrl = cacheUrl ?? remoteUrl;

        bool failed = false;
        byte[] imageBytes = null;
        HttpManager.Request asset = null;
        if (loadDataFromTheFSCache) 
        {
            CacheManager.LoadFileRequest request = new CacheManager.LoadFileRequest(finalUrl);
            CacheManager.LoadCachedImageData(request);

            // Polls once per frame until the cache read completes.
            while (!request.Ready)
                yield return new WaitForEndOfFrame();

            imageBytes = request.Data;
            failed = !request.Result;
        } 
        else 
        {
            yield return HttpManager.GETCoroutine("load texture from web",
                                                    finalUrl,
                                                    (response) => { asset = response; },
                                                     _IgnoreProxy);
            failed = IsFailed(asset);
        }
        
        bool texLoadedSuccesfully = false;
        if(!failed)
        {
            Texture2D texture = null;
            TextureFormat targetFormat = TextureFormat.ARGB32;
            if (loadDataFromTheFSCache) 
            {
                texture = new Texture2D(64, 64, TextureFormat.ARGB32, false);
                
                texture.LoadImage(imageBytes);
                targetFormat = imageBytes.GetImageFormat();
            } 
            else 
            {
                texture = asset.textureNonReadable;
                targetFormat = asset.bytes.GetImageFormat();
            }
            texture.mipMapBias = 0f;
    
            if(texture != null)
            {
                // Only images that came from the network are pushed to the cache;
                // CacheManager.UpdateCacheQueue in UpdateQueue handles the push later.
                if (!loadDataFromTheFSCache) 
                    CacheManager.PushCacheInQueue(cacheKey, asset.bytes, _DataHash);

                if (Print.Enabled)
                    Print.Log(string.Format("Image loaded from: {0}, DataHash: {1}, cacheUrl: {2}, _RemoteHashRequired: {3}", finalUrl, _DataHash, cacheUrl, _RemoteHashRequired));

                // The callback path leaves the atlas, the sprite and m_CoroutineSet untouched.
                if (_OnSuccess != null)
                {
                    _OnSuccess(texture);
                    texLoadedSuccesfully = true;
                }
                else
                {
                    var sprite = GetSprite(_Key);
                    if (sprite != null)
                    {
                        sprite.PixelSize = new UISize(texture.width, texture.height);
                        sprite.Format = targetFormat;
                        sprite.Loaded = true;
                    }

                    texture.wrapMode = TextureWrapMode.Clamp;


                    // The sprite's scale comes from the web scale (HALF 0.5, DOUBLE 2), so the
                    // texture itself is queued at pack scale 1.
                    if (sprite != null)
                        sprite.Scale = WebScaleToUIScale(_WebImageScale);

                    texLoadedSuccesfully = true;
                    // Frees the key for later loads; an error is logged if the key was not marked
                    // as running.
                    if (!m_CoroutineSet.Remove(_Key))
                        Print.LogError("AtlasManager coroutine set has not key in set: " + _Key);
                    m_TryBakeQueue[_Key] = new BakeTexture(texture, TexturePackOrder.Destroy, 1f);
                }

            }
        }

        // A failed cache read removes the entry and reloads from originPath, so the second attempt
        // goes to the network.
        if(!texLoadedSuccesfully && loadDataFromTheFSCache)
        {
            CacheManager.RemoveFromLocalCache(cacheKey);
            StartCoroutine(LoadImage(_Key, _Image, originPath, _WebImageScale, _AsReadable, _DataHash, _RemoteHashRequired, _MaxWidth, _ClearUrl, _OnSuccess, _IgnoreProxy));
        }
        else if(!texLoadedSuccesfully)
        {
            // A failed download keeps the key in m_CoroutineSet, so it is not requested again
            // until Defragmentation releases it.
            if (!m_FailedCoroutines.Contains(_Key))
                m_FailedCoroutines.Add(_Key);
            else 
                Print.LogError("AtlasManager m_FailedCoroutines already contain key: " + _Key);
        }
    }

    /// <summary>
    /// A response fails on an error message, a missing texture, or Unity's default placeholder
    /// image.
    /// </summary>
    private bool IsFailed(HttpManager.Request _asset)
    {
        if (!string.IsNullOrEmpty(_asset.error)) return true;

        if (_asset.texture == null) return true;

        return _asset.texture.IsDefaultUnityImage();
    }

    /// <summary>
    /// Inserts the suffix before the first occurrence of the extension, and only when that
    /// occurrence is past position 0. Example: "a.png" with "_hd" becomes "a_hd.png"; "a_hd.png" is
    /// left unchanged.
    /// </summary>
    private void AddSuffix(ref string _Path, string _Suffix)
    {
        string extention = GetExtension(_Path);
        bool hasSuffix = _Path.IndexOf(_Suffix + extention) > 0;
        if (hasSuffix)
            return;

        int index = _Path.IndexOf(extention);
        if (index > 0)
            _Path = _Path.Insert(index, _Suffix);
    }

    /// <summary>
    /// Removes the suffix only when it sits directly before the extension: "a_qd.png" with "_qd"
    /// becomes "a.png".
    /// </summary>
    private void RemoveSuffix(ref string _Path, string _Suffix)
    {
        string extention = GetExtension(_Path);
        int index = _Path.IndexOf(_Suffix + extention);
        if (index > 0)
            _Path = _Path.Remove(index, _Suffix.Length);
    }

    private float WebScaleToUIScale(WebImageScale _WebScale)
    {
        switch (_WebScale)
        {
            case WebImageScale.HALF: return 0.5f;
            case WebImageScale.DOUBLE: return 2.0f;
            default: return 1.0f;
        }
    }

    /// <summary>
    /// 2x screens ask for the _qd image, 1x for the _hd image, and every other factor for the plain
    /// file.
    /// </summary>
    private WebImageScale GetTargetWebImageScale()
    {
        switch (UICamera.scaleFactor)
        {
            case UIScaleFactor.is2X: return WebImageScale.DOUBLE;
            case UIScaleFactor.is1X: return WebImageScale.NORMAL;
            default: return WebImageScale.HALF;
        }
    }

    /// <summary>
    /// Wraps the request in a ScaleToFit style with a one-pixel border and centred alignment, so
    /// the UI can register it like any other sprite.
    /// </summary>
    private UIStyle Request2Style(ImageRequest _Request)
    {
        return new UIStyle(UIStyle.none)
            {
                StateNormal =
                {
                    SpriteRequest = _Request,
                    ScaleMode = UIScaleMode.ScaleToFit
                },
                Border = new RectOffset(1, 1, 1, 1),
                Alignment = TextAnchor.MiddleCenter
            };
    }

    /// <summary>
    /// Infers the scale from a suffix before the extension; with neither suffix the result is HALF.
    /// </summary>
    private WebImageScale GetWebScaleByUrl(string _Url, string _Extention)
    {
        int index = _Url.IndexOf(QD_SUFFIX + _Extention);
        if (index > 0)
            return WebImageScale.DOUBLE;

        index = _Url.IndexOf(HD_SUFFIX + _Extention);
        if (index > 0)
            return WebImageScale.NORMAL;

        return WebImageScale.HALF;
    }

    public UIStyle PrefetchAdBanner(string _Url)
    {
        return Request2Style(new ImageRequest(_Url, GetWebScaleByUrl(_Url, GetExtension(_Url)), null));
    }

    public UIStyle PrefetchAvatar(ulong _ID, string _DataHash)
    {
        // Passes the default avatar style and the data hash, with the remote hash flag set, so an
        // avatar without a data hash fails in LoadImage and its requesters keep the fallback.
        return Request2Style(new ImageRequest(string.Format(AVATAR_SOURCE, AppConfig.AUTOMATION_DOMAIN_NAME, _ID), GetTargetWebImageScale(), m_DefaultAvatar, false, _DataHash, true));
    }

    public UIStyle PrefetchGameIcon(ulong _ID)
    {
        return Request2Style(new ImageRequest(string.Format(GAME_ICONS_SOURCE, AppConfig.AUTOMATION_DOMAIN_NAME, _ID), GetTargetWebImageScale(), null));
    }

    public UIStyle PrefetchGameBanner(ulong _ID)
    {
        return Request2Style(new ImageRequest(string.Format(GAME_BANNERS_SOURCE, AppConfig.AUTOMATION_DOMAIN_NAME, _ID), GetTargetWebImageScale(), null));
    }

    public UIStyle PrefetchAchievementIcon(ulong _ID)
    {
        return PrefetchAchievementIcon(_ID.ToString());
    }

    public UIStyle PrefetchAchievementIcon(string _Name)
    {
        return Request2Style(new ImageRequest(string.Format(ACHIEVEMENT_SOURCE, AppConfig.AUTOMATION_DOMAIN_NAME, _Name), GetTargetWebImageScale(), null));
    }

    public UIStyle PrefetchGenericImage(string _Url, bool _HasScale, bool _AsReadable, int _MaxWidth = int.MaxValue, bool _ClearUrl = false, bool _IgnoreProxy = false)
    {
        return Request2Style(new ImageRequest(_Url, _HasScale ? GetWebScaleByUrl(_Url, GetExtension(_Url)) : WebImageScale.NONE, null, _AsReadable, null, false, _MaxWidth, _ClearUrl, _IgnoreProxy));
    }

    public UIStyle PrefetchGenericImage(string _Url, bool _HasScale = false, int _MaxWidth = int.MaxValue)
    {
        return PrefetchGenericImage(_Url, _HasScale, false, _MaxWidth, false);
    }
    
    public UIStyle PrefetchStoreGroupIcon(string _ID)
    {
        return Request2Style(new ImageRequest(string.Format(STORE_GROUP_SOURCE, AppConfig.AUTOMATION_DOMAIN_NAME, _ID), GetTargetWebImageScale(), null));
    }

    public UIStyle PrefetchStoreItemIcon(string _ID)
    {
        return Request2Style(new ImageRequest(string.Format(STORE_ITEM_SOURCE, AppConfig.AUTOMATION_DOMAIN_NAME, _ID), GetTargetWebImageScale(), null));
    }

    public UIStyle PrefetchDailyBonusIcon(string _ID)
    {
        return Request2Style(new ImageRequest(string.Format(DAILY_BONUS_SOURCE, AppConfig.AUTOMATION_DOMAIN_NAME, _ID), GetTargetWebImageScale(), null));
    }

    public UIStyle PrefetchQuestIcon(int _TypeId)
    {
        return Request2Style(new ImageRequest(string.Format(QUESTS_SOURCE, AppConfig.AUTOMATION_DOMAIN_NAME, _TypeId.ToString()), GetTargetWebImageScale(), null));
    }

    public UIStyle PrefetchNotificationIcon(string _Icon, bool _Small = false)
    {
        WebImageScale webImageScale = GetTargetWebImageScale();

        // Small icons use one size step below the screen's: DOUBLE becomes NORMAL, and everything
        // else becomes HALF.
        if (_Small)
        {
            switch (webImageScale)
            {
                case WebImageScale.DOUBLE:
                    webImageScale = WebImageScale.NORMAL;
                    break;
                case WebImageScale.NORMAL:
                    webImageScale = WebImageScale.HALF;
                    break;
                default:
                    webImageScale = WebImageScale.HALF;
                    break;
            }
        }

        return Request2Style(new ImageRequest(string.Format(NOTIFICATION_SOURCE, AppConfig.AUTOMATION_DOMAIN_NAME, _Icon), webImageScale, null));
    }

    /// <summary>
    /// Returns the extension of the URL's path, or ".png" when the path has none or the string is
    /// not a valid absolute URI.
    /// </summary>
    private string GetExtension(string _Url)
    {
        var result = "";
        try
        {
            Uri uri = new Uri(_Url);
            result = System.IO.Path.GetExtension(uri.AbsolutePath);
            if (string.IsNullOrEmpty(result))
                result = ".png";

            return result;
        }
        catch (Exception exc)
        {
            Print.LogError("Get extension exception: " + exc.Message + ", url: " + _Url);
            return ".png";
        }
    }
}

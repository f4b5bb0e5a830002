using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lobby banners: asks the automation host which banners fit the lobby's places, loads their
/// images and builds them into the places. A tapped banner opens its link.
/// </summary>
public class AdvertisingManager : MonoBehaviour
{
    public enum AdLocation
    {
        LOBBY
    }

    /// <summary>
    /// A place for a banner: its rect and its id.
    /// </summary>
    public class BannerMetrics
    {
        public BannerMetrics(Rect _Rect, string _PlaceID)
        {
            Rect = _Rect;
            PlaceID = _PlaceID;
        }

        public Rect Rect { get; private set; }
        public string PlaceID { get; private set; }
    }

    /// <summary>
    /// A loaded banner.
    /// </summary>
    private class Ad
    {
        public BannerMetrics Place;
        public Texture2D Image;
        public string Link;
    }

    /// <summary>
    /// The menu names each place's rect "&lt;place&gt;_rect" (e.g. lobby_center_rect); its banners and
    /// callbacks go by the place ("lobby_center").
    /// </summary>
    private const string RECT_SUFFIX = "_rect";

    private static AdvertisingManager m_Instance;

    private readonly Dictionary<AdLocation, List<Ad>> m_Ads = new Dictionary<AdLocation, List<Ad>>();

    /// <summary>
    /// Created on first use on an object of its own that lives across scenes.
    /// </summary>
    public static AdvertisingManager instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = PluginUtility.CreateSinglton<AdvertisingManager>();
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// Forgets every banner (a new login gets its own).
    /// </summary>
    public void ClearAds()
    {
        StopAllCoroutines();
        m_Ads.Clear();
    }

    public bool AdIsValid(AdLocation _Location, string _PlaceID)
    {
        List<Ad> ads;
        return m_Ads.TryGetValue(_Location, out ads) && ads.Exists(_Ad => PlaceOf(_Ad.Place.PlaceID) == PlaceOf(_PlaceID));
    }

    /// <summary>
    /// Asks for banners for _Places; _Loaded runs once their images are in (not when there are
    /// none).
    /// </summary>
    public void RequestNewAd(AdLocation _Location, List<BannerMetrics> _Places, Action _Loaded)
    {
        List<string> places = _Places.ConvertAll(_Place => string.Format("{0}:{1}x{2}", _Place.PlaceID, (int)_Place.Rect.width, (int)_Place.Rect.height));
        string url = string.Format("{0}base.{1}/poker/automation/banners.php?location={2}&places={3}&{4}", AppConfig.DEFAULT_HTTP_SCHEME, AppConfig.AUTOMATION_DOMAIN_NAME,
            _Location, WWW.EscapeURL(string.Join(",", places.ToArray())), Utility.GetRequestParams(true));

        HttpManager.GET("banners", url, (HttpManager.Request _Request) =>
        {
            if (!_Request.isDone || !string.IsNullOrEmpty(_Request.error))
                return;

            List<object> banners = MiniJSON.Deserialize(_Request.text) as List<object>;
            if (banners == null || banners.Count == 0)
                return;
            StartCoroutine(LoadAds(_Location, _Places, banners, _Loaded));
        });
    }

    private IEnumerator LoadAds(AdLocation _Location, List<BannerMetrics> _Places, List<object> _Banners, Action _Loaded)
    {
        List<Ad> ads = new List<Ad>();
        foreach (object entry in _Banners)
        {
            Dictionary<string, object> banner = entry as Dictionary<string, object>;
            if (banner == null || !banner.ContainsKey("place_id") || !banner.ContainsKey("image"))
                continue;
            BannerMetrics place = _Places.Find(_Place => PlaceOf(_Place.PlaceID) == PlaceOf(Convert.ToString(banner["place_id"])));
            if (place == null)
                continue;

            HttpManager.Request image = null;
            yield return HttpManager.GETCoroutine("banner image", Convert.ToString(banner["image"]), _Request => image = _Request);
            if (image == null || !string.IsNullOrEmpty(image.error) || image.texture == null)
                continue;

            ads.Add(new Ad() { Place = place, Image = image.texture, Link = banner.ContainsKey("url") ? Convert.ToString(banner["url"]) : null });
        }

        m_Ads[_Location] = ads;
        if (ads.Count > 0 && _Loaded != null)
            _Loaded();
    }

    /// <summary>
    /// Builds each loaded banner of _Location into the group _GetGroup gives for its place.
    /// _Shown runs for each place that got a banner, _Hidden when that banner is removed.
    /// </summary>
    public List<UINode> CreateAdView(Func<Rect, string, UINode> _GetGroup, Rect _ViewPort, AdLocation _Location, Action<string> _Shown, Action<string> _Hidden)
    {
        List<UINode> nodes = new List<UINode>();
        List<Ad> ads;
        if (!m_Ads.TryGetValue(_Location, out ads))
            return nodes;

        foreach (Ad ad in ads)
        {
            // Places outside the view port are not shown.
            if (!_ViewPort.Overlaps(ad.Place.Rect))
                continue;
            string placeID = PlaceOf(ad.Place.PlaceID);
            UINode group = _GetGroup(ad.Place.Rect, placeID);
            if (group.IsNULL())
                continue;

            string link = ad.Link;
            // The place's rect is relative to the menu, as are the groups. The link button is the
            // image's sibling above it, since the image takes the touches inside it.
            UINode banner = UINode.Create(group, "banner_" + placeID, ad.Place.Rect);
            UITextureImage.Create(banner, "image", banner.RectInLCS, ad.Image, UIScaleMode.ScaleToFit);
            if (!string.IsNullOrEmpty(link))
                UIButton.Create(banner, "link", banner.RectInLCS, string.Empty, null, () => UrlProcessor.Open(link));
            if (_Hidden != null)
                banner.OnRemove += _Node => _Hidden(placeID);
            nodes.Add(banner);
            if (_Shown != null)
                _Shown(placeID);
        }
        return nodes;
    }

    private static string PlaceOf(string _PlaceID)
    {
        return _PlaceID.EndsWith(RECT_SUFFIX) ? _PlaceID.Substring(0, _PlaceID.Length - RECT_SUFFIX.Length) : _PlaceID;
    }
}

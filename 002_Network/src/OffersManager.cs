using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Rewarded video ("free chips"): owns the video providers the project has keys for (Appodeal,
/// Fyber, Tapjoy), asks them for a video after login and shows the first one that has one. The
/// reward itself arrives from the server as an earned-chips event.
/// </summary>
public class OffersManager : MonoBehaviour
{
    private static OffersManager m_Instance;

    private readonly List<VideoProvider> m_Providers = new List<VideoProvider>();
    private ulong m_UserID;
    private double m_UserAmount;
    private FreeItem m_FreeItem;

    /// <summary>
    /// Null until a player logs in; Uninitialize at logout drops it again.
    /// </summary>
    public static OffersManager instance
    {
        get { return m_Instance; }
    }

    public static bool IsSupportVideoOffers
    {
        get { return !RemoteConfig.VideoOffersUnavailable && (AppodealVideoProvider.IsSupport || FyberVideoProvider.IsSupport || TapjoyVideoProvider.IsSupport); }
    }

    /// <summary>
    /// Starts the providers for the player who logged in.
    /// </summary>
    public static void SetUserID(ulong _UserID)
    {
        if (!IsSupportVideoOffers)
            return;

        if (m_Instance == null)
        {
            GameObject go = new GameObject("OffersManager");
            DontDestroyOnLoad(go);
            m_Instance = go.AddComponent<OffersManager>();
        }
        m_Instance.Init(_UserID);
    }

    /// <summary>
    /// Keeps the player's balance, which the video requests carry.
    /// </summary>
    public static void SetUserAmount(PlayerInfo _Info)
    {
        if (m_Instance != null && _Info != null)
            m_Instance.m_UserAmount = _Info.Amount;
    }

    /// <summary>
    /// Whether a free video can be watched for items of _Type. Videos are not tied to a type: every
    /// type the store gives for free has one when a provider has a video ready.
    /// </summary>
    public static bool HasOffers(StoreItem.ItemType _Type)
    {
        return m_Instance != null && m_Instance.m_Providers.Exists(_Provider => _Provider.VideoAvailable);
    }

    /// <summary>
    /// Plays a ready video; _OnComplete runs when it was watched. Afterwards the next one is asked
    /// for.
    /// </summary>
    public void ShowVideo(Action _OnComplete)
    {
        VideoProvider provider = m_Providers.Find(_Provider => _Provider.VideoAvailable);
        if (provider == null)
            return;

        provider.ShowVideo(() =>
        {
            if (_OnComplete != null)
                _OnComplete();
            RequestVideos();
        });
    }

    public void Uninitialize()
    {
        foreach (VideoProvider provider in m_Providers)
            provider.Uninitialize();
        m_Providers.Clear();
        m_Instance = null;
        Destroy(gameObject);
    }

    private void Init(ulong _UserID)
    {
        if (m_UserID == _UserID && m_Providers.Count > 0)
            return;

        foreach (VideoProvider provider in m_Providers)
            provider.Uninitialize();
        m_Providers.Clear();
        m_UserID = _UserID;

        if (AppodealVideoProvider.IsSupport)
        {
            AppodealVideoProvider appodeal = new AppodealVideoProvider();
            appodeal.Init(AppConfig.APPODEAL_APP_KEY, _UserID.ToString(CultureInfo.InvariantCulture));
            m_Providers.Add(appodeal);
        }
        if (FyberVideoProvider.IsSupport)
            m_Providers.Add(new FyberVideoProvider(new SponsorPay.SponsorPayPlugin()));
        if (TapjoyVideoProvider.IsSupport)
            m_Providers.Add(new TapjoyVideoProvider());

        PaymentManager.instance.RequestFreeItem(PaymentManager.instance.ChipsItemsRequest, _Item =>
        {
            m_FreeItem = _Item;
            RequestVideos();
        });
    }

    /// <summary>
    /// Asks every provider without a video ready for one, with that provider's parameters of the
    /// free-chips item; nothing while the item has videos off.
    /// </summary>
    private void RequestVideos()
    {
        if (m_FreeItem == null || !m_FreeItem.VideoEnabled)
            return;
        foreach (VideoProvider provider in m_Providers)
        {
            Dictionary<string, string> parameters;
            if (provider.VideoAvailable || !m_FreeItem.VideoProviders.TryGetValue(provider.ProviderId, out parameters))
                continue;

            string providerId = provider.ProviderId;
            provider.RequestVideo(parameters, () => Print.Log("Video ready: " + providerId), () => Print.Log("No video: " + providerId));
        }
    }

    void Update()
    {
        foreach (VideoProvider provider in m_Providers)
            provider.Update();
    }
}

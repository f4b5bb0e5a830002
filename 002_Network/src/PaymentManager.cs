using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Network;
using Network.Packets;
using Prime31;

/// <summary>
/// Base of the store back ends. It loads the tier lists from the automation host, lets the platform
/// manager check them with its store, and runs purchases: tiers bought for coins go to the game
/// server (BUYITEM), real-money tiers to the platform store (DoPurchase). Which manager runs
/// follows the build: Google Play on Android devices, the editor store elsewhere.
/// </summary>
public abstract class PaymentManager : MonoBehaviour
{
  /// <summary>
  /// How a failed purchase is reported to the user.
  /// </summary>
  public enum ErrorHandler
  {
    /// <summary>Failures are only logged.</summary>
    None,
    /// <summary>Failures are shown in an error dialog.</summary>
    Error
  }

  /// <summary>
  /// A tier of the store: a StoreItem with its cost, its store product and the way it is paid.
  /// </summary>
  public class StoreTier : StoreItem
  {
    public StoreTier(string _Icon, string _Title, string _Price, string _ItemID, long _Amount, BadgeType _BadgeTypeID, ItemType _Type, double _SaleLeftTime, double _Cost, bool _BuyForCoins, string _BuyButtonTitle)
      : base(_Icon, _Title, _Price, _ItemID, _Amount, _BadgeTypeID, _Type, _SaleLeftTime)
    {
      Cost = _Cost;
      BuyForCoins = _BuyForCoins;
      BuyButtonTitle = _BuyButtonTitle;
    }

    /// <summary>
    /// The product id in the store; the same id the selectors look for.
    /// </summary>
    public string ItemID
    {
      get { return TierID; }
      set { TierID = value; }
    }

    /// <summary>
    /// The price in US dollars (or in coins when BuyForCoins).
    /// </summary>
    public double Cost { get; private set; }
    public bool BuyForCoins { get; private set; }
    public string BuyButtonTitle { get; private set; }
    /// <summary>
    /// The store's product, once the store has confirmed the tier.
    /// </summary>
    public Product Product { get; set; }
  }

  /// <summary>
  /// Which tier list to load: a page of the host's tier list, optionally narrowed to one item type.
  /// </summary>
  public class ItemRequestDesc
  {
    public const string CHIPS_URL = "chips";
    public const string COINS_URL = "coins";
    public const string ITEMS_URL = "items";

    public string Url { get; private set; }
    /// <summary>
    /// The type the host is asked for, or null for the whole page.
    /// </summary>
    public string Type { get; private set; }
    public StoreItem.ItemType ItemType { get; private set; }

    public static ItemRequestDesc UrlSpecificRequest(string _Url, StoreItem.ItemType _ItemType)
    {
      return new ItemRequestDesc() { Url = _Url, ItemType = _ItemType };
    }

    public static ItemRequestDesc TypeSpecificRequest(string _Type, StoreItem.ItemType _ItemType)
    {
      return new ItemRequestDesc() { Url = ITEMS_URL, Type = _Type, ItemType = _ItemType };
    }
  }

  private static PaymentManager m_Instance;

  /// <summary>
  /// Created on first use on an object of its own that lives across scenes.
  /// </summary>
  public static PaymentManager instance
  {
    get
    {
      if (m_Instance == null)
      {
        GameObject go = new GameObject("PaymentManager");
        DontDestroyOnLoad(go);
#if UNITY_ANDROID && !UNITY_EDITOR
        m_Instance = go.AddComponent<GPPaymentManager>();
#else
        m_Instance = go.AddComponent<EditorPaymentManager>();
#endif
      }
      return m_Instance;
    }
  }

  protected bool IsInitialized { get; set; }
  /// <summary>
  /// Whether the store can sell: null while unknown.
  /// </summary>
  protected bool? IsSupported { get; set; }
  /// <summary>
  /// The tier being bought and the player it is bought for (null: the buyer).
  /// </summary>
  protected StoreTier m_Item;
  protected PlayerInfo m_Giftee;

  public abstract void Initialize();
  public abstract void Uninitialize();
  public abstract void CompletePreviousTransactions();
  protected abstract void DoPurchase();
  protected abstract void ValidateStoreTiers(List<StoreTier> _ItemsList, Action<List<StoreTier>> _Success, Action<string> _Failed);

  public abstract ItemRequestDesc LotteryItemsRequest { get; }
  public abstract ItemRequestDesc CoinsItemsRequest { get; }
  public abstract ItemRequestDesc ChipsItemsRequest { get; }
  public abstract string PaymentPlatform { get; }
  public abstract bool GiftPurchaseAvaible { get; }
  public abstract bool IsStoreInstalled { get; }
  public abstract ErrorHandler StoreErrorHandler { get; }

  /// <summary>
  /// Loads the tiers of _Request from the automation host and has the store confirm them. _Rect is the
  /// area the tiers will be shown in; the list itself does not depend on it.
  /// </summary>
  public void RequestStoreTiers(ItemRequestDesc _Request, Rect _Rect, Action<List<StoreTier>> _Success, Action<string> _Failed)
  {
    HttpManager.GET("store tiers", StoreTiersUrl(_Request), (HttpManager.Request _Result) =>
    {
      if (!_Result.isDone || !string.IsNullOrEmpty(_Result.error))
      {
        if (_Failed != null)
          _Failed(Language.Get("STORE_CONNECTION_ERROR"));
        return;
      }
      ValidateStoreTiers(ParseStoreTiers(_Result.text, _Request.ItemType), _Success, _Failed);
    });
  }

  /// <summary>
  /// Loads the free item of _Request's page, the entry of the store data with video settings;
  /// _Success runs only when the page has one.
  /// </summary>
  public void RequestFreeItem(ItemRequestDesc _Request, Action<FreeItem> _Success)
  {
    HttpManager.GET("free item", StoreTiersUrl(_Request), (HttpManager.Request _Result) =>
    {
      if (!_Result.isDone || !string.IsNullOrEmpty(_Result.error))
        return;
      List<object> list = MiniJSON.Deserialize(_Result.text) as List<object>;
      foreach (object entry in list ?? new List<object>())
      {
        Dictionary<string, object> item = entry as Dictionary<string, object>;
        if (item != null && item.ContainsKey("id") && item.ContainsKey("video_providers") && item["video_providers"] is Dictionary<string, object>)
        {
          _Success(ParseFreeItem(item, _Request.ItemType));
          return;
        }
      }
    });
  }

  /// <summary>
  /// video_providers maps each provider id to the parameters of its video requests.
  /// </summary>
  private static FreeItem ParseFreeItem(Dictionary<string, object> _Item, StoreItem.ItemType _Type)
  {
    Dictionary<string, Dictionary<string, string>> providers = new Dictionary<string, Dictionary<string, string>>();
    foreach (KeyValuePair<string, object> provider in (Dictionary<string, object>)_Item["video_providers"])
    {
      Dictionary<string, object> settings = provider.Value as Dictionary<string, object> ?? new Dictionary<string, object>();
      providers[provider.Key] = new Dictionary<string, string>();
      foreach (string key in settings.Keys)
        providers[provider.Key][key] = GetString(settings, key);
    }
    return new FreeItem(GetString(_Item, "icon"), GetString(_Item, "title"), GetString(_Item, "price"), GetString(_Item, "id"), _Type,
      true.Equals(_Item.ContainsKey("video_enabled") ? _Item["video_enabled"] : null), (int)GetNumber(_Item, "video_reward_max_multiplier"),
      (int)GetNumber(_Item, "video_reward_multiplier"), (int)GetNumber(_Item, "video_reward_amount"), providers, GetString(_Item, "video_offer_priority"),
      true.Equals(_Item.ContainsKey("offerwall_enabled") ? _Item["offerwall_enabled"] : null), (int)GetNumber(_Item, "offerwall_max_reward"), GetString(_Item, "offerwall_priority"));
  }

  private string StoreTiersUrl(ItemRequestDesc _Request)
  {
    string url = string.Format("{0}base.{1}/poker/automation/store_tiers.php?page={2}&platform={3}&{4}", AppConfig.DEFAULT_HTTP_SCHEME, AppConfig.AUTOMATION_DOMAIN_NAME,
      _Request.Url, PaymentPlatform, Utility.GetRequestParams(false));
    if (!string.IsNullOrEmpty(_Request.Type))
      url += "&type=" + WWW.EscapeURL(_Request.Type);
    return url;
  }

  /// <summary>
  /// Reads the host's JSON list of tiers; entries without an id are skipped, as is the free item
  /// (the entry with video settings), which no store sells.
  /// </summary>
  public static List<StoreTier> ParseStoreTiers(string _Json, StoreItem.ItemType _Type)
  {
    List<StoreTier> tiers = new List<StoreTier>();
    List<object> list = MiniJSON.Deserialize(_Json) as List<object>;
    if (list == null)
      return tiers;

    foreach (object entry in list)
    {
      Dictionary<string, object> tier = entry as Dictionary<string, object>;
      if (tier == null || !tier.ContainsKey("id") || tier.ContainsKey("video_providers"))
        continue;

      StoreItem.BadgeType badge = StoreItem.BadgeType.None;
      if (tier.ContainsKey("badge"))
        Enum.TryParse(Convert.ToString(tier["badge"]), true, out badge);

      tiers.Add(new StoreTier(
        GetString(tier, "icon"), GetString(tier, "title"), GetString(tier, "price"), GetString(tier, "id"),
        (long)GetNumber(tier, "amount"), badge, _Type, GetNumber(tier, "sale_left_time"),
        GetNumber(tier, "cost"), tier.ContainsKey("coins") && true.Equals(tier["coins"]), GetString(tier, "button_title")));
    }
    return tiers;
  }

  private static string GetString(Dictionary<string, object> _Tier, string _Key)
  {
    return _Tier.ContainsKey(_Key) && _Tier[_Key] != null ? Convert.ToString(_Tier[_Key], CultureInfo.InvariantCulture) : string.Empty;
  }

  private static double GetNumber(Dictionary<string, object> _Tier, string _Key)
  {
    return _Tier.ContainsKey(_Key) && _Tier[_Key] != null ? Convert.ToDouble(_Tier[_Key], CultureInfo.InvariantCulture) : 0d;
  }

  /// <summary>
  /// Buys _Tier for _Giftee (null: for the buyer). Tiers for coins are bought from the game
  /// server, the others from the platform store.
  /// </summary>
  public void Purchase(StoreTier _Tier, PlayerInfo _Giftee = null)
  {
    m_Item = _Tier;
    m_Giftee = _Giftee;
    UIProcessing.Instantiate(Language.Get("STORE_CONNECTING_TO_STORE"));

    if (_Tier.BuyForCoins)
    {
      string itemID = _Tier.ItemID;
      GameClient.instance.Send(new BuyItem(itemID, () => ProductPurchaseSuccess(itemID), _Error => ProductPurchaseFailed(itemID), () => ProductPurchaseFailed(itemID)));
    }
    else
    {
      DoPurchase();
    }
  }

  /// <summary>
  /// The chips or coins arrive with the server's transaction event; here the wait ends.
  /// </summary>
  protected void ProductPurchaseSuccess(string _ProductID)
  {
    Print.Log("Product purchased: " + _ProductID);
    UIProcessing.DestroyInstance();
    m_Item = null;
    m_Giftee = null;
  }

  protected void ProductPurchaseFailed(string _ProductID)
  {
    Print.LogError("Product purchase failed: " + _ProductID);
    UIProcessing.DestroyInstance();
    m_Item = null;
    m_Giftee = null;
    if (StoreErrorHandler == ErrorHandler.Error)
      UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("STORE_PURCHASE_FAILED"));
  }

  /// <summary>
  /// The store's form of a product id: the id the project's REPLACE_PRODUCT_ID list replaces it
  /// with, or the id itself.
  /// </summary>
  protected string ReplaceProductID(string _ProductID)
  {
    if (AppConfig.REPLACE_PRODUCT_ID != null)
    {
      foreach (Project.Replacement replacement in AppConfig.REPLACE_PRODUCT_ID)
      {
        if (replacement.From == _ProductID)
          return replacement.To;
      }
    }
    return _ProductID;
  }

  /// <summary>
  /// Runs _Action once the store says it can sell; a store that cannot sell fails the purchase.
  /// </summary>
  protected void WaitForSupported(Action _Action)
  {
    StartCoroutine(WaitForSupportedCoroutine(_Action));
  }

  private IEnumerator WaitForSupportedCoroutine(Action _Action)
  {
    while (IsSupported == null)
      yield return null;

    if (IsSupported == true)
      _Action();
    else
      ProductPurchaseFailed(m_Item != null ? m_Item.ItemID : string.Empty);
  }
}

/*
 * Connects in-app billing events to the shared purchase flow and validates each purchase with the
 * game server before consuming it. Initialize subscribes the billing callbacks and starts the
 * plugin. Once billing is reported supported, earlier unconsumed purchases are requested and each
 * goes through CompleteTransaction. DoPurchase records the product being bought in m_ProductId and
 * asks the store to pay. The purchase-success callback posts the signed purchase to the server,
 * and only an accepted status consumes it, tracks revenue and reports ProductPurchaseSuccess.
 * Initialize and Uninitialize return early when already in the wanted state, so repeated calls
 * don't subscribe or unsubscribe twice.
 */
using Prime31;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Network;
using System.Globalization;
using Network.Packets;
using System.Linq;

public class GPPaymentManager : MobilePaymentManager
{
  /// <summary>
  /// Product ID of the purchase now in progress, or empty when there is none. DoPurchase sets it,
  /// and it is cleared when that product's transaction ends or its purchase fails.
  /// </summary>
  private string m_ProductId;
	/// <summary>
	/// Read once in Initialize; IsStoreInstalled combines it with a remote switch.
	/// </summary>
	private bool m_IsStoreInstalled;

  public override void Initialize()
  {
    // The early return keeps a second call from adding every billing handler again.
    if (IsInitialized)
      return;

    IsInitialized = true;
    // Support stays undecided until the plugin raises either the supported or the not-supported
    // event.
    IsSupported = null;
		m_IsStoreInstalled = GetIsStoreInstalled();

    Payment.BillingSupported += Payment_BillingSupported;
    Payment.BillingNotSupported += Payment_BillingNotSupported;
    Payment.RequestPurchasesSuccess += Payment_RequestPurchasesSuccess;
    Payment.PurchaseProductSuccess += Payment_PurchaseProductSuccess;
    Payment.PurchaseProductFailed += Payment_PurchaseProductFailed;
    Payment.ServiceDisconnected += Payment_ServiceDisconnected;

    m_ProductId = String.Empty;
    Payment.initialize();
  }

  public override void Uninitialize()
  {
    if (!IsInitialized)
      return;

    StopAllCoroutines();

    IsInitialized = false;
    IsSupported = null;

    Payment.BillingSupported -= Payment_BillingSupported;
    Payment.BillingNotSupported -= Payment_BillingNotSupported;
    Payment.RequestPurchasesSuccess -= Payment_RequestPurchasesSuccess;
    Payment.PurchaseProductSuccess -= Payment_PurchaseProductSuccess;
    Payment.PurchaseProductFailed -= Payment_PurchaseProductFailed;
    Payment.ServiceDisconnected -= Payment_ServiceDisconnected;

    m_ProductId = String.Empty;
    Payment.cancelRequest();
    Payment.unitialize();
  }

  public override void CompletePreviousTransactions()
  {
    Payment.requestPurchases();
  }

  private void Payment_ServiceDisconnected()
  {
    Print.LogError("Billing service disconnected");
    // Support goes back to undecided, the same state as right after Initialize.
    IsSupported = null;
  }

  private void Payment_BillingSupported()
  {
    // Events that arrive after Uninitialize are ignored; the other handlers use the same guard.
    if (!IsInitialized)
      return;

    IsSupported = true;

    MetricsManager.instance.Send(MetricsEventType.STORE_SUPPORTED, new Dictionary<string, string>() { { "type", "GooglePlay" } });
    // Unconsumed purchases are fetched only after support is confirmed.
    CompletePreviousTransactions();
  }

  private void Payment_BillingNotSupported(string _Error)
  {
    if (!IsInitialized)
      return;

    IsSupported = false;
    MetricsManager.instance.Send(MetricsEventType.STORE_NOT_SUPPORTED, new Dictionary<string, string>() { { "type", "GooglePlay" }, { "text", _Error } });
  }

  private void Payment_RequestPurchasesSuccess(List<Purchase> _Purchases)
  {
    if (!IsInitialized)
      return;

    if (_Purchases != null)
    {
      foreach (Purchase purchase in _Purchases)
      {
        // The product being bought right now is skipped, because Payment_PurchaseProductSuccess
        // completes it with the item's price and callbacks, so it is not posted from both paths.
        if (purchase.productId == m_ProductId)
          continue;

        // Restored purchases pass price 0, an empty currency and no callbacks. They are validated,
        // consumed and tracked, but never reported through ProductPurchaseSuccess. The giftee is
        // whatever m_Giftee holds at this moment.
        StartCoroutine(CompleteTransaction(purchase, m_Giftee, 0, string.Empty, null, null));
      }
    }
  }

  private void Payment_PurchaseProductSuccess(Purchase _Purchase)
  {
    if (!IsInitialized)
      return;

    // Price and currency come from the selected item's store product, falling back to 0 and an
    // empty string when the item or its product is missing.
    StartCoroutine(CompleteTransaction(_Purchase, m_Giftee, m_Item != null && m_Item.Product != null ? m_Item.Product.Price : 0, m_Item != null && m_Item.Product != null ? m_Item.Product.Currency : string.Empty,
      _ProductID =>
      {
        ProductPurchaseSuccess(_ProductID);
      },
      ProductPurchaseFailed
    ));
  }

  private void Payment_PurchaseProductFailed(string _ProductID, string _Error)
  {
    if (!IsInitialized)
      return;

    MetricsManager.instance.Send(MetricsEventType.BUY_ERROR, new Dictionary<string, string>() { { "tier_id", _ProductID }, { "text", _Error } });
    ProductPurchaseFailed(_ProductID);
    // Clearing the pending ID lets a later restore pass include this product again.
    if (_ProductID == m_ProductId)
      m_ProductId = String.Empty;
  }

	private bool GetIsStoreInstalled(){
		return HWUtils.IsGooglePlayInstalled();
	}

  protected override void DoPurchase()
  {
    WaitForSupported(() =>
    {
      // The assignment records the product before the store call, so the restore handler can
      // recognise it as in progress. The payload carries the account ID, item ID and cost, for
      // example pid=5&statSku=coins_1&itemCost=100.
      Payment.makePayment(m_ProductId = m_Item.ItemID, string.Format("pid={0}&statSku={1}&itemCost={2}", Account.instance.ID, m_Item.ItemID, m_Item.Cost));
		});
	}

  /// <summary>
  /// Posts the purchase's signed JSON and signature, plus the giftee's ID if there is one, to the
  /// server, and waits for the reply. _Success or _Fail then receives the product ID. A missing
  /// JSON or signature is sent as an empty string.
  /// </summary>
  private IEnumerator CompleteTransaction(Purchase _Purchase, PlayerInfo _Giftee, double _ItemPrice, string _ItemCurrency, Action<string> _Success, Action<string> _Fail)
  {
    MetricsManager.instance.Send(MetricsEventType.TRANSACTION_COMPLETE, new Dictionary<string, string>() { { "tier_id", _Purchase.productId.ToString() }, { "original_json", _Purchase.originalJson } });
    MetricsManager.instance.Send(MetricsEventType.TRANSACTION_COMPLETE_ERROR, new Dictionary<string, string>() { { "tier_id", _Purchase.productId.ToString() }, { "original_json", _Purchase.originalJson } });

    WWWForm postData = new WWWForm();
    postData.AddField("signedData", WWW.EscapeURL(_Purchase.originalJson ?? string.Empty));
    postData.AddField("signature", WWW.EscapeURL(_Purchase.signature ?? string.Empty));
    // Random.value scaled by 1000 and floored gives an integer from 0 to 1000.
    postData.AddField("rand", Mathf.FloorToInt(UnityEngine.Random.value * 1000));
    // Without a giftee, targetUid is sent empty.
    postData.AddField("targetUid", _Giftee == null ? string.Empty : _Giftee.ID.ToString());

    Print.Log(string.Format("Try connect to {0} ...", AppConfig.AUTOMATION_DOMAIN_NAME));
    HttpManager.Request request = null;

    yield return HttpManager.POSTCoroutine("Android complete trasaction", AppConfig.DEFAULT_HTTP_SCHEME + string.Format("base.{0}/poker/automation/pay_android.php?json=1", AppConfig.AUTOMATION_DOMAIN_NAME), postData, (result) =>
    {
      request = result;
    }, false, true);

    // A request that finished without an error counts as reached. Anything else is a connection
    // failure, which also shows the user an alert.
    if (request.isDone && string.IsNullOrEmpty(request.error))
    {
      Print.Log(string.Format("Success connect to {0}", AppConfig.AUTOMATION_DOMAIN_NAME));

      var response = MiniJSON.Deserialize(request.text) as Dictionary<string, object>;

      string status = response == null || !response.ContainsKey("status") ? null : (string)response["status"];
      Print.LogError("Tran: " + status);
      // Case-insensitive substring test: a status of "ok" or "Already_processed" both count as
      // accepted.
      if (status != null && (status.ToUpperInvariant().Contains("OK") || status.ToUpperInvariant().Contains("ALREADY")))
      {
        // Consuming happens only after acceptance, so a rejected or unsent purchase stays
        // unconsumed.
        Payment.consumePurchase(_Purchase.purchaseToken);
        MetricsManager.instance.Send(MetricsEventType.TRANSACTION_COMPLETE_VALIDATE, new Dictionary<string, string>() { { "orderId", _Purchase.orderId ?? string.Empty} });
        if (response.ContainsKey("real_amount") && response["real_amount"] != null)
        {
          double realAmount = 0;
          // When parsing fails, realAmount stays 0, so the trackers receive zero revenue.
          if (!Double.TryParse(response["real_amount"].ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out realAmount))
            Print.LogError("Cannot parse real_amount to double");

          // The amount is multiplied by 100; a real_amount of 4.99 is sent as 499.
          Adjust.trackRevenue(realAmount * 100, "ADJUST_EVENT_TOKEN", new Dictionary<string, string>() { { "productName", _Purchase.productId } });
          if (!RemoteConfig.MATDisabled)
            MobileAppTracker.purchase(Account.instance.ID, _Purchase, realAmount);       
          if (!RemoteConfig.AppsFlyerDisabled)
            AppsFlyerBridge.Purchase(Account.instance.ID, _Purchase.productId, realAmount);
        }

        if (_Success != null)
          _Success(_Purchase.productId);
      }
      else
      {
        string errorStr = string.Format("Failed to validate transaction {0}: {1}", AppConfig.AUTOMATION_DOMAIN_NAME, request.text + string.Empty);
        Print.LogError(errorStr);
        MetricsManager.instance.Send(MetricsEventType.TRANSACTION_COMPLETE_VALIDATE_ERROR, new Dictionary<string, string>() { { "text", errorStr } });
        if (_Fail != null)
          _Fail(_Purchase.productId);
      }
    }
    else
    {
      string errorStr = string.Format("Failed connect to {0}: {1}", AppConfig.AUTOMATION_DOMAIN_NAME, request.error + string.Empty);
      Print.LogError(errorStr);
      MetricsManager.instance.Send(MetricsEventType.TRANSACTION_COMPLETE_VALIDATE_ERROR, new Dictionary<string, string>() { { "text", errorStr } });
      NativeDialogController.ShowAlert("Error", string.Format("Unable to connect to {0}. Please close application then restart it again. If problem persists, contact {1}", AppConfig.PROJECT_NAME, RemoteConfig.SupportEmail), "Ok");

      if (_Fail != null)
        _Fail(_Purchase.productId);
    }

    // Runs after both the success and the failure branches, so the pending ID is released whatever
    // the outcome.
    if (_Purchase.productId == m_ProductId)
      m_ProductId = String.Empty;
  }

  #region Properties

  public override ItemRequestDesc LotteryItemsRequest
  {
    get { return ItemRequestDesc.TypeSpecificRequest("lottery", StoreItem.ItemType.Tickets); }
  }

  public override ItemRequestDesc CoinsItemsRequest
  {
    get { return ItemRequestDesc.UrlSpecificRequest(ItemRequestDesc.COINS_URL, StoreItem.ItemType.Coins); }
  }

  public override ItemRequestDesc ChipsItemsRequest
  {
    get { return ItemRequestDesc.UrlSpecificRequest(ItemRequestDesc.CHIPS_URL, StoreItem.ItemType.Chips); }
  }

  public override string PaymentPlatform
  {
    get { return "android"; }
  }

  public override bool GiftPurchaseAvaible
  {
    get { return true; }
  }

  public override bool IsStoreInstalled
  {
		// The store counts as installed only if it was detected at Initialize and remote config
		// has not disabled it.
		get { return m_IsStoreInstalled && !RemoteConfig.DisableStoreForGP; }
  }

  public override ErrorHandler StoreErrorHandler
  {
    get { return RemoteConfig.StoreErrorHandlerGP; }
  }

  #endregion
}

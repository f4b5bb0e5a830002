/*
 * Stands in for a real store. Initialization marks payments as supported at once, and a purchase
 * reports success for the current item without calling any store. Tier validation formats prices
 * locally and answers synchronously.
 */
using System.Linq;
using System;
using System.Collections.Generic;

public class EditorPaymentManager : PaymentManager
{
  public override void Initialize()
  {
    IsInitialized = true;
    IsSupported = true;
  }

  public override void Uninitialize()
  {
    IsInitialized = false;
    // Null, unlike true or false, leaves support undecided until Initialize runs again.
    IsSupported = null;
    StopAllCoroutines();
  }

  public override void CompletePreviousTransactions()
  {
  }

  protected override void DoPurchase()
  {
    // With no selected item, nothing is reported, neither success nor failure.
    if (m_Item != null)
      ProductPurchaseSuccess(m_Item.ItemID);
  }

  protected override void ValidateStoreTiers(List<StoreTier> _ItemsList, Action<List<StoreTier>> _Success, Action<string> _Failed)
  {
    MetricsManager.instance.Send(MetricsEventType.TIERS_VERIFY, null);

    // Prices come from a fixed currency description parsed from this literal, so prices here never
    // depend on a server reply.
    CurrencyInfo info = new CurrencyInfo("{\"user_currency\":\"RUB\",\"currency_exchange\":0.3022965,\"currency_exchange_inverse\":3.3080105129,\"usd_exchange\":0.03022965,\"usd_exchange_inverse\":33.0801051286,\"currency_offset\":100}");
    foreach (StoreTier tier in _ItemsList)
    {
      // Coin tiers keep their price, and every other tier gets its Cost converted into a display
      // string.
      if (!tier.BuyForCoins)
        tier.Price = info.UsdPriceToString(tier.Cost);
    }

    if (_Success != null)
      _Success(_ItemsList);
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
    get { return "appstore"; }
  }

  public override bool GiftPurchaseAvaible
  {
    get { return true; }
  }

  public override bool IsStoreInstalled
  {
    get { return true; }
  }

  public override PaymentManager.ErrorHandler StoreErrorHandler
  {
    get { return PaymentManager.ErrorHandler.Error; }
  }

  #endregion
}

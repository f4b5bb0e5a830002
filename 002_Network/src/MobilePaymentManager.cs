/*
 * Checks store tiers against the products the platform store offers, keeping only those it can
 * sell. Real-money tier IDs are collected, passed through ReplaceProductID and sent in one product
 * request. The reply is matched back to the tiers by UpdateStoreItems and GetProduct, which fill
 * in localized prices and store products. Coin tiers and tiers without an ID skip the store and
 * are always kept.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Network;
using System.Linq;
using Prime31;
using Network.Packets;

public abstract class MobilePaymentManager : PaymentManager
{
  protected MobilePaymentManager()
  {
  }

  protected override void ValidateStoreTiers(List<StoreTier> _ItemsList, Action<List<StoreTier>> _Success, Action<string> _Failed)
  {
    List<string> productIds = new List<string>();
    foreach (StoreTier tier in _ItemsList)
    {
      if (!tier.BuyForCoins && !String.IsNullOrEmpty(tier.ItemID))
        productIds.Add(ReplaceProductID(tier.ItemID));
    }
    
    MetricsManager.instance.Send(MetricsEventType.TIERS_VERIFY, new Dictionary<string, string>() { { "product_ids", productIds.toJson() } });

    // With no real-money tiers there is nothing to ask the store, so the untouched list goes
    // straight to _Success.
    if (productIds.Any())
    {
      Print.Log("Request items from store: " + String.Join(",", productIds.ToArray()));
      Payment.requestProducts(productIds.ToArray(), (_Products) =>
      {
        List<StoreTier> items = UpdateStoreItems(_Products, _ItemsList);
        // The count includes coin tiers, so failure means no coin tier and no matched paid tier
        // remains.
        if (items.Count > 0)
        {
          MetricsManager.instance.Send(MetricsEventType.TIERS_VERIFIED, new Dictionary<string, string>() { { "count", items.Count.ToString() } });

          if (_Success != null)
            _Success(items);
        }
        else
        {
          MetricsManager.instance.Send(MetricsEventType.TIERS_VERIFY_ERROR, new Dictionary<string, string>() { { "text", "ERROR_ITEMS_NOT_FOUND" } });
          if (_Failed != null)
            _Failed(Language.Get("ERROR_ITEMS_NOT_FOUND", false, null));
        }
      }, (error) =>
      {
        MetricsManager.instance.Send(MetricsEventType.TIERS_VERIFY_ERROR, new Dictionary<string, string>() { { "text", "ERROR_ITEMS_NOT_FOUND" } });
        if (_Failed != null)
          _Failed(error);
      });
    }
    else if (_Success != null)
    {
      _Success(_ItemsList);
    }
  }

  private List<StoreTier> UpdateStoreItems(Product[] _Products, List<StoreTier> _Items)
  {
    List<StoreTier> items = new List<StoreTier>();
    foreach (StoreTier storeTier in _Items)
    {
      if (storeTier.BuyForCoins || String.IsNullOrEmpty(storeTier.ItemID))
      {
        items.Add(storeTier);
        continue;
      }

      // A null product array drops every paid tier but keeps coin tiers.
      if (_Products == null)
        continue;

      Product product = GetProduct(_Products, ReplaceProductID(storeTier.ItemID));
      if (product == null)
        continue;

      storeTier.Price = product.LocalizedPrice;
      // The tier ID is replaced with the store's ID. For example, from one coin tier and two paid
      // tiers where the store returns only one product, two tiers come back.
      storeTier.ItemID = product.ID;
      storeTier.Product = product;
      items.Add(storeTier);
    }

    return items;
  }

  private Product GetProduct(Product[] _Products, string _ID)
  {
    if (_Products != null)
    {
      foreach (Product product in _Products)
      {
        // The first product whose ID matches exactly wins; null is returned when none does.
        if (product.ID == _ID)
          return product;
      }
    }

    return null;
  }
}

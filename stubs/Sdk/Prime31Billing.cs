// Stands in for the Prime31-style Google Play billing plugin (Prime31.Payment, Product, Purchase):
// a store that answers unpaid. Billing is reported as supported, no earlier purchases are owned,
// the products offered are the device's catalogue (PRODUCT elements of its device.xml, see
// AndroidDevice) and those a test adds to Payment.Products, and every purchase attempt fails as
// cancelled. Only a test's own call makes it pay: setting Payment.TestPays lets the next
// makePayment succeed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace Prime31
{
    /// <summary>
    /// A product the store sells, with its price in the user's currency.
    /// </summary>
    public class Product
    {
        public string ID { get; set; }
        /// <summary>
        /// The price as the store shows it, e.g. "$4.99".
        /// </summary>
        public string LocalizedPrice { get; set; }
        public double Price { get; set; }
        /// <summary>
        /// ISO 4217 code of the price's currency.
        /// </summary>
        public string Currency { get; set; }
    }

    /// <summary>
    /// A purchase as Google Play reports it; it stays owned until it is consumed.
    /// </summary>
    public class Purchase
    {
        public string productId { get; set; }
        public string orderId { get; set; }
        public string purchaseToken { get; set; }
        /// <summary>
        /// The store's signed JSON of the purchase.
        /// </summary>
        public string originalJson { get; set; }
        public string signature { get; set; }
    }

    public static class Payment
    {
        public static event Action BillingSupported;
        public static event Action<string> BillingNotSupported;
        public static event Action<List<Purchase>> RequestPurchasesSuccess;
        public static event Action<Purchase> PurchaseProductSuccess;
        public static event Action<string, string> PurchaseProductFailed;
        public static event Action ServiceDisconnected;

        /// <summary>
        /// The products a test adds to the device's catalogue.
        /// </summary>
        public static readonly List<Product> Products = new List<Product>();
        /// <summary>
        /// Set by a test only: the next makePayment pays instead of being cancelled. It is cleared
        /// once used.
        /// </summary>
        public static bool TestPays;

        /// <summary>
        /// Purchases made and not yet consumed.
        /// </summary>
        private static readonly List<Purchase> m_Owned = new List<Purchase>();
        private static bool m_Initialized;

        public static void initialize()
        {
            m_Initialized = true;
            Debug.Log("Payment.initialize: billing supported");
            if (BillingSupported != null)
            {
                BillingSupported();
            }
        }

        public static void unitialize()
        {
            m_Initialized = false;
            Debug.Log("Payment.unitialize");
            if (ServiceDisconnected != null)
            {
                ServiceDisconnected();
            }
        }

        /// <summary>
        /// Requests run synchronously, so there is never one to cancel.
        /// </summary>
        public static void cancelRequest()
        {
            Debug.Log("Payment.cancelRequest: no request pending");
        }

        public static void requestPurchases()
        {
            if (RequestPurchasesSuccess != null)
            {
                RequestPurchasesSuccess(new List<Purchase>(m_Owned));
            }
        }

        /// <summary>
        /// Answers with the offered products among _ProductIds; fails when billing is not initialized.
        /// </summary>
        public static void requestProducts(string[] _ProductIds, Action<Product[]> _Success, Action<string> _Failure)
        {
            if (!m_Initialized)
            {
                _Failure("Billing is not initialized");
                return;
            }
            _Success(Products.Concat(AndroidDevice.SettingsElements("PRODUCT").Select(Catalogued)).Where(_Product => Array.IndexOf(_ProductIds, _Product.ID) >= 0).ToArray());
        }

        /// <summary>
        /// A product of the device's catalogue: &lt;PRODUCT ID=".." PRICE="4.99" LOCALIZED_PRICE="€4.99" CURRENCY="EUR"/&gt;.
        /// </summary>
        private static Product Catalogued(XElement _Product)
        {
            return new Product()
            {
                ID = (string)_Product.Attribute("ID"),
                LocalizedPrice = (string)_Product.Attribute("LOCALIZED_PRICE"),
                Price = double.Parse((string)_Product.Attribute("PRICE"), CultureInfo.InvariantCulture),
                Currency = (string)_Product.Attribute("CURRENCY")
            };
        }

        /// <summary>
        /// Cancelled unless a test has set TestPays. A paid purchase stays owned until consumed.
        /// </summary>
        public static void makePayment(string _ProductId, string _DeveloperPayload)
        {
            if (!TestPays)
            {
                Debug.Log("Payment.makePayment " + _ProductId + ": cancelled, the stand-in store does not sell");
                if (PurchaseProductFailed != null)
                {
                    PurchaseProductFailed(_ProductId, "User canceled");
                }
                return;
            }
            TestPays = false;
            string orderId = "TEST." + Guid.NewGuid().ToString("N");
            Purchase purchase = new Purchase()
            {
                productId = _ProductId,
                orderId = orderId,
                purchaseToken = Guid.NewGuid().ToString("N"),
                originalJson = MiniJSON.Serialize(new Dictionary<string, object>()
                {
                    { "orderId", orderId },
                    { "productId", _ProductId },
                    { "developerPayload", _DeveloperPayload }
                }),
                signature = string.Empty
            };
            m_Owned.Add(purchase);
            if (PurchaseProductSuccess != null)
            {
                PurchaseProductSuccess(purchase);
            }
        }

        public static void consumePurchase(string _PurchaseToken)
        {
            m_Owned.RemoveAll(_Purchase => _Purchase.purchaseToken == _PurchaseToken);
        }
    }
}

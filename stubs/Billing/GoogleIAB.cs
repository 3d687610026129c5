// Stand-in for Prime31's Google Play billing plugin: billing is supported, nothing is owned and every purchase fails as not paid.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prime31
{
    public class GooglePurchase
    {
        public string productId;
    }

    public class GoogleSkuInfo
    {
        public string productId, title, price, description;
    }

    // Fields rather than events, so that a test (and only a test) can raise a paid purchase.
    public static class GoogleIABManager
    {
        public static Action billingSupportedEvent;
        public static Action<string> billingNotSupportedEvent;
        public static Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
        public static Action<string> queryInventoryFailedEvent;
        public static Action<GooglePurchase> purchaseSucceededEvent;
        public static Action<string, int> purchaseFailedEvent;
        public static Action<GooglePurchase> consumePurchaseSucceededEvent;
        public static Action<string> consumePurchaseFailedEvent;

        static GoogleIABManager()
        {
            UnityEngine.Engine.OnReset += () =>
            {
                billingSupportedEvent = null;
                billingNotSupportedEvent = queryInventoryFailedEvent = consumePurchaseFailedEvent = null;
                queryInventorySucceededEvent = null;
                purchaseSucceededEvent = consumePurchaseSucceededEvent = null;
                purchaseFailedEvent = null;
            };
        }
    }

    public static class GoogleIAB
    {
        // Google Play's "user cancelled" response: the purchase was not paid.
        const int NotPaid = 1;

        public static void enableLogging(bool shouldEnable) { }

        public static void setAutoVerifySignatures(bool shouldVerify) { }

        public static void init(string publicKey)
        {
            GoogleIABManager.billingSupportedEvent?.Invoke();
        }

        public static void queryInventory(string[] skus)
        {
            GoogleIABManager.queryInventorySucceededEvent?.Invoke(new List<GooglePurchase>(), skus.Select(s => new GoogleSkuInfo { productId = s }).ToList());
        }

        public static void purchaseProduct(string sku)
        {
            GoogleIABManager.purchaseFailedEvent?.Invoke("Purchase of " + sku + " failed: not paid", NotPaid);
        }
    }
}

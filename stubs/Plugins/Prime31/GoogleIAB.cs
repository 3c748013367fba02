// Replacement for Prime31's Google Play in-app billing plug-in (stubs/Plugins): Google Play billing is not
// available here, so setting up answers billing-not-supported and every query, purchase and consume answers
// with its failure event.
using System;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;

namespace Prime31
{
    public static class GoogleIAB
    {
        private const string NotAvailable = "Google Play billing is not available.";

        public static void enableLogging(bool shouldEnable)
        {
        }

        public static void init(string publicKey)
        {
            // The event is raised at once, inside init; in Prime31's plug-in the billing events
            // come later, once the Google Play service has answered.
            GoogleIABManager.RaiseBillingNotSupported(NotAvailable);
        }

        public static void queryInventory(string[] skus)
        {
            GoogleIABManager.RaiseQueryInventoryFailed(NotAvailable);
        }

        /// <summary>
        /// Answers with the purchase-failed event; the error code is Google's "billing unavailable" (3).
        /// </summary>
        public static void purchaseProduct(string sku, string developerPayload)
        {
            GoogleIABManager.RaisePurchaseFailed(NotAvailable, 3);
        }

        public static void consumeProduct(string sku)
        {
            GoogleIABManager.RaiseConsumePurchaseFailed(NotAvailable);
        }
    }

    public static class GoogleIABManager
    {
        public static event Action billingSupportedEvent;

        public static event Action<string> billingNotSupportedEvent;

        public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;

        public static event Action<string> queryInventoryFailedEvent;

        public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;

        public static event Action<GooglePurchase> purchaseSucceededEvent;

        public static event Action<string, int> purchaseFailedEvent;

        public static event Action<GooglePurchase> consumePurchaseSucceededEvent;

        public static event Action<string> consumePurchaseFailedEvent;

        internal static void RaiseBillingNotSupported(string error)
        {
            if (billingNotSupportedEvent != null)
            {
                billingNotSupportedEvent(error);
            }
        }

        internal static void RaiseQueryInventoryFailed(string error)
        {
            if (queryInventoryFailedEvent != null)
            {
                queryInventoryFailedEvent(error);
            }
        }

        internal static void RaisePurchaseFailed(string error, int response)
        {
            if (purchaseFailedEvent != null)
            {
                purchaseFailedEvent(error, response);
            }
        }

        internal static void RaiseConsumePurchaseFailed(string error)
        {
            if (consumePurchaseFailedEvent != null)
            {
                consumePurchaseFailedEvent(error);
            }
        }
    }

    public class GoogleSkuInfo
    {
        public string productId { get; set; }

        public string price { get; set; }

        public string priceCurrencyCode { get; set; }
    }
}

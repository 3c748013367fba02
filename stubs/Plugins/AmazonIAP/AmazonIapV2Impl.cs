// Replacement for the Amazon In-App Purchasing plug-in (stubs/Plugins): the Amazon store is not available here,
// so user data answers NOT_SUPPORTED, product data answers with no products and every purchase answers
// FAILED.
using System.Collections.Generic;

namespace com.amazon.device.iap.cpt
{
    public delegate void GetUserDataResponseDelegate(GetUserDataResponse eventName);

    public delegate void GetProductDataResponseDelegate(GetProductDataResponse eventName);

    public delegate void GetPurchaseUpdatesResponseDelegate(GetPurchaseUpdatesResponse eventName);

    public delegate void PurchaseResponseDelegate(PurchaseResponse eventName);

    public class AmazonIapV2Impl
    {
        private static readonly AmazonIapV2Impl instance = new AmazonIapV2Impl();

        private readonly List<GetUserDataResponseDelegate> userDataListeners = new List<GetUserDataResponseDelegate>();
        private readonly List<GetProductDataResponseDelegate> productDataListeners = new List<GetProductDataResponseDelegate>();
        private readonly List<GetPurchaseUpdatesResponseDelegate> purchaseUpdatesListeners = new List<GetPurchaseUpdatesResponseDelegate>();
        private readonly List<PurchaseResponseDelegate> purchaseListeners = new List<PurchaseResponseDelegate>();

        public static AmazonIapV2Impl Instance
        {
            get { return instance; }
        }

        public void AddGetUserDataResponseListener(GetUserDataResponseDelegate responseDelegate)
        {
            userDataListeners.Add(responseDelegate);
        }

        public void AddGetProductDataResponseListener(GetProductDataResponseDelegate responseDelegate)
        {
            productDataListeners.Add(responseDelegate);
        }

        public void AddGetPurchaseUpdatesResponseListener(GetPurchaseUpdatesResponseDelegate responseDelegate)
        {
            purchaseUpdatesListeners.Add(responseDelegate);
        }

        public void AddPurchaseResponseListener(PurchaseResponseDelegate responseDelegate)
        {
            purchaseListeners.Add(responseDelegate);
        }

        public void GetUserData()
        {
            GetUserDataResponse response = new GetUserDataResponse { Status = "NOT_SUPPORTED" };
            // Listeners run at once, inside this call; in the Amazon plug-in the call only sends
            // the request, and listeners hear the store's answer later.
            foreach (GetUserDataResponseDelegate listener in userDataListeners.ToArray())
            {
                listener(response);
            }
        }

        public void GetProductData(SkusInput skusInput)
        {
            // The skus are ignored here, whereas the Amazon plug-in answers with product data for
            // the skus its store knows.
            GetProductDataResponse response = new GetProductDataResponse { ProductDataMap = new Dictionary<string, ProductData>() };
            foreach (GetProductDataResponseDelegate listener in productDataListeners.ToArray())
            {
                listener(response);
            }
        }

        public void Purchase(SkuInput skuInput)
        {
            PurchaseResponse response = new PurchaseResponse { Status = "FAILED" };
            foreach (PurchaseResponseDelegate listener in purchaseListeners.ToArray())
            {
                listener(response);
            }
        }

        /// <summary>
        /// Does nothing; the Amazon plug-in reports the receipt's fulfillment to the store.
        /// </summary>
        public void NotifyFulfillment(NotifyFulfillmentInput notifyFulfillmentInput)
        {
        }
    }

    public class SkuInput
    {
        public string Sku { get; set; }
    }

    public class SkusInput
    {
        public List<string> Skus { get; set; }
    }

    public class NotifyFulfillmentInput
    {
        public string ReceiptId { get; set; }

        public string FulfillmentResult { get; set; }
    }

    public class AmazonUserData
    {
        public string UserId { get; set; }
    }

    public class GetUserDataResponse
    {
        public string Status { get; set; }

        public AmazonUserData AmazonUserData { get; set; }
    }

    public class ProductData
    {
        public string Sku { get; set; }

        public string ProductType { get; set; }

        public string Price { get; set; }
    }

    public class GetProductDataResponse
    {
        public Dictionary<string, ProductData> ProductDataMap { get; set; }
    }

    public class GetPurchaseUpdatesResponse
    {
    }

    public class PurchaseReceipt
    {
        public string ReceiptId { get; set; }
    }

    public class PurchaseResponse
    {
        public string Status { get; set; }

        public PurchaseReceipt PurchaseReceipt { get; set; }
    }
}

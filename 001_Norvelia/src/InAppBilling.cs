/*
 * Connects the game's shop to the Google Play or Amazon in-app purchase APIs, with the static
 * BillingAPI setting choosing the store. A lazily created MonoBehaviour singleton waits for game
 * metadata to load. Init then wires up the store callbacks and the server purchase events, and a
 * report that the store is supported starts a price query that fills each ShopProduct's localized
 * prices. PurchaseProduct registers handlers for the product and asks the game server to start an
 * order. PurchaseStarted opens the store purchase with the server's token, and PurchaseVerified
 * consumes or fulfils the item and fires the completion handler. Store failures and Closed or
 * unexpected server statuses fire the failure handler instead, and the static LastActiveProductId
 * links store callbacks, which carry no product id, back to the pending order.
 */
using System;
using System.Collections.Generic;
using System.Text;

using com.amazon.device.iap.cpt;
using TorlaNex.MightAndMayhem.Client.Data;
using UnityEngine;

public class InAppBilling : MonoBehaviour {
	
	// *** Billing Vars ***
	private static int LastActiveProductId = -1;
	/// <summary>
	/// Server token from the latest PurchaseStarted, whatever its status. It is copied into the
	/// Amazon purchase record.
	/// </summary>
	private static string LastActiveOrderToken = string.Empty;
	
	// Local Cached Vars
	private static string AmazonIAPCachedPurchaseReceiptId = null;
	/// <summary>
	/// Amazon user id, set only when GetUserData reports SUCCESSFUL; otherwise it keeps its earlier
	/// value, null at start.
	/// </summary>
	private static string AmazonIAPCachedUserId = null;
		
	#region SINGLETON
	// ********** Static Variables **********
	public static InAppBilling.BillingAPIs BillingAPI = BillingAPIs.Google;
		
	public enum BillingAPIs {
		None = 0,
		Google = 1,
		Amazon = 2,
		Apple = 3,
		Facebook = 4,
		Steam = 5,
		Emulator = 6
	};
	
	// ********** Member Variables **********
	private bool BillingActive = false;
	/// <summary>
	/// Set before any subscription, so repeat or re-entrant Init calls return without adding
	/// duplicate handlers.
	/// </summary>
	private static bool BillingInitialized = false;
	
	/// <summary>
	/// Keyed by product id. A key here means an order for that product is in flight, and
	/// PurchaseProduct rejects a second request for the same id.
	/// </summary>
	public Dictionary<int, System.Action<TorlaNex.MightAndMayhem.Client.Data.OrderStatus>> PurchaseCompletedHandlers = new Dictionary<int, System.Action<TorlaNex.MightAndMayhem.Client.Data.OrderStatus>>();
	public Dictionary<int, System.Action<int>> PurchaseFailedHandlers = new Dictionary<int, System.Action<int>>();
	
	
	// ********** Static Methods **********
	public static void Init() {
		// Init is reached from GameMetadata_OnGameDataLoaded once metadata exists, because
		// billingSupportedEvent reads GameMetadata.ShopProducts.
		if (BillingInitialized == true) {
			return;
		}
		
		BillingInitialized = true;
		// Reading instance here creates the singleton GameObject if needed, since server purchase
		// results go to its instance methods.
		GameOperations.OnPurchaseStarted += instance.PurchaseStarted;
		GameOperations.OnPurchaseVerified += instance.PurchaseVerified;
		
		if (BillingAPI == BillingAPIs.Google) {
	        try {
		        // Listeners are attached before GoogleIAB.init is called, so the result callbacks
		        // have receivers when the store answers.
		        Prime31.GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		        Prime31.GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
				Prime31.GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
				Prime31.GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		        Prime31.GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
		        Prime31.GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		        Prime31.GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
		        Prime31.GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		        Prime31.GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
        
	        	string base64EncodedPublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
			
			    Prime31.GoogleIAB.enableLogging( false );
		        Prime31.GoogleIAB.init( base64EncodedPublicKey );
			}
			catch( Exception e )
			{
				// Any exception during setup goes to billingNotSupportedEvent, which leaves
				// BillingActive false and so blocks purchases.
				billingNotSupportedEvent( e.Message );
			}
		}
		else if (BillingAPI == BillingAPIs.Amazon) {
			try
			{
                // Cache the Amazon User Id
                AmazonIapV2Impl.Instance.AddGetUserDataResponseListener(AmazonIAP_OnUserDataReceived);
                AmazonIapV2Impl.Instance.AddGetProductDataResponseListener(AmazonIAP_OnProductDataReceived);
                AmazonIapV2Impl.Instance.AddGetPurchaseUpdatesResponseListener(AmazonIAP_OnPurchaseUpdatesReceived);
                AmazonIapV2Impl.Instance.AddPurchaseResponseListener(AmazonIAP_OnPurchaseResponseReceived);

            
                // The user id arrives asynchronously in AmazonIAP_OnUserDataReceived and is needed
                // only later, when a purchase response is built.
                AmazonIapV2Impl.Instance.GetUserData();
                
                // On Amazon, billing counts as supported as soon as the listeners are registered,
                // without waiting for user data, so the product price query starts at once.
                billingSupportedEvent();
                
                Debug.Log("Registering Amazon Purchase Handlers");
            }
            catch (Exception e)
            {
                billingNotSupportedEvent(e.Message);
            }
		}
	}
	
	public static void PurchaseProduct(int productId, System.Action<OrderStatus> completionHandler, System.Action<int> failedHandler) {
		
		// The checks run in order: billing active, product known, inside its date window, not
		// already pending. Every rejection calls failedHandler synchronously with the product id
		// and registers nothing.
		if( instance.BillingActive == false && BillingAPI != BillingAPIs.None ) {
			Debug.LogError("InAppBilling.PurchaseProduct: Billing has not yet been activated on this device.");
			ModalAlert.ShowAlert(Localization.GetString(3365), Localization.GetString(3366), (Action)null);
			if (failedHandler != null) { failedHandler(productId); }
			return;
		}
		
		if (GameMetadata.ShopProducts.ContainsKey(productId) == false) {
			Debug.LogError("InAppBilling.PurchaseProduct: Invalid ProductId[" + productId +"]");
			if (failedHandler != null) { failedHandler(productId); }
			return;
		}

		ShopProduct product = GameMetadata.ShopProducts[productId];
		// Both bounds are inclusive, so a request exactly at StartDate or EndDate passes. For
		// example, a request one second after EndDate shows the alert and fails.
		if (ServerTime.Now < product.StartDate || ServerTime.Now > product.EndDate) {
			Debug.LogError("InAppBilling.PurchaseProduct: Product is no longer available.");
			ModalAlert.ShowAlert(Localization.GetString(3367), Localization.GetString(3368, Localization.GetString(product.TitleId)), (Action)null);
			if (failedHandler != null) { failedHandler(productId); }
			return;
		}
		
		if (instance.PurchaseCompletedHandlers.ContainsKey(productId) == true) {
			Debug.LogError("InAppBilling.PurchaseProduct: ProductId[" + productId +"] has not yet completed.");
			ModalAlert.ShowAlert(Localization.GetString(3369), Localization.GetString(3370, Localization.GetString(product.TitleId)), (Action)null);
			if (failedHandler != null) { failedHandler(productId); }
			return;
		}
		
		// Callbacks
		ModalWaitScreen.Show(Localization.GetString(3371, Localization.GetString(product.TitleId)));
		
		// Both handlers are registered before the server request, so any later outcome, including
		// Closed, can find and remove them.
		instance.PurchaseCompletedHandlers.Add(productId, completionHandler);
		instance.PurchaseFailedHandlers.Add(productId, failedHandler);
		
		// The server's answer to RequestStartPurchase comes back through
		// GameOperations.OnPurchaseStarted into PurchaseStarted.
		LastActiveProductId = productId;
		GameOperations.RequestStartPurchase(productId);
	}
	
	/// <summary>
	/// Sets billing active, then queries the store with each product's regular SKU. Sale SKUs are
	/// not in the list, so a sale price comes from the store only if its response happens to
	/// include that SKU; otherwise the fallback formatting applies.
	/// </summary>
	private static void billingSupportedEvent()
	{
		instance.BillingActive = true;
		
		List<string> skuList = new List<string>();
		foreach (ShopProduct product in GameMetadata.ShopProducts.Values) {
			skuList.Add(product.SKU);
		}
		if (BillingAPI == BillingAPIs.Google) {
			Prime31.GoogleIAB.queryInventory(skuList.ToArray());
		}
		
		if (BillingAPI == BillingAPIs.Amazon) {
			Debug.Log("[Android AmazonIAB] billingSupportedEvent -> Querying skus");
			SkusInput mySKUsInput = new SkusInput();
			
			mySKUsInput.Skus = skuList;
			AmazonIapV2Impl.Instance.GetProductData(mySKUsInput);
		}
	}
	
	private static void billingNotSupportedEvent( string error )
	{
	}
	
	/// <summary>
	/// Matches each ShopProduct against the returned SKU details by productId. On a match it stores
	/// the currency code and the formatted store price. For example, with no match and Price 4.99,
	/// LocalizedPrice becomes "$4.99" and the symbol becomes "$".
	/// </summary>
	private static void queryInventorySucceededEvent( List<TorlaNex.MightAndMayhem.Client.Data.GooglePurchase> purchases, List<Prime31.GoogleSkuInfo> skus)
	{   
		Debug.Log( string.Format("[Android GoogleIAB] queryInventorySucceededEvent. total purchases: {0}, total skus: {1}", purchases.Count, skus.Count));
		

		// SKUs
		var skuString = "Outstanding Purchases:\n";
		foreach( var purchase in purchases )
			skuString += purchase + "\n";
			
	    skuString += "\nSKUs:\n";
		foreach( var sku in skus )
			skuString += sku + "\n";
			
		Debug.Log(skuString);
		
		foreach(ShopProduct product in GameMetadata.ShopProducts.Values) {
			
			bool containsSKU = false;
			// If several SKU entries share the productId, the last one wins.
			foreach( var sku in skus ) {
				if (product.SKU == sku.productId) {
					containsSKU = true;
					product.LocalizedCurrencySymbol = sku.priceCurrencyCode;
					product.LocalizedPrice = sku.price;
				}
			}
			
			if (containsSKU == false) {
				product.LocalizedCurrencySymbol = "$";
				product.LocalizedPrice = string.Format("${0}", product.Price);
			}

			
			containsSKU = false;
			foreach( var sku in skus ) {
				if (product.SKU_Sale == sku.productId) {
					containsSKU = true;
					product.LocalizedPrice_Sale = sku.price;
				}
			}
			
			if (containsSKU == false) {
				product.LocalizedPrice_Sale = string.Format("${0}", product.Price_Sale);
			}
		}
	}
	
	private static void queryInventoryFailedEvent( string error )
	{
	}
	
	/// <summary>
	/// Only updates the wait-screen text; verification itself happens on the server and arrives
	/// through PurchaseVerified.
	/// </summary>
	private static void purchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature )
	{
		ModalWaitScreen.Show(Localization.GetString(4906));
	}
	
	private static void purchaseSucceededEvent( TorlaNex.MightAndMayhem.Client.Data.GooglePurchase purchase ) {
		ModalWaitScreen.Show(Localization.GetString(4907));
	}
	
	/// <summary>
	/// The error text and code are ignored. The completion handler is dropped without being called,
	/// then the failure handler is invoked and removed. If nothing is pending under
	/// LastActiveProductId, it only hides the wait screen.
	/// </summary>
	private static void purchaseFailedEvent( string error, int errorCode ) {
		if (instance.PurchaseCompletedHandlers.ContainsKey(LastActiveProductId) == true) {
			instance.PurchaseCompletedHandlers.Remove(LastActiveProductId);
		}
		
		if (instance.PurchaseFailedHandlers.ContainsKey(LastActiveProductId) == true) {
			if (instance.PurchaseFailedHandlers[LastActiveProductId] != null) { instance.PurchaseFailedHandlers[LastActiveProductId](LastActiveProductId); }
			instance.PurchaseFailedHandlers.Remove(LastActiveProductId);
		}
		
		ModalWaitScreen.Hide();
	}
	
	private static void consumePurchaseSucceededEvent( TorlaNex.MightAndMayhem.Client.Data.GooglePurchase purchase )
	{
	}
	
	private static void consumePurchaseFailedEvent( string error )
	{
		// Handlers are left untouched; only the wait screen is closed.
		ModalWaitScreen.Hide();
	}

	/// <summary>
	/// Fills localized prices from Amazon's product map, falling back the same way as the Google
	/// path. The first character of the store's price string serves as the symbol, so "$0.99" gives
	/// "$".
	/// </summary>
	private static void AmazonIAP_OnProductDataReceived(com.amazon.device.iap.cpt.GetProductDataResponse data)
	{
		StringBuilder ProductData = new StringBuilder();
		foreach(KeyValuePair<string,com.amazon.device.iap.cpt.ProductData> product in data.ProductDataMap)
		{
			ProductData.AppendLine(string.Format("   ID: [{0}]  Sku: [{1}]  Type [{2}] Price [{3}]",
				product.Key, product.Value.Sku, product.Value.ProductType, product.Value.Price));
		}
		
		foreach(ShopProduct product in GameMetadata.ShopProducts.Values) {
			
				if (data.ProductDataMap.ContainsKey(product.SKU)) {
					product.LocalizedCurrencySymbol = data.ProductDataMap[product.SKU].Price[0].ToString();
					product.LocalizedPrice = data.ProductDataMap[product.SKU].Price;
				}
			
			if (data.ProductDataMap.ContainsKey(product.SKU) == false) {
				product.LocalizedCurrencySymbol = "$";
				product.LocalizedPrice = string.Format("${0}", product.Price);
			}

			
				if (data.ProductDataMap.ContainsKey(product.SKU_Sale)) {
					product.LocalizedPrice_Sale = data.ProductDataMap[product.SKU_Sale].Price;
				}
			
			if (data.ProductDataMap.ContainsKey(product.SKU_Sale) == false) {
				product.LocalizedPrice_Sale = string.Format("${0}", product.Price_Sale);
			}
		}
	}
	
	private static void AmazonIAP_OnPurchaseUpdatesReceived(com.amazon.device.iap.cpt.GetPurchaseUpdatesResponse data)
	{
	}
	
	private static void AmazonIAP_OnUserDataReceived(com.amazon.device.iap.cpt.GetUserDataResponse data)
	{
		bool returnSuccess = false;
		// NOT_SUPPORTED, FAILED and any unlisted status all leave the cached user id unchanged.
		switch(data.Status) {
		case ("SUCCESSFUL"):
			returnSuccess = true;
			break;
		case ("NOT_SUPPORTED"):
			break;
		case ("FAILED"):
			break;
		}
        
		if (returnSuccess == false) { return; }
		AmazonIAPCachedUserId = data.AmazonUserData.UserId;
	}

	private static void AmazonIAP_OnPurchaseResponseReceived(com.amazon.device.iap.cpt.PurchaseResponse data)
	{
		bool returnSuccess = false;
		// Every status other than SUCCESSFUL, including ones not listed here, takes the failure
		// path below, mirroring purchaseFailedEvent.
		switch(data.Status) {
		case ("SUCCESSFUL"):
			returnSuccess = true;
			break;
		case ("NOT_SUPPORTED"):
			break;
		case ("FAILED"):
			break;
		case ("INVALID_SKU"):
			break;
		case ("ALREADY_PURCHASED"):
			break;
		}
        
		if (returnSuccess == false) {
			if (instance.PurchaseCompletedHandlers.ContainsKey(LastActiveProductId) == true) {
				instance.PurchaseCompletedHandlers.Remove(LastActiveProductId);
			}
			
			if (instance.PurchaseFailedHandlers.ContainsKey(LastActiveProductId) == true) {
				if (instance.PurchaseFailedHandlers[LastActiveProductId] != null) { instance.PurchaseFailedHandlers[LastActiveProductId](LastActiveProductId); }
				instance.PurchaseFailedHandlers.Remove(LastActiveProductId);
			}

			ModalWaitScreen.Hide();
			return;
		}
		
		// The receipt is cached so that PurchaseVerified can report fulfilment for it. The record
		// built below combines the cached user id, this receipt and the last order token.
		AmazonIAPCachedPurchaseReceiptId = data.PurchaseReceipt.ReceiptId;
		
		AmazonPurchase purchase = new AmazonPurchase();
		purchase.AmazonUserId = AmazonIAPCachedUserId;
		purchase.AmazonPurchaseToken = AmazonIAPCachedPurchaseReceiptId;
		purchase.IsSandbox = false;
		purchase.OrderToken = LastActiveOrderToken;
		ModalWaitScreen.Show(Localization.GetString(4908));
	}
		
	/// <summary>
	/// Handles the server's reply to RequestStartPurchase. Pending opens the store purchase and
	/// returns early, leaving the wait screen and handlers in place until a store or server outcome
	/// arrives. Closed and unexpected codes drop the completion handler without calling it and
	/// invoke the failure handler.
	/// </summary>
	private void PurchaseStarted( OrderStatus orderStatus ) {
		if (GameMetadata.ShopProducts.ContainsKey(orderStatus.ProductID) == false) {
			Debug.LogError("InAppBilling.PurchaseStarted: Invalid ProductId[" + orderStatus.ProductID +"]");
			return;
		}

		ShopProduct product = GameMetadata.ShopProducts[orderStatus.ProductID];
		LastActiveOrderToken = orderStatus.Token;
	
		switch(orderStatus.StatusCode) {
		case (OrderStatusCodes.Pending):
			if (BillingAPI == BillingAPIs.Google) {
				// *** Android ***
				Prime31.GoogleIAB.purchaseProduct(product.SKU, orderStatus.Token);
			}
			if (BillingAPI == BillingAPIs.Amazon) {
				// *** Amazon ***
				SkuInput sku = new SkuInput();
				sku.Sku = product.SKU;
				// The Amazon request carries only the SKU; the order token stays in
				// LastActiveOrderToken.
				AmazonIapV2Impl.Instance.Purchase(sku);
			}
			return;
		case(OrderStatusCodes.Closed):
			ModalAlert.ShowAlert(Localization.GetString(3372), Localization.GetString(3373), (Action)null);
			if (instance.PurchaseCompletedHandlers.ContainsKey(orderStatus.ProductID) == true) { instance.PurchaseCompletedHandlers.Remove(orderStatus.ProductID); }
			if (instance.PurchaseFailedHandlers.ContainsKey(orderStatus.ProductID) == true) {
				if (instance.PurchaseFailedHandlers[orderStatus.ProductID] != null) { instance.PurchaseFailedHandlers[orderStatus.ProductID](orderStatus.ProductID); }
				instance.PurchaseFailedHandlers.Remove(orderStatus.ProductID);
			}
			break;
		default:
			Debug.LogError("OnPurchaseStarted sent with an unexpected order status "+ orderStatus.StatusCode);
			if (instance.PurchaseCompletedHandlers.ContainsKey(orderStatus.ProductID) == true) { instance.PurchaseCompletedHandlers.Remove(orderStatus.ProductID); }
			if (instance.PurchaseFailedHandlers.ContainsKey(orderStatus.ProductID) == true) {
				if (instance.PurchaseFailedHandlers[orderStatus.ProductID] != null) { instance.PurchaseFailedHandlers[orderStatus.ProductID](orderStatus.ProductID); }
				instance.PurchaseFailedHandlers.Remove(orderStatus.ProductID);
			}
			break;
		}
		ModalWaitScreen.Hide();
	}
	
	/// <summary>
	/// Handles the server's verification result for an order.
	/// </summary>
	private void PurchaseVerified( OrderStatus orderStatus ) {
		if (GameMetadata.ShopProducts.ContainsKey(orderStatus.ProductID) == false) {
			Debug.LogError("InAppBilling.PurchaseVerified: Invalid ProductId[" + orderStatus.ProductID +"]");
			return;
		}
		
		ShopProduct product = GameMetadata.ShopProducts[orderStatus.ProductID];
		
		switch(orderStatus.StatusCode) {
		case(OrderStatusCodes.Verified):
			// *** Android ***
			if (BillingAPI == BillingAPIs.Google) {
				// Consumption happens only after the server reports the order as verified, never
				// straight from the store's success event.
				Prime31.GoogleIAB.consumeProduct( product.SKU );
			}
			// *** Amazon ***
			if (BillingAPI == BillingAPIs.Amazon) {
				NotifyFulfillmentInput input = new NotifyFulfillmentInput();
				input.FulfillmentResult = "FULFILLED";
				input.ReceiptId = AmazonIAPCachedPurchaseReceiptId;
				AmazonIapV2Impl.Instance.NotifyFulfillment(input);
			}

			if (PurchaseCompletedHandlers.ContainsKey(product.ProductID) == true) {
				if (PurchaseCompletedHandlers[product.ProductID] != null) { PurchaseCompletedHandlers[product.ProductID](orderStatus); }
				PurchaseCompletedHandlers.Remove(product.ProductID);
			}
			
			if (PurchaseFailedHandlers.ContainsKey(product.ProductID) == true) {
				PurchaseFailedHandlers.Remove(product.ProductID);
			}
			break;
		case(OrderStatusCodes.Failed):	// Android only
			// Android fails and can still fail, but can still consume.
			Prime31.GoogleIAB.consumeProduct( product.SKU );
			break;
		case (OrderStatusCodes.Closed):
			ModalAlert.ShowAlert(Localization.GetString(3372), Localization.GetString(3373), (Action)null);
			if (instance.PurchaseCompletedHandlers.ContainsKey(orderStatus.ProductID) == true) { instance.PurchaseCompletedHandlers.Remove(orderStatus.ProductID); }
			if (instance.PurchaseFailedHandlers.ContainsKey(orderStatus.ProductID) == true) {
				if (instance.PurchaseFailedHandlers[orderStatus.ProductID] != null) { instance.PurchaseFailedHandlers[orderStatus.ProductID](orderStatus.ProductID); }
				instance.PurchaseFailedHandlers.Remove(orderStatus.ProductID);
			}
			break;
		default:
			Debug.LogError("OnPurchaseVerified sent with an unexpected order status "+ orderStatus.StatusCode);
			if (instance.PurchaseCompletedHandlers.ContainsKey(orderStatus.ProductID) == true) { instance.PurchaseCompletedHandlers.Remove(orderStatus.ProductID); }
			if (instance.PurchaseFailedHandlers.ContainsKey(orderStatus.ProductID) == true) {
				if (instance.PurchaseFailedHandlers[orderStatus.ProductID] != null) { instance.PurchaseFailedHandlers[orderStatus.ProductID](orderStatus.ProductID); }
				instance.PurchaseFailedHandlers.Remove(orderStatus.ProductID);
			}
			break;
		}
		ModalWaitScreen.Hide();
	}
		
	public static GameObject _singletonObject = null;
	public static InAppBilling _singleton = null;
	
    public static InAppBilling instance
	{
        get
        {
			// Finds a GameObject named "InAppBilling" or creates one under ManagerInit, then finds
			// or adds the component. GameObject.Find and AddComponent require Unity's main thread.
			if (_singletonObject == null) {
				// Seek out the Game Controller
				_singletonObject = GameObject.Find("InAppBilling");
				if (_singletonObject == null) {
					// Create the object
					_singletonObject = new GameObject("InAppBilling");
					ManagerInit.AddChild(_singletonObject.transform);
				}
			}
			
			if (_singleton == null) {
				_singleton = _singletonObject.GetComponent<InAppBilling>();
				if (_singleton == null) {
					// Found the object but not the singleton, add it.
					_singleton = _singletonObject.AddComponent<InAppBilling>();	
				}
			}
			
			return _singleton;
        }
	}
	#endregion
	
	#region EVENT_DRIVEN
		/// <summary>
		/// Each Awake adds a subscription; the BillingInitialized guard makes extra calls return at
		/// once.
		/// </summary>
		public void Awake() {
			GameMetadata.OnGameDataLoaded += GameMetadata_OnGameDataLoaded;
		}
		
		/// <summary>
		/// Static, so it can be called from the metadata-loaded event regardless of which
		/// InAppBilling component subscribed.
		/// </summary>
		public static void GameMetadata_OnGameDataLoaded() {
			if (BillingInitialized == false) {
				Init();
			}
		}
	#endregion	
}

/*
 * Shows the price, amount and any recurring bonus of one in-app gem product, and starts the store
 * purchase when the player confirms. Show checks the product id and logs an error if it is
 * unknown, then stores the id and callbacks in static fields that Awake uses to fill in the
 * labels. InAppBilling carries out the purchase and calls back into OnPurchaseCompleted or
 * OnPurchaseFailed. Both fire one of the caller's callbacks and animate the dialog out, and the
 * close button reuses the failure path.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using System;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Data;

/// <summary>
/// This class handles confirming the in-app purchase of a gem product from the game shop.
/// </summary>
public class ShopConfirmation_Gems : UI_Menu {

    // PROPERTIES: ----------------------------------------------------------

    // UI ELEMENTS

    public GameObject Background;

    public GameObject Content;

    public Image Graphic;

	public LocalizedText PackName;

	public LocalizedText PurchaseAmount;

	public LocalizedText PurchaseCost;

    public LocalizedText RecurringInfo;

	// STATE DATA

	static int cachedProductId;

    static Action cachedCompletionCallback;

    static Action cachedFailedCallback;

    bool isReady = false;


	// INITIALIZATION: ------------------------------------------------------

	public static ShopConfirmation_Gems ActiveInstance = null;

	public static void Show(int productId, Action purchaseCompletionCallback = null, Action purchaseFailedCallback = null) {
		if (ActiveInstance != null)
			return;

		if (!GameMetadata.ShopProducts.ContainsKey(productId)) {
			Debug.LogError("ShopItemConfirmation.Show: Invalid Product Id [" + productId + "]");
			return;
		}

        // Set active state
        cachedProductId = productId;
		cachedCompletionCallback = purchaseCompletionCallback;
		cachedFailedCallback = purchaseFailedCallback;
		UI_Menu.Display("ShopConfirmation_Gems", false);
		return;
	}

	public static void Hide() {
		if (ActiveInstance == null)
			return;

		ActiveInstance.Close();
	}

	protected override void Awake() {
		base.Awake();
		ActiveInstance = this;

		// Load the product data
		ShopProduct product = GameMetadata.ShopProducts[cachedProductId];

		// Set initial state
		Graphic.sprite = SpriteMap.GetSprite(product.IconID);
        // SetNativeSize resizes the image to the pixel size of the sprite just assigned.
        Graphic.SetNativeSize();
        PackName.SetText(product.TitleId);

        // Under the billing emulator the price reads FREE. Otherwise the store's localized price
        // is shown, using the sale price while the product is on sale.
        if (InAppBilling.BillingAPI == InAppBilling.BillingAPIs.Emulator) {
            PurchaseCost.SetText("FREE");
        } else {
			PurchaseCost.SetText(product.IsOnSale ? product.LocalizedPrice_Sale : product.LocalizedPrice);
		}

		// With a positive Duration the headline shows Value times Duration, so 50 and 30 give
		// +1500, and the recurring line shows the per-period +50 with localized text built from
		// the duration. Otherwise the headline shows +Value and the recurring line is blanked.
		if(product.Duration > 0) {
			PurchaseAmount.SetText("+{0}", 0, product.Value * product.Duration);
            RecurringInfo.SetText("♥ +{0} {1}", 0, product.Value, Localization.GetString(5374, product.Duration));
        } 
		else {
			PurchaseAmount.SetText("+{0}", 0, product.Value);
            RecurringInfo.SetText(" ");
        }

        // Set initial state
        DisplayUtils.SetUIObjectOpacity(Background, 0f);
        Content.transform.localPosition = (Vector3.up * (Screen.height * 2));
        StartCoroutine(OpenSequence());
    }

    IEnumerator OpenSequence() {
        isReady = false;
        LeanTween.alpha(Background.gameObject, 0.75f, 0.25f);
        yield return new WaitForSeconds(0.2f);
        LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutQuad);
        yield return new WaitForSeconds(0.3f);
        isReady = true;
    }

    IEnumerator CloseSequence() {
        isReady = false;
        LeanTween.moveLocal(Content, (Vector3.up * (Screen.height * -2)), 0.3f).setEase(LeanTweenType.easeInQuad);
        yield return new WaitForSeconds(0.2f);
        LeanTween.alpha(Background.gameObject, 0f, 0.25f);
        yield return new WaitForSeconds(0.3f);
        Close();
    }

	// EVENT HANDLING: ------------------------------------------------------

    void OnPurchaseCompleted(OrderStatus order) {
        // Only a Verified order counts as success; any other status goes to the failure callback.
        if(order.StatusCode == OrderStatusCodes.Verified) {
            SoundManager.ExecuteSoundEvent("OnPurchase");

            if (cachedCompletionCallback != null) {
                cachedCompletionCallback();
            }
        } else {
            if (cachedFailedCallback != null) {
                cachedFailedCallback();
            }
        }
        
        StartCoroutine(CloseSequence());
    }

	/// <summary>
	/// Runs the failure callback and closes, and it is also the path the close button takes.
	/// </summary>
	void OnPurchaseFailed(int productId) {
		if(cachedFailedCallback != null)
			cachedFailedCallback();

        StartCoroutine(CloseSequence());
	}

    // UI EVENT HANDLING: ---------------------------------------------------

    public void OnPurchaseTapped() {
        if (!isReady)
            return;

        // Input is locked before the asynchronous purchase so that repeated taps cannot start a
        // second one, and the completion or failure handler then closes the dialog.
        isReady = false;
        InAppBilling.PurchaseProduct(cachedProductId, OnPurchaseCompleted, OnPurchaseFailed);
    }

    public void OnCloseTapped() {
        if (!isReady)
            return;

        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        // Cancelling is reported to the caller exactly like a failed purchase.
        OnPurchaseFailed(cachedProductId);
	}

}

/*
 * Offers the smallest gem pack that covers a requested quantity and buys it through InAppBilling.
 * Show clamps the quantity to at least 1 and stores it, along with three result callbacks, in
 * statics before displaying the menu; Awake reads them to pick a product and fill in the texts.
 * When no pack qualifies, the modal switches to a mode in which the purchase button opens
 * ShopMenu_Treasure. Billing results come back through OnPurchaseCompleted or OnPurchaseFailed,
 * which forward to the stored callbacks and close.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;



public class ModalGemOffer : UI_Menu
{

    public GameObject Background = null;
    public GameObject Content = null;
    public LocalizedText Description = null;
    public LocalizedText PurchaseCost = null;
    public Image Icon = null;

    private static ModalGemOffer ActiveInstance = null;
    private static int cachedQuantity = 0;
    private static Action<OrderStatus> purchaseCompletionCallback = null;
    private static Action<int> purchaseFailedCallback = null;
    private static Action purchaseCanceledCallback = null;
    private bool shopOverride = false;
    private ShopProduct selectedProduct = null;
    private bool isReady = false;

    public static void Show(int quantity, Action<OrderStatus> completionCallback = null, Action<int> failedCallback = null, Action canceledCallback = null)
    {
        if (ActiveInstance != null)
            return;

        // A quantity of 0 or -5 becomes 1.
        cachedQuantity = (quantity < 1) ? 1 : quantity;
        // All three callbacks are replaced on every Show, including with null, so no callback from
        // an earlier offer survives.
        purchaseCompletionCallback = completionCallback;
        purchaseFailedCallback = failedCallback;
        purchaseCanceledCallback = canceledCallback;
        UI_Menu.Display("ModalGemOffer");
    }

    public static void Hide()
    {
        if (ActiveInstance == null)
            return;
        ActiveInstance.Close();
    }

    protected override void Awake()
    {
        base.Awake();
        ActiveInstance = this;

        ShopProduct product = null;
        var shopProducts = GameMetadata.ShopProducts.Values.ToList();
        // OrderBy is stable, so products end up ordered by Value, and packs with the same Value
        // stay in ascending Price order from this sort.
        shopProducts.Sort((x, y) => { return x.Price.CompareTo(y.Price); });
        foreach (ShopProduct item in shopProducts.OrderBy(o => o.Value))
        {
            // Products with a Duration and products with Value 0 are never offered. The first
            // remaining product whose Value reaches the quantity is the smallest that covers it;
            // with values 100, 500 and 1200 and a need of 320, the 500 pack is chosen.
            if (item.Duration > 0)
                continue;
            if (item.Value == 0)
                continue;
            if (item.Value >= cachedQuantity)
            {
                product = item;
                break;
            }
        }

        // No qualifying pack: fixed texts are shown, selectedProduct stays null and shopOverride
        // sends the purchase tap to the shop. The early return skips the icon setup.
        if (product == null)
        {
            Description.SetText(2639);
            PurchaseCost.SetText(3268);
            shopOverride = true;
            DisplayUtils.SetUIObjectOpacity(Background, 0f);
            Content.transform.localPosition = Vector3.up * (Screen.height * 2);
            StartCoroutine(OpenSequence());
            return;
        }

        selectedProduct = product;

        Icon.sprite = SpriteMap.GetSprite(product.IconID);
        Icon.SetNativeSize();

        // Under the emulator billing API, the cost reads "FREE" and the description is shown
        // without a price.
        if (InAppBilling.BillingAPI == InAppBilling.BillingAPIs.Emulator)
        {
            Description.SetText(product.DescriptionId);
            PurchaseCost.SetText("FREE");
        }
        else
        {
            // When on sale, the sale price is used both in the formatted description and in the
            // cost label.
            if (product.IsOnSale)
            {
                Description.SetText(3269, Localization.GetString(product.DescriptionId), product.LocalizedPrice_Sale);
                PurchaseCost.SetText(product.LocalizedPrice_Sale);
            }
            else
            {
                Description.SetText(3270, Localization.GetString(product.DescriptionId), product.LocalizedPrice);
                PurchaseCost.SetText(product.LocalizedPrice);
            }
        }

        DisplayUtils.SetUIObjectOpacity(Background, 0f);
        Content.transform.localPosition = Vector3.up * (Screen.height * 2);

        StartCoroutine(OpenSequence());
    }

    private IEnumerator OpenSequence()
    {
        isReady = false;

        LeanTween.alpha(Background.gameObject, 0.5f, 0.25f);

        yield return new WaitForSeconds(0.2f);

        LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutExpo);

        yield return new WaitForSeconds(0.3f);

        isReady = true;
    }

    private IEnumerator CloseSequence()
    {
        isReady = false;

        LeanTween.moveLocal(Content, Vector3.up * (Screen.height * -2), 0.3f).setEase(LeanTweenType.easeInExpo);

        yield return new WaitForSeconds(0.2f);

        LeanTween.alpha(Background.gameObject, 0f, 0.25f);

        yield return new WaitForSeconds(0.3f);
        Close();
    }

    private void OnPurchaseCompleted(OrderStatus order)
    {
        // Only a Verified status counts as success; any other status goes to the failure callback
        // with the order's product id.
        if (order.StatusCode == OrderStatusCodes.Verified)
        {
            SoundManager.ExecuteSoundEvent("OnPurchase");
            if (purchaseCompletionCallback != null)
                purchaseCompletionCallback(order);
        }
        else
        {
            if (purchaseFailedCallback != null)
                purchaseFailedCallback(order.ProductID);
        }

        // Closes after any outcome, success or failure.
        StartCoroutine(CloseSequence());
    }

    /// <summary>
    /// Billing calls this when a purchase fails before producing an order; only the product id is
    /// forwarded.
    /// </summary>
    private void OnPurchaseFailed(int productId)
    {
        if (purchaseFailedCallback != null)
            purchaseFailedCallback(productId);

        StartCoroutine(CloseSequence());
    }

    // Event Handlers
    public void OnPurchaseTapped()
    {
        if (!isReady)
            return;
        if (shopOverride)
            ShopMenu_Treasure.Show();
        else
            InAppBilling.PurchaseProduct(selectedProduct.ProductID, OnPurchaseCompleted, OnPurchaseFailed);
    }

    public void OnCloseTapped()
    {
        if (!isReady)
            return;
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        // The cancel callback runs only from this button, not when a purchase fails.
        if (purchaseCanceledCallback != null)
            purchaseCanceledCallback();
        StartCoroutine(CloseSequence());
    }
}

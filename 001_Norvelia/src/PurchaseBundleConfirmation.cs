/*
 * Confirmation dialog for buying a shop bundle. Show accepts only a known bundle id, stores it
 * with the completion and cancel callbacks in statics, and opens the menu. Awake reads the stored
 * id to fill the name, description, price, icon and a purchase-type note, then animates the dialog
 * in. Tapping purchase runs the completion callback and tapping close runs the cancel callback;
 * both then play the close animation, during which isReady is false.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PurchaseBundleConfirmation : UI_Menu
{
    // Custom UI elements
    public GameObject Background = null;
    public GameObject Content = null;
    public LocalizedText Name = null;
    public LocalizedText Description = null;
    public LocalizedText Cost = null;
    public LocalizedText PurchaseInfo = null;
    public Image Image = null;

    // Active instance
    private static Action CompletionHandler = null;
    private static Action CanceledHandler = null;
    private static PurchaseBundleConfirmation ActiveInstance = null;

    private bool isReady = false;

    // Cache
    private static int cachedBundleId = 0;

    // Menu functions
    public static void Show(int bundleId, Action completionHandler, Action canceledHandler)
    {
        // Prevent two duplicate instances
        if (ActiveInstance != null)
        {
            return;
        }

        // Unknown bundle ids are dropped without opening the dialog, which is what lets Awake
        // index ShopProducts by cachedBundleId without its own ContainsKey check.
        if (!GameMetadata.ShopProducts.ContainsKey(bundleId))
        {
            return;
        }

        PurchaseBundleConfirmation.cachedBundleId = bundleId;
        PurchaseBundleConfirmation.CompletionHandler = completionHandler;
        PurchaseBundleConfirmation.CanceledHandler = canceledHandler;

        Display("PurchaseBundleConfirmation", false);
    }
    public static void Hide()
    {
        // Do not close a non-existing instance
        if (ActiveInstance == null)
        {
            return;
        }

        ActiveInstance.Close();
    }

    // Lifetime
    protected override void Awake()
    {
        base.Awake();

        ActiveInstance = this;

        TorlaNex.MightAndMayhem.Client.Data.ShopProduct product = GameMetadata.ShopProducts[PurchaseBundleConfirmation.cachedBundleId];

        Name.SetText(product.TitleId);
        Description.SetText(product.DescriptionId);

        // FREE-BILLING
        if(InAppBilling.BillingAPI == InAppBilling.BillingAPIs.Emulator)
        {
            Cost.SetText("FREE");
        }
        else
        {
            // Outside emulator billing, the sale price replaces the regular price while the
            // product is on sale.
            Cost.SetText(product.IsOnSale ? product.LocalizedPrice_Sale : product.LocalizedPrice);
        }

        Image.sprite = SpriteMap.GetSprite(product.IconID);
        Image.SetNativeSize();

        // Cash and Points get a single space, while Gems and Stamina get a localized string by id;
        // any other type leaves the text as it is.
        switch (product.PurchaseType)
        {
            case TorlaNex.MightAndMayhem.Client.Data.ShopProduct.PurchaseTypes.Cash:
                PurchaseInfo.SetText(" ");
                break;
            case TorlaNex.MightAndMayhem.Client.Data.ShopProduct.PurchaseTypes.Gems:
                PurchaseInfo.SetText(5368);
                break;
            case TorlaNex.MightAndMayhem.Client.Data.ShopProduct.PurchaseTypes.Points:
                PurchaseInfo.SetText(" ");
                break;
            case TorlaNex.MightAndMayhem.Client.Data.ShopProduct.PurchaseTypes.Stamina:
                PurchaseInfo.SetText(2636);
                break;
        }
        
        DisplayUtils.SetUIObjectOpacity(Background, 0.0f);
        // Starts the content two screen heights up. OpenSequence then fades the background to 0.9
        // and slides the content to its rest position, enabling taps after about 0.5 seconds.
        Content.transform.localPosition = Vector3.up * (Screen.height * 2);

        StartCoroutine(this.OpenSequence());
    }

    // Animations
    private IEnumerator OpenSequence()
    {
        this.isReady = false;

        LeanTween.alpha(Background.gameObject, 0.9f, 0.25f);
        yield return new WaitForSeconds(0.2f);

        LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutQuad);
        yield return new WaitForSeconds(0.3f);

        this.isReady = true;
    }
    private IEnumerator CloseSequence()
    {
        this.isReady = false;

        LeanTween.moveLocal(Content, Vector3.up * (-Screen.height * 2), 0.3f).setEase(LeanTweenType.easeInQuad);
        yield return new WaitForSeconds(0.2f);

        LeanTween.alpha(Background.gameObject, 0.0f, 0.25f);
        yield return new WaitForSeconds(0.3f);

        Close();
    }

    // Callbacks
    public void OnPurchaseTapped()
    {
        if (!this.isReady)
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("Submit");

        // Forward purchase request
        if (CompletionHandler != null)
        {
            // The callback runs before the close animation starts, while the dialog is still on
            // screen.
            CompletionHandler();
        }

        // StartCoroutine runs CloseSequence up to its first yield straight away, so isReady is
        // already false when this returns and further taps are ignored.
        StartCoroutine(this.CloseSequence());
    }
    public void OnCloseTapped()
    {
        if (!this.isReady)
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("MenuClick");

        if (CanceledHandler != null)
        {
            CanceledHandler();
        }

        StartCoroutine(this.CloseSequence());
    }
}

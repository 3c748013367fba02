/*
 * Shows one shop bundle with its sale tag, title, cost label and icon. Set looks up the product
 * and searches the account's verified purchase orders for a matching product id. When one is
 * found, the product's purchase type picks the cost label; otherwise the price is shown. Under the
 * emulator billing API the price reads "FREE".
 */
using UnityEngine;
using UnityEngine.UI;

using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

public class BundleShopNode : MonoBehaviour
{
    public LocalizedText Name;
    public LocalizedText Cost;

    public Image Image;

    public GameObject SaleTag;

    public void Set(int bundleId)
    {
        ShopProduct product = GameMetadata.ShopProducts[bundleId];

        // A null product leaves the node unchanged.
        if (product == null)
        {
            return;
        }

        // The tag shows if either a sale on all bundles or a sale for this product id exists.
        SaleTag.SetActive(GameMetadata.GetSaleForSaleType(SaleTypes.BUNDLE_ALL, 0) != null || GameMetadata.GetSaleForSaleType(SaleTypes.BUNDLE_ID, product.ProductID) != null);

        Name.SetText(product.TitleId);

        VerifiedPurchaseOrder verifiedPO = null;

        // The first order with a matching product id is used.
        foreach (VerifiedPurchaseOrder po in Account.account.VerifiedPurchaseOrders)
        {
            if (po.ProductId == bundleId)
            {
                verifiedPO = po;
                break;
            }
        }

        if (verifiedPO != null)
        {
            // Purchase types not listed here leave the cost label as it was.
            switch (product.PurchaseType)
            {
                // Bundles that can be bought again still show their price after a purchase.
                case ShopProduct.PurchaseTypes.Purchased:
                case ShopProduct.PurchaseTypes.PurchasedRepeatable:
                    Cost.SetText(InAppBilling.BillingAPI == InAppBilling.BillingAPIs.Emulator ? "FREE" : (product.IsOnSale ? product.LocalizedPrice_Sale : product.LocalizedPrice));
                    Cost.cachedTransform.localScale = Vector3.one;
                    Cost.alpha = 1f;
                    break;

                case ShopProduct.PurchaseTypes.PurchasedOnce:
                    Cost.SetText(2272);     // Purchased
                    Cost.cachedTransform.localScale = Vector3.one;
                    Cost.alpha = 1f;
                    break;

                case ShopProduct.PurchaseTypes.PurchasedOnceSandboxOnly:
                    Cost.SetText(5378);     // Unlocked
                    Cost.cachedTransform.localScale = Vector3.one;
                    Cost.alpha = 1f;
                    break;
            }
        }
        else
        {
            Cost.SetText(InAppBilling.BillingAPI == InAppBilling.BillingAPIs.Emulator ? "FREE" : (product.IsOnSale ? product.LocalizedPrice_Sale : product.LocalizedPrice));
            Cost.cachedTransform.localScale = Vector3.one;
            Cost.alpha = 1f;
        }

        // SetNativeSize resizes the image to the loaded sprite's own size.
        Image.sprite = SpriteMap.GetSprite(product.IconID);
        Image.SetNativeSize();
    }
}

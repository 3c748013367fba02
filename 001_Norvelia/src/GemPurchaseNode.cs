using TorlaNex.MightAndMayhem.Client.Data;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shop node for handling purchase operations of gems.
/// This is intended to be used within the Shop scene.
/// </summary>
public class GemPurchaseNode : MonoBehaviour
{
    public LocalizedText	Name;
    public LocalizedText	Description;
    public LocalizedText	Price;
    public LocalizedText	Header;
    public LocalizedText    RecurringAmount;
    public LocalizedText    RecurringDuration;
    public Image   		Icon;
    public GameObject		SaleFlag;
    public GameObject		RecurringInfo;

    /// <summary>
    /// Sets the values of this node.
    /// </summary>
    /// <param name="id">Identifier.</param>
    public void			Set(int id)
    {
        // the product is missing from the metadata
        if (!GameMetadata.ShopProducts.ContainsKey(id))
        {
            // An unknown id leaves every field showing its previous values.
            Debug.LogError("iShopItem.Set : Invalid Product ID [" + id + "]");
            return;
        }

        // get the product based on the id
        ShopProduct product = GameMetadata.ShopProducts [id];

        // set the name
        Name.SetText(product.TitleId);

        // check to see if the purchase was already made by the player
        bool purchasedBefore = false;
        // Any verified order for this product id counts, whatever its amount.
        foreach (VerifiedPurchaseOrder order in Account.account.VerifiedPurchaseOrders)
        {
            if (order.ProductId != id)
                continue;

            purchasedBefore = true;
            break;
        }

        if (purchasedBefore)
        {
            // A prior purchase takes precedence over the emulator and sale prices.
            Price.SetText(2272);
        }
        // on emulator? mark as free
        else if (InAppBilling.BillingAPI == InAppBilling.BillingAPIs.Emulator)
        {
            Price.SetText("FREE");
        }
        else
        {
            Price.SetText(product.IsOnSale ? product.LocalizedPrice_Sale : product.LocalizedPrice);
        }

        // set the icon
        Icon.sprite = SpriteMap.GetSprite(product.IconID);
        Icon.SetNativeSize();

        // The header is chosen by product.ProductID, not by the id argument. Every other product
        // gets a single space.
        if (product.ProductID == 2)
        {
            Header.SetText(4809);
        }
        else if (product.ProductID == 3)
        {
            Header.SetText(4811);
        }
        else if (product.ProductID == 6)
        {
            Header.SetText(5377);
        }
        else
        {
            Header.SetText(" ");	
        }



        if (product.Duration > 0)
        {
            // Recurring products show the total, Value × Duration, so Value 50 with Duration 30
            // shows "+1500". The recurring row shows the per-period Value and the Duration.
            Description.SetText("+{0}", 0, (product.Value * product.Duration));
            RecurringInfo.SetActive(true);
            RecurringAmount.SetText("+{0}", product.Value.ToString());
            RecurringDuration.SetText(5374, product.Duration.ToString());
        }
        else
        {
            Description.SetText("+{0}", 0, product.Value);
            RecurringInfo.SetActive(false);
        }

        // handle sale stuff
        SaleFlag.SetActive(product.IsOnSale);
    }



}

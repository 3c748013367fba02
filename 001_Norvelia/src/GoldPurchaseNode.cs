using TorlaNex.MightAndMayhem.Client.Data;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shop node for handling purchase operations of gold.
/// This is intended to be used within the Shop scene.
/// </summary>
public class GoldPurchaseNode : MonoBehaviour
{
    public LocalizedText	Name;
    public LocalizedText	Description;
    public LocalizedText	Price;
    public Image			Icon;
    public GameObject		SaleFlag;

    /// <summary>
    /// Sets the values of this node.
    /// </summary>
    /// <param name="fillAmount">fill amount.</param>
    public void		Set(float fillAmount)
    {
        // get the amount of gold a full account could have
        int fullAmount = Account.account.GetGoldStorageAmount(fillAmount);

        // adjust the cost
        int baseCost = DataUtils.ConvertGoldToGems(fullAmount);
        // The sale adjustment is applied to the gem cost converted from the gold amount.
        int finalCost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.GOLD_FILL, baseCost);

        // Only a fillAmount of exactly 1f picks the full name and the "goldbox" icon. Any other
        // value uses the partial ones.
        Name.SetText(fillAmount == 1f ? 2675 : 2674);
        Description.SetText("+{0}", 0, fullAmount);

        // update the text
        Price.SetText(finalCost.ToString());

        // set the icon
        Icon.sprite = SpriteMap.GetSprite(fillAmount == 1f ? "goldbox" : "goldbag");
        Icon.SetNativeSize();

        // The sale flag shows only when the adjustment actually changed the cost.
        SaleFlag.SetActive(baseCost != finalCost);
    }



}

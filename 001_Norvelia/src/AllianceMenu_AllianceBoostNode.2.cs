/*
 * Fills one alliance boost entry in the shop: the icon, the name, and a description with the
 * duration. It then shows either the active state with the time left or the buy state with the
 * price after sales. The buy button and the sale tag appear only when the boost is not active.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using UnityEngine;
using UnityEngine.UI;

public class AllianceMenu_AllianceBoostNode : MonoBehaviour
{
    public LocalizedText Name;
    public LocalizedText Description;
    public LocalizedText Cost;
    public LocalizedText Timer;
    public LocalizedText Status;
    public GameObject SaleTag;
    public RawImage Graphic;
    public GameObject BuyButton;

    //----------------------------------
    public void Set(int boostId)
    {
        if (!GameMetadata.AllianceBoosts.ContainsKey(boostId))
            return;

        AllianceBoost boost = GameMetadata.AllianceBoosts[boostId];

        DisplayUtils.SetAllianceBoostIcon(boost, Graphic);

        Name.SetText(boost.NameId);
        Description.SetText(2271, Localization.GetString(boost.DescriptionId), DisplayUtils.ConvertSecondsToLongTimeString(boost.Duration));

        if (Account.HasActiveAllianceBoost(boostId))
        {
            BuyButton.gameObject.SetActive(false);
            SaleTag.SetActive(false);

            AllianceBoostData boostData = Account.Alliance.Boosts[boostId];

            // The time left is the duration minus the whole seconds since the start on server
            // time. It is computed once per Set and does not tick.
            int timeRemaining = boost.Duration - (int)(ServerTime.Now - boostData.StartTime).TotalSeconds;

            Status.SetText(2272);
            Timer.SetText("<color=#99ff99ff>{0}</color>", DisplayUtils.ConvertSecondsToTimeString(timeRemaining));
        }
        else
        {
            BuyButton.gameObject.SetActive(true);
            
            // Two sale adjustments are chained. The adjustment for this boost comes first, then
            // the general alliance adjustment is applied to its result.
            int cost = boost.Cost;
            cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.AllianceBoost, cost, boost.Id);
            cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.Alliance, cost, 0);

            // The tag shows when either of the two sales used for the price exists.
            SaleTag.SetActive(GameMetadata.GetSaleForSaleType(SaleTypes.Alliance) != null || GameMetadata.GetSaleForSaleType(SaleTypes.AllianceBoost, boost.Id) != null);
            Cost.SetText(cost.ToString());
            Status.SetText(" ");
            Timer.SetText(" ");
        }
    }
}

using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using TorlaNex.MightAndMayhem.Client.Data;

/// <summary>
/// A shop row for a single alliance boost. It shows the icon, name, cost and status, and refreshes
/// the cost and status once a second while its text controls exist.
/// </summary>
public class AllianceMenu_AllianceBoostNode : MonoBehaviour
{
    /** The image control used to display the boost icon. */
    public RawImage Icon = null;
    /** The text control used to report the status of the corresponding boost. */
    public LocalizedText Status = null;
    /** The text control used to report the name of the corresponding boost. */
    public LocalizedText Name = null;
    /** The text control used to report the cost of this boost. */
    public LocalizedText Cost = null;
    /** The text control used to describe the boost and its duration. */
    public LocalizedText Description = null;

    /** The identifier of the AllianceBoost that this menu node is representing. */
    private int boostId = -1;
    /** Whether or not the display is currently refreshing. */
    private bool refreshing = false;

    /**
     * Readies this control to show the status of the specified boost.
     * 
     * @param identifier The identifier of the boost to display.
     */
    public void Set(int identifier)
    {
        // The identifier must be a key of GameMetadata.AllianceBoosts; the indexer below throws
        // for an unknown id.
        boostId = identifier;
        AllianceBoost boost = GameMetadata.AllianceBoosts[boostId];

        DisplayUtils.SetAllianceBoostIcon(boost, Icon);
        Name.SetText(boost.NameId);
        Description.SetText(2271, Localization.GetString(boost.DescriptionId), DisplayUtils.ConvertSecondsToLongTimeString(boost.Duration));

        string cost, status;
        GetDisplayInfo(boost, out cost, out status);
        Cost.SetText(cost);
        Status.SetText(status);

        // The refreshing flag is set by the running coroutine and cleared when its loop ends, so
        // calling Set again on a live node goes through this branch before a new refresh starts.
        if ( refreshing )
        {
            StopCoroutine(Refresh());
        }
        StartCoroutine(Refresh());
    }

    /** Method to update and apply the display on a constant basis. */
    private IEnumerator Refresh()
    {
        refreshing = true;

        string cost, status;
        AllianceBoost boost;
        // The loop runs only while both text controls still exist; Unity's overloaded bool test
        // turns false once they are destroyed, so the coroutine ends on its own when the node is
        // torn down.
        while ( Cost && Status )
        {
            // The boost is looked up again on every pass rather than cached, so each one-second
            // tick reflects the metadata and account state current at that moment.
            boost = GameMetadata.AllianceBoosts[boostId];
            GetDisplayInfo(boost, out cost, out status);
            Cost.SetText(cost);
            Status.SetText(status);
            yield return new WaitForSeconds(1);
        }

        refreshing = false;
    }

    /**
     * Method that is invoked when the user taps the activation button and indicates they intend to purchase access to this boost.
     */
    public void OnPurchaseTapped()
    {
        // The identifier stays at -1 until Set is called, so taps on an unset node are ignored.
        if ( boostId >= 0 )
        {
            // The purchase is routed through the open alliance menu, which reads the boost id from
            // this node's game object id assigned when the node was created.
            AllianceMenu.ActiveInstance.OnPurchaseAllianceBoostTapped(gameObject);
        }
    }

    /**
     * Method to get the text that should be displayed in the menu indicating the purhcase cost of this boost.
     * 
     * @param boost The alliance boost whose display info is to be obtained.
     * @param cost The text to be displayed in the cost section of the display.
     * @param status The text to be displayed in the button when in the current availability/activation state.
     */
    private void GetDisplayInfo(AllianceBoost boost, out string cost, out string status)
    {
        // A missing boost yields empty strings so the caller can still assign both texts without a
        // null check.
        if ( boost == null )
        {
            cost = "";
            status = "";
            return;
        }

        // The starting cost is overwritten by TryGetCost; if that call fails, the value is not
        // used because the else branch shows a placeholder instead.
        int gemCost = boost.Cost;
        DurationSpecifier duration = TimeSpan.FromHours(0);
        // A failed lookup of the standard duration marks the boost as locked. Only a successful
        // lookup leads to a numeric cost and one of the purchase, unlock, activate or active
        // labels.
        if ( boost.StandardDuration.TryGetCost(out gemCost, out duration) )
        {
            // Status precedence: an active boost shows as active first, then a purchased but
            // inactive one can be activated, and otherwise the label depends on whether buying it
            // incurs a penalty.
            if ( !Account.HasActiveAllianceBoost(boost.Id) )
            {
                bool available = Account.HasPurchasedAllianceBoost(boost.Id);
                if ( !available )
                {
                    if ( boost.IncursPenalty )
                    {
                        status = Localization.GetString(LocalizationKeys.PURCHASE_N);
                    }
                    else
                    {
                        status = Localization.GetString(LocalizationKeys.UNLOCK);
                    }
                }
                else
                {
                    status = Localization.GetString(LocalizationKeys.ACTIVATE_N);
                }
            }
            else
            {
                status = Localization.GetString(LocalizationKeys.ACTIVE);
            }
            // The displayed cost is the sale-adjusted figure for the alliance boost sale type, not
            // the raw cost from the duration lookup.
            gemCost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.ALLIANCE_BOOST_ALL, gemCost);
            cost = gemCost.ToString();
        }
        else
        {
            cost = "---";
            status = Localization.GetString(LocalizationKeys.LOCKED);
        }
    }
}

/*
 * Shows one battle flag in a shop list. Set fills the name, description and icon from game
 * metadata, then shows either an owned-status label or a sale-adjusted price with its currency
 * icon. Start subscribes to three account events and OnDestroy removes the same handlers. Each
 * handler re-runs Set with the remembered flag id, so the node redraws when the active flag
 * changes or when this flag is added to the account.
 */
using UnityEngine;
using UnityEngine.UI;

using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

public class BattleFlagShopNode : MonoBehaviour
{
    public LocalizedText Name;
    public LocalizedText Description;
    public LocalizedText Requirement;
    public LocalizedText Price;

    public RawImage Icon;
    public Image Starburst;

    public Image CurrencyType;
    public GameObject SaleTag;

    /// <summary>
    /// Remembered by Set so the account event handlers can redraw the same flag. It holds -1 until
    /// Set has accepted a valid id.
    /// </summary>
    private int flagId = -1;

    private void Start()
    {
        Account.BattleFlagActivated += OnActiveFlagChanged;
        Account.BattleFlagDeactivated += OnActiveFlagChanged;
        Account.BattleFlagAdded += OnBattleFlagAdded;
    }

    private void OnDestroy()
    {
        Account.BattleFlagActivated -= OnActiveFlagChanged;
        Account.BattleFlagDeactivated -= OnActiveFlagChanged;
        Account.BattleFlagAdded -= OnBattleFlagAdded;
    }

    // Update the price to 'Active' or 'Equipped' on flag activation/deactivation
    private void OnActiveFlagChanged()
    {
        Set(flagId);
    }

    // If the new battle flag is unlocked, update for sales changes
    private void OnBattleFlagAdded(int id)
    {
        // Additions of other flags are ignored. Only the flag this node shows is redrawn, which
        // picks up its new owned state.
        if (flagId != id)
        {
            return;
        }

        Set(flagId);
    }

    public void Set(int id)
    {
        // Unknown ids are rejected before flagId changes, so the node keeps its previous flag and
        // display.
        if (!GameMetadata.BattleFlags.ContainsKey(id))
        {
            Debug.LogError("iShopBattleFlag.Set : Invalid BattleFlag ID [" + id + "]");
            return;
        }

        flagId = id;

        BattleFlag data = GameMetadata.BattleFlags[id];

        Name.SetText(data.NameId);
        Description.SetText(data.DescriptionId);
        DisplayUtils.SetBattleFlagIcon(data.BattleFlagID, Icon);
        DisplayUtils.SetAlpha(Icon, 1f);

        if (Requirement != null)
        {
            Requirement.SetText(" ");
        }

        Starburst.enabled = true;

        // Owned flags hide the sale tag and currency icon. The label then depends only on whether
        // this flag is the account's active one.
        if (Account.HasBattleFlag(id))
        {
            SaleTag.SetActive(false);
            CurrencyType.gameObject.SetActive(false);

            // Account owns battle flag, if active show 'Active', otherwise show 'Equipped'
            Price.SetText((Account.ActiveBattleFlag.BattleFlagID == id) ? 3241 : 3242);
        }
        else
        {
            int cost = data.PurchaseCost;

            // Battle Flags are the only ShopItem where CurrencyType might not be Fame
            if (data.CurrencyTypeID == CurrencyTypes.Influence)
            {
                // Influence-priced flags only consult the flag-specific influence sale, with one
                // cost adjustment.
                SaleTag.SetActive(GameMetadata.GetSaleForSaleType(SaleTypes.BattleFlagInfluence, flagId) != null);
                cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.BattleFlagInfluence, cost, flagId);
            }
            else
            {
                // Fame-priced flags show the tag if either the store-wide sale or this flag's fame
                // sale exists. Two adjustments are chained, so the store-wide one receives the
                // cost the flag sale already adjusted.
                SaleTag.SetActive(GameMetadata.GetSaleForSaleType(SaleTypes.AllShopItems, 0) != null || GameMetadata.GetSaleForSaleType(SaleTypes.BattleFlagFame, flagId) != null);
                cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.BattleFlagFame, cost, flagId);
                cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.AllShopItems, cost, 0);
            }

            CurrencyType.gameObject.SetActive(true);
            DisplayUtils.SetCurrencyIcon(CurrencyType, data.CurrencyTypeID);

            Price.SetText(cost.ToString());
        }
    }
}

/*
 * Lists battle boosts from game metadata as shop nodes and starts their purchase. Awake hides the
 * template and calls RebuildShop, which clears the grid and clones the template once for each
 * boost that passes the filters. Each clone carries its boost ID. OnNodeTapped reads that ID back,
 * prices the boost, and either warns about too few gems or opens the boost confirmation. That
 * confirmation's completion callback rebuilds the list.
 */
using System.Collections.Generic;
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

public class ShopMenu_BattleBoosts : UI_Menu
{

#region Variables

    public GameObject Grid;
    public GameObject BoostTemplate;

    public static ShopMenu_BattleBoosts ActiveInstance = null;

#endregion Variables

#region Functions

    public static void Show()
    {
        if (ActiveInstance != null)
        {
            return;
        }

        Display("ShopMenu_BattleBoosts", true);
    }

    public static void Hide()
    {
        if (ActiveInstance == null)
        {
            return;
        }

        ActiveInstance.Close();
    }

    protected override void Awake()
    {
        base.Awake();

        MenuBarTopMain.Set(MenuBarTopMain.State.Shop);
        MenuBarBottomMain.Set(MenuBarBottomMain.State.Wallet);
        ModalQuickTab.Create();

        ActiveInstance = this;

        // The template stays hidden; each clone is switched on separately in CreateShopNode.
        BoostTemplate.SetActive(false);

        RebuildShop();
    }

    private void RebuildShop()
    {
        DestroyImmediateChildren(Grid);

        List<BattleBoost> list1 = new List<BattleBoost>();
        List<BattleBoost> list2 = new List<BattleBoost>();
        foreach (BattleBoost value in GameMetadata.BattleBoosts.Values)
        {
            if (value.TrophyRequirement > 0)
            {
                list2.Add(value);
            }
            else
            {
                list1.Add(value);
            }
        }

        // Level-gated boosts come first by level, then trophy-gated boosts by trophy count; for
        // example boosts at level 5, level 1 and 200 trophies are listed as level 1, level 5, 200
        // trophies.
        list1.Sort((BattleBoost x, BattleBoost y) =>
        {
            return x.LevelRequirement.CompareTo(y.LevelRequirement);
        });
        list2.Sort((BattleBoost x, BattleBoost y) =>
        {
            return x.TrophyRequirement.CompareTo(y.TrophyRequirement);
        });

        List<BattleBoost> list = new List<BattleBoost>();
        foreach (var item in list1)
        { 
            list.Add(item);
        }
        foreach (var item in list2)
        { 
            list.Add(item);
        }

        foreach (var boost in list)
        {
            if (boost == null)
            {
                continue;
            }

            // Boosts above level 100 are never listed, and event boosts appear only while their
            // event is the current world event.
            if (boost.LevelRequirement > 100)
            {
                continue;
            }

            if (boost.EventId > 0 && boost.EventId != GameMetadata.CurrentWorldEventId)
            {
                continue;
            }
            CreateShopNode(boost);
        }
    }

    private void CreateShopNode(BattleBoost boost)
    {
        // create node
        var newNode = Instantiate(BoostTemplate);
        newNode.SetActive(true);

        // setup the transform
        var newNodeT = newNode.transform;
        var refT = BoostTemplate.transform;
        // The clone is parented beside the template, not under Grid by name, and takes the
        // template's local position and scale.
        newNodeT.SetParent(refT.parent);
        newNodeT.localPosition = refT.localPosition;
        newNodeT.localScale = refT.localScale;

        // setup the node's data and listener functions
        GameObjectExtensions.SetId(newNode, boost.ID);

        // set the final touches...
        var boostNodeComponent = newNodeT.GetComponent<BattleBoostShopNode>();
        boostNodeComponent.Set(boost.ID);
    }

    private void OnBattleBoostPurchased()
    {
        RebuildShop();
    }

    private void PurchaseBattleBoost(int id)
    {
        var boost = GameMetadata.BattleBoosts[id];
        // The base cost is multiplied by 4, then the boost-specific sale adjustment and the
        // pack-wide sale adjustment are applied in turn. For example, a base of 10 becomes 40 before
        // any discounts.
        var purchaseCost = boost.PurchaseCost * 4;
        purchaseCost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.BATTLE_BOOST_PACK_ID, purchaseCost, boost.ID);
        purchaseCost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.UpgradeBattleBoosts, purchaseCost);

        // The gem check uses the fully adjusted cost, and nothing is spent here; passing the check
        // only opens the confirmation dialog.
        if (Account.Gems < purchaseCost)
        {
            var costString = Localization.GetString(2385, DisplayUtils.GetCurrencyIcon(CurrencyTypes.Gems));
            ModalPushAlert.ShowAlert(costString);
            return;
        }

        ShopConfirmation_BattleBoost.Show(id, 5, OnBattleBoostPurchased);
    }

    public void OnNodeTapped(GameObject source)
    {
        SoundManager.ExecuteSoundEvent("MenuClick");
        // The ID was stored on the node by CreateShopNode.
        var id = GameObjectExtensions.GetId(source);
        PurchaseBattleBoost(id);
    }

    public void OnShopTapped()
    {
        SoundManager.ExecuteSoundEvent("MenuClick");
        ShopMenu.Show();
    }

    public void OnHomeTapped()
    {
        SoundManager.ExecuteSoundEvent("MenuClick");
        MainMenu.Show();
    }

    public void OnChatTapped()
    {
        SoundManager.ExecuteSoundEvent("MenuClick");
        ChatMenu.Show();
    }

#endregion Functions

}

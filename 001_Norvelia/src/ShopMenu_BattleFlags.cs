/*
 * Lists the shop battle flags the account does not own yet and handles taps on them. RebuildShop
 * clears the grid and orders the flags by currency group and price. It then clones the hidden
 * template for each unowned flag and shows the sold-out marker when none were listed. Tapping an
 * unowned flag opens the purchase confirmation, whose callback rebuilds the list so the bought
 * flag drops out. Tapping an owned flag activates it.
 */
using System.Collections.Generic;
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

public class ShopMenu_BattleFlags : UI_Menu
{

#region Variables

    public GameObject SoldOut;
    public GameObject Grid;
    public GameObject FlagTemplate;

    public static ShopMenu_BattleFlags ActiveInstance = null;

#endregion Variables

#region Functions

    public static void Show()
    {
        if (ActiveInstance != null)
        {
            return;
        }

        Display("ShopMenu_BattleFlags", true);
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

        FlagTemplate.SetActive(false);

        RebuildShop();
    }

    private void RebuildShop()
    {
        DestroyImmediateChildren(Grid);

        List<BattleFlag> sorted = new List<BattleFlag>();
        List<BattleFlag> goldFlags = new List<BattleFlag>();
        List<BattleFlag> gemFlags = new List<BattleFlag>();

        foreach (var flag in GameMetadata.BattleFlags.Values)
        {
            if (!flag.AvailableInShop)
            {
                continue;
            }

            // Gem-priced flags are collected in goldFlags and every other currency in gemFlags;
            // gemFlags is listed first, so non-gem flags come before gem flags, each group
            // cheapest first.
            if (flag.CurrencyTypeID == CurrencyTypes.Gems)
            {
                goldFlags.Add(flag);
            }
            else
            {
                gemFlags.Add(flag);
            }
        }

        goldFlags.Sort((BattleFlag x, BattleFlag y) =>
        {
            return x.PurchaseCost.CompareTo(y.PurchaseCost);
        });

        gemFlags.Sort((BattleFlag x, BattleFlag y) =>
        {
            return x.PurchaseCost.CompareTo(y.PurchaseCost);
        });

        foreach (var item in gemFlags)
        {
            sorted.Add(item);
        }
        foreach (var item in goldFlags)
        {
            sorted.Add(item);
        }

        var count = 0;

        foreach (var flag in sorted)
        {
            if (flag == null)
            {
                continue;
            }

            // Owned flags are skipped and not counted, so once every shop flag is owned, count
            // stays 0 and SoldOut is shown.
            if (Account.account.BattleFlags.Contains(flag.BattleFlagID))
            {
                continue;
            }

            count++;
            CreateShopNode(flag);
        }

        SoldOut.SetActive(count <= 0);
    }

    private void CreateShopNode(BattleFlag flag)
    {
        // create node
        var newNode = Instantiate(FlagTemplate);
        newNode.SetActive(true);

        // setup the transform
        var newNodeT = newNode.transform;
        var refT = FlagTemplate.transform;
        // Clones sit beside the template with its local position and scale, and the flag ID stored
        // on them is what OnNodeTapped reads back.
        newNodeT.SetParent(refT.parent);
        newNodeT.localPosition = refT.localPosition;
        newNodeT.localScale = refT.localScale;

        // setup the node's data and listener functions
        GameObjectExtensions.SetId(newNode, flag.BattleFlagID);

        // set the final touches...
        var flagNodeComponent = newNodeT.GetComponent<BattleFlagShopNode>();
        flagNodeComponent.Set(flag.BattleFlagID);
    }

    private void OnBattleFlagPurchased()
    {
        RebuildShop();
    }

    public void OnNodeTapped(GameObject source)
    {
        // The value read here is the flag ID set on the node in CreateShopNode.
        var roomType = GameObjectExtensions.GetId(source);
        if (!Account.HasBattleFlag(roomType))
        {
            SoundManager.ExecuteSoundEvent("MenuClick");
            ShopConfirmation_BattleFlag.Show(roomType, OnBattleFlagPurchased);
        }
        else
        {
            SoundManager.ExecuteSoundEvent("EquipFlag");
            // An owned flag is equipped at once, with no confirmation.
            Account.ActivateBattleFlag(roomType);
        }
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

} // End of ShopMenu_BattleFlags

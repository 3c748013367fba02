/*
 * Lists real-money bundles and starts their store purchase. RebuildShop shows, cheapest first,
 * each product whose SKU contains "bundle" and that is on display and inside its date window,
 * leaving out one-time products already bought. Tapping a bundle with no verified order stores its
 * ID in selectedBundle and opens the confirmation dialog. Confirming calls PurchaseBundle, which
 * passes the ID to in-app billing. isReady blocks taps from the moment the dialog opens until a
 * cancel, completion or failure callback clears it.
 */
using System.Linq;
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Data;

public class ShopMenu_Bundles : UI_Menu
{

#region Variables

    public GameObject SoldOut;
    public GameObject Grid;
    public GameObject BundleTemplate;

    public static ShopMenu_Bundles ActiveInstance = null;

    private bool isReady;
    /// <summary>
    /// -1 means nothing is chosen; PurchaseBundle does nothing until OnNodeTapped stores a real ID.
    /// </summary>
    private int selectedBundle = -1;

#endregion Variables

#region Functions

    public static void Show()
    {
        if (ActiveInstance != null)
        {
            return;
        }

        Display("ShopMenu_Bundles", true);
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

        BundleTemplate.SetActive(false);

        RebuildShop();

        isReady = true;
    }

    public void RebuildShop()
    {
        DestroyImmediateChildren(Grid);

        var sortedBundles = GameMetadata.ShopProducts.Values.Where(b => b.SKU.Contains("bundle")).ToList();
        sortedBundles.Sort((ShopProduct x, ShopProduct y) =>
            {
                return x.Price.CompareTo(y.Price);
            });

        var count = 0;
        foreach (var bundle in sortedBundles)
        {
            if (bundle == null)
            {
                continue;
            }

            if (!bundle.DisplayInShop)
            {
                continue;
            }

            // A product is listed only while ServerTime.Now lies between StartDate and EndDate,
            // both ends included.
            if (bundle.StartDate > ServerTime.Now || bundle.EndDate < ServerTime.Now)
            {
                continue;
            }

            var isPurchased = false;
            foreach (var order in Account.account.VerifiedPurchaseOrders)
            {
                if (order.ProductId == bundle.ProductID)
                {
                    isPurchased = true;
                    break;
                }
            }
            // PurchasedOnce products disappear after they are bought once. Other types stay
            // listed even when bought.
            if (isPurchased && bundle.PurchaseType == ShopProduct.PurchaseTypes.PurchasedOnce)
            {
                continue;
            }

            count++;
            CreateShopNode(bundle);
        }

        SoldOut.SetActive(count <= 0);
    }

    private void CreateShopNode(ShopProduct bundle)
    {
        // create node
        var newNode = Instantiate(BundleTemplate);
        newNode.SetActive(true);

        // setup the transform
        var newNodeT = newNode.transform;
        var refT = BundleTemplate.transform;
        newNodeT.SetParent(refT.parent);
        newNodeT.localPosition = refT.localPosition;
        newNodeT.localScale = refT.localScale;

        // setup the node's data and listener functions
        GameObjectExtensions.SetId(newNode, bundle.ProductID);

        var bundleNodeComponent = newNodeT.GetComponent<BundleShopNode>();
        bundleNodeComponent.Set(bundle.ProductID);
    }

    private void OnShopBundlePurchased()
    {
        RebuildShop();
    }

    private void PurchaseBundle()
    {
        if (selectedBundle < 0)
        {
            return;
        }

        InAppBilling.PurchaseProduct(selectedBundle, OnPurchaseCompleted, OnPurchaseFailed);
    }

    private void CancelPurchase()
    {
        isReady = true;
    }

    private void OnPurchaseCompleted(OrderStatus status)
    {
        isReady = true;
        // Rebuilding after completion makes the list reflect the account's verified orders at that
        // moment.
        RebuildShop();
    }

    private void OnPurchaseFailed(int productId)
    {
        isReady = true;
    }

    public void OnNodeTapped(GameObject source)
    {
        if (!isReady)
        {
            return;
        }

        // Any bundle with a verified order is ignored here, whatever its purchase type, so a
        // repeatable bundle that stays listed still cannot be opened again from this menu.
        foreach (var order in Account.account.VerifiedPurchaseOrders)
        {
            if (order.ProductId == GameObjectExtensions.GetId(source))
            {
                return;
            }
        }

        // Locks taps while the confirmation is up; CancelPurchase, OnPurchaseCompleted and
        // OnPurchaseFailed each unlock.
        isReady = false;
        selectedBundle = GameObjectExtensions.GetId(source);
        PurchaseBundleConfirmation.Show(selectedBundle, PurchaseBundle, CancelPurchase);
    }

    public void OnShopTapped()
    {
        if (!isReady)
        {
            return;
        }

        // Clearing isReady first makes a second tap before the menu switch do nothing.
        isReady = false;
        SoundManager.ExecuteSoundEvent("MenuClick");
        ShopMenu.Show();
    }

    public void OnHomeTapped()
    {
        if (!isReady)
        {
            return;
        }

        isReady = false;
        SoundManager.ExecuteSoundEvent("MenuClick");
        MainMenu.Show();
    }

    public void OnChatTapped()
    {
        if (!isReady)
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("MenuClick");
        ChatMenu.Show();
    }

#endregion Functions

} // End of ShopMenu_Bundles

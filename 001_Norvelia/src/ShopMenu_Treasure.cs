/*
 * Shows the treasure shop: real-money gem products, two gold packs bought with gems, and a
 * rewarded-video button. Awake hides both templates, calls RebuildShop and starts UpdateAdButton,
 * which refreshes the ad labels every second. Gem taps open the gem confirmation. Gold taps open
 * ShopConfirmation_Gold with the node's fill fraction and RebuildShop as the completion callback.
 * The ad button runs WatchAd, whose result callback requests the reward. isReady blocks taps
 * during an ad attempt and after a navigation tap.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using TorlaNex.MightAndMayhem.Client.Data;

public class ShopMenu_Treasure : UI_Menu
{

#region Variables

    public static ShopMenu_Treasure ActiveInstance = null;

    public GameObject Grid;
    public GameObject GemTemplate;
    public GameObject GoldTemplate;

    public GameObject AdButton;
    public LocalizedText AdReward;
    public LocalizedText AdInfo;
    public LocalizedText AdTimer;

    /// <summary>
    /// Static so Show(bool) can set it before the instance exists; RebuildShop uses it and resets
    /// it to false once the scroll is applied.
    /// </summary>
    private static bool FocusGold = false;
    private bool isReady;

#endregion Variables

#region Functions

    public static void Show()
    {
        if (ActiveInstance != null)
        {
            return;
        }

        Display("ShopMenu_Treasure", true);
    }

    public static void Show(bool focusGold)
    {
        if (ActiveInstance != null)
        {
            return;
        }

        FocusGold = focusGold;
        Display("ShopMenu_Treasure", true);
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

        // Set before RebuildShop and the ad coroutine start, so the menu accepts taps as soon as
        // it wakes.
        isReady = true;
        ActiveInstance = this;

        GemTemplate.SetActive(false);
        GoldTemplate.SetActive(false);

        RebuildShop();

        StartCoroutine(UpdateAdButton());
    }

    public void RebuildShop()
    {
        DestroyImmediateChildren(Grid, new List<GameObject>(){AdButton});

        List<ShopProduct> sorted = new List<ShopProduct>(GameMetadata.ShopProducts.Values);
        sorted.Sort((ShopProduct x, ShopProduct y) =>
            {
                return x.Price.CompareTo(y.Price);
            });

        foreach (var product in sorted)
        {
            if (product == null)
            {
                continue;
            }

            if (!product.DisplayInShop)
            {
                continue;
            }

            // Only products whose SKU contains "paidcurrency", that are shown in the shop and that
            // are inside their date window become gem nodes, cheapest first.
            if (!product.SKU.Contains("paidcurrency"))
            {
                continue;
            }

            if (product.StartDate > ServerTime.Now || product.EndDate < ServerTime.Now)
            {
                continue;
            }

            CreateGemPurchaseNode(product);
        }

        // The two gold packs always come after the gem nodes: a quarter fill and a full fill,
        // which ShopConfirmation_Gold shows as the bag and the box.
        CreateGoldPurchaseNode(0.25f);
        var lastGoldPack = CreateGoldPurchaseNode(1.0f);

        // The grid is shifted 0.1s later so that the full gold pack sits at the grid's origin; for
        // a node at local x 900 the grid moves to x -900. FocusGold stays set if either object is
        // gone when the event fires.
        if (FocusGold)
        {
            AlertManager.RegisterEvent(0.1f, (o) =>
                {
                    if (Grid != null && lastGoldPack != null)
                    {
                        Grid.transform.localPosition = new Vector3(-lastGoldPack.localPosition.x, 0f, 0f);
                        FocusGold = false;
                    }
                });
        }
    }

    private void CreateGemPurchaseNode(ShopProduct product)
    {
        // create node
        var newNode = Instantiate(GemTemplate);
        newNode.SetActive(true);

        // setup the transform
        var newNodeT = newNode.transform;
        var refT = GemTemplate.transform;
        newNodeT.SetParent(refT.parent);
        newNodeT.localPosition = refT.localPosition;
        newNodeT.localScale = refT.localScale;

        // setup the node's data and listener functions
        GameObjectExtensions.SetId(newNode, product.ProductID);

        // set the final touches...
        var gemNodeComponent = newNodeT.GetComponent<GemPurchaseNode>();
        gemNodeComponent.Set(product.ProductID);
    }

    private Transform CreateGoldPurchaseNode(float amount)
    {
        // create node
        var newNode = Instantiate(GoldTemplate);
        newNode.SetActive(true);

        // setup the transform
        var newNodeT = newNode.transform;
        var refT = GoldTemplate.transform;
        newNodeT.SetParent(refT.parent);
        newNodeT.localPosition = refT.localPosition;
        newNodeT.localScale = refT.localScale;

        // setup the node's data and listener functions
        GameObjectExtensions.SetData(newNode, amount);

        // set the final touches...
        var goldNodeComponent = newNodeT.GetComponent<GoldPurchaseNode>();
        goldNodeComponent.Set(amount);

        return newNodeT;
    }

    private IEnumerator WatchAd()
    {
        // If the ad service is not ready, a wait screen is shown and the coroutine polls each
        // frame until it is, giving up when offline or when the placement has no fill or is disabled.
        if (!Advertisement.isInitialized || !Advertisement.IsReady("rewardedVideo"))
        {
            ModalWaitScreen.Show(true);
            yield return null;
            while (!Advertisement.isInitialized || !Advertisement.IsReady("rewardedVideo"))
            {
                if (Application.internetReachability == NetworkReachability.NotReachable
                    || (Advertisement.isInitialized
                        && (Advertisement.GetPlacementState("rewardedVideo") == PlacementState.NoFill
                            || Advertisement.GetPlacementState("rewardedVideo") == PlacementState.Disabled)))
                {
                    // This exit must restore isReady, because OnWatchAdTapped cleared it and
                    // OnAdCompleted will not run.
                    ModalWaitScreen.Hide();
                    isReady = true;
                    yield break;
                }
                yield return null;
            }
            ModalWaitScreen.Hide();
        }

        yield return null;

        // The account ID is passed as gamerSid, and OnAdCompleted receives the result and restores
        // isReady.
        var options = new ShowOptions
        {
            gamerSid = Account.AccountID.ToString(),
            resultCallback = OnAdCompleted
        };
        Advertisement.Show("rewardedVideo", options);
    }

    private IEnumerator UpdateAdButton()
    {
        // Platforms without ad support hide the button and end the coroutine.
        if (!Advertisement.isSupported)
        {
            AdButton.SetActive(false);
            yield break;
        }

        AdButton.SetActive(true);
        AdReward.SetText("+{0}", 0, 3);

        var needsUpdate = true;
        while (true)
        {
            // LastAdWatched acts as the time the next ad becomes available: before it, the button
            // shows text 5327 and a countdown; after it, text 3921 with a blank info line.
            if (Account.account.LastAdWatched < ServerTime.Now)
            {
                // needsUpdate writes the ready-state labels once per change of state; the
                // countdown branch rewrites every second and sets the flag again, so the next
                // change repaints.
                if (needsUpdate)
                {
                    AdInfo.SetText(" ");
                    AdTimer.SetText(3921);

                    needsUpdate = false;
                }
            }
            else
            {
                AdInfo.SetText(5327);

                // The remaining time is LastAdWatched minus now; for example a value 90 seconds
                // ahead gives a 90-second span to format.
                AdTimer.SetText(DisplayUtils.TimespanToLocalizedString(Account.account.LastAdWatched - ServerTime.Now).ToString());
                
                needsUpdate = true;
            }

            yield return new WaitForSeconds(1.0f);
        }
    }

    private void OnAdCompleted(ShowResult result)
    {
        // Only a finished view requests the reward; skipped and failed views only log.
        switch (result)
        {
            case ShowResult.Finished:
                // reward for ad completion
                GameOperations.RequestAdReward();
                break;
            case ShowResult.Skipped:
                // no reward for skipping ads
                Debug.LogWarning("Video was skipped.");
                break;
            case ShowResult.Failed:
                // no reward due to error
                Debug.LogError("Video failed to show.");
                break;
        }

        // isReady is restored whatever the result, so the shop accepts taps again.
        isReady = true;
    }

    public void OnGemNodeTapped(GameObject source)
    {
        if (!isReady)
        {
            return;
        }

        // A product with a verified order is ignored, so an already bought gem product cannot be
        // opened again.
        foreach (var order in Account.account.VerifiedPurchaseOrders)
        {
            if (order.ProductId == GameObjectExtensions.GetId(source))
            {
                return;
            }
        }

        SoundManager.ExecuteSoundEvent("MenuClick");
        ShopConfirmation_Gems.Show(GameObjectExtensions.GetId(source));
    }

    public void OnGoldNodeTapped(GameObject source)
    {
        if (!isReady)
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("MenuClick");
        // RebuildShop is the completion callback, which ShopConfirmation_Gold calls after a
        // successful purchase.
        ShopConfirmation_Gold.Show((float)GameObjectExtensions.GetData(source), RebuildShop);
    }

    public void OnShopTapped()
    {
        if (!isReady)
        {
            return;
        }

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

    public void OnWatchAdTapped()
    {
        if (!isReady)
        {
            return;
        }

        // This matches UpdateAdButton's countdown branch: while LastAdWatched is not yet past,
        // taps do nothing.
        if (Account.account.LastAdWatched >= ServerTime.Now)
        {
            return;
        }

        // Cleared here and restored by WatchAd's early exit or by OnAdCompleted.
        isReady = false;
        SoundManager.ExecuteSoundEvent("MenuClick");
        StartCoroutine(WatchAd());
    }

#endregion Functions

} // End of ShopMenu_Treasure

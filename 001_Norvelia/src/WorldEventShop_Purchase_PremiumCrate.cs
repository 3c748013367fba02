/*
 * Modal confirmation for buying the premium world event crate. Show stores two callbacks in static
 * fields and opens the menu unless one is already active. Awake shows the sale-adjusted price and
 * starts the opening animation. Taps are ignored until the opening animation has ended and after
 * the first accepted choice, so each opening accepts a single choice. Closing slides the content
 * away before the menu closes itself.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using System;
using System.Collections;
using UnityEngine;

public class WorldEventShop_Purchase_PremiumCrate : UI_Menu
{
    public GameObject Background;
    public GameObject Content;
    public LocalizedText PurchaseCost;

    /// <summary>
    /// These are static so Show can set them before the instance exists. The instance's tap handler
    /// reads them later.
    /// </summary>
    private static Action PurchaseCompletionCallback;
    private static Action PurchaseFailedCallback;

    /// <summary>
    /// Set by the first accepted tap so that later taps during the same opening do nothing.
    /// </summary>
    private bool HasSelected;
    /// <summary>
    /// True only between the end of the opening animation and the start of the closing one.
    /// </summary>
    private bool isReady;

    public static WorldEventShop_Purchase_PremiumCrate ActiveInstance;

    //----------------------------------
    public static void Show(Action purchaseCompletionCallback = null, Action purchaseFailedCallback = null)
    {
        if (ActiveInstance != null)
            return;

        WorldEventShop_Purchase_PremiumCrate.PurchaseCompletionCallback = purchaseCompletionCallback;
        WorldEventShop_Purchase_PremiumCrate.PurchaseFailedCallback = purchaseFailedCallback;
        Display("WorldEventShop_Purchase_PremiumCrate", false);
    }

    //----------------------------------
    public static void Hide()
    {
        if (ActiveInstance == null)
            return;

        ActiveInstance.Close();
    }

    //----------------------------------
    protected override void Awake()
    {
        base.Awake();

        ActiveInstance = this;

        // The base price of 250 goes through the sale adjustment for this crate type before it is
        // displayed.
        int cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.WORLDEVENT_PREMIUM_CRATE, 250, 0);
        
        PurchaseCost.SetText(cost.ToString());
        DisplayUtils.SetUIObjectOpacity(Background, 0f);
        // The content starts two screen heights above its resting place so it can slide down into
        // view.
        Content.transform.localPosition = (Vector3.up * Screen.height) * 2;
        StartCoroutine(OpenSequence());
    }

    //--------------------------------------------
    private IEnumerator OpenSequence()
    {
        isReady = false;
        // The backdrop fades in first. The content starts sliding 0.2 s later, and input opens
        // once its 0.3 s move has ended.
        LeanTween.alpha(Background.gameObject, 0.75f, 0.25f);
        yield return new WaitForSeconds(0.2f);
        LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutQuad);
        yield return new WaitForSeconds(0.3f);

        isReady = true;
    }

    //--------------------------------------------
    private IEnumerator CloseSequence()
    {
        isReady = false;
        // The content slides to two screen heights below. The backdrop fade starts 0.2 s in, and
        // Close runs 0.3 s after that, by which time the 0.25 s fade is done.
        LeanTween.moveLocal(Content, (Vector3.up * Screen.height) * -2, 0.3f).setEase(LeanTweenType.easeInQuad);
        yield return new WaitForSeconds(0.2f);
        LeanTween.alpha(Background.gameObject, 0f, 0.25f);
        yield return new WaitForSeconds(0.3f);

        Close();
    }

    //--------------------------------------------
    public void OnPurchaseTapped()
    {
        // Passes control to the callbacks that Show received. The menu does not close itself here.
        if (!isReady)
            return;
        if (HasSelected)
            return;

        HasSelected = true;

        if (PurchaseCompletionCallback != null)
            PurchaseCompletionCallback();
        if (PurchaseFailedCallback != null)
            PurchaseFailedCallback();
    }

    //--------------------------------------------
    public void OnCloseTapped()
    {
        if (!isReady)
            return;
        if (HasSelected)
            return;

        HasSelected = true;

        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        StartCoroutine(CloseSequence());
    }
}

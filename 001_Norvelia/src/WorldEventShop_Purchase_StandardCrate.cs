/*
 * Modal confirmation for buying the standard world event crate. Show keeps the two callbacks in
 * static fields and opens the menu only when no instance is active. Awake displays the
 * sale-adjusted price and plays the opening animation. Input is accepted only after that animation
 * and only for the first choice per opening. Closing runs a reverse animation and then closes the
 * menu.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using System;
using System.Collections;
using UnityEngine;

public class WorldEventShop_Purchase_StandardCrate : UI_Menu
{
    public GameObject Background;
    public GameObject Content;
    public LocalizedText PurchaseCost;

    /// <summary>
    /// Kept static because Show runs before the menu instance is created. The purchase tap reads
    /// them from the instance.
    /// </summary>
    private static Action PurchaseCompletionCallback;
    private static Action PurchaseFailedCallback;

    /// <summary>
    /// Becomes true on the first accepted tap, which blocks both purchase and close for the rest of
    /// this opening.
    /// </summary>
    private bool HasSelected;
    /// <summary>
    /// Open for input only after the opening animation finishes, and closed again as soon as
    /// closing begins.
    /// </summary>
    private bool isReady;

    public static WorldEventShop_Purchase_StandardCrate ActiveInstance;

    //----------------------------------
    public static void Show(Action purchaseCompletionCallback = null, Action purchaseFailedCallback = null)
    {
        if (ActiveInstance != null)
            return;

        WorldEventShop_Purchase_StandardCrate.PurchaseCompletionCallback = purchaseCompletionCallback;
        WorldEventShop_Purchase_StandardCrate.PurchaseFailedCallback = purchaseFailedCallback;
        Display("WorldEventShop_Purchase_StandardCrate", false);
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

        // The base price of 25 is adjusted for any sale on this crate type before it is shown.
        int cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.WORLDEVENT_STANDARD_CRATE, 25, 0);
        
        PurchaseCost.SetText(cost.ToString());
        DisplayUtils.SetUIObjectOpacity(Background, 0f);
        // The content is parked two screen heights above so the opening animation can bring it
        // down to zero.
        Content.transform.localPosition = (Vector3.up * Screen.height) * 2;
        StartCoroutine(OpenSequence());
    }

    //--------------------------------------------
    private IEnumerator OpenSequence()
    {
        isReady = false;
        // The backdrop fades to 0.75 alpha over 0.25 s. The content follows after 0.2 s, and taps
        // are allowed once its 0.3 s slide ends.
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
        // The content leaves downward by two screen heights. The backdrop fades out from 0.2 s,
        // and the menu closes at 0.5 s, after the fade has finished.
        LeanTween.moveLocal(Content, (Vector3.up * Screen.height) * -2, 0.3f).setEase(LeanTweenType.easeInQuad);
        yield return new WaitForSeconds(0.2f);
        LeanTween.alpha(Background.gameObject, 0f, 0.25f);
        yield return new WaitForSeconds(0.3f);

        Close();
    }

    //--------------------------------------------
    public void OnPurchaseTapped()
    {
        // The menu stays open here. What follows a purchase is left to the callbacks given to
        // Show.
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

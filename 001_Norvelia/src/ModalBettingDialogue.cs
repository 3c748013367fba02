/*
 * Asks the player to confirm a wager of a given amount. On confirm it sends the wager request,
 * animates closed, then runs the caller's callback that matches the close reason. Show stores the
 * amount and three callbacks in static fields before Display, and Awake reads them when the modal
 * is created. The tap handlers set trigger, which picks the path through CloseSequence. The bottom
 * menu bar shows the wallet while the modal is open and is hidden on close.
 */
using System;
using System.Collections;
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Data;

public class ModalBettingDialogue : UI_Menu
{
    /// <summary>
    /// Static, starting at 100. Each accepted Show overwrites it, and Awake reads it, so it must be
    /// set before Display.
    /// </summary>
    static int betAmount = 100;

    #region Properties
    public GameObject Background;
    public GameObject Content;
    public LocalizedText WagerText;
    #endregion

    #region Fields
    public static ModalBettingDialogue ActiveInstance;
    static System.Action purchaseCompletionCallback;
    static System.Action purchaseFailedCallback;
    static System.Action purchaseCanceledCallback;
    bool shopOverride;
    ShopProduct selectedProduct;

    bool isReady;
    /// <summary>
    /// Close reason: 2 confirmed, 1 failed, 0 dismissed with close; 0 runs the cancel callback.
    /// </summary>
    Int32 trigger;
    #endregion

    #region Methods
    /// <summary>
    /// Shows this modal
    /// </summary>
    public static void Show(Int32 amount, System.Action completionCallback = null, System.Action failedCallback = null, System.Action canceledCallback = null)
    {
        // While a dialogue exists, Show returns without storing the new amount or callbacks, so
        // the open dialogue keeps its earlier ones.
        if (ActiveInstance != null) { return; }
        betAmount = amount;
        // All three callbacks are overwritten together, so any argument left out becomes null for
        // this dialogue.
        purchaseCompletionCallback = completionCallback;
        purchaseFailedCallback = failedCallback;
        purchaseCanceledCallback = canceledCallback;
        Display("ModalBettingDialogue");
    }

    /// <summary>
    /// Hides this modal
    /// </summary>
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
        ActiveInstance = this;

        WagerText.SetText(betAmount.ToString());
        // CloseSequence later sets the bar to Hidden, not back to any earlier state.
        MenuBarBottomMain.Set(MenuBarBottomMain.State.Wallet);

        Background.SetUIObjectOpacity(0f);
        Content.transform.localPosition = Vector3.up * (Screen.height * 2);
        StartCoroutine(OpenSequence());
    }

    IEnumerator OpenSequence()
    {
        isReady = false;
        LeanTween.alpha(Background.gameObject, 0.5f, 0.25f);
        yield return new WaitForSeconds(0.2f);
        LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutSine);
        yield return new WaitForSeconds(0.3f);
        isReady = true;
    }

    IEnumerator CloseSequence()
    {
        isReady = false;

        // Only a confirmed close sends the wager request, then waits 1 s before the content slides
        // out.
        if (trigger == 2)
        {
            GameOperations.RequestClientWager(betAmount);
            yield return new WaitForSeconds(1f);
        }

        LeanTween.moveLocal(Content, Vector3.up * (Screen.height * -2), 0.3f).setEase(LeanTweenType.easeInSine);
        MenuBarBottomMain.Set(MenuBarBottomMain.State.Hidden);
        yield return new WaitForSeconds(0.2f);
        LeanTween.alpha(Background.gameObject, 0f, 0.25f);
        yield return new WaitForSeconds(0.3f);
        // The callback runs after the slide and fade finish and before Close, so the caller's code
        // runs while this instance still exists.
        switch (trigger)
        {
            case 2:
                if (purchaseCompletionCallback != null)
                {
                    purchaseCompletionCallback();
                }
                break;
            case 1:
                if (purchaseFailedCallback != null)
                {
                    purchaseFailedCallback();
                }
                break;
            case 0:
                if (purchaseCanceledCallback != null)
                {
                    purchaseCanceledCallback();
                }
                break;
        }
        Close();
    }

    /// <summary>
    /// Invokes the purchase of the currently selected product
    /// </summary>
    public void OnPurchaseTapped()
    {
        if (isReady == false) { return; }
        // isReady is cleared and trigger is set before the coroutine starts, so a repeat tap
        // cannot send a second wager request.
        isReady = false;
        SoundManager.ExecuteSoundEvent("OnPurchase");
        trigger = 2;
        StartCoroutine(CloseSequence());

    }
    #endregion

    #region Callbacks
    public void OnCloseTapped()
    {
        if (isReady == false) { return; }
        isReady = false;
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        // trigger 0 makes CloseSequence run the cancel callback.
        trigger = 0;
        StartCoroutine(CloseSequence());
    }
    #endregion
}

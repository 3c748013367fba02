/*
 * Shows a confirmation dialog for buying one or more battle boosts at a sale-adjusted price and
 * reports the outcome through optional callbacks. The static Show checks the boost id and stores
 * the id, quantity and callbacks in static fields before displaying the menu. Awake reads those
 * fields to fill in the labels and price once the instance exists. Account.PurchaseBattleBoost
 * answers through a success or failure handler, which fires the matching callback and animates the
 * dialog out, and closing without buying also fires the failure callback.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Data;

public class ShopConfirmation_BattleBoost : UI_Menu {
	
	// PROPERTIES: ----------------------------------------------------------

    // LOCALIZED UI ELEMENTS

    public GameObject Background;

    public GameObject Content;

	public RawImage Graphic;

    public LocalizedText Title;

    public LocalizedText BoostName;

    public LocalizedText BoostAPCost;

    public LocalizedText BoostDescription;

	public LocalizedText PurchaseAmount;

	public LocalizedText PurchaseCost;

	// STATE DATA

	static int cachedPurchaseAmount;

	static int cachedBoostId;

    static Action cachedCompletionCallback;

    static Action cachedFailedCallback;

	bool isReady = false;

    
    // INITIALIZATION: ------------------------------------------------------

	public static ShopConfirmation_BattleBoost ActiveInstance = null;

    /// <summary>
    /// An unknown boost id, or a call while a dialog is already open, returns silently and leaves
    /// the cached state as it was.
    /// </summary>
    public static void Show(int boostId, int amountToPurchase, Action purchaseCompletionCallback = null, Action purchaseFailedCallback = null) {
		if (ActiveInstance != null)
			return;

		if (!GameMetadata.BattleBoosts.ContainsKey(boostId))
			return;

		cachedPurchaseAmount = amountToPurchase;
		cachedBoostId = boostId;
		cachedCompletionCallback = purchaseCompletionCallback;
        cachedFailedCallback = purchaseFailedCallback;
		UI_Menu.Display("ShopConfirmation_BattleBoost", false);
	}

	public static void Hide() {
		if (ActiveInstance == null)
			return;

		ActiveInstance.Close();
	}

	protected override void Awake() {
		base.Awake();
		ActiveInstance = this;

		// Load The Boost Details
		BattleBoost boost = GameMetadata.BattleBoosts[cachedBoostId];

        // Set Initial State
        Title.SetText((cachedPurchaseAmount == 1)? 397 : 2679);
        BoostName.SetText(boost.NameId);
        BoostAPCost.SetText("{0} {1}", 0, boost.APCost, Localization.GetString(Localization.CommonStrings.AP));
        BoostDescription.SetText(boost.DescriptionId);
        DisplayUtils.SetBattleBoostIcon(boost, Graphic);

        // A single boost shows a blank amount, and larger quantities show the count with a caret
        // prefix, for example ^3.
        if (cachedPurchaseAmount == 1) PurchaseAmount.SetText(" ");
        else PurchaseAmount.SetText("^{0}", 0, cachedPurchaseAmount);

        // A quantity of 5 is priced as a pack at four times the unit cost, then adjusted by the
        // pack sale and the boost-upgrade sale. Any other quantity costs the unit cost times the
        // quantity, with the per-boost and global sales applied. With a unit cost of 10, five
        // boosts cost 40 and three cost 30 before adjustments.
        int cost = boost.PurchaseCost;
        if (cachedPurchaseAmount == 5) {
            cost *= 4;
            cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.BATTLE_BOOST_PACK_ID, cost, boost.ID);
            cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.UpgradeBattleBoosts, cost);
        }
        else {
            cost *= cachedPurchaseAmount;
            cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.BATTLE_BOOST_ID, cost, boost.ID);
            cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.UpgradeBattleBoostsGlobal, cost);
        }
        PurchaseCost.SetText(cost.ToString());

		// Set initial state
		DisplayUtils.SetUIObjectOpacity(Background, 0f);
		Content.transform.localPosition = (Vector3.up * (Screen.height * 2));
		StartCoroutine(OpenSequence());
	}

    IEnumerator OpenSequence() {
        isReady = false;
		LeanTween.alpha(Background.gameObject, 0.75f, 0.25f);
		yield return new WaitForSeconds(0.2f);
        LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutQuad);
		yield return new WaitForSeconds(0.3f);
        isReady = true;
	}

    IEnumerator CloseSequence() {
        isReady = false;
        LeanTween.moveLocal(Content, (Vector3.up * (Screen.height * -2)), 0.3f).setEase(LeanTweenType.easeInQuad);
		yield return new WaitForSeconds(0.2f);
		LeanTween.alpha(Background.gameObject, 0f, 0.25f);
		yield return new WaitForSeconds(0.3f);
		Close();
	}

	// EVENT HANDLING: ------------------------------------------------------

	void OnBattleBoostPurchaseSuccess() {
		SoundManager.ExecuteSoundEvent("OnPurchase");

		if (cachedCompletionCallback != null) {
			cachedCompletionCallback();
		}
		StartCoroutine (CloseSequence ());
	}

	void OnBattleBoostPurchaseFailed() {
		if (cachedFailedCallback != null) {
			cachedFailedCallback ();
		}
		StartCoroutine (CloseSequence ());
	}

	// UI EVENT HANDLING: ---------------------------------------------------

	public void OnPurchaseTapped() {
        if (!isReady)
            return;

		// The id, quantity and a "Shop" source tag are passed along, and one of the two handlers
		// above finishes the dialog once the purchase resolves.
		Account.PurchaseBattleBoost(cachedBoostId, cachedPurchaseAmount, "Shop", OnBattleBoostPurchaseSuccess, OnBattleBoostPurchaseFailed);
	}

    public void OnCloseTapped() {
        if (!isReady)
            return;

        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        // Dismissing the dialog counts as a failed purchase, so the caller learns that the dialog
        // ended without a buy.
        if (cachedFailedCallback != null) {
            cachedFailedCallback();
        }
        StartCoroutine(CloseSequence());
	}

}

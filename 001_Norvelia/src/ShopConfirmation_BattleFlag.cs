/*
 * Shows a confirmation dialog for buying one battle flag with its icon, currency and sale-adjusted
 * price, and reports the result through optional callbacks. Show checks the flag id and stores it,
 * with the callbacks, in static fields that Awake reads once the menu instance is created. The
 * purchase call returns its result at once, so OnPurchaseTapped fires the matching callback and
 * starts the close animation in the same step.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Data;

public class ShopConfirmation_BattleFlag : UI_Menu {
	
	// PROPERTIES: ----------------------------------------------------------

    // UI ELEMENTS

    public GameObject Background;

    public GameObject Content;

    public RawImage Graphic;

    public Image CurrencyTypeIcon;

    // LOCALIZED UI ELEMENTS

    public LocalizedText Name;

    public LocalizedText Description;

    public LocalizedText PurchaseCost;

	// STATE DATA

	static int cachedFlagId;

    static Action cachedCompletionCallback;

    static Action cachedFailedCallback;

    bool isReady = false;


    // INITIALIZATION: ------------------------------------------------------

    public static ShopConfirmation_BattleFlag ActiveInstance = null;

    public static void Show(int flagId, Action purchaseCompletionCallback = null, Action purchaseFailedCallback = null) {
		// A call while a dialog is open, or for an unknown flag id, returns silently without
		// touching the cached state.
		if (ActiveInstance != null)
			return;

		if (!GameMetadata.BattleFlags.ContainsKey(flagId))
			return;

		// Set active state
		cachedFlagId = flagId;
		cachedCompletionCallback = purchaseCompletionCallback;
        cachedFailedCallback = purchaseFailedCallback;
        UI_Menu.Display("ShopConfirmation_BattleFlag", false);
		return;
	}

	public static void Hide() {
		if (ActiveInstance == null)
			return;

		ActiveInstance.Close();
	}

	protected override void Awake() {
		base.Awake();
		ActiveInstance = this;

		// Load the flag data
		BattleFlag flag = GameMetadata.BattleFlags[cachedFlagId];

		// Set initial state
		Name.SetText(flag.NameId);
		Description.SetText(flag.DescriptionId);
		DisplayUtils.SetBattleFlagIcon(cachedFlagId, Graphic);
        DisplayUtils.SetCurrencyIcon(CurrencyTypeIcon, flag.CurrencyTypeID);

        // Gem-priced flags get only the gem flag sale. Other flags get the per-flag sale and then
        // the all-flags sale, with each step taking the previous result as its input cost.
        int cost = flag.PurchaseCost;
        if (flag.CurrencyTypeID == CurrencyTypes.Gems) {
            cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.BattleFlagGems, cost, flag.BattleFlagID);
		} else {
			cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.FLAG_ID, cost, flag.BattleFlagID);
            cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.FLAG_ALL, cost);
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

	// UI EVENT HANDLING: ---------------------------------------------------

	public void OnPurchaseTapped() {
        if (!isReady)
            return;

		// Success plays the purchase sound and runs the completion callback, while failure plays
		// the normal click and runs the failure callback. The dialog closes either way.
		if (Account.PurchaseBattleFlag(cachedFlagId)) {
            SoundManager.ExecuteSoundEvent("OnPurchase");
			if (cachedCompletionCallback != null)
				cachedCompletionCallback();
		} else {
            SoundManager.ExecuteSoundEvent("ModalMenuClick");
			if(cachedFailedCallback != null)
				cachedFailedCallback();
		}

		StartCoroutine(CloseSequence());
	}

	public void OnCloseTapped() {
        if (!isReady)
            return;

        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        // Closing without buying is reported through the failure callback, just like a refused
        // purchase.
        if (cachedFailedCallback != null) {
            cachedFailedCallback();
        }
        StartCoroutine(CloseSequence());
	}
}

/*
 * Lets the player deposit gold into the alliance, working like the gem deposit modal. Awake clears
 * the amount field, shows the Account.Gold balance and starts the slide-in. OnConfirmTapped checks
 * the amount, subtracts it locally, calls GameOperations.RequestAllianceGoldDeposit and closes
 * with a slide-out.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using TorlaNex.MightAndMayhem.Client.Data;

public class ModalAllianceDepositGold : UI_Menu {
	public GameObject Background;
	public GameObject Content;
	public InputField AmountInput;
	public LocalizedText GoldOwned;

	static ModalAllianceDepositGold ActiveInstance;
	bool isReady;

	public static void Show() {
		if (ActiveInstance != null) {
			return;
		}

		Display("ModalAllianceDepositGold");
	}

	public static void Hide() {
		if (ActiveInstance == null) {
			return;
		}

		ActiveInstance.Close();
	}

	protected override void Awake() {
		base.Awake();

		ActiveInstance = this;

		AmountInput.text = string.Empty;
		GoldOwned.SetText(LocalizationKeys.AssetsOwned, 0, LogCharacters.Gold, Account.Gold.ToString());

		DisplayUtils.SetUIObjectOpacity(Background, 0f);
		Content.transform.localPosition = Vector3.up * (Screen.height * 2);

		StartCoroutine(OpenSequence());
	}

	IEnumerator OpenSequence() {
		isReady = false;

		LeanTween.alpha(Background.gameObject, 0.5f, 0.25f);
		yield return new WaitForSeconds(0.2f);

		LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutQuad);
		yield return new WaitForSeconds(0.3f);

		isReady = true;
	}

	IEnumerator CloseSequence() {
		isReady = false;

		LeanTween.moveLocal(Content, Vector3.up * (Screen.height * -2), 0.3f).setEase(LeanTweenType.easeInQuad);
		yield return new WaitForSeconds(0.2f);

		LeanTween.alpha(Background.gameObject, 0f, 0.25f);
		yield return new WaitForSeconds(0.3f);

		Close();
	}

	/// <summary>
	/// The amount must parse and lie between 1 and Account.account.Gold. Invalid or non-positive
	/// text shows an alert and empties the field, while an amount above the balance only shows an
	/// alert. Example: with a gold balance of 200, an input of 0 is refused as non-positive and 120
	/// leaves 80.
	/// </summary>
	public void OnConfirmTapped() {
		if (!isReady) {
			return;
		}

		int value;
		bool parsed = int.TryParse(AmountInput.text, out value);
		if (parsed == false) {
		    ModalPushAlert.ShowAlert(Localization.GetString(LocalizationKeys.InvalidInputDeposit), 
                string.Empty);
			AmountInput.text = string.Empty;
			return;
		}

		if (value <= 0) {
		    ModalPushAlert.ShowAlert(Localization.GetString(LocalizationKeys.InvalidSelectValueDeposit),
			    string.Empty);
			AmountInput.text = string.Empty;
			return;
		}

		if (Account.account.Gold < value) {
		    ModalPushAlert.ShowAlert(Localization.GetString(LocalizationKeys.NotEnoughAssets, LogCharacters.Gold),
				string.Empty);
			return;
		}

		// Gold is subtracted locally before the deposit request call, and CloseSequence then
		// blocks further taps.
		Account.Gold -= value;
		GameOperations.RequestAllianceGoldDeposit(value);

		StartCoroutine(CloseSequence());
	}

	public void OnCancelTapped() {
		if (!isReady) {
			return;
		}

		StartCoroutine(CloseSequence());
	}
}

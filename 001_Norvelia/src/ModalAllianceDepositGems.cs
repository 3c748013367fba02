/*
 * Lets the player deposit gems into the alliance. Awake clears the amount field, shows the current
 * Account.Gems balance and starts the opening slide. OnConfirmTapped checks the amount, lowers the
 * local balance, calls GameOperations.RequestAllianceGemDeposit and slides the modal out. Confirm
 * and cancel are ignored until the opening slide finishes.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using TorlaNex.MightAndMayhem.Client.Data;

public class ModalAllianceDepositGems : UI_Menu {
	public GameObject Background;
	public GameObject Content;
	public InputField AmountInput;
	public LocalizedText GemsOwned;

	static ModalAllianceDepositGems ActiveInstance;
	bool isReady;

	public static void Show() {
		if (ActiveInstance != null) {
			return;
		}

		Display("ModalAllianceDepositGems");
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
		GemsOwned.SetText(LocalizationKeys.AssetsOwned, 0, LogCharacters.Gem, Account.Gems.ToString());

		DisplayUtils.SetUIObjectOpacity(Background, 0f);
		Content.transform.localPosition = Vector3.up * (Screen.height * 2);

		StartCoroutine(OpenSequence());
	}

	IEnumerator OpenSequence() {
		isReady = false;

		// The background fades to 0.5 alpha, lighter than the admin chest's 0.8.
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
	/// Accepts only a whole number from 1 up to the balance in Account.account.Gems. Unparseable or
	/// non-positive input shows an alert and clears the field; an amount above the balance shows an
	/// alert but keeps the text. Example: with a balance of 50, an input of 60 is refused, and 50
	/// deposits everything and leaves 0.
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

		if (Account.account.Gems < value) {
		    ModalPushAlert.ShowAlert(Localization.GetString(LocalizationKeys.NotEnoughAssets, LogCharacters.Gem),
				string.Empty);
			return;
		}

		// The local balance is lowered here, before the deposit request is called.
		Account.Gems -= value;
		GameOperations.RequestAllianceGemDeposit(value);

		StartCoroutine(CloseSequence());
	}

	public void OnCancelTapped() {
		if (!isReady) {
			return;
		}

		StartCoroutine(CloseSequence());
	}
}

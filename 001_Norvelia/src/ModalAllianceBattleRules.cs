/*
 * Shows a rules panel that slides in over a background faded to 0.75 alpha. The panel is closed
 * through OnCloseTapped once the opening slide has set isReady.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class ModalAllianceBattleRules : UI_Menu {
	public GameObject Background;
	public GameObject Content;

	static ModalAllianceBattleRules ActiveInstance;
	bool isReady;

	/// <summary>
	/// An open instance is destroyed and a new one is displayed, instead of the call being ignored
	/// as in the other modals.
	/// </summary>
	public static void Show() {
		if (ActiveInstance != null) {
			Destroy(ActiveInstance.gameObject);
		}

		Display("ModalAllianceBattleRules");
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

		DisplayUtils.SetUIObjectOpacity(Background, 0f);
		Content.transform.localPosition = Vector3.up * (Screen.height * 2);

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
		LeanTween.moveLocal(Content, Vector3.up * (Screen.height * -2), 0.3f).setEase(LeanTweenType.easeInQuad);
		yield return new WaitForSeconds(0.2f);

		LeanTween.alpha(Background.gameObject, 0f, 0.25f);
		yield return new WaitForSeconds(0.3f);

		Close();
	}

	/// <summary>
	/// Plays the close sound, then starts the slide-out, which calls Close when it ends.
	/// </summary>
	public void OnCloseTapped() {
		if (!isReady) {
			return;
		}

		SoundManager.ExecuteSoundEvent("CloseClick");

		StartCoroutine(CloseSequence());
	}
}

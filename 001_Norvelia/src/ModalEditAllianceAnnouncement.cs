/*
 * Lets the player type a new alliance announcement, censors it, passes it to GameOperations and
 * slides the dialog away. Show displays the menu only when no instance is recorded. Awake fades
 * the background out, moves the content off screen and starts the open animation. Both buttons
 * wait for that animation to finish before acting.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Models;

public class ModalEditAllianceAnnouncement : UI_Menu {

    public GameObject Background;
    public GameObject Content;

    public InputField BodyInput;

    private static ModalEditAllianceAnnouncement ActiveInstance;

    private bool isReady;

    public static void Show() {

        if (ActiveInstance != null)
            return;
        Display("ModalEditAllianceAnnouncement");
    }

    public static void Hide() {
        if (ActiveInstance == null)
            return;
        ActiveInstance.Close();
    }

	protected override void Awake() {
		base.Awake();

		ActiveInstance = this;
        DisplayUtils.SetUIObjectOpacity(this.Background, 0f);
        this.Content.transform.localPosition = Vector3.up * (Screen.height * 2);
        StartCoroutine(OpenSequence());
    }

    IEnumerator OpenSequence() {
        isReady = false;
        LeanTween.alpha(this.Background.gameObject, 0.5f, 0.25f);
        yield return new WaitForSeconds(0.2f);
        LeanTween.moveLocal(this.Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutBack);
        yield return new WaitForSeconds(0.3f);
        isReady = true;
    }

    IEnumerator CloseSequence() {
        // Cleared first so a second tap during the roughly 0.5s close animation is ignored.
        isReady = false;
        LeanTween.moveLocal(this.Content, Vector3.up * (Screen.height * -2), 0.3f).setEase(LeanTweenType.easeOutCubic);
        yield return new WaitForSeconds(0.2f);
        LeanTween.alpha(this.Background.gameObject, 0f, 0.25f);
        yield return new WaitForSeconds(0.3f);
        Close();
    }

	public void OnCancelTapped() {
        if (!isReady)
            return;
        StartCoroutine(CloseSequence());
    }

    public void OnSubmitTapped() {
        if (!isReady)
            return;
        // The text is censored before sending, and the dialog closes at once without waiting for a
        // reply; no length check is made, so an empty body is sent as well.
        GameOperations.EditAllianceAnnouncement(DisplayUtils.CensorMessage(BodyInput.text));
        StartCoroutine(CloseSequence());
    }
}

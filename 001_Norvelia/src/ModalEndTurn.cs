/*
 * Confirms ending the turn. Confirming runs the caller's callback and then slides the dialog out;
 * cancelling only slides it out. Show is ignored while an instance is recorded, and both buttons
 * wait for the open animation to finish.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class ModalEndTurn : UI_Menu {

    public GameObject Background;
    public GameObject Content;

    /// <summary>
    /// Static and set only by a non-null argument, so a Show without a handler keeps the one an
    /// earlier Show stored.
    /// </summary>
    private static Action CompletionHandler;
    private static ModalEndTurn ActiveInstance;

    private bool isReady;

    public static void Show(Action completionHandler) {
        if (ActiveInstance != null)
            return;
        if (completionHandler != null)
            CompletionHandler = completionHandler;
        Display("ModalEndTurn");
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
        // Cleared first so a repeated tap during the close animation is ignored.
        isReady = false;
        LeanTween.moveLocal(this.Content, Vector3.up * (Screen.height * -2), 0.3f).setEase(LeanTweenType.easeOutCubic);
        yield return new WaitForSeconds(0.2f);
        LeanTween.alpha(this.Background.gameObject, 0f, 0.25f);
        yield return new WaitForSeconds(0.3f);
        Close();
    }

    public void OnEndTurnTapped() {

        if (!isReady)
            return;

        // The sound plays and the callback runs right away; the close animation follows without
        // waiting on either.
        SoundManager.ExecuteSoundEvent("Submit");

        //Alert to End Turn
        if (CompletionHandler != null)
            CompletionHandler();

        StartCoroutine(CloseSequence());
    }

    public void OnCancelTapped() {

        if (!isReady)
            return;

        // Only the cancel path calls ClickAllOn; the confirm path does not call it.
        ClickableCharacter.ClickAllOn();
        SoundManager.ExecuteSoundEvent("MenuClick");
        StartCoroutine(CloseSequence());
    }
}

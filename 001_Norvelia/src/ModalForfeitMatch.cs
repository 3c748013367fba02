/*
 * Confirmation modal for forfeiting a match. Show stores the caller's action in a static and
 * displays the menu, and Awake places the content off screen and runs OpenSequence. Forfeit runs
 * the stored action and then closes, while Cancel calls ClickableCharacter.ClickAllOn and closes.
 * Both buttons are ignored until the open animation sets isReady.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;


public class ModalForfeitMatch : UI_Menu
{

    public GameObject Background = null;
    public GameObject Content = null;

    private static Action CompletionHandler = null;
    private static ModalForfeitMatch ActiveInstance = null;
    /// <summary>
    /// Blocks both buttons during the open and close animations.
    /// </summary>
    private bool isReady = false; 

    public static void Show(Action completionHandler)
    {
        if (ActiveInstance != null)
            return;

        // A null argument leaves the previously stored handler in place, so an earlier caller's
        // action would run on Forfeit.
        if (completionHandler != null)
            CompletionHandler = completionHandler;

        UI_Menu.Display("ModalForfeitMatch");
    }

    public static void Hide()
    {
        if (ActiveInstance == null)
            return;
        ActiveInstance.Close();
    }

    protected override void Awake()
    {
        base.Awake();
        ActiveInstance = this;
        
        DisplayUtils.SetUIObjectOpacity(Background, 0f);
        Content.transform.localPosition = Vector3.up * (Screen.height * 2);

        StartCoroutine(OpenSequence());
    }

    private IEnumerator OpenSequence()
    {
        isReady = false;

        // This modal dims its background to 0.5, not 0.75.
        LeanTween.alpha(Background.gameObject, 0.5f, 0.25f);

        yield return new WaitForSeconds(0.2f);

        LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutExpo);

        yield return new WaitForSeconds(0.3f);

        isReady = true;
    }

    private IEnumerator CloseSequence()
    {
        isReady = false;

        LeanTween.moveLocal(Content, Vector3.up * (Screen.height * -2), 0.3f).setEase(LeanTweenType.easeInExpo);

        yield return new WaitForSeconds(0.2f);

        LeanTween.alpha(Background.gameObject, 0f, 0.25f);

        yield return new WaitForSeconds(0.3f);
        Close();
    }

    // Event Handlers
    public void OnForfeitTapped()
    {
        if (!isReady)
            return;
        
        SoundManager.ExecuteSoundEvent("Submit");
        // The handler runs before the close animation begins, not after the modal is gone.
        if (CompletionHandler != null)
            CompletionHandler();
        StartCoroutine(CloseSequence());
    }

    public void OnCancelTapped()
    {
        if (!isReady)
            return;
        
        // Called only on the cancel path; forfeiting does not call it.
        ClickableCharacter.ClickAllOn();
        SoundManager.ExecuteSoundEvent("MenuClick");
        StartCoroutine(CloseSequence());
    }
}

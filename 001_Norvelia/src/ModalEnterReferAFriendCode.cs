/*
 * Collects a referral friend code in two steps. The Main panel takes the code. Submit checks that
 * it decodes to a positive account id, locks the input and sends it through GameOperations. The
 * reply arrives through CodeResponseReceived, which shows the Response panel with the referring
 * account's name, or alerts and resets the form. From Response the player either confirms, which
 * sends the code again as a confirmation and closes, or retries, which returns to an empty Main
 * panel. Each close through CloseSequence runs the stored callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;

public class ModalEnterReferAFriendCode : UI_Menu {

    public GameObject Background;
    public GameObject Content;

    public GameObject Main;
    public GameObject Response;
    public GameObject SubmitButton;
    public GameObject SkipButton;
    public GameObject SubmittingRequest;
    public InputField CodeInput;
    public LocalizedText FriendName;

    /// <summary>
    /// Static; each Show replaces it, and a Show without a handler clears it.
    /// </summary>
    private static Action CompletionHandler;

    public static ModalEnterReferAFriendCode ActiveInstance;

    private bool isReady;

    public static void Show(Action completionHandler = null) {
        if (ActiveInstance != null)
            return;

        if (completionHandler != null)
            CompletionHandler = completionHandler;
        else
            CompletionHandler = null;
        Display("ModalEnterReferAFriendCode");
    }

    public static void Hide() {
        if (ActiveInstance == null)
            return;
        ActiveInstance.Close();
    }

	protected override void Awake() {
		base.Awake();

        ActiveInstance = this;

        // Awake starts on the entry panel with the response panel hidden.
        Main.SetActive(true);
        Response.SetActive(false);

        DisplayUtils.SetUIObjectOpacity(this.Background, 0f);
        this.Content.transform.localPosition = Vector3.up * (Screen.height * 2);
        StartCoroutine(OpenSequence());
    }

    IEnumerator OpenSequence() {
        isReady = false;
        LeanTween.alpha(this.Background.gameObject, 0.8f, 0.25f);
        yield return new WaitForSeconds(0.2f);
        LeanTween.moveLocal(this.Content, Vector3.zero, 0.3f);
        yield return new WaitForSeconds(0.3f);
        isReady = true;
    }

    IEnumerator CloseSequence() {
        isReady = false;
        // The callback runs at the start of the close, before the animation, on cancel and confirm
        // alike, so the caller cannot tell them apart from it.
        if (CompletionHandler != null)
            CompletionHandler();
        LeanTween.moveLocal(this.Content, Vector3.up * (Screen.height * -2), 0.3f);
        yield return new WaitForSeconds(0.2f);
        LeanTween.alpha(this.Background.gameObject, 0f, 0.25f);
        yield return new WaitForSeconds(0.3f);
        Close();
    }

    /// <summary>
    /// Called from outside with the reply to a submission; it sets isReady, so taps are accepted
    /// whichever panel ends up shown.
    /// </summary>
    public void CodeResponseReceived(ReferAFriendResponse response) {
        isReady = true;
        if (response.CodeWasValid) {
            Response.SetActive(true);
            Main.SetActive(false);
            FriendName.SetText(response.AccountName);
        } else {
            ModalAlert.ShowAlert(
                Localization.GetString(3987),
                Localization.GetString(3989)
            );
            ReturnToMain();
        }
    }

    void OnCodeSubmitted(string text) {

        if (text.Length <= 0) {
            ModalAlert.ShowAlert(
                Localization.GetString(3987),
                Localization.GetString(3988)
            );
        } else {
            // Only a code that decodes to an id above zero is sent; an empty, unparseable or
            // non-positive code gets an alert, and the form stays editable.
            int accountId = 0;
            try {
                accountId = FriendCodes.Decode(text.ToLower());
            } catch {
                Debug.Log("Friend Code Invalid");
            }

            if (accountId <= 0) {
                ModalAlert.ShowAlert(
                    Localization.GetString(3987),
                    Localization.GetString(3989)
                );
            } else {

                // Hiding both buttons and disabling the field blocks a second submission while the
                // reply is pending; ReturnToMain undoes all four.
                SubmitButton.SetActive(false);
                SkipButton.SetActive(false);
                SubmittingRequest.SetActive(true);
                CodeInput.enabled = false;

                SoundManager.ExecuteSoundEvent("ModalMenuClick");

                // The lowercased code, not the decoded id, is what is sent.
                GameOperations.SubmitReferAFriendAccount(text.ToLower());
            }
        }
    }

    void OnCodeConfirmed(string text) {
        if (text.Length <= 0) {
            ModalAlert.ShowAlert(
                Localization.GetString(3987),
                Localization.GetString(3988)
            );
        } else {
            int accountId = 0;
            try {
                // Repeats the local check from OnCodeSubmitted before the confirmation is sent.
                accountId = FriendCodes.Decode(text.ToLower());
            } catch {
                Debug.Log("Friend Code Invalid");
            }

            if (accountId <= 0) {
                ModalAlert.ShowAlert(
                    Localization.GetString(3987),
                    Localization.GetString(3989)
                );
            } else {
                SoundManager.ExecuteSoundEvent("ModalMenuClick");

                // CodeInput still holds the submitted code here, since the field stays disabled
                // and unchanged until ReturnToMain clears it.
                GameOperations.ConfirmReferAFriendAccount(text.ToLower());
                StartCoroutine(CloseSequence());
            }
        }
    }

    void ReturnToMain() {
        Response.SetActive(false);
        Main.SetActive(true);
        SubmitButton.SetActive(true);
        SkipButton.SetActive(true);
        SubmittingRequest.SetActive(false);
        CodeInput.enabled = true;
        // Clearing the text means a retry starts from an empty field.
        CodeInput.text = string.Empty;
    }

    public void OnSubmitTapped() {
        if (!isReady)
            return;
        if (CodeInput.text.Length == 0)
            return;
        OnCodeSubmitted(CodeInput.text);
    }

    public void OnCancelTapped() {
        if (!isReady)
            return;
        // Closes without sending anything, but the stored callback still runs at the start of
        // CloseSequence.
        StartCoroutine(CloseSequence());
    }

    public void OnConfirmTapped() {
        if (!isReady)
            return;
        if (CodeInput.text.Length == 0)
            return;
        OnCodeConfirmed(CodeInput.text);
    }

    public void OnRetryTapped() {
        if (!isReady)
            return;
        ReturnToMain();
    }
}

/*
 * Shows the player's own friend code and takes a typed code, which is either a 16-character
 * redemption code or another player's friend code. Awake shows the account's encoded id in upper
 * case and starts the slide-in. Submit works only after the open animation and hands the text to
 * OnCodeSubmitted. That method strips dashes and spaces, picks the code kind by length, and then
 * redeems the code, sends a friend request or shows an error alert. A sent request runs the stored
 * callback and closes the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client;

public class ModalEnterFriendCode : UI_Menu {

    public GameObject Background;
    public GameObject Content;

    public LocalizedText YourCode;
    public InputField CodeInput;

    private static Action CompletionHandler;
    private static ModalEnterFriendCode ActiveInstance;

    private bool isReady;

    public static void Show(Action completionHandler) {
        if (ActiveInstance != null)
            return;
        // The handler is stored after Display; it is read only when a valid friend code is
        // submitted, well after Awake.
        Display("ModalEnterFriendCode");

        if (completionHandler != null)
            CompletionHandler = completionHandler;
    }

    public static void Hide() {
        if (ActiveInstance == null)
            return;
        ActiveInstance.Close();
    }

	protected override void Awake() {
		base.Awake();

        ActiveInstance = this;
        YourCode.SetText(FriendCodes.Encode(Account.AccountID).ToUpper());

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
        isReady = false;
        LeanTween.moveLocal(this.Content, Vector3.up * (Screen.height * -2), 0.3f).setEase(LeanTweenType.easeOutCubic);
        yield return new WaitForSeconds(0.2f);
        LeanTween.alpha(this.Background.gameObject, 0f, 0.25f);
        yield return new WaitForSeconds(0.3f);
        Close();
    }


    public void OnSubmitInput(string text) {
    }

    void OnCodeSubmitted(string text) {
        if (text.Length <= 0) {
            ModalAlert.ShowAlert(
                Localization.GetString(3987),
                Localization.GetString(3988)
            );
        } else {
            // Example: "abcd-efgh ijkl-mnop" becomes 16 characters and is treated as a redemption
            // code; any other length is tried as a friend code.
            text = text.Replace("-", string.Empty).Replace(" ", string.Empty);
            if (text.Length == 16) {
                GameOperations.RedemptionCodeEntered(text);
                // The dialog closes only when this alert's callback runs, so the player sees the
                // confirmation first.
                ModalAlert.ShowAlert(
                    Localization.GetString(5459),
                    Localization.GetString(5460),
                    () => {
                        this.StartCoroutine(this.CloseSequence());
                    }
                );
            } else {
                int accountId = 0;
                try {
                    // Input is lowercased before Decode, so a code typed as displayed, in upper
                    // case, decodes the same as one typed in lower case.
                    accountId = FriendCodes.Decode(text.ToLower());
                } catch {
                    // A code that makes Decode throw leaves accountId at 0 and falls into the
                    // invalid-code alert below.
                    Debug.Log("Friend Code Invalid");
                }

                if (accountId <= 0) {
                    ModalAlert.ShowAlert(
                        Localization.GetString(3987),
                        Localization.GetString(3989)
                    );
                } else {
                    SoundManager.ExecuteSoundEvent("ModalMenuClick");
                    // The request type is static account state; it is set before each send.
                    Account.ActiveFriendshipRequestType = Account.FriendRequestTypes.MANUAL;
                    Account.SendFriendRequest(accountId);
                    if (ModalEnterFriendCode.CompletionHandler != null)
                        ModalEnterFriendCode.CompletionHandler();
                    StartCoroutine(CloseSequence());
                }
            }
        }
    }

    public void OnSubmitTapped() {
        if (!isReady)
            return;
        // An empty field does nothing and shows no alert.
        if (CodeInput.text.Length == 0)
            return;
        OnCodeSubmitted(CodeInput.text);
    }

    public void OnCancelTapped() {
        StartCoroutine(CloseSequence());
    }
}

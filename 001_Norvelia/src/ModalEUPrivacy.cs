/*
 * Shows a consent dialog for the account's EU privacy agreement and reports the player's answer
 * through a callback. If the account already holds the agreement, Show skips the dialog and
 * answers at once. Otherwise it stores the callback and displays the menu, whose Awake records the
 * instance and starts the slide-in. Taps are ignored until the open animation ends. Accepting and
 * a confirmed close both run CloseSequence, which passes the consent flag to the stored callback
 * and then closes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TorlaNex.MightAndMayhem.Client;

public class ModalEUPrivacy : UI_Menu {

    public GameObject Background;
    public GameObject Content;

    private static ModalEUPrivacy ActiveInstance;
    /// <summary>
    /// Static, so each Show that reaches Display replaces the callback stored by an earlier one.
    /// </summary>
    private static Action<bool> _completionHandler;

    private bool isReady;
    private bool consented;

    public static void Show(Action<bool> completionHandler) {
        if (ActiveInstance != null)
            return;
        // With no account loaded, Show returns without calling the handler, so a caller waiting on
        // it gets no answer.
        if (Account.account == null)
            return;
        if (Account.account.EUPrivacyAgreement) {
            if (completionHandler != null)
                completionHandler(Account.account.EUPrivacyAgreement);
            return;
        }
        _completionHandler = completionHandler;
        Display("ModalEUPrivacy");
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

    /// <summary>
    /// Input unlocks only at the end: the content tween starts at 0.2s and runs 0.3s, so isReady
    /// turns true at about 0.5s.
    /// </summary>
    IEnumerator OpenSequence() {
        isReady = false;
        LeanTween.alpha(this.Background.gameObject, 0.75f, 0.25f);
        yield return new WaitForSeconds(0.2f);
        LeanTween.moveLocal(this.Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutBack);
        yield return new WaitForSeconds(0.3f);
        isReady = true;
    }

    IEnumerator CloseSequence() {
        LeanTween.moveLocal(this.Content, Vector3.up * (Screen.height * -2), 0.3f).setEase(LeanTweenType.easeOutCubic);
        yield return new WaitForSeconds(0.2f);
        LeanTween.alpha(this.Background.gameObject, 0f, 0.25f);
        yield return new WaitForSeconds(0.3f);
        // The handler fires after the slide-out and fade, about 0.5s after the tap; consented is
        // false unless Accept set it.
        if (_completionHandler != null)
            _completionHandler(consented);
        Close();
    }

    public void OnLegalTapped() {
        if (!isReady)
            return;
        DisplayUtils.OpenURL("http://www.torlanex.com/terms_might.html");
    }

    public void OnPrivacyTapped() {
        if (!isReady)
            return;
        DisplayUtils.OpenURL("http://www.torlanex.com/privacypolicy.html");
    }

    public void OnAcceptTapped() {
        if (!isReady)
            return;
        isReady = false;
        consented = true;
        StartCoroutine(CloseSequence());
    }

    public void OnCloseTapped() {
        if (!isReady)
            return;
        // Stays false while the confirmation alert is open, so other taps are ignored; No restores
        // it, and Yes closes with consented still false.
        isReady = false;

        string title = Localization.GetString(2327);
        string message = Localization.GetString(2329);

        var choices = new Dictionary<string, System.Action>();
        choices.Add(Localization.GetString(Localization.CommonStrings.Yes), () => {
            this.StartCoroutine(this.CloseSequence());
        });
        choices.Add(Localization.GetString(Localization.CommonStrings.No), () => {
            this.isReady = true;
        });

        ModalAlert.ShowAlert(title, message, choices);
    }
}

/*
 * Asks the player to accept the EU terms of service and reports the result to a callback. Show
 * answers at once with the stored flag when it is already set; otherwise it keeps the callback and
 * displays the menu. Input waits for the open animation. Agree, or a close the player confirms,
 * runs CloseSequence, which hands the consent flag to the callback and then closes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TorlaNex.MightAndMayhem.Client;

public class ModalEUToS : UI_Menu {

    public GameObject Background;
    public GameObject Content;

    private static ModalEUToS ActiveInstance;
    private static Action<bool> _completionHandler;

    private bool isReady;
    private bool consented;

    public static void Show(Action<bool> completionHandler) {
        if (ActiveInstance != null)
            return;
        if (Account.account == null)
            return;
        // An account that already agreed never sees the dialog; the handler gets true
        // synchronously, inside Show.
        if (Account.account.EUToSAgreement) {
            if (completionHandler != null)
                completionHandler(Account.account.EUToSAgreement);
            return;
        }
        _completionHandler = completionHandler;
        Display("ModalEUToS");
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
        // Starts two screen heights above its rest position, e.g. 2160 units on a 1080-pixel-high
        // screen, so OpenSequence can slide it down to zero.
        this.Content.transform.localPosition = Vector3.up * (Screen.height * 2);
        StartCoroutine(OpenSequence());
    }

    IEnumerator OpenSequence() {
        isReady = false;
        LeanTween.alpha(this.Background.gameObject, 0.75f, 0.25f);
        yield return new WaitForSeconds(0.2f);
        LeanTween.moveLocal(this.Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutBack);
        yield return new WaitForSeconds(0.3f);
        isReady = true;
    }

    IEnumerator CloseSequence() {
        // Slides to two screen heights below rest, the opposite side from where it entered.
        LeanTween.moveLocal(this.Content, Vector3.up * (Screen.height * -2), 0.3f).setEase(LeanTweenType.easeOutCubic);
        yield return new WaitForSeconds(0.2f);
        LeanTween.alpha(this.Background.gameObject, 0f, 0.25f);
        yield return new WaitForSeconds(0.3f);
        if (_completionHandler != null)
            _completionHandler(consented);
        Close();
    }

    public void OnAgreeTapped() {
        if (!isReady)
            return;
        isReady = false;
        consented = true;
        StartCoroutine(CloseSequence());
    }

    public void OnCloseTapped() {
        if (!isReady)
            return;
        isReady = false;

        string title = Localization.GetString(2327);
        string message = Localization.GetString(2328);

        var choices = new Dictionary<string, System.Action>();
        // Yes closes through CloseSequence with consented still false, so the handler receives
        // false; No only re-enables taps.
        choices.Add(Localization.GetString(Localization.CommonStrings.Yes), () => {
            this.StartCoroutine(this.CloseSequence());
        });
        choices.Add(Localization.GetString(Localization.CommonStrings.No), () => {
            this.isReady = true;
        });

        ModalAlert.ShowAlert(title, message, choices);
    }
}

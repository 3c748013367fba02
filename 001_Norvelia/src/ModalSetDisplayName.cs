/*
 * Asks the player for a display name in a modal that slides in, checks the name locally, submits
 * it to Account, and slides out on success. After it slides out it runs an optional completion
 * handler.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public class ModalSetDisplayName : UI_Menu {
    public GameObject Background;
    public GameObject Content;
    public InputField NameInput;
    public LocalizedText Message;

    static Action CompletionHandler;
    static ModalSetDisplayName ActiveInstance;

    bool isReady = false;

    public static void Show(Action completionHandler) {
        if (ActiveInstance != null) {
            return;
        }

        // A null argument keeps any handler stored earlier rather than clearing it.
        if (completionHandler != null)
            CompletionHandler = completionHandler;

        Display("ModalSetDisplayName", false);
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

        Message.SetText(2523);

        DisplayUtils.SetUIObjectOpacity(Background, 0f);
        // Starts the panel two screen heights above centre so OpenSequence slides it into place.
        // Input opens 0.5s after start.
        Content.transform.localPosition = new Vector3(0, Screen.height * 2, 0);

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

        LeanTween.moveLocal(Content, new Vector3(0, Screen.height * -2, 0), 0.3f).setEase(LeanTweenType.easeInQuad);
        yield return new WaitForSeconds(0.2f);
        LeanTween.alpha(Background.gameObject, 0f, 0.25f);
        yield return new WaitForSeconds(0.3f);

        if (CompletionHandler != null)
            CompletionHandler();

        Close();
    }

    /// <summary>
    /// Checks the name in order: 4 to 12 characters, ASCII letters only, then the account change.
    /// Each failure shows its own message and keeps the modal open. E.g. "Bob" fails the length
    /// check, and "Sir_Bob" fails the letter check.
    /// </summary>
    void OnNameSubmitted(string text) {
        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        if (text.Length < 4) {
            Message.SetText(2519);
            return;
        }
        if (text.Length > 12) {
            Message.SetText(2520);
            return;
        }

        if (!Regex.IsMatch(text, "^[a-zA-Z]+$")) {
            Message.SetText(2521);
            return;
        }

        if (!Account.ChangeDisplayname(text)) {
            Message.SetText(2522);
            return;
        }

        StartCoroutine(CloseSequence());
    }

    public void OnSubmitTapped() {
        if (!isReady)
            return;

        // Empty input is ignored without a message or sound.
        if (NameInput.text.Length == 0)
            return;

        OnNameSubmitted(NameInput.text);
    }
}

/*
 * Collects a new password twice, checks it, and on a successful Account.ChangePassword runs the
 * stored completion handler and animates closed. Show stores the handler statically before
 * Display, and Awake sets the opening message. Submission is accepted only from the active
 * instance after the opening animation. Each failed check writes its own localized message and
 * leaves the modal open for another try.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class ModalChangePassword : UI_Menu
{
    #region Properties
    public GameObject Background;
    public GameObject Content;
    public InputField PasswordInput;
    public InputField PasswordConfirmInput;
    public LocalizedText Message;
    #endregion

    #region Fields
    private static Action CompletionHandler;
   
    private static ModalChangePassword ActiveInstance;

    private bool isReady;
    #endregion

    #region Methods
    /// <summary>
    /// Shows this modal
    /// </summary>
    public static void Show(Action completionHandler)
    {
        if (ActiveInstance != null) { return; }

        // A null argument keeps any earlier handler rather than clearing it.
        if (completionHandler != null)
        {
            CompletionHandler = completionHandler;
        }
        Display("ModalChangePassword");
    }

    /// <summary>
    /// Hides this modal
    /// </summary>
    public static void Hide()
    {
        if (ActiveInstance == null)
        {
            return;
        }
        ActiveInstance.Close();
    }

    protected override void Awake()
    {
        base.Awake();
        ActiveInstance = this;

        Message.SetText(3910);

        Background.SetUIObjectOpacity(0f);
        Content.transform.localPosition = Vector3.up * (Screen.height * 2);
        StartCoroutine(OpenSequence());
    }

    IEnumerator OpenSequence()
    {
        isReady = false;
        LeanTween.alpha(Background.gameObject, 0.5f, 0.25f);
        yield return new WaitForSeconds(0.2f);
        LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutSine);
        yield return new WaitForSeconds(0.3f);
        isReady = true;
    }

    IEnumerator CloseSequence()
    {
        isReady = false;
        LeanTween.moveLocal(Content, Vector3.up * (Screen.height * -2), 0.3f).setEase(LeanTweenType.easeInSine);
        yield return new WaitForSeconds(0.2f);
        LeanTween.alpha(Background.gameObject, 0f, 0.25f);
        yield return new WaitForSeconds(0.3f);
        Close();
    }
    #endregion

    #region Callbacks
    private void OnPasswordSubmitted()
    {
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        // The checks run in order and the first failure sets the message. "abc!" fails the length
        // check (4 < 8) and shows 3911, not the character message 3913.
        if (PasswordInput.text.Length < 8)
        {
            Message.SetText(3911);
            return;
        }
        if (PasswordInput.text.Length > 16)
        {
            Message.SetText(3912);
            return;
        }
        // With the length checks above, only 8 to 16 ASCII letters and digits get past this point.
        if (Regex.IsMatch(PasswordInput.text, "^[a-zA-Z0-9]+$") == false) //allow only letters and numbers
        {
            Message.SetText(3913);
            return;
        }
        if (PasswordInput.text != PasswordConfirmInput.text) //confirm is they match (basic gate test)
        {
            Message.SetText(3914);
            return;
        }

        // If ChangePassword returns false, nothing here changes, so the current message stays and
        // the user can submit again. On success the handler runs before the close animation
        // starts.
        if (Account.ChangePassword(PasswordInput.text))
        {
            if (CompletionHandler != null)
            {
                CompletionHandler();
            }
            // CloseSequence clears isReady as soon as it starts, which blocks a second submit
            // during the close.
            StartCoroutine(CloseSequence());
        }
    }

    public void OnSubmitTapped()
    {
        if (ActiveInstance != this) { return; } //prevents redundant instances from triggering
        if (isReady == false) { return; }
        OnPasswordSubmitted();
    }
    #endregion
}

/*
 * Runs a registration popup that lets the player register an account by email, Facebook or Steam,
 * or skip registration. Show stores completion and failure callbacks in static fields and opens
 * the menu by name. Awake hooks the static GameOperations registration events and plays the
 * slide-in animation; every tap handler ignores input until it finishes, through isReady. Email
 * input is checked locally before AuthManager is asked to register, and the server outcome arrives
 * through the hooked event handlers. Closing through DismissModal runs CloseSequence, which calls
 * CompletionHandler only when wasCompleted was set by a finished registration and calls
 * FailureHandler otherwise.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using Facebook.Unity;

using TorlaNex.Social.Models;
using TorlaNex.Authentication.Client.Models;

using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

public class ModalRegisterAccount : UI_Menu
{
    public GameObject Background;
    public GameObject Content;

    public GameObject EmailError;
    public GameObject EmailConfirmError;
    public GameObject PasswordError;
    public GameObject PasswordConfirmError;

    public GameObject WithEmail;
    public GameObject SelectRegistrationOption;
    public InputField EmailInput;
    public InputField EmailConfirmInput;
    public InputField PasswordInput;
    public InputField PasswordConfirmInput;
    public LocalizedText Message;
    public RawImage ModelContainer;

    /// <summary>
    /// Static so Show can set them before the menu instance exists; CloseSequence picks one of them
    /// after the slide-out, based on wasCompleted.
    /// </summary>
    static System.Action CompletionHandler;
    static System.Action FailureHandler;

    /// <summary>
    /// Set in Awake; while it is non-null, Show ignores further calls and Hide closes this
    /// instance.
    /// </summary>
    static ModalRegisterAccount ActiveInstance;

    // Fade vars.
    private bool isReady;
    /// <summary>
    /// Set only by RegistrationCompleted; it decides which static handler CloseSequence invokes.
    /// </summary>
    private bool wasCompleted;

    public static void Show(System.Action completionHandler, System.Action failureHandler)
    {
        // A second Show while one is open returns without replacing the stored handlers.
        if (ActiveInstance != null)
            return;

        CompletionHandler = completionHandler;
        FailureHandler = failureHandler;

        Display("ModalRegisterAccount");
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
        // These are static events, so OnDestroy removes the same handlers; otherwise the events
        // would keep calling into a destroyed instance.
        GameOperations.OnAccountRegistered += OnAccountRegistered;
        GameOperations.OnAccountRegistrationFailed += OnAccountRegistrationResponse;

        Message.SetText(LocalizationKeys.REGISTER_WITH_EMAIL, 0);

        EmailError.SetActive(false);
        EmailConfirmError.SetActive(false);
        PasswordError.SetActive(false);
        PasswordConfirmError.SetActive(false);

        // Starts on the option picker; the email form appears only after
        // OnRegisterWithEmailTapped.
        SelectRegistrationOption.SetActive(true);
        WithEmail.SetActive(false);

        DisplayUtils.LoadUICharacter(ModelContainer, (int)MightAndMayhem.CharacterClasses.Paladin, (int)PlayerSkins.Skin1, 1, 1.0f, false, "register");

        DisplayUtils.SetUIObjectOpacity(Background, 0);
        // Parks the content two screen heights above its resting spot, e.g. y = 2160 on a
        // 1080-pixel-high screen, so OpenSequence can slide it down to zero.
        Content.transform.localPosition = (Vector3.up * Screen.height * 2);
        StartCoroutine(OpenSequence());
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GameOperations.OnAccountRegistered -= OnAccountRegistered;
        GameOperations.OnAccountRegistrationFailed -= OnAccountRegistrationResponse;
    }

    /// <summary>
    /// Fades the backdrop to 75% and, 0.2 s in, drops the content into place. isReady stays false
    /// for the 0.5 s total, so taps during the animation are dropped.
    /// </summary>
    IEnumerator OpenSequence()
    {
        isReady = false;
        LeanTween.alpha(Background.gameObject, 0.75f, 0.25f);
        yield return new WaitForSeconds(0.2f);
        LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutBack);
        yield return new WaitForSeconds(0.3f);
        isReady = true;
    }

    IEnumerator CloseSequence()
    {
        isReady = false;
        // Slides the content out downward to minus two screen heights before the backdrop fades,
        // mirroring OpenSequence.
        LeanTween.moveLocal(Content, Vector3.up * Screen.height * -2, 0.3f).setEase(LeanTweenType.easeInBack);
        yield return new WaitForSeconds(0.2f);
        LeanTween.alpha(Background.gameObject, 0, 0.25f);
        yield return new WaitForSeconds(0.3f);
        // The callback runs after both waits and before Close, so a caller hears back only once
        // the modal has animated away.
        if (wasCompleted)
        {
            if (CompletionHandler != null)
                CompletionHandler.Invoke();
        }
        else
        {
            if (FailureHandler != null)
                FailureHandler.Invoke();
        }
        Close();
    }

    /// <summary>
    /// Checks run in a fixed order and stop at the first failure, so only one message and one error
    /// marker show at a time.
    /// </summary>
    void SubmitCredentials()
    {
        // Clears markers left by an earlier attempt.
        EmailError.SetActive(false);
        EmailConfirmError.SetActive(false);
        PasswordError.SetActive(false);
        PasswordConfirmError.SetActive(false);

        Color errorColor = new Color(0.8f, 0.39f, 0.39f, 1);

        // Only checks that an @ is present: "a@" passes, while "name.example" fails.
        if (!EmailInput.text.Contains("@"))
        {
            Message.SetText(LocalizationKeys.ERROR_EMAIL_INCORRECT, 0);
            Message.GetComponent<Text>().color = errorColor;
            EmailError.SetActive(true);
            return;
        }

        // Exact, case-sensitive comparison of the two email fields.
        if (EmailInput.text != EmailConfirmInput.text)
        {
            Message.SetText(LocalizationKeys.ERROR_EMAIL_MATCH, 0);
            Message.GetComponent<Text>().color = errorColor;
            EmailConfirmError.SetActive(true);
            return;
        }

        // Together with the next check, this allows lengths 8 to 16 inclusive: 7 characters gives
        // TOO_SHORT and 17 gives TOO_LONG.
        if (PasswordInput.text.Length < 8)
        {
            Message.SetText(LocalizationKeys.ERROR_PASSWORD_TOO_SHORT, 0);
            Message.GetComponent<Text>().color = errorColor;
            PasswordError.SetActive(true);
            return;
        }

        if (PasswordInput.text.Length > 16)
        {
            Message.SetText(LocalizationKeys.ERROR_PASSWORD_TOO_LONG, 0);
            Message.GetComponent<Text>().color = errorColor;
            PasswordError.SetActive(true);
            return;
        }

        // Only ASCII letters and digits are allowed: "abc12345" passes, while "abc_1234" fails
        // with ERROR_PASSWORD_PERMISSIONS.
        if (!Regex.IsMatch(PasswordInput.text, "^[a-zA-Z0-9]+$"))
        {
            Message.SetText(LocalizationKeys.ERROR_PASSWORD_PERMISSIONS, 0);
            Message.GetComponent<Text>().color = errorColor;
            PasswordError.SetActive(true);
            return;
        }

        if (PasswordInput.text != PasswordConfirmInput.text)
        {
            Message.SetText(LocalizationKeys.ERROR_PASSWORD_MATCH, 0);
            Message.GetComponent<Text>().color = errorColor;
            PasswordConfirmError.SetActive(true);
            return;
        }

        // Account.DisplayName is sent as the name. The wait screen shown next is hidden by
        // OnAccountRegistered or OnAccountRegistrationResponse, both hooked in Awake.
        AuthManager.RegisterUserAccount(EmailInput.text, Account.DisplayName, PasswordInput.text);
        ModalWaitScreen.Show(Localization.GetString(LocalizationKeys.REQUEST_PROCESSING), true);
    }

    /// <summary>
    /// Shared success path, reached from the registration event and from the
    /// ErrorInvalidAccountInfo case of OnAccountRegistrationResponse.
    /// </summary>
    void OnAccountRegistered()
    {
        ModalWaitScreen.Hide();

        // The analytics label follows the current Facebook login state, not which button was
        // tapped.
        if (FB.IsLoggedIn)
            Analytics.LogEvent("Registration", "Completed", "Facebook", Account.AccountID);
        else
            Analytics.LogEvent("Registration", "Completed", "Email", Account.AccountID);

        Analytics.LogTiming("Retention", "Time To Complete", "Registration");

        // The first time through, the tutorial flag is marked done and the unlocked-characters
        // modal shows the Paladin, with RegistrationCompleted as its callback; later registrations
        // go straight on.
        if (!Account.ContextualTutorialHasCompleted(ContextualTutorials.EditorUnlockedCharacter))
        {
            Account.ContextualTutorialCompleted(ContextualTutorials.EditorUnlockedCharacter);
            ModalUnlockedCharacters.Show(new List<int>() { (int)MightAndMayhem.CharacterClasses.Paladin }, RegistrationCompleted);
        }
        else
        {
            RegistrationCompleted();
        }
    }

    /// <summary>
    /// Setting wasCompleted here makes the eventual CloseSequence call CompletionHandler.
    /// SubmitReferAFriend is handed to the alert, and it in turn hands DismissModal to the
    /// code-entry modal.
    /// </summary>
    void RegistrationCompleted()
    {
        wasCompleted = true;
        ModalAlert.ShowAlert(Localization.GetString(LocalizationKeys.REGISTRATION_SUCCESSFUL), Localization.GetString(LocalizationKeys.REGISTRATION_REFER_FRIEND), SubmitReferAFriend);
    }

    void SubmitReferAFriend()
    {
        ModalEnterReferAFriendCode.Show(DismissModal);
    }

    /// <summary>
    /// Starts the animated close; every closing path in this class except Hide goes through here.
    /// </summary>
    public void DismissModal()
    {
        StartCoroutine(CloseSequence());
    }

    /// <summary>
    /// Although it is hooked to the failure event, it also handles Success. It hides the wait
    /// screen and sets isReady back to true, so the buttons that the Facebook and Steam taps locked
    /// respond again.
    /// </summary>
    void OnAccountRegistrationResponse(AccountServerResponseCode errorCode, string msg)
    {
        ModalWaitScreen.Hide();
        isReady = true;

        switch (errorCode)
        {
            // Shows an alert only; the modal stays open so the player can enter other details.
            case AccountServerResponseCode.ErrorAccountExists:
                {
                    ModalAlert.ShowAlert(Localization.GetString(LocalizationKeys.REGISTER_FAILED), Localization.GetString(LocalizationKeys.ERROR_EMAIL_EXISTS));
                    break;
                }

            // SkipConfirmed is passed to the alert; when it runs, the modal closes with
            // wasCompleted still false, so FailureHandler is called.
            case AccountServerResponseCode.ErrorSteamIDExists:
                {
                    ModalAlert.ShowAlert(Localization.GetString(LocalizationKeys.REGISTER_FAILED), Localization.GetString(LocalizationKeys.ERROR_STEAM_USER_EXISTS), SkipConfirmed);
                    break;
                }

            // Closes directly; wasCompleted is still false here, so CloseSequence calls
            // FailureHandler rather than CompletionHandler.
            case AccountServerResponseCode.Success:
                {
                    SkipConfirmed();
                    break;
                }

            case AccountServerResponseCode.ErrorFacebookIDExists:
                {
                    ModalAlert.ShowAlert(Localization.GetString(LocalizationKeys.REGISTER_FAILED), Localization.GetString(LocalizationKeys.ERROR_FACEBOOK_USER_EXISTS), SkipConfirmed);
                    break;
                }

            case AccountServerResponseCode.Developer1:
                {
                    ModalAlert.ShowAlert(Localization.GetString(LocalizationKeys.REGISTER_FAILED), Localization.GetString(LocalizationKeys.ERROR_RESERVED_ACCOUNT));
                    break;
                }

            // Handled like a successful registration: the analytics, the tutorial check and the
            // success alert all run.
            case AccountServerResponseCode.ErrorInvalidAccountInfo:
                {
                    OnAccountRegistered();
                    break;
                }

            // Also logs out of Facebook, so the next Facebook tap starts a fresh login instead of
            // binding the current session.
            case AccountServerResponseCode.ErrorInvalidArgument:
                {
                    ModalAlert.ShowAlert(Localization.GetString(LocalizationKeys.REGISTER_FAILED), Localization.GetString(LocalizationKeys.NAME_NOT_AVAILABLE));
                    if (FB.IsLoggedIn)
                        FB.LogOut();
                    break;
                }

            default:
                {
                    // Unlisted codes show the code's enum name and the server message in the
                    // generic text, then offer SkipConfirmed.
                    ModalAlert.ShowAlert(Localization.GetString(LocalizationKeys.REGISTER_FAILED), Localization.GetString(LocalizationKeys.GENERIC_SERVER_ERROR, new object[] { errorCode.ToString(), msg }), SkipConfirmed);
                    break;
                }
        }
    }

    /// <summary>
    /// Asks for confirmation. The dictionary maps each button label to its action, and only Yes
    /// carries one (SkipConfirmed).
    /// </summary>
    void SkipRegistration()
    {
        Dictionary<string, System.Action> actions = new Dictionary<string, System.Action>()
        {
            { Localization.GetString(Localization.CommonStrings.Yes), SkipConfirmed },
            { Localization.GetString(Localization.CommonStrings.No), null }
        };

        ModalAlert.ShowAlert(Localization.GetString(LocalizationKeys.SKIP_REGISTRATION), Localization.GetString(LocalizationKeys.CONFIRM_SKIP_STATUS), actions);
    }

    void SkipConfirmed()
    {
        DismissModal();
    }

    #region Login with Facebook

    /// <summary>
    /// Chooses by AuthManager.IsRegistered: an unregistered account is registered as a Facebook
    /// social user under its display name, and a registered one gets Facebook bound to it.
    /// </summary>
    void BindUserOnFacebookLogin()
    {
        if (!AuthManager.IsRegistered)
            GameOperations.RequestRegisterSocialUser(SocialNetworkProviders.Facebook, Account.DisplayName);
        else
            GameOperations.BindSocialAccountRequest(SocialNetworkProviders.Facebook);

        Debug.Log("Facebook UserID: " + AccessToken.CurrentAccessToken.UserId);
    }

    /// <summary>
    /// Callback from FB.LogInWithReadPermissions. Only a result with FB.IsLoggedIn true leads to
    /// binding and an early return. A null result, an error, a not-logged-in state or an exception
    /// all fall through to hiding the wait screen and closing the modal.
    /// </summary>
    void OnFBLogin(IResult result)
    {
        // Some platforms return the empty string instead of null.
        if (result == null)
        {
            Debug.Log(String.Format("OnFBLogin Error: Result is null."));
            ModalAlert.ShowAlert(Localization.GetString(LocalizationKeys.FACEBOOK_LOGIN_FAILED), Localization.GetString(LocalizationKeys.FACEBOOK_LOGIN_ISSUE));
        }
        else if (result.Error != null && result.Error != "")
        {
            Debug.Log(String.Format("OnFBLogin [Error is not null] Error: {0}, Text: {1}", result.Error, (result.RawResult == null) ? "Text is NULL" : result.RawResult));
            ModalAlert.ShowAlert(Localization.GetString(LocalizationKeys.FACEBOOK_LOGIN_FAILED), result.Error);
        }
        else
        {
            // An exception thrown while checking the login or binding is logged, then handled like
            // a failed login.
            try {
                if (FB.IsLoggedIn) {
                    BindUserOnFacebookLogin();
                    return;
                } else {
                    Debug.Log (String.Format ("OnFBLogin [Not logged in] Error: {0}, Text: {1}", (result.Error == null) ? "Error is NULL" : result.Error, (result.RawResult == null) ? "Text is NULL" : result.RawResult));
                }
            } catch {
                Debug.Log (String.Format("OnFBLogin [Exception Caught] Error: {0}, Text: {1}", (result.Error == null) ? "Error is NULL" : result.Error, (result.RawResult == null) ? "Text is NULL" : result.RawResult));
            }
        }

        ModalWaitScreen.Hide();
        DismissModal();
    }

    #endregion

    /// <summary>
    /// Each tap handler is wired to a button and does nothing while isReady is false.
    /// </summary>
    public void OnRegisterWithEmailTapped()
    {
        if (!isReady)
            return;

        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        // Swaps the option picker for the email form; submission then goes through OnSubmitTapped.
        SelectRegistrationOption.SetActive(false);
        WithEmail.SetActive(true);
    }

    public void OnRegisterWithFacebookTapped()
    {
        if (!isReady)
            return;

        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        // Blocks repeat taps until OnAccountRegistrationResponse sets isReady again.
        isReady = false;

        // An existing Facebook session skips the login dialog and binds straight away.
        if (FB.IsLoggedIn)
        {
            BindUserOnFacebookLogin();
        }
        else
        {
            // Only the email read permission is requested; the result arrives in OnFBLogin.
            var perms = new List<string>() { "email" };
            FB.LogInWithReadPermissions(perms, OnFBLogin);
        }
    }

    public void OnRegisterWithSteamTapped()
    {
        if (!isReady)
            return;

        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        // Locked before the Steam request, as in the Facebook path.
        isReady = false;

        if (SteamManager.Initialized)
        {
            // Check to see if this is a registration or a bind request.
            if (!AuthManager.IsRegistered)
                SteamManager.RegisterAccount(Account.DisplayName);
            else
                SteamManager.BindAccount();
        }
        else
        {
            Debug.LogFormat("Unable to bind with Steam. You are not logged in to steam.");
        }
    }

    public void OnSkipTapped()
    {
        if (!isReady)
            return;

        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        SkipRegistration();
    }

    public void OnSubmitTapped()
    {
        if (!isReady)
            return;

        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        SubmitCredentials();
    }
}

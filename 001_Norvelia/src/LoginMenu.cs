using System;
using System.Collections.Generic;
using Facebook.Unity;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.AppUtilities;
using TorlaNex.Authentication.Client.Models;

/// <summary>
/// Sign-in screen with a startup panel and an e-mail login panel. Only one instance is tracked,
/// through ActiveInstance, which Awake sets and Hide clears.
/// </summary>
public class LoginMenu : UI_Menu
{
    // UI - Startup
    public GameObject Panel_Startup;

    // UI - Login
    public GameObject Panel_Login;
    public InputField LoginEmailInput;
    public InputField LoginPasswordInput;

    // State Management
    private bool isReady;

    #region [Public Static]
    /// <summary>
    /// Set in Awake and cleared in Hide. While it is non-null, Show does nothing, so a second copy
    /// of the menu is never displayed.
    /// </summary>
    public static LoginMenu ActiveInstance;
    #endregion

    /// <summary>
    /// Disables loading screen and shows the menu.
    /// </summary>
    public static void Show()
    {
        if (LoginMenu.ActiveInstance != null)
        {
            return;
        }

        // Display immediately; otherwise register event callback.
        if (!Localization.DefaultLanguageLoaded)
        {
            // Until the default language has loaded, display is deferred to the alert manager,
            // which calls ShowDelayed once CanLoad returns true. Without this the menu would be
            // built before its localized strings exist.
            AlertManager.RegisterConditionalEvent(LoginMenu.CanLoad, LoginMenu.ShowDelayed, new object[0]);
        }
        else
        {
            // Trigger method immediately.
            ShowDelayed(null);
        }
    }
    /// <summary>
    /// Takes an unused argument so it matches the Action&lt;object[]&gt; signature of the
    /// conditional-event callback.
    /// </summary>
    public static void ShowDelayed(object obj)
    {
        UI_Menu.Display("LoginMenu", true);
    }
    /// <summary>
    /// Hides the menu. Assumes a loading screen is already displayed.
    /// </summary>
    public static void Hide()
    {
        if (LoginMenu.ActiveInstance == null)
        { 
            return;
        }
        // The instance is closed before the static reference is cleared, so a second Hide call
        // returns early instead of closing it again.
        LoginMenu.ActiveInstance.Close();
        LoginMenu.ActiveInstance = null;
    }

    /// <summary>
    /// Condition polled by the deferred Show path. It returns true only once the default language
    /// has loaded.
    /// </summary>
    public static bool CanLoad()
    {
        return Localization.DefaultLanguageLoaded;
    }

    #region [Unity Calls]
    /// <summary>
    /// Called when the object is created. Configures the menu.
    /// </summary>
	protected override void Awake ()
    {
        base.Awake();
        // Registered before anything else so that a Show or Hide call made during setup already
        // sees this instance.
        LoginMenu.ActiveInstance = this;

        // Ensure main menu has hidden.
        StartupScreen.Hide();


        // Gather values
        if (PlayerPrefs.HasKey("lle"))
        {
            // Pre-fills the last e-mail, which OnDestroy saves under the same "lle" key.
            LoginEmailInput.text = PlayerPrefs.GetString("lle");
        }

        // Show initial interface.
        EnableStartup();

        // Register events.
        GameOperations.OnAccountAuthenticated += this.OnUserAuthenticated;
        // Handlers are added here and removed in OnDestroy. If either removal is dropped, the
        // static events keep calling into a destroyed menu.
        GameOperations.OnAccountAuthenticationFailed += this.OnUserAuthenticationFailed;

        // Ready.
        this.isReady = true;
	}
    /// <summary>
    /// The e-mail is saved on destroy rather than on login, so whatever is in the field when the
    /// menu closes is restored next time, including an empty value.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        GameOperations.OnAccountAuthenticated -= this.OnUserAuthenticated;
        GameOperations.OnAccountAuthenticationFailed -= this.OnUserAuthenticationFailed;
        // EnableLogin clears this field when the login panel opens, so after a failed attempt or a
        // fresh open the stored value may be empty.
        PlayerPrefs.SetString("lle", LoginEmailInput.text);
    }
    #endregion

    #region [UI Updates]
    /// <summary>
    /// Enables the default interface.
    /// </summary>
    private void EnableLogin()
    {
        this.Panel_Login.SetActive(true);
        this.Panel_Startup.SetActive(false);

        // Both fields are cleared every time the login panel opens, including after a failed
        // authentication.
        this.LoginEmailInput.text = string.Empty;
        this.LoginPasswordInput.text = string.Empty;
    }
    /// <summary>
    /// Enables the startup interface.
    /// </summary>
    private void EnableStartup()
    {
        this.Panel_Login.SetActive(false);
        this.Panel_Startup.SetActive(true);

        // Ensure Facebook is ready (startup)
        if (!NetworkManager.FacebookInit)
        {
            SystemLogger.LogWarning("Unable to initialize Facebook Plugin", "STARTUP");
        }
    }
    #endregion

    #region [Input Requests]
    /// <summary>
    /// Checks that neither field is empty before sending credentials. isReady stays false until an
    /// authenticated or failed callback arrives, so taps are ignored in the meantime.
    /// </summary>
    private void OnLoginRequest()
    {
        string email = LoginEmailInput.text;
        string password = LoginPasswordInput.text;

        // Ensure values are valid.
        if (email.Length == 0)
        {
            ModalAlert.ShowAlert(Localization.GetString(3691, new object[0]), Localization.GetString(3692, new object[0]), (Action)null);
            return;
        }
        if (password.Length == 0)
        {
            ModalAlert.ShowAlert(Localization.GetString(3691, new object[0]), Localization.GetString(3693, new object[0]), (Action)null);
            return;
        }

        // Attempt to authenticate.
        this.isReady = false;
        // Results arrive through the GameOperations events registered in Awake, not through a
        // return value.
        AuthManager.AuthenticateUser(email, password);
    }

    #endregion

    #region [Request Responses]
    private void OnUserAuthenticated()
    {
        this.isReady = true;
        SoundManager.ExecuteSoundEvent("Login");

        Game.TransitionGameState(GameRunningState.InstanceRegistration);
    }

    /// <summary>
    /// If authentication fails outside the login screen, the player is only moved back to that
    /// screen and no alert is shown here. The error-specific alerts are shown only while the game
    /// is already on the login screen.
    /// </summary>
    private void OnUserAuthenticationFailed(AccountServerResponseCode errorCode, string error)
    {
        // Ready.
        this.isReady = true;

        if (Game.gameState != GameRunningState.LoginScreen)
        {
            Debug.Log("Login Menu Authentication failed: Going to Login Screen");
            Game.TransitionGameState(GameRunningState.LoginScreen);
            return;
        }

        // Each known code maps to its own localized message. Codes without a case show no alert
        // but are still logged and still return to the login panel.
        switch (errorCode)
        {
            case AccountServerResponseCode.InvalidLoginCredentials:
                {
                    ModalAlert.ShowAlert(Localization.GetString(3694), Localization.GetString(3695), (Action)null);
                    break;
                }
            case AccountServerResponseCode.InvalidEmailAddress:
                {
                    ModalAlert.ShowAlert(Localization.GetString(3694), Localization.GetString(3696), (Action)null);
                    break;
                }
            case AccountServerResponseCode.AccountNotRegistered:
                {
                    ModalAlert.ShowAlert(Localization.GetString(3694), Localization.GetString(3697), (Action)null);
                    break;
                }
            case AccountServerResponseCode.AccountBanned:
                {
                    ModalAlert.ShowAlert(Localization.GetString(3694), Localization.GetString(3698), (Action)null);
                    break;
                }
            case AccountServerResponseCode.AccountSuspended:
                {
                    ModalAlert.ShowAlert(Localization.GetString(3694), Localization.GetString(3699), (Action)null);
                    break;
                }
            case AccountServerResponseCode.AccountNotActivated:
                {
                    ModalAlert.ShowAlert(Localization.GetString(3694), Localization.GetString(3700), (Action)null);
                    break;
                }
            case AccountServerResponseCode.AccountLocked:
                {
                    ModalAlert.ShowAlert(Localization.GetString(3694), Localization.GetString(3701), (Action)null);
                    break;
                }
            case AccountServerResponseCode.InvalidResetCode:
                {
                    ModalAlert.ShowAlert(Localization.GetString(3694), Localization.GetString(3702), (Action)null);
                    break;
                }
            case AccountServerResponseCode.ExpiredResetCode:
                {
                    ModalAlert.ShowAlert(Localization.GetString(3694), Localization.GetString(3703), (Action)null);
                    break;
                }
            case AccountServerResponseCode.UsedResetCode:
                {
                    ModalAlert.ShowAlert(Localization.GetString(3694), Localization.GetString(3704), (Action)null);
                    break;
                }
            case AccountServerResponseCode.AccountNotFound:
                {
                    ModalAlert.ShowAlert(Localization.GetString(3694), Localization.GetString(3705), (Action)null);
                    break;
                }
            case AccountServerResponseCode.DuplicateRegisterAttempt:
                {
                    ModalAlert.ShowAlert(Localization.GetString(3694), Localization.GetString(3706), (Action)null);
                    break;
                }
            // Success arriving on the failure path shows no alert, but the code after the switch
            // still runs, so the panel still switches to login.
            case AccountServerResponseCode.Success:
                {
                    // We can proceed if success is not defined. No point in interrupting the player if we can prevent it.
                    break;
                }
            case AccountServerResponseCode.MissingKey:
                {
                    // Do not allow play; explain to the player.
                    ModalAlert.ShowAlert(Localization.GetString(3694), Localization.GetString(3715), (Action)null);
                    // Logged as an error here; the check after the switch skips the warning for
                    // this code so it is not logged twice. InvalidKey has no such exclusion and is
                    // logged both as an error and as a warning.
                    SystemLogger.LogError(error, "AUTH");
                   break;
                }
            case AccountServerResponseCode.InvalidKey:
                {
                    // Do not allow play; explain to the player.
                    ModalAlert.ShowAlert(Localization.GetString(3711), Localization
                        .GetString(3712), (Action)null);
                    SystemLogger.LogError(error, "AUTH");

                    break;
                }
                
            case AccountServerResponseCode.ForceLogout:
                {
                    // Move immediately to the login screen.
                    ModalAlert.ShowAlert(Localization.GetString(3713), Localization.GetString(3714), (Action)null);
                    break;
                }
            case AccountServerResponseCode.FacebookUserUnauthorized:
                {
                    if (Facebook.Unity.FB.IsLoggedIn)
                    {
                        SoundManager.ExecuteSoundEvent("Login");

                        // Account not set up for Facebook Authorization. Register.
                        LoadingScreen.Show();
                        // Returns before the warning and before EnableLogin, so the login panel is
                        // not shown while the loading screen takes over.
                        return;
                    }
                    else
                    {
                        // Forcefully send the player to the login menu.
                        ModalAlert.ShowAlert(Localization.GetString(3694), Localization.GetString(3710), (Action)null);
                    }
                    break;
                }
            case AccountServerResponseCode.BetaRestriction_InsufficientLevel:
                {
                    ModalAlert.ShowAlert(Localization.GetString(3694), Localization.GetString(3707), (Action)null);
                    break;
                }
            case AccountServerResponseCode.BetaRestriction_InsufficientGold:
                {
                    ModalAlert.ShowAlert(Localization.GetString(3694), Localization.GetString(3708), (Action)null);
                    break;
                }
            case AccountServerResponseCode.MissingDeviceID:
                {
                    ModalAlert.ShowAlert(Localization.GetString(3694), Localization.GetString(3709), (Action)null);
                    break;
                }
        }

        // Log the error, unless it was already logged.
        if (errorCode != AccountServerResponseCode.MissingKey)
        {
            // Every failure except MissingKey reaches this warning, including codes that have no
            // case in the switch.
            SystemLogger.LogWarning(error, "AUTH");
        } 


        // Hide connecting screen; display login.
        this.EnableLogin();
    }
    /// <summary>
    /// Any code shows the same alert, with the numeric code passed into the localized message.
    /// </summary>
    private void OnLoginError(int errorCode)
    {
        // Ready.
        this.isReady = true;

        switch (errorCode)
        {
            default:
                ModalAlert.ShowAlert(Localization.GetString(3691), Localization.GetString(3716, errorCode), (Action)null);
                break;
        }
    }
    private void OnLoginComplete(Guid accountId)
    {
        // Ready.
        this.isReady = true;

        Game.TransitionGameState(GameRunningState.InstanceRegistration);

    }

    #endregion

    #region [UI Actions]
    /// <summary>
    /// Input is locked and a wait screen is shown. If a Facebook session already exists, the dialog
    /// is skipped; otherwise it is requested with only the "email" read permission.
    /// </summary>
    private void OnFBLoginRequest()
    {
        // Reject touches.
        this.isReady = false;

        ModalWaitScreen.Show(Localization.GetString(3717));

        // Check if already logged in.
        if (Facebook.Unity.FB.IsLoggedIn)
        {
            AuthenticateFacebookUser();
        }
        else
        {
            // Request a login.
            Facebook.Unity.FB.LogInWithReadPermissions(new List<string>()
            {
                "email"
            }, this.OnFBLogin);
        }
    }
    /// <summary>
    /// Callback for the Facebook login dialog. Input is unlocked and the wait screen hidden before
    /// any result is checked, so every early return leaves the menu usable.
    /// </summary>
    private void OnFBLogin(Facebook.Unity.IResult result)
    {
        // Unlock UI
        this.isReady = true;

        ModalWaitScreen.Hide();

        Debug.Log(string.Format("OnFBLogin Called.", new object[0]));

        // A null result returns with no alert, so the player sees only the restored menu.
        if (result == null)
        {
            Debug.Log(string.Format("OnFBLogin Error: Result is null.", new object[0]));

            return;
        }

        // Check for errors.
        if (result.Error != null && result.Error != string.Empty)
        {
            Debug.Log(string.Format("OnFBLogin [Error is not null] Error: {0}, Text: {1}", (result.Error == null ? "Error is NULL" : result.Error), (result.RawResult == null ? "Text is NULL" : result.RawResult)));

            // Error.
            ModalAlert.ShowAlert(Localization.GetString(3718), result.Error, (Action)null);
            return;
        }

        // Check if logged in and Authenticate with Network.
        try
        {
            if (Facebook.Unity.FB.IsLoggedIn)
            {
                AuthenticateFacebookUser();
            }
            else
            {
                // Not logged in.
                Debug.Log(string.Format("OnFBLogin [Not logged in] Error: {0}, Text: {1}", (result.Error == null ? "Error is NULL" : result.Error), (result.RawResult == null ? "Text is NULL" : result.RawResult)));

                // The message is a literal, not localized, unlike the other alerts in this class.
                ModalAlert.ShowAlert(Localization.GetString(3718), "Account is not logged in to Facebook.", (Action)null);
            }
        }
        catch (Exception e)
        {
            // Any exception thrown while starting authentication is shown to the player in full
            // through ToString, stack trace included.
            Debug.Log(string.Format("OnFBLogin [Exception Caught] Error [{0}], Text [{1}] Exception [{2}]", (result.Error == null ? "Error is NULL" : result.Error), (result.RawResult == null ? "Text is NULL" : result.RawResult), e.ToString()));

            ModalAlert.ShowAlert(Localization.GetString(3718), e.ToString(), (Action)null);
        }
    }

    /// <summary>
    /// Starts a server-side sign-in using the current Facebook session. The outcome comes back
    /// through the same GameOperations events as e-mail login.
    /// </summary>
    private void AuthenticateFacebookUser()
    {
        Debug.Log(string.Format("AuthenticateFacebookUser: User is logged in. Authenticating user."));

        // Try for an authentication.
        AuthManager.AuthenticateSocialUser(TorlaNex.Social.Models.SocialNetworkProviders.Facebook);

        // Reads CurrentAccessToken after the request, so this line depends on a Facebook session
        // still being present.
        Debug.Log("Facebook UserID: " + Facebook.Unity.AccessToken.CurrentAccessToken.UserId);
    }

    /// <summary>
    /// Called when 'Login Now' is tapped.
    /// </summary>
    public void OnLoginNowTapped()
    {
        // Ignore taps if not ready.
        if (!this.isReady) return;

        // Play sound.
        SoundManager.ExecuteSoundEvent("Click");

        // Display login panel.
        EnableLogin();
    }

    /// <summary>
    /// Called when 'Start Quest Now' is tapped.
    /// </summary>
    public void OnStartQuestTapped()
    {
        // Ignore taps if not ready.
        if (!this.isReady) return;

        // Play sound.
        SoundManager.ExecuteSoundEvent("Login");

        // Delete Preferences, if any.
        PlayerPrefs.DeleteAll();
        // DeleteAll also clears the saved "lle" e-mail and every other preference key. Save writes
        // that to disk right away.
        PlayerPrefs.Save();

        // Disable interface; start connecting.
        LoadingScreen.Show();
    }

    /// <summary>
    /// Called when 'Forgot Password?' is tapped.
    /// </summary>
    public void OnForgotPasswordTapped()
    {
        // Ignore taps if not ready.
        if (!this.isReady) return;

        // Play sound.
        SoundManager.ExecuteSoundEvent("Click");

        // open forgot password URL.
        DisplayUtils.OpenURL("http://www.gamestudio.example/authorizepasswordreset");
    }

    /// <summary>
    /// Called when 'Login' is tapped.
    /// </summary>
    public void OnLoginTapped()
    {
        // Ignore taps if not ready.
        if (!this.isReady) return;

        // Play sound.
        SoundManager.ExecuteSoundEvent("Click");

        // isReady stays true on validation failures, and OnLoginRequest sets it to false only when
        // a request is actually sent.
        OnLoginRequest();
    }
    /// <summary>
    /// Called when 'Facebook Login' is tapped.
    /// </summary>
    public void OnFacebookLoginTapped()
    {
        // Ignore taps if not ready.
        if (!this.isReady) return;

        // Play sound.
        SoundManager.ExecuteSoundEvent("Click");

        // Request a login and authentication from Facebook.
        OnFBLoginRequest();
    }

    /// <summary>
    /// Called when 'Steam Login' is tapped.
    /// </summary>
    public void OnSteamLoginTapped()
    {
        // Ignore taps if not ready.
        if (!this.isReady) return;

        // Play sound.
        SoundManager.ExecuteSoundEvent("Click");

        // Reject touches.
        this.isReady = false;

        // Wait for Steam.
        ModalWaitScreen.Show();

        // Request an authentication and ticket from Steam.
        SteamManager.AuthenticateAccount();
    }

    /// <summary>
    /// Called when 'Go Back' is tapped.
    /// </summary>
    public void OnGoBackTapped()
    {
        // Ignore taps if not ready.
        if (!this.isReady) return;

        // Play sound.
        SoundManager.ExecuteSoundEvent("Click");

        // Display login panel.
        EnableStartup();
    }
    #endregion

}

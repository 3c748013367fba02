/*
 * Drives the settings panel. It shows account details and reflects seven on/off preferences, which
 * are stored in PlayerPrefs as 1 or 0 floats, and it flips them from button handlers. The static
 * ActiveInstance is set in Awake, and Show and Hide check it so that a second copy is never
 * displayed. Awake seeds missing preferences, paints the current state and starts a slide-in
 * animation, and every button handler is ignored until that animation sets isReady. Handlers that
 * leave the menu run CloseSequence, which animates out, optionally opens a follow-up menu, and
 * then closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Data;

public class SettingsMenu : UI_Menu {
    
    // PROPERTIES: ----------------------------------------------------------

    public GameObject Background;

    public GameObject Content;

    public Image Button_Music;

    public Image Button_SFX;

    public Image Button_Ambience;

    public Image Button_CinematicCamera;

    public Image Button_AutoConfirmTarget;

    public Image Button_MessageAlerts;

    public Image Button_GameAlerts;

    public LocalizedText Text_SelectedLanguageName;

    public LocalizedText RegisteredEmail;

    public LocalizedText FriendCode;

    public LocalizedText SupportId;

    public GameObject Account_Registered;

    public GameObject Account_Unregistered;

    public GameObject Account_Registered_Facebook;

    public GameObject Account_Registered_ResetPassword;

    /// <summary>
    /// Set in Awake, it lets the static Show, Hide and RemoteUpdateSettings reach the live menu or
    /// tell that none is open.
    /// </summary>
    public static SettingsMenu ActiveInstance = null;

    /// <summary>
    /// False while an open or close animation runs, and each UI handler returns early until it is
    /// true, so taps during a tween do nothing.
    /// </summary>
    bool isReady = false;

    // INITIALIZATION: ------------------------------------------------------

    public static void Show() {
        // A non-null instance means the menu is already showing, so a second Show call is ignored
        // rather than stacking another copy.
        if (ActiveInstance != null)
            return;

        UI_Menu.Display("SettingsMenu", false);
    }

    public static void Hide() {
        if (ActiveInstance == null)
            return;

        ActiveInstance.Close();
    }

    protected override void Awake() {
        base.Awake();
        ActiveInstance = this;
        Localization.OnLanguageChanged += OnLanguageChanged;

        // Missing keys default to 1, so on first launch every toggle reads as on, and existing
        // values are left untouched.
        if (!PlayerPrefs.HasKey("s_mu")) PlayerPrefs.SetFloat("s_mu", 1f);
        if (!PlayerPrefs.HasKey("s_fx")) PlayerPrefs.SetFloat("s_fx", 1f);
        if (!PlayerPrefs.HasKey("s_am")) PlayerPrefs.SetFloat("s_am", 1f);
        if (!PlayerPrefs.HasKey("s_cc")) PlayerPrefs.SetFloat("s_cc", 1f);
        if (!PlayerPrefs.HasKey("s_ac")) PlayerPrefs.SetFloat("s_ac", 1f);
        if (!PlayerPrefs.HasKey("s_ma")) PlayerPrefs.SetFloat("s_ma", 1f);
        if (!PlayerPrefs.HasKey("s_ga")) PlayerPrefs.SetFloat("s_ga", 1f);
        // Both refreshes run before the animation so the panel is already filled in when it slides
        // into view.
        UpdateSettings();

        OnLanguageChanged();

        DisplayUtils.SetUIObjectOpacity(Background, 0f);
        // The content is parked two screen heights above its resting place, so on a
        // 1080-pixel-high screen it sits 2160 units up, out of view until OpenSequence moves it to
        // zero.
        Content.transform.localPosition = (Vector3.up * (Screen.height * 2));
        StartCoroutine(OpenSequence());
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        // Unsubscribing keeps the static Localization event from calling into a destroyed menu,
        // and Save flushes any toggles changed while the menu was open.
        Localization.OnLanguageChanged -= OnLanguageChanged;
        PlayerPrefs.Save();
    }

    IEnumerator OpenSequence() {
        isReady = false;
        // The background fade (0.25 s) and the content slide (0.3 s, starting 0.2 s in) overlap,
        // and input is enabled 0.5 s after the start, once the slide has finished.
        LeanTween.alpha(Background.gameObject, 0.75f, 0.25f);
        yield return new WaitForSeconds(0.2f);
        LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutQuad);
        yield return new WaitForSeconds(0.3f);
        isReady = true;
    }

    /// <summary>
    /// menuToLoad names a follow-up menu. The default empty string and any unknown name match no
    /// case, so the menu just closes.
    /// </summary>
    IEnumerator CloseSequence(string menuToLoad = "") {
        isReady = false;
        // This reverses OpenSequence: the content slides two screen heights downward, the
        // background fades after 0.2 s, and Close runs 0.5 s after the start, after any follow-up
        // menu is shown.
        LeanTween.moveLocal(Content, (Vector3.up * (Screen.height * -2)), 0.3f).setEase(LeanTweenType.easeInQuad);
        yield return new WaitForSeconds(0.2f);
        LeanTween.alpha(Background.gameObject, 0f, 0.25f);
        yield return new WaitForSeconds(0.3f);

        if (menuToLoad != null) {
            switch (menuToLoad) {
                case "credits": CreditsMenu.Show(); break;
                case "selectLanguage": ModalLanguageSelector.Show(); break;
            }
        }

        Close();
    }

    // EVENT HANDLING: ------------------------------------------------------

    static void RemoteUpdateSettings() {
        // It is static so it can be handed to ModalRegisterAccount as a callback. If the settings
        // menu is gone by the time it runs, the refresh is skipped.
        if (ActiveInstance == null)
            return;

        ActiveInstance.UpdateSettings();
    }

    /// <summary>
    /// Repaints the account section and every toggle from current state, so each toggle handler
    /// only has to write its preference and call this.
    /// </summary>
    void UpdateSettings() {
        if (AuthManager.IsRegistered) {
            Account_Registered.SetActive(true);
            Account_Unregistered.SetActive(false);

            RegisteredEmail.SetText("{0}", 1, AuthManager.AuthConfig.AccountEmail);
			FriendCode.SetText(FriendCodes.Encode(Account.AccountID).ToUpper(), 0);
            SupportId.SetText(2646, 0, AuthManager.AuthConfig.AccountID);

            // A registered account shows the Facebook section when FB reports a login and the
            // reset-password section otherwise, while an unregistered account shows only the
            // unregistered section.
            if (Facebook.Unity.FB.IsLoggedIn) {
                Account_Registered_Facebook.SetActive(true);
                Account_Registered_ResetPassword.SetActive(false);
            } else {
                Account_Registered_Facebook.SetActive(false);
                Account_Registered_ResetPassword.SetActive(true);
            }
        } else {
            Account_Registered.SetActive(false);
            Account_Unregistered.SetActive(true);
        }

        // A toggle is drawn fully visible only when its stored value is exactly 1f, and 0f or any
        // other value hides it.
        DisplayUtils.SetAlpha(Button_Music, (PlayerPrefs.GetFloat("s_mu") == 1f) ? 1f : 0f);
        DisplayUtils.SetAlpha(Button_SFX, (PlayerPrefs.GetFloat("s_fx") == 1f) ? 1f : 0f);
        DisplayUtils.SetAlpha(Button_Ambience, (PlayerPrefs.GetFloat("s_am") == 1f) ? 1f : 0f);
        DisplayUtils.SetAlpha(Button_CinematicCamera, (PlayerPrefs.GetFloat("s_cc") == 1f) ? 1f : 0f);
        DisplayUtils.SetAlpha(Button_AutoConfirmTarget, (PlayerPrefs.GetFloat("s_ac") == 1f) ? 1f : 0f);
        DisplayUtils.SetAlpha(Button_MessageAlerts, (PlayerPrefs.GetFloat("s_ma") == 1f) ? 1f : 0f);
        DisplayUtils.SetAlpha(Button_GameAlerts, (PlayerPrefs.GetFloat("s_ga") == 1f) ? 1f : 0f);
    }

    void OnLanguageChanged() {
        // The label changes only when the current language has an entry in GameMetadata.Languages;
        // otherwise the previous text stays.
        if (Text_SelectedLanguageName != null && GameMetadata.Languages.ContainsKey(Localization.CurrentLanguage)) {
            Text_SelectedLanguageName.SetText(GameMetadata.Languages[Localization.CurrentLanguage].LocalizedName);
        }
    }

    // UI EVENT HANDLING: ---------------------------------------------------

    public void OnEnterCodePressed() {
        if (!isReady)
            return;

        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        GameOperations.EnterRedemptionCode();
    }

    public void OnLanguagePressed() {
        if (!isReady)
            return;

        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        StartCoroutine(CloseSequence("selectLanguage"));
    }

	public void OnMusicPressed() {
		if (!isReady)
			return;

		SoundManager.ExecuteSoundEvent("ModalMenuClick");

		// Music, effects and ambience also push the new volume to SoundManager at once so the
		// change is heard immediately, whereas the other four toggles only store the preference.
		if (PlayerPrefs.GetFloat ("s_mu") == 0f) {
			PlayerPrefs.SetFloat ("s_mu", 1f);
			SoundManager.MusicVolume = 1f;
		} else {
			PlayerPrefs.SetFloat ("s_mu", 0f);
			SoundManager.MusicVolume = 0f;
		}
		UpdateSettings ();
	}

	public void OnFXPressed() {
		if (!isReady)
			return;

		SoundManager.ExecuteSoundEvent("ModalMenuClick");

		if (PlayerPrefs.GetFloat ("s_fx") == 0f) {
			PlayerPrefs.SetFloat ("s_fx", 1f);
			SoundManager.FXVolume = 1f;
		} else {
			PlayerPrefs.SetFloat ("s_fx", 0f);
			SoundManager.FXVolume = 0f;
		}
		UpdateSettings ();
	}

	public void OnAmbiencePressed() {
		if (!isReady)
			return;

		SoundManager.ExecuteSoundEvent("ModalMenuClick");

		if (PlayerPrefs.GetFloat ("s_am") == 0f) {
			PlayerPrefs.SetFloat ("s_am", 1f);
			SoundManager.AmbientVolume = 1f;
		} else {
			PlayerPrefs.SetFloat ("s_am", 0f);
			SoundManager.AmbientVolume = 0f;
		}
		UpdateSettings ();
	}

    public void OnCinematicCameraPressed() {
        if (!isReady)
            return;

        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        // Flips between 0 and 1: a stored 0 becomes 1, and anything else, including 1, becomes 0.
        PlayerPrefs.SetFloat("s_cc", (PlayerPrefs.GetFloat("s_cc") == 0f) ? 1f : 0f);

        UpdateSettings();
    }

    public void OnAutoConfirmTargetPressed() {
        if (!isReady)
            return;

        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        PlayerPrefs.SetFloat("s_ac", (PlayerPrefs.GetFloat("s_ac") == 0f) ? 1f : 0f);

        UpdateSettings();
    }

    public void OnGameAlertsPressed() {
        if (!isReady)
            return;

        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        PlayerPrefs.SetFloat("s_ga", (PlayerPrefs.GetFloat("s_ga") == 0f) ? 1f : 0f);

        UpdateSettings();
    }

    public void OnMessageAlertsPressed() {
        if (!isReady)
            return;

        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        PlayerPrefs.SetFloat("s_ma", (PlayerPrefs.GetFloat("s_ma") == 0f) ? 1f : 0f);

        UpdateSettings();
    }

	public void OnCreditsPressed() {
		if (!isReady)
			return;

		SoundManager.ExecuteSoundEvent("ModalMenuClick");
		StartCoroutine (CloseSequence ("credits"));
	}

	public void OnSupportPressed() {
        if (!isReady)
            return;

        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        DisplayUtils.OpenURL("http://www.studio.example/contact/");
	}

    public void OnRegisterPressed() {
        if (!isReady)
            return;

        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        // RemoteUpdateSettings is the completion callback, so the account section refreshes after
        // registration if this menu is still open.
        ModalRegisterAccount.Show(RemoteUpdateSettings, null);
	}

    public void OnChangePasswordPressed() {
        if (!isReady)
            return;

        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        DisplayUtils.OpenURL("http://www.studio.example/authorizepasswordreset");
    }

    public void OnRevokeConsentToSPressed() {
        if (!isReady)
            return;

        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        string title = Localization.GetString(2324);
        string message = Localization.GetString(2325);

        Dictionary<string, Action> buttons = new Dictionary<string, Action>();
        // Yes clears only the terms agreement, passes both current flags to
        // GameOperations.UpdateEUAgreements and opens NonconsentMenu, while No has a null action
        // and just dismisses the alert.
        buttons.Add(Localization.GetString(Localization.CommonStrings.Yes), () => {
            Account.account.EUToSAgreement = false;
            GameOperations.UpdateEUAgreements(Account.account.EUToSAgreement, Account.account.EUPrivacyAgreement);
            NonconsentMenu.Show();
        });
        buttons.Add(Localization.GetString(Localization.CommonStrings.No), null);

        ModalAlert.ShowAlert(title, message, buttons);
    }

    public void OnRevokeConsentPrivacyPressed() {
        if (!isReady)
            return;

        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        string title = Localization.GetString(2324);
        string message = Localization.GetString(2326);

        Dictionary<string, Action> buttons = new Dictionary<string, Action>();
        // This follows the same flow as the terms revocation, but it clears the privacy agreement
        // and keeps the current terms flag.
        buttons.Add(Localization.GetString(Localization.CommonStrings.Yes), () => {
            Account.account.EUPrivacyAgreement = false;
            GameOperations.UpdateEUAgreements(Account.account.EUToSAgreement, Account.account.EUPrivacyAgreement);
            NonconsentMenu.Show();
        });
        buttons.Add(Localization.GetString(Localization.CommonStrings.No), null);

        ModalAlert.ShowAlert(title, message, buttons);
    }

	public void OnClosePressed() {
		if (!isReady)
			return;

		SoundManager.ExecuteSoundEvent("ModalMenuClick");
		StartCoroutine (CloseSequence ());
	}

	public void OnQuitPressed() {
        if (!isReady)
            return;

        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        DisplayUtils.QuitGame();
	}
}

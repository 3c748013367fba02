/*
 * Shows a modal alert with a title, a body and one button for each dictionary key, and runs the
 * handler of the button that closed it. All ShowAlert overloads end in the dictionary version.
 * That version stores the title, body and buttons in static fields before Display, because Awake
 * of the new instance builds its texts and buttons from them. A button press or the Return key
 * records the chosen key in keyToInvoke and calls Close, and OnDestroy later invokes that key's
 * handler. ShowAlert calls made while ActiveInstance is set return without doing anything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using TorlaNex.AppUtilities;

public class ModalAlert : UI_Menu {
	public GameObject Modal;
	public GameObject Content;
	public GameObject ButtonGrid;
	public GameObject ButtonTemplate;
	public LocalizedText Title;
	public LocalizedText Body;
	public LocalizedText HelperText;

	static string aTitle = string.Empty;
	static string aBody = string.Empty;
	/// <summary>
	/// Maps button labels to handlers. Because labels are dictionary keys, the list overload's Add
	/// throws on a repeated label.
	/// </summary>
	static Dictionary<string, Action> aButtons = new Dictionary<string, Action>();
	public static ModalAlert ActiveInstance;
	bool isReady;

	/// <summary>
	/// Empty until a button press or the Return key sets it; OnDestroy looks it up in aButtons.
	/// </summary>
	string keyToInvoke = string.Empty;

	public static void ShowAlert(string title, string message, Action onCloseHandler = null) {
	    var _title = title;
	    var _message = message;
		// A single button labelled with the localized Okay string, whose handler is
		// onCloseHandler.
		var _dismissButtons = new Dictionary<string, Action> {{Localization.GetString(Localization.CommonStrings.Okay), onCloseHandler}};
        ShowAlert(_title, _message, _dismissButtons);
	}

    public static void ShowAlert(string title, string message, string button, Action onPressHandler = null) {
        var _title = title;
        var _message = message;
        var _dismissButtons = new Dictionary<string, Action> {{button, onPressHandler}};
        ShowAlert(_title, _message, _dismissButtons);
    }

    public static void ShowAlert(string title, string message, List<string> buttons, Action onCloseHandler = null) {
        var _dismissButtons = new Dictionary<string, Action>();

        // Every label gets the same handler.
        foreach (var button in buttons) {
            _dismissButtons.Add(button, onCloseHandler);
        }

        ShowAlert(title, message, _dismissButtons);
    }

    public static void ShowAlert(string title, string message, Dictionary<string, Action> buttonsAndHandlers) {
        if (ActiveInstance != null) {
            return;
        }

        aButtons.Clear();
        aTitle = title;
        aBody = message;
        // Copies the caller's dictionary, so changes the caller makes to it later do not reach the
        // alert.
        aButtons = new Dictionary<string, Action>(buttonsAndHandlers);

        Display("ModalAlert");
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

		Title.SetText(aTitle);
		Body.SetText(aBody);

		// The grid is shown only when there are buttons, and in that case the helper text is
		// blanked.
		ButtonGrid.SetActive(aButtons.Count > 0);
		ButtonTemplate.SetActive(false);

		if (aButtons.Count > 0) {
			HelperText.SetText(" ");
			foreach (string key in aButtons.Keys) {
				AddButton(key);
			}
		}

		DisplayUtils.SetUIObjectOpacity(Modal, 0f);
		Content.transform.localPosition = Vector3.up * (Screen.height * 2);

		StartCoroutine(OpenSequence());
	}

	/// <summary>
	/// Runs the handler stored under keyToInvoke when the alert object is destroyed, skipping the
	/// call if the key is absent or its handler is null.
	/// </summary>
	protected override void OnDestroy() {
		base.OnDestroy();

		if (aButtons != null) {
			if (aButtons.ContainsKey(keyToInvoke)) {
				if (aButtons[keyToInvoke] != null) {
					aButtons[keyToInvoke]();
				}
			}
		}
	}

	protected override void Update() {
		base.Update();

		if (ActiveInstance == this) {
			if (Input.GetKeyDown(KeyCode.Return) && isReady) {
				// Return picks the first key in the dictionary's enumeration order.
				keyToInvoke = aButtons.Keys.ToList()[0];

				Close();
			}
		}
	}

	void AddButton(string key) {
		GameObject button = Instantiate(ButtonTemplate);
		button.SetActive(true);

		Transform buttonTransform = button.transform;
		Transform templateTransform = ButtonTemplate.transform;

		buttonTransform.SetParent(templateTransform.parent);
		buttonTransform.localPosition = templateTransform.localPosition;
		buttonTransform.localScale = templateTransform.localScale;

		button.GetComponentInChildren<LocalizedText>().SetText(key);
		// The label is stored on the button with SetSid, and OnButtonPressed reads it back with
		// GetSid to pick the handler.
		button.SetSid(key);
	}

	IEnumerator OpenSequence() {
		isReady = false;

		LeanTween.alpha(Modal, 0.75f, 0.25f).setUseEstimatedTime(true);
		yield return StartCoroutine(DisplayUtils.WaitForRealSeconds(0.2f));

		LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setUseEstimatedTime(true);
		yield return StartCoroutine(DisplayUtils.WaitForRealSeconds(0.3f));

		isReady = true;
	}

	IEnumerator CloseSequence() {
		isReady = false;

		LeanTween.moveLocal(Content, Vector3.up * (Screen.height * -2), 0.3f).setUseEstimatedTime(true);
		yield return StartCoroutine(DisplayUtils.WaitForRealSeconds(0.2f));

		LeanTween.alpha(Modal, 0f, 0.25f).setUseEstimatedTime(true);
		yield return StartCoroutine(DisplayUtils.WaitForRealSeconds(0.3f));

		Close();
	}

	/// <summary>
	/// Closes without setting a key, and only when there are zero or one buttons; with two or more
	/// the user has to press one of them.
	/// </summary>
	public void OnDismiss() {
		if (ActiveInstance != this) {
			return;
		}

		if (!isReady) {
			return;
		}

		if (aButtons.Count > 1) {
			return;
		}

		SoundManager.ExecuteSoundEvent("MenuClick");

		Close();
	}

	public void OnButtonPressed(GameObject obj) {
		if (ActiveInstance != this) {
			return;
		}

		if (!isReady) {
			return;
		}

		keyToInvoke = obj.GetSid();

		SoundManager.ExecuteSoundEvent("MenuClick");

		Close();
	}
}

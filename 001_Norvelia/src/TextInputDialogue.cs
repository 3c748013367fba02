/*
 * Modal dialog that asks for a line of text and offers one or more buttons. ShowTextInputDialogue
 * stores the title, helper text and button-to-handler map in static fields and displays the menu;
 * Awake reads them back, builds one button per key and animates the dialog in. A tap looks up the
 * handler by the button's sid, passes it the entered text, and slides the dialog out before
 * closing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TextInputDialogue : UI_Menu
{
  public GameObject Background;
  public GameObject Content;
  public GameObject ButtonTemplate;
  public LocalizedText Title;
  public LocalizedText HelperText;
  public InputField TextInput;
  /// <summary>
  /// Static handoff fields, since Display creates the menu from its name alone; Awake reads them.
  /// </summary>
  public static string cachedTitle = string.Empty;
  public static string cachedHelperText = string.Empty;
  public static Dictionary<string, System.Action<string>> cachedButtons = new Dictionary<string, System.Action<string>>();
  public static TextInputDialogue ActiveInstance;
  private bool isReady;

  public static void ShowTextInputDialogue(string title, string helperText, string button, System.Action<string> onPressHandler)
  {
    Dictionary<string, System.Action<string>> buttonsAndHandlers = new Dictionary<string, System.Action<string>>();
    buttonsAndHandlers.Add(button, onPressHandler);
    TextInputDialogue.ShowTextInputDialogue(title, helperText, buttonsAndHandlers);
  }

  public static void ShowTextInputDialogue(string title, string helperText, Dictionary<string, System.Action<string>> buttonsAndHandlers)
  {
    // Only one dialog at a time; calls made while one is open are dropped.
    if (ActiveInstance != null)
      return;
    TextInputDialogue.cachedTitle = title;
    TextInputDialogue.cachedHelperText = helperText;
    // The map is copied, so later changes to the caller's dictionary do not affect the buttons.
    TextInputDialogue.cachedButtons = new Dictionary<string, System.Action<string>>((IDictionary<string, System.Action<string>>) buttonsAndHandlers);
    UI_Menu.Display("TextInputDialogue", false);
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
    TextInputDialogue.ActiveInstance = this;
    this.Title.SetText(TextInputDialogue.cachedTitle, 0);
    this.HelperText.SetText(TextInputDialogue.cachedHelperText, 0);
    this.ButtonTemplate.SetActive(false);
    // Buttons appear in the dictionary's key enumeration order.
    using (Dictionary<string, System.Action<string>>.KeyCollection.Enumerator enumerator = TextInputDialogue.cachedButtons.Keys.GetEnumerator())
    {
      while (enumerator.MoveNext())
        this.AddButton(enumerator.Current);
    }
    DisplayUtils.SetUIObjectOpacity(this.Background, 0.0f);
    // Content starts two screen heights above its resting place; OpenSequence slides it to zero.
    this.Content.transform.localPosition = Vector3.up * (float) (Screen.height * 2);
    this.StartCoroutine(this.OpenSequence());
  }

  /// <summary>
  /// The key serves as both the button's sid and its label text.
  /// </summary>
  private void AddButton(string type)
  {
    GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.ButtonTemplate);
    gameObject.SetActive(true);
    RectTransform buttonRect = gameObject.GetComponent<RectTransform>();
    RectTransform templateRect = this.ButtonTemplate.GetComponent<RectTransform>();
    buttonRect.SetParent(templateRect.parent);
    buttonRect.localPosition = templateRect.localPosition;
    buttonRect.localScale = templateRect.localScale;
    GameObjectExtensions.SetSid(gameObject, type);
    gameObject.GetComponentInChildren<LocalizedText>().SetText(type, 0);
  }

  /// <summary>
  /// The backdrop fades to 0.75 over 0.25 s; after 0.2 s the content slides in over 0.3 s, and taps
  /// are accepted about 0.5 s after opening.
  /// </summary>
  private IEnumerator OpenSequence()
  {
    this.isReady = false;
    LeanTween.alpha(this.Background.gameObject, 0.75f, 0.25f);
    yield return new WaitForSeconds(0.2f);
    LeanTween.moveLocal(this.Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutQuad);
    yield return new WaitForSeconds(0.3f);
    this.isReady = true;
  }

  /// <summary>
  /// Slides content two screen heights down, fades the backdrop after 0.2 s, and closes the menu
  /// 0.3 s later.
  /// </summary>
  private IEnumerator CloseSequence()
  {
    this.isReady = false;
    LeanTween.moveLocal(this.Content, Vector3.up * (float) (Screen.height * -2), 0.3f).setEase(LeanTweenType.easeInQuad);
    yield return new WaitForSeconds(0.2f);
    LeanTween.alpha(this.Background.gameObject, 0.0f, 0.25f);
    yield return new WaitForSeconds(0.3f);
    this.Close();
  }

  /// <summary>
  /// An unknown sid or a null handler closes without a callback. A handler with empty input returns
  /// and leaves the dialog open; otherwise the handler gets the text and the dialog closes.
  /// </summary>
  public void OnButtonTapped(GameObject source)
  {
    if (!this.isReady)
      return;
    string sid = source.GetSid();
    if (TextInputDialogue.cachedButtons.ContainsKey(sid))
    {
      System.Action<string> action = TextInputDialogue.cachedButtons[sid];
      if (action != null)
      {
        if (this.TextInput.text.Length == 0)
          return;
        action(this.TextInput.text);
      }
    }
    // CloseSequence clears isReady first, so taps made while the dialog is closing are ignored.
    this.StartCoroutine(this.CloseSequence());
  }
}

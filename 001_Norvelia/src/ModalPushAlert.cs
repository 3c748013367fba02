/*
 * Shows a short alert banner that slides in and leaves again after two seconds. ShowAlert does
 * nothing when the PlayerPrefs key s_ga exists with a value other than 1. When DisplayUtils says
 * no modal can be shown, the call is saved as PushAlertData, and AlertManager is asked to run
 * ShowDelayed once that condition holds. Otherwise, and in ShowDelayed, the texts and handler are
 * copied into statics, PopupAlertActive is set and the menu is displayed. Awake hides any empty
 * part, and OnDestroy clears PopupAlertActive.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class ModalPushAlert : UI_Menu
{
public LocalizedText Message;
public LocalizedText PreMessage;
public LocalizedText PostMessage;

public GameObject Container;

public static string cachedMessage = string.Empty;
public static string cachedPreMessage = string.Empty;
public static string cachedPostMessage = string.Empty;
public static int cachedPreMessageId = 0;
public static int cachedPostMessageId = 0;
public static System.Action cachedPressHandler;

public static ModalPushAlert ActiveInstance;

private bool tapped;
public static List<PushAlertData> delayedMessages = new List<PushAlertData>();

public static void ShowAlert (string message, System.Action onPressHandler)
{
ShowAlert(message, string.Empty, 0, string.Empty, 0, onPressHandler);
}

public static void ShowAlert (string message, string preMessage = "", int preMessageLanguage = 0, string postMessage = "", int postMessageLanguage = 0, System.Action onPressHandler = null)
{
if (PlayerPrefs.HasKey("s_ga") && PlayerPrefs.GetFloat("s_ga") != 1f)
return;

if (DisplayUtils.CanDisplayModal() == false)
{
if (delayedMessages == null)
delayedMessages = new List<PushAlertData>();

PushAlertData pad = new PushAlertData();
pad.Message = message;
pad.PreMessage = preMessage;
pad.PostMessage = postMessage;
pad.PreMessageId = preMessageLanguage;
pad.PostMessageId = postMessageLanguage;
pad.CallbackHandler = onPressHandler;
delayedMessages.Add(pad);

// Each deferred call registers its own conditional event.
AlertManager.RegisterConditionalEvent(DisplayUtils.CanDisplayModal, ShowDelayed);

return;
}

cachedMessage = message;
cachedPreMessage = preMessage;
cachedPostMessage = postMessage;
cachedPreMessageId = preMessageLanguage;
cachedPostMessageId = postMessageLanguage;
cachedPressHandler = onPressHandler;

DisplayUtils.PopupAlertActive = true;

Display("ModalPushAlert");
}

private static void ShowDelayed (object obj)
{
if (delayedMessages == null || delayedMessages.Count == 0)
return;

PushAlertData pad = delayedMessages.FirstOrDefault();
cachedMessage = pad.Message;
cachedPreMessage = pad.PreMessage;
cachedPostMessage = pad.PostMessage;
cachedPreMessageId = pad.PreMessageId;
cachedPostMessageId = pad.PostMessageId;
cachedPressHandler = pad.CallbackHandler;

// Every queued entry with the same message text is dropped along with the one being shown. With a
// queue of A, B, A, the first callback shows A and leaves only B.
delayedMessages.RemoveAll(i => cachedMessage == i.Message);

DisplayUtils.PopupAlertActive = true;

Display("ModalPushAlert");
}

public static void Hide ()
{
if (ActiveInstance == null)
return;

ActiveInstance.Close();
}

protected override void Awake ()
{
base.Awake();

ActiveInstance = this;

// A missing or empty part is hidden rather than shown blank.
if (cachedPreMessage != null && cachedPreMessage.Length > 0)
PreMessage.SetText(cachedPreMessage, cachedPreMessageId);
else
PreMessage.gameObject.SetActive(false);

if (cachedMessage != null && cachedMessage.Length > 0)
Message.SetText(cachedMessage);
else
Message.gameObject.SetActive(false);

if (cachedPostMessage != null && cachedPostMessage.Length > 0)
PostMessage.SetText(cachedPostMessage, cachedPostMessageId);
else
PostMessage.gameObject.SetActive(false);

LeanTween.moveLocalY(Container, 0f, 0.2f).setEase(LeanTweenType.easeOutQuad);
// The first tween slides the banner to y 0 over 0.2s. The second waits 2s, slides it to y -100,
// then calls TweenCompleted.
LeanTween.moveLocalY(Container, -100f, 0.2f).setEase(LeanTweenType.easeOutQuad).setDelay(2f).setOnComplete(TweenCompleted);
}

protected override void OnDestroy ()
{
base.OnDestroy();

DisplayUtils.PopupAlertActive = false;
}

public void OnTapped ()
{
// Taps are ignored while a started battle is running, so the banner then leaves only through the
// timed slide-out.
if (BattleSystem.CurrentBattle != null && BattleSystem.CurrentBattle.BattleStarted == true)
return;

if (cachedPressHandler != null)
cachedPressHandler();

Close();
}

/// <summary>
/// Closes the banner when the timed slide-out ends, unless tapped is set.
/// </summary>
public void TweenCompleted ()
{
if (tapped == true)
return;

Close();
}
}

/// <summary>
/// Holds the arguments of one deferred ShowAlert call until ShowDelayed can display it.
/// </summary>
public class PushAlertData
{
public string Message;
public string PreMessage;
public string PostMessage;

public int PreMessageId;
public int PostMessageId;

public System.Action CallbackHandler;
}

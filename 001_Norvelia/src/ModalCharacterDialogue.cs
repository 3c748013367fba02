/* ModalCharacterDialogue.cs
 * Handles the display of a modal dialogue for a given character.
 */

using TorlaNex.MightAndMayhem.Client.Data;
using System;
using UnityEngine;

/// <summary>
/// Shows an array of CharacterDialogue entries, with one modal instance per entry. Each entry's
/// phrases advance one per tap, and the completion handler runs once after the last entry closes.
/// </summary>
public class ModalCharacterDialogue : UI_Menu {

	// -- Unity Links
	public GameObject Modal;
	public GameObject TapToContinue;
	public UnityEngine.UI.RawImage CharacterImage;
	public RectTransform Textbox;
	public RectTransform Textbox_Base;
	public RectTransform AnchorRect;
	public LocalizedText Title;
	public LocalizedText Dialogue;

	// -- Static
	public static bool FreezeTime = true;
	public static CharacterDialogue[] CharacterDialogues;
	/// <summary>
	/// Kept static so the index survives from a closed instance to the new instance displayed for
	/// the next entry.
	/// </summary>
	private static int currentDialogue;
	public static ModalCharacterDialogue ActiveInstance;
	
	// -- Public
	//
	
	public static void Show(CharacterDialogue[] characterDialogues, Action completionHandler, bool freezeTime = true) {
		// A Show call while a dialogue is open restores time, closes that dialogue and runs its
		// pending handler at once. It then registers a repeat of this Show with AlertManager,
		// paired with a condition that checks ActiveInstance is null.
		if(ActiveInstance != null) {
			ActiveInstance.UnfreezeTime();
			Hide();
			RunCompletionHandler();
			AlertManager.RegisterConditionalEvent(new AlertEventCondition(() => {
				return ActiveInstance == null;
			}), o => {
				Show(characterDialogues, completionHandler, freezeTime);
			});
			return;
		}

		FreezeTime = freezeTime;
		OnCompletionHandler = completionHandler;
		CharacterDialogues = characterDialogues;
		currentDialogue = 0;
		Next();
	}
	/// <summary>
	/// Closes any open instance first, so each entry gets a fresh instance and its own Awake.
	/// </summary>
	private static void Next() {
		Hide();
		// A null array or an index past the end displays nothing.
		if(CharacterDialogues == null || currentDialogue >= CharacterDialogues.Length) {
			return;
		}
		Display("ModalCharacterDialogue");
	}
	public static void Hide() {
		if(ActiveInstance == null) {
			return;
		}
		ActiveInstance.Close();
	}

	protected override void Awake() {
		base.Awake();
		
		ActiveInstance = this;
		// Phrases restart per instance. The entry comes from the static currentDialogue, which is
		// set before Display.
		currentPhrase = 0;

		CharacterDialogue dialogue = CharacterDialogues[currentDialogue];
		Docking = dialogue.Alignment;


		// The portrait texture is found by the character enum's name. The size table returns a
		// Vector3, which Unity converts to a Vector2 for sizeDelta by dropping z.
		CharacterImage.texture = Resources.Load("UI/DialogueCharacters/" + dialogue.Character.ToString()) as Texture2D;
		CharacterImage.rectTransform.sizeDelta = GetSizeForCharacter(dialogue.Character);
		DisplayUtils.SetAlpha(CharacterImage, 0f);

		DisplayUtils.FadeUIObjectOpacity(TapToContinue, 1f, 0f, 0.01f, true);

		// Underscores in the title become spaces, so "Big_Chief" shows as "Big Chief".
		Title.SetText(dialogue.Title.Replace("_", " "));
		
		Textbox.anchoredPosition = GetOffsetForCharacter(dialogue.Character);
		// Right docking anchors bottom right and mirrors the portrait on x. Left docking anchors
		// bottom left and mirrors the textbox base instead.
		if(Docking == Alignment.RIGHT) {
			DisplayUtils.SetAnchor(Anchor.BottomRight, AnchorRect);

			CharacterImage.rectTransform.localScale = new Vector3(-1f, 1f, 1f);
			Textbox_Base.localScale = new Vector3(1f, 1f, 1f);
		} else {
			DisplayUtils.SetAnchor(Anchor.BottomLeft, AnchorRect);

			CharacterImage.rectTransform.localScale = new Vector3(1f, 1f, 1f);
			Textbox_Base.localScale = new Vector3(-1f, 1f, 1f);
		}
		
		StartCoroutine(Init_Sequence());
	}
	
	/// <summary>
	/// Shows the current phrase and advances the counter. For an entry with 3 phrases, Init shows
	/// the first, two taps show the second and third, and the fourth tap starts Close_Sequence. A
	/// null array, an index past the end or missing phrases also close.
	/// </summary>
	private void ShowNextPhrase() {
		if(CharacterDialogues == null) {
			Debug.LogError("ModalCharacterDialogue.ShowNextPhrase : CharacterDialogues is null");
			StartCoroutine(Close_Sequence());
			return;
		}

		if(currentDialogue >= CharacterDialogues.Length) {
			StartCoroutine(Close_Sequence());
			return;
		}

		CharacterDialogue dialogue = CharacterDialogues[currentDialogue];
		if(dialogue.Phrases == null || currentPhrase >= dialogue.Phrases.Length) {
			StartCoroutine(Close_Sequence());
			return;
		}

		Dialogue.SetText(dialogue.Phrases[currentPhrase]);
		currentPhrase++;
	}
	
	/// <summary>
	/// Per-character textbox position. Any character not listed gets (60, 60).
	/// </summary>
	private Vector2 GetOffsetForCharacter(DialogueCharacters character) {
		switch (character)
		{
			case DialogueCharacters.Banditron:
				return new Vector2(120f, 60f);
			case DialogueCharacters.Big_Chief:
				return new Vector2(120f, 15f);
			case DialogueCharacters.King_Dragon:
				return new Vector2(180f, 45f);
			case DialogueCharacters.Lord_Bot:
				return new Vector2(81f, 72f);
			case DialogueCharacters.QuestBot:
				return new Vector2(45f, 93f);
			case DialogueCharacters.Faceless_Knight:
				return new Vector2(180f, 42f);
			case DialogueCharacters.Urmuk:
				return new Vector2(81f, 75f);
			case DialogueCharacters.Lorcan:
				return new Vector2(108f, 60f);
			case DialogueCharacters.Realmcrush:
				return new Vector2(162f, 30f);
			case DialogueCharacters.SOLO:
				return new Vector2(60f, 75f);
			case DialogueCharacters.Infernus:
				return new Vector2(162f, 75f);
			case DialogueCharacters.Corrodus:
				return new Vector2(201f, 81f);
			case DialogueCharacters.Dragon_Cyborg:
				return new Vector2(150f, 51f);
			case DialogueCharacters.DragonoTron:
				return new Vector2(168f, 51f);
			case DialogueCharacters.Fat_Rat:
				return new Vector2(171f, 15f);
			case DialogueCharacters.Traakk:
				return new Vector2(180f, 30f);
			case DialogueCharacters.Shaman_Koh:
				return new Vector2(81f, 60f);
			case DialogueCharacters.Imp:
				return new Vector2(18f, 81f);
			case DialogueCharacters.Dragon:
				return new Vector2(180f, 45f);
			case DialogueCharacters.Shield_Keeper:
				return new Vector2(24f, 24f);
			case DialogueCharacters.Sorcerer:
				return new Vector2(135f, 99f);
			case DialogueCharacters.QuestMagBot:
				return new Vector2(102f, 60f);
			case DialogueCharacters.Bandit_Girl:
				return new Vector2(90f, 90f);
			case DialogueCharacters.Dracula:
				return new Vector2(21f, 90f);
			case DialogueCharacters.Knight_Errant:
				return new Vector2(111f, 84f);
			case DialogueCharacters.Black_Beard:
				return new Vector2(54f, 78f);
			case DialogueCharacters.Priestess:
				return new Vector2(84f, 93f);
			case DialogueCharacters.Gambles:
				return new Vector2(61f, 38f);
			default:
				return new Vector2(60f, 60f);
		}
	}
	/// <summary>
	/// Per-character portrait size. Any character not listed gets Vector3.one, which is a 1-by-1
	/// rect.
	/// </summary>
	private Vector3 GetSizeForCharacter(DialogueCharacters character) {
		switch (character) {
			case DialogueCharacters.Banditron:
				return new Vector3(440f, 256f, 1f);
			case DialogueCharacters.Big_Chief:
				return new Vector3(360f, 256f, 1f);
			case DialogueCharacters.King_Dragon:
				return new Vector3(512f, 226f, 1f);
			case DialogueCharacters.Lord_Bot:
				return new Vector3(408f, 300f, 1f);
			case DialogueCharacters.QuestBot:
				return new Vector3(250f, 333f, 1f);
			case DialogueCharacters.Faceless_Knight:
				return new Vector3(312f, 256f, 1f);
			case DialogueCharacters.Urmuk:
				return new Vector3(444f, 251f, 1f);
			case DialogueCharacters.Lorcan:
				return new Vector3(350f, 210f, 1f);
			case DialogueCharacters.Realmcrush:
				return new Vector3(441f, 236f, 1f);
			case DialogueCharacters.SOLO:
				return new Vector3(400f, 245f, 1f);
			case DialogueCharacters.Infernus:
				return new Vector3(350f, 300f, 1f);
			case DialogueCharacters.Corrodus:
				return new Vector3(417f, 300f, 1f);
			case DialogueCharacters.Dragon_Cyborg:
				return new Vector3(360f, 222f, 1f);
			case DialogueCharacters.DragonoTron:
				return new Vector3(360f, 222f, 1f);
			case DialogueCharacters.Fat_Rat:
				return new Vector3(360f, 222f, 1f);
			case DialogueCharacters.Traakk:
				return new Vector3(428f, 256f, 1f);
			case DialogueCharacters.Shaman_Koh:
				return new Vector3(256f, 225f, 1f);
			case DialogueCharacters.Imp:
				return new Vector3(414f, 256f, 1f);
			case DialogueCharacters.Dragon:
				return new Vector3(512f, 200f, 1f);
			case DialogueCharacters.Shield_Keeper:
				return new Vector3(503f, 300f, 1f);
			case DialogueCharacters.Sorcerer:
				return new Vector3(323f, 300f, 1f);
			case DialogueCharacters.QuestMagBot:
				return new Vector3(250f, 333f, 1f);
			case DialogueCharacters.Bandit_Girl:
				return new Vector3(370f, 350f, 1f);
			case DialogueCharacters.Dracula:
				return new Vector3(440f, 256f, 1f);
			case DialogueCharacters.Knight_Errant:
				return new Vector3(512f, 454f, 1f);
			case DialogueCharacters.Black_Beard:
				return new Vector3(503f, 241f, 1f);
			case DialogueCharacters.Priestess:
				return new Vector3(256f, 280f, 1f);
			case DialogueCharacters.Gambles:
				return new Vector3(512f, 401f, 1f);
			default:
				return Vector3.one;
		}
	}



	// -- Private
	//
	
	public static Action OnCompletionHandler;
	
	/// <summary>
	/// sequenceCompleted gates OnTapped. timeWasFrozen records that this instance lowered the
	/// timescale, so UnfreezeTime only undoes its own change.
	/// </summary>
	private bool sequenceCompleted, timeWasFrozen;
	private int currentPhrase;
	
	private Alignment Docking;
	
	private System.Collections.IEnumerator Init_Sequence() {
		// With time almost stopped, every wait below uses WaitForRealSeconds and every tween uses
		// setUseEstimatedTime, so they still progress.
		if(FreezeTime) {
			timeWasFrozen = true;
			TimeManager.MultiplyTimescale(0.0000001f, 0f);
		}
		
		sequenceCompleted = false;
		
		// The first phrase is set before anything fades in.
		ShowNextPhrase();
		
		yield return StartCoroutine(DisplayUtils.WaitForRealSeconds(0.1f));
		
		DisplayUtils.FadeUIObjectOpacity(Modal, 0f, 0.42f, 0.2f, true);
		DisplayUtils.FadeUIObjectOpacity(CharacterImage.gameObject, 0f, 1f, 0.2f, true);
		DisplayUtils.FadeUIObjectOpacity(TapToContinue, 0f, 1f, 0.2f, true);
		// The portrait slides in from 2000 units off its docking side to 5 units from center.
		LeanTween.moveLocal(CharacterImage.gameObject, new Vector3(Docking == Alignment.LEFT ? -5 : 5, 0f, 0f), 0.2f).setFrom(new Vector3(Docking == Alignment.LEFT ? -2000 : 2000, 0f, 0f)).setUseEstimatedTime(true);
		yield return StartCoroutine(DisplayUtils.WaitForRealSeconds(0.5f));
		
		LeanTween.scale(Textbox.gameObject, new Vector3(-1f, 1f, 1f), 0.2f).setUseEstimatedTime(true);
		yield return StartCoroutine(DisplayUtils.WaitForRealSeconds(0.2f));
		
		
		// Taps count only once the intro has finished.
		sequenceCompleted = true;
	}
	private System.Collections.IEnumerator Close_Sequence() {
		// Blocks further taps, so Close_Sequence cannot be started twice for one entry.
		sequenceCompleted = false;
		
		DisplayUtils.FadeUIObjectOpacity(Textbox.gameObject, 1f, 0f, 0.2f, true);
		LeanTween.scale(Textbox.gameObject, new Vector3(-1f, 1f, 1f) * 0.01f, 0.2f).setUseEstimatedTime(true);
		yield return StartCoroutine(DisplayUtils.WaitForRealSeconds(0.2f));
		LeanTween.moveLocal(CharacterImage.gameObject, new Vector3(Docking == Alignment.LEFT ? -2000 : 2000, 0f, 0f), 0.2f).setUseEstimatedTime(true);
		DisplayUtils.FadeUIObjectOpacity(TapToContinue, 1f, 0f, 0.1f, true);
		DisplayUtils.FadeUIObjectOpacity(Modal, 0f, 0.2f, true);
		yield return StartCoroutine(DisplayUtils.WaitForRealSeconds(0.2f));
		
		// Time is restored before the next entry. The next instance's Init_Sequence freezes it
		// again if FreezeTime is still true.
		currentDialogue++;
		
		UnfreezeTime();
		
		// After the last entry the handler runs and the modal hides. Otherwise Next replaces this
		// instance with one for the following entry.
		if(currentDialogue >= CharacterDialogues.Length) {
			RunCompletionHandler();
			Hide();
		} else {
			Next();
		}
	}

	/// <summary>
	/// The factor 10000000 is the inverse of the 0.0000001 used in Init_Sequence. The flag ensures
	/// it is applied at most once per freeze.
	/// </summary>
	private void UnfreezeTime() {
		if(timeWasFrozen) {
			timeWasFrozen = false;
			TimeManager.MultiplyTimescale(10000000f, 0f);
		}
	}

	// The handler is taken off before it runs, so a dialogue it opens cannot run it again.
	private static void RunCompletionHandler() {
		Action handler = OnCompletionHandler;
		OnCompletionHandler = null;
		if(handler != null) {
			handler();
		}
	}

	// -- Handlers
	//
	public void OnTapped() {
		// Taps during the intro or the close are ignored.
		if(sequenceCompleted) {
			ShowNextPhrase();
		}
	}
}

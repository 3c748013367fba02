/*
 * Shows the campaign difficulty slots in a modal that slides in and out. Show stores the
 * difficulty and callback in statics and then displays the menu. Awake reads them to fill one slot
 * and lock the slots above the account's difficulty, then starts OpenSequence. Taps count only
 * after the open animation ends. Continue plays CloseSequence, which ends in Close, and OnDestroy
 * runs the stored callback once.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Presents the campaign difficulties: one slot per difficulty under DifficultyGrid (the slot's id
/// is its difficulty), the given one filled, those above the account's campaign difficulty locked.
/// The completion callback runs once the modal has closed.
/// </summary>
public class ModalCampaignDifficultySelect : UI_Menu
{
	public GameObject Background;
	public GameObject Content;
	public GameObject DifficultyGrid;

	public static ModalCampaignDifficultySelect ActiveInstance;

	static int cachedDifficulty;
	static Action CompletionCallback;

	bool isReady;

	public static void Show(int difficulty, Action completionCallback)
	{
		// A second Show while a modal is open is ignored, and that call's callback is dropped.
		if (ActiveInstance != null) return;

		// These are set before Display because Awake reads cachedDifficulty to pick the filled
		// slot.
		cachedDifficulty = difficulty;
		CompletionCallback = completionCallback;

		Display("ModalCampaignDifficultySelect");
	}

	public static void Hide()
	{
		if (ActiveInstance == null) return;
		ActiveInstance.Close();
	}

	protected override void Awake()
	{
		base.Awake();
		ActiveInstance = this;

		foreach (Transform slot in GetImmediateChildren(DifficultyGrid, true))
		{
			int id = slot.gameObject.GetId();

			slot.GetComponent<Image>().sprite = SpriteMap.GetSprite(id == cachedDifficulty ? "Filled_Slot" : "Empty_Slot");

			foreach (Transform child in GetImmediateChildren(slot.gameObject, true))
			{
				if (child.name == "Lock")
				{
					// Example: with CampaignDifficulty 2, slots with ids 3 and up show their lock,
					// and slots 0 to 2 do not.
					child.gameObject.SetActive(id > Account.account.CampaignDifficulty);
				}
			}
		}

		DisplayUtils.SetUIObjectOpacity(Background, 0f);
		// Content starts two screen heights above its rest position, so the slide in OpenSequence
		// begins off screen.
		Content.transform.localPosition = Vector3.up * (Screen.height * 2);

		StartCoroutine(OpenSequence());
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		if (ActiveInstance == this)
		{
			ActiveInstance = null;
		}

		if (CompletionCallback != null)
		{
			// ActiveInstance is already cleared and the callback is nulled before it runs. So the
			// callback runs once, and a Show made from inside it is not refused and keeps its own
			// new callback.
			Action callback = CompletionCallback;
			CompletionCallback = null;
			callback();
		}
	}

	IEnumerator OpenSequence()
	{
		isReady = false;

		LeanTween.alpha(Background, 0.75f, 0.25f);
		yield return new WaitForSeconds(0.2f);

		LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutQuad);
		yield return new WaitForSeconds(0.3f);

		isReady = true;
	}

	IEnumerator CloseSequence()
	{
		isReady = false;

		LeanTween.moveLocal(Content, Vector3.up * (Screen.height * -2), 0.3f).setEase(LeanTweenType.easeInQuad);
		yield return new WaitForSeconds(0.2f);

		LeanTween.alpha(Background, 0f, 0.25f);
		yield return new WaitForSeconds(0.3f);

		Close();
	}

	public void OnContinueTapped()
	{
		if (!isReady) return;

		SoundManager.ExecuteSoundEvent("ModalMenuClick");
		StartCoroutine(CloseSequence());
	}
}

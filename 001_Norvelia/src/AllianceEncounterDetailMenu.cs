/*
 * Shows a modal detail panel for one alliance raid encounter and lets the player go on to its
 * battle only when it is the raid's current encounter. Show stores the requested id in a static
 * field, closes any open instance and asks the menu system to build a new one. Awake then reads
 * that id, fills the texts, icon and banner, and starts the slide-in. The static ActiveInstance
 * links the static Show and Hide calls to the live panel. Taps are ignored while either animation
 * runs, and leaving for battle hands off to the battle menu instead of closing this one.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Details of one alliance raid encounter: name, kind, description, objective and banner. Only the
/// raid's active encounter can be fought; its battle menu replaces this one (and reopens it from
/// its info button).
/// </summary>
public class AllianceEncounterDetailMenu : UI_Menu
{
	/// <summary>
	/// Carries the id from Show to the new instance's Awake, so it must be set before Display,
	/// because Awake reads it as soon as the menu is built.
	/// </summary>
	static int cachedEncounterId = 0;

	public GameObject Background;
	public GameObject Content;
	public LocalizedText Stage;
	public LocalizedText EncounterName;
	public LocalizedText EncounterDescription;
	public LocalizedText Objective;
	public RawImage Banner;
	public Image BattleType;
	public GameObject BattleButton;

	public static AllianceEncounterDetailMenu ActiveInstance;

	bool isReady;

	public static void Show(int encounterId)
	{
		// Rejecting unknown ids here is what keeps the dictionary lookup in Awake from throwing.
		if (!GameMetadata.AllianceRaidEncounters.ContainsKey(encounterId)) return;

		// A second detail request replaces the encounter an open menu shows.
		Hide();

		cachedEncounterId = encounterId;
		UI_Menu.Display("AllianceEncounterDetailMenu", false, false);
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

		AllianceRaidEncounter encounter = GameMetadata.AllianceRaidEncounters[cachedEncounterId];

		EncounterName.SetText(encounter.NameId);
		EncounterDescription.SetText(encounter.DescriptionId);
		Objective.SetText(encounter.ObjectiveId);

		switch (encounter.BattleType)
		{
			case BattleTypes.Horde:
				Stage.SetText(22);
				BattleType.sprite = SpriteMap.GetSprite("icon_horde_flat");
				break;
			case BattleTypes.Boss:
				Stage.SetText(21);
				BattleType.sprite = SpriteMap.GetSprite("icon_boss_flat");
				break;
			// Other battle types get a blank stage text and keep whatever sprite BattleType
			// already had.
			default:
				Stage.SetText(" ");
				break;
		}

		DisplayUtils.SetRegionBanner(encounter.BannerId, Banner);

		BattleButton.SetActive(IsActiveEncounter(cachedEncounterId));

		DisplayUtils.SetUIObjectOpacity(Background, 0f);
		// Starts the panel two screen heights above centre so OpenSequence can slide it down to
		// zero; on a 1080-pixel screen that is y = 2160.
		Content.transform.localPosition = Vector3.up * (Screen.height * 2);

		StartCoroutine(OpenSequence());
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// An older instance destroyed after a newer one's Awake must not clear the newer
		// reference.
		if (ActiveInstance == this)
		{
			ActiveInstance = null;
		}
	}

	static bool IsActiveEncounter(int encounterId)
	{
		return Account.Alliance != null
			&& Account.Alliance.ActiveRaid != null
			&& Account.Alliance.ActiveRaid.ActiveEncounter != null
			&& Account.Alliance.ActiveRaid.ActiveEncounter.Id == encounterId;
	}

	IEnumerator OpenSequence()
	{
		// Both tap handlers check this flag, so taps are ignored until the 0.2 s and 0.3 s waits
		// have passed, about half a second in all.
		isReady = false;

		LeanTween.alpha(Background, 0.75f, 0.25f);
		yield return new WaitForSeconds(0.2f);

		LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutQuad);
		yield return new WaitForSeconds(0.3f);

		isReady = true;
	}

	IEnumerator CloseSequence(bool showBattle)
	{
		isReady = false;

		LeanTween.moveLocal(Content, Vector3.up * (Screen.height * -2), 0.3f).setEase(LeanTweenType.easeInQuad);
		yield return new WaitForSeconds(0.2f);

		LeanTween.alpha(Background, 0f, 0.25f);
		yield return new WaitForSeconds(0.3f);

		// The battle menu hides this one when it opens.
		if (showBattle)
		{
			AllianceEncounterBattleMenu.Show();
		}
		else
		{
			Close();
		}
	}

	public void OnBattleTapped()
	{
		if (!isReady) return;
		// Checked again because the raid's active encounter may have changed since the button was
		// shown.
		if (!IsActiveEncounter(cachedEncounterId)) return;

		SoundManager.ExecuteSoundEvent("MenuClick");
		StartCoroutine(CloseSequence(true));
	}

	public void OnCloseTapped()
	{
		if (!isReady) return;

		SoundManager.ExecuteSoundEvent("MenuClick");
		StartCoroutine(CloseSequence(false));
	}
}

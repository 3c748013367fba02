/*
 * Drives the screen where a player picks up to three fighters and an optional battle boost before
 * fighting the active alliance raid encounter. Awake reads the active raid and encounter from
 * account data and metadata, restores the last team and boost from PlayerPrefs, builds the three
 * slot widgets and starts the slide-in animation. OnDestroy writes those choices back. Every frame
 * the countdown and objective bar are recomputed from live account data. All button handlers are
 * ignored while isReady is false, which covers the open and close animations and the start-battle
 * flow from the button press until a cancel.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class AllianceEncounterBattleMenu : UI_Menu
{
	/// <summary>
	/// Encounter id captured in Awake, so OpenSequence, which runs after the animation delays,
	/// checks the tutorial against the encounter that was displayed.
	/// </summary>
	static int cachedEncounterId = 0;

	public GameObject Background;
	public GameObject Content;
	public LocalizedText Stage;
	public LocalizedText EncounterName;
	public LocalizedText EncounterDescription;
	public LocalizedText TimeToComplete;
	public LocalizedText EncounterLevel;
	public LocalizedText Objective;
	public RawImage Banner;
	public Image BattleType;
	public Image StartBattleButtonBG;
	public GameObject FighterSelectionGrid;
	public GameObject FighterSelectionTemplate;
	public GameObject BattleBoostSelection;
	public Slider Progress;

	/// <summary>
	/// Set in Awake to the newest instance; Show uses it to refuse a second open, and Hide uses it
	/// to close the current one.
	/// </summary>
	public static AllianceEncounterBattleMenu ActiveInstance;

	/// <summary>
	/// Slot index from 0 to 2, remembered by OnCharacterTapped so that the picker callback
	/// OnCharacterSelected knows which slot to fill.
	/// </summary>
	int activeSlot = 1;
	/// <summary>
	/// Gate checked by every button handler; false during the open and close animations and from
	/// StartBattle until CancelBattle resets it.
	/// </summary>
	bool isReady;
	/// <summary>
	/// Holds exactly three entries, one per slot, where null marks an empty slot; after Awake,
	/// entries are only replaced by slot index.
	/// </summary>
	List<CharacterData> selectedCharacters = new List<CharacterData>();
	/// <summary>
	/// Chosen boost id, or -1 for no boost, which is what OnRemoveBoostTapped sets.
	/// </summary>
	int selectedBoost = -1;



	public static void Show()
	{
		if (ActiveInstance != null) return; //Already open

		// Opening this menu hides the encounter detail menu; CloseSequence can reopen it when
		// asked to.
		if (AllianceEncounterDetailMenu.ActiveInstance != null)
		{
			AllianceEncounterDetailMenu.Hide();
		}

		UI_Menu.Display("AllianceEncounterBattleMenu", false);
	}

	public static void Hide()
	{
		if (ActiveInstance == null) return; //Not open
		ActiveInstance.Close();
	}


	protected override void Awake()
	{
		base.Awake();
		// Closes any instance still registered before this one takes its place.
		Hide();
		ActiveInstance = this;

		//Hide selection template.
		FighterSelectionTemplate.SetActive(false);

		// These subscriptions are removed in OnDestroy; either event closes the menu with the
		// close animation.
		GameOperations.OnAllianceRaidCompleted += OnAllianceRaidCompleted;
		GameOperations.OnAllianceRaidEncounterCompleted += OnAllianceRaidEncounterCompleted;

		// Requires an active raid with an active encounter; their ids index the metadata
		// dictionaries directly.
		AllianceRaid raid = GameMetadata.AllianceRaids[Account.Alliance.ActiveRaid.Id];
		AllianceRaidEncounter encounter = GameMetadata.AllianceRaidEncounters[Account.Alliance.ActiveRaid.ActiveEncounter.Id];
		cachedEncounterId = encounter.Id;
		EncounterName.SetText(encounter.NameId);
		EncounterDescription.SetText(encounter.DescriptionId);
		EncounterLevel.SetText(Account.Alliance.ActiveRaid.GetRaidLevel().ToString());
		// Placeholder until the first Update fills in the countdown.
		TimeToComplete.SetText(" ");

		// Horde and boss encounters get a fixed stage label and icon; any other type gets a
		// formatted label built from the encounter's order, the raid's encounter count and the
		// difficulty name.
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

			default:
				Stage.SetText(3407, 0, encounter.ProgressionOrder, raid.Encounters.Count, AllianceRaidData.GetNameForDifficulty(Account.Alliance.ActiveRaid.Difficulty));
				break;
		}

		// Fills the objective text and bar now, so they are not blank before the first frame.
		UpdateEncounterProgress();

		DisplayUtils.SetRegionBanner(encounter.BannerId, Banner);

		//==============================================================
		//	Load Character and BattleBoost Selections
		//==============================================================
		selectedCharacters.Add(null);
		// The three empty slots must exist before the restore below indexes them by position.
		selectedCharacters.Add(null);
		selectedCharacters.Add(null);


		// A saved slot is restored only if its stored text is non-empty, the account still owns
		// that character and it is deployable; otherwise the slot stays null. OnDestroy writes an
		// empty string for an empty slot.
		System.Guid characterGuid = System.Guid.Empty;
		if (PlayerPrefs.HasKey("SCMLCS1") && PlayerPrefs.GetString("SCMLCS1").Length > 0)
		{
			characterGuid = new System.Guid(PlayerPrefs.GetString("SCMLCS1"));
			if (Account.HasCharacter(characterGuid) && Account.GetCharacterByGuid(characterGuid).IsDeployable)
			{
				selectedCharacters[0] = Account.GetCharacterByGuid(characterGuid);
			}
		}
		if (PlayerPrefs.HasKey("SCMLCS2") && PlayerPrefs.GetString("SCMLCS2").Length > 0)
		{
			characterGuid = new System.Guid(PlayerPrefs.GetString("SCMLCS2"));
			if (Account.HasCharacter(characterGuid) && Account.GetCharacterByGuid(characterGuid).IsDeployable)
			{
				selectedCharacters[1] = Account.GetCharacterByGuid(characterGuid);
			}
		}
		if (PlayerPrefs.HasKey("SCMLCS3") && PlayerPrefs.GetString("SCMLCS3").Length > 0)
		{
			characterGuid = new System.Guid(PlayerPrefs.GetString("SCMLCS3"));
			if (Account.HasCharacter(characterGuid) && Account.GetCharacterByGuid(characterGuid).IsDeployable)
			{
				selectedCharacters[2] = Account.GetCharacterByGuid(characterGuid);
			}
		}

		// A saved boost id is reused only while the account still holds more than zero of it.
		if (PlayerPrefs.HasKey("CMLBS"))
		{
			int battleBoostId = PlayerPrefs.GetInt("CMLBS");
			if (Account.BattleBoosts.ContainsKey(battleBoostId) && Account.BattleBoosts[battleBoostId] > 0)
			{
				selectedBoost = battleBoostId;
			}
		}



		// Each clone is reparented after the earlier ones, so the new widgets take sibling order
		// 1, 0, 2 rather than slot order.
		AddFighterSelection(1);
		AddFighterSelection(0);
		AddFighterSelection(2);

		UpdateBoostSelection();

		// Cleared again at once, because OpenSequence runs synchronously up to its first yield and
		// sets it false.
		isReady = true;

		//Initialize background
		DisplayUtils.SetUIObjectOpacity(Background, 0.75f);
		// Starts the content two screen heights above its rest position, off screen, so
		// OpenSequence can slide it down to zero.
		Content.transform.localPosition = Vector3.up * (Screen.height * 2);

		StartCoroutine(OpenSequence());
	}


	IEnumerator OpenSequence()
	{
		isReady = false;

		//Fade in background
		LeanTween.alpha(Background.gameObject, 0.75f, 0.25f);
		// The slide starts at 0.2 s, before the 0.25 s fade ends, so the two overlap.
		yield return new WaitForSeconds(0.2f);

		LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutQuad);
		yield return new WaitForSeconds(0.3f);


		AllianceRaidEncounter encounter = GameMetadata.AllianceRaidEncounters[cachedEncounterId];
		// Boss is checked first and the branches exclude each other, so one opening shows at most
		// one tutorial. Each is marked done only when its dialogue callback runs.
		if (!Account.ContextualTutorialHasCompleted(ContextualTutorials.Alliance_FirstBoss) && encounter.BattleType == BattleTypes.Boss)
		{
			Tutorial_FirstBoss();
		}
		else if (!Account.ContextualTutorialHasCompleted(ContextualTutorials.Alliance_FirstHorde) && encounter.BattleType == BattleTypes.Horde)
		{
			Tutorial_FirstHorde();
		}



		isReady = true;
	}


	IEnumerator CloseSequence(bool showDetail = false)
	{
		// Input stays blocked for the rest of the menu's life, since Close ends it.
		isReady = false;

		yield return null;

		// Slides the content two screen heights downward; the background fade begins 0.2 s in, and
		// the sequence takes about 0.5 s.
		LeanTween.moveLocal(Content, Vector3.up * (Screen.height * -2), 0.3f).setEase(LeanTweenType.easeInQuad);
		yield return new WaitForSeconds(0.2f);

		LeanTween.alpha(Background.gameObject, 0f, 0.25f);
		yield return new WaitForSeconds(0.3f);

		// Set by the encounter info button, to return to the detail menu for the current active
		// encounter.
		if (showDetail)
		{
			AllianceEncounterDetailMenu.Show(Account.Alliance.ActiveRaid.ActiveEncounter.Id);
		}

		Close();
	}


	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Closes any picker modals this menu opened, so they do not outlive it.
		if (ModalSelectCharacter.ActiveInstance != null)
		{
			ModalSelectCharacter.Hide();
		}
		if (ModalSelectBattleBoost.ActiveInstance != null)
		{
			ModalSelectBattleBoost.Hide();
		}


		// Pairs with the subscriptions in Awake, so the static events keep no reference to this
		// destroyed menu.
		GameOperations.OnAllianceRaidCompleted -= OnAllianceRaidCompleted;
		GameOperations.OnAllianceRaidEncounterCompleted -= OnAllianceRaidEncounterCompleted;

		//==============================================================
		//	Store selected characters
		//==============================================================
		if (selectedCharacters != null && selectedCharacters.Count == 3)
		{
			// Each slot is saved under its own key as the character's Guid text, or as an empty
			// string, which Awake's length check treats as nothing saved.
			if (selectedCharacters[0] != null)
			{
				PlayerPrefs.SetString("SCMLCS1", selectedCharacters[0].CharacterGuid.ToString());
			}
			else
			{
				PlayerPrefs.SetString("SCMLCS1", string.Empty);
			}
			
			if (selectedCharacters[1] != null)
			{
				PlayerPrefs.SetString("SCMLCS2", selectedCharacters[1].CharacterGuid.ToString());
			}
			else
			{
				PlayerPrefs.SetString("SCMLCS2", string.Empty);
			}
			
			if (selectedCharacters[2] != null)
			{
				PlayerPrefs.SetString("SCMLCS3", selectedCharacters[2].CharacterGuid.ToString());
			}
			else
			{
				PlayerPrefs.SetString("SCMLCS3", string.Empty);
			}
		}

		// Stored even when it is -1, so clearing the boost overwrites an older saved choice.
		PlayerPrefs.SetInt("CMLBS", selectedBoost);
		PlayerPrefs.Save();
	}



	protected override void Update()
	{
		base.Update();

		// Both are recomputed every frame from account data, so they follow data changes without
		// an event.
		UpdateEncounterTimer();
        UpdateEncounterProgress();
	}
		
	void UpdateEncounterTimer()
	{
		// With no active raid or encounter, the last shown text stays.
		if (Account.Alliance.ActiveRaid == null || Account.Alliance.ActiveRaid.ActiveEncounter == null) return;

		AllianceRaidEncounter encounter = GameMetadata.AllianceRaidEncounters[Account.Alliance.ActiveRaid.ActiveEncounter.Id];
		AllianceRaidEncounterData encounterData = Account.Alliance.ActiveRaid.ActiveEncounter;

		TimeSpan elapsed = ServerTime.Now - encounterData.StartTime;
		TimeSpan timeout = TimeSpan.FromSeconds(encounter.Duration);

		// Remaining time is the duration minus the time since the server start, converted to whole
		// seconds and clamped at zero. For example, a 3600 s encounter started 4000 s ago gives
		// -400, which is shown as 0.
		TimeToComplete.SetText(DisplayUtils.ConvertSecondsToLongTimeString(Math.Max(0, Convert.ToInt32((timeout - elapsed).TotalSeconds))));
	}

	void UpdateEncounterProgress()
	{
		if (Account.Alliance.ActiveRaid == null || Account.Alliance.ActiveRaid.ActiveEncounter == null) return;

		AllianceRaidEncounter encounter = GameMetadata.AllianceRaidEncounters[Account.Alliance.ActiveRaid.ActiveEncounter.Id];
        // The bar is the horde counter over the horde size; a counter of 30 with a size of 120
        // gives 0.25.
        if (encounter.BattleType == BattleTypes.Horde)
        {
			Objective.SetText("{0}: {1}/{2}", Localization.GetString(encounter.ProgressPrefixId), Account.Alliance.ActiveRaid.ActiveEncounter.HordeCounter, encounter.HordeSize);
            Progress.value = (float)Account.Alliance.ActiveRaid.ActiveEncounter.HordeCounter / encounter.HordeSize;
        }
		else if (encounter.BattleType == BattleTypes.Boss)
        {
			Objective.SetText("{0}!", Localization.GetString(encounter.ProgressPrefixId));

            //If we have any associated battle data for the encounter, we can update the enemy health indicator.
            float totalHealth = 0;
            float totalCurrentHealth = 0;
			// Sums the full and current health of each active character in the encounter's battle
			// data.
			if (Account.Alliance.ActiveRaid.ActiveEncounter.ActiveCharacters != null && Account.Alliance.ActiveRaid.ActiveEncounter.ActiveCharacters.Count > 0)
            {
				foreach (var battleCharacter in Account.Alliance.ActiveRaid.ActiveEncounter.ActiveCharacters)
                {
                    totalHealth += battleCharacter.Health;
                    totalCurrentHealth += battleCharacter.CurrentHealth;
                }
            }

			// The bar shows damage dealt: a total of 1000 with 250 left gives 1 - 0.25 = 0.75.
			// With no battle data the total stays 0, and the bar is set to 0 instead of dividing.
			if (totalHealth > 0)
			{
				Progress.value = 1f - (totalCurrentHealth / totalHealth);
			}
			else
			{
				Progress.value = 0f;
			}
        }
        else
        {
			// Other battle types show only the prefix text and an empty bar.
			Objective.SetText("{0}!", Localization.GetString(encounter.ProgressPrefixId));
			Progress.value = 0f;
        }
	}



	void UpdateCharacterSelections(int slotModified)
	{
		// Redraws only the grid child whose id matches the slot, then refreshes the start button
		// through VerifySelections; the ids come from SetId in AddFighterSelection.
		foreach (Transform child in GetImmediateChildren(FighterSelectionGrid))
		{
			if (child.gameObject.GetId() == slotModified)
			{
				UpdateFighterSelection(child.gameObject);
			}
		}

		//Verify updated selections are still valid.
		VerifySelections();
	}

	void UpdateFighterSelection(GameObject obj)
	{
		int slot = obj.GetId();
		CharacterData character = selectedCharacters[slot];
		// The true flag includes inactive children, so parts hidden while the slot was empty can
		// be shown again.
		Transform[] allTransforms = obj.GetComponentsInChildren<Transform>(true);
		foreach (Transform child in allTransforms)
		{
			switch (child.name)
			{
				case "Remove":
				case "Image":
				case "Text":
					// The remove button, image and level text are shown only for a filled slot.
					child.gameObject.SetActive(character != null);
					break;

				case "Icon":
					// Empty slots are drawn with character id 0 and evolution 2.
					DisplayUtils.SetCharacterIcon(character == null ? 0 : character.CharacterId, character == null ? 2 : character.Evolution, child.GetComponent<RawImage>(), false, false);
					break;
			}
		}

		if (character != null)
		{
			// The level goes into the first LocalizedText found under the widget.
			obj.GetComponentInChildren<LocalizedText>().SetText(character.Level.ToString());
		}
	}

	void AddFighterSelection(int slot)
	{
		// Slots beyond the list's three entries are logged and skipped.
		if (slot >= selectedCharacters.Count)
		{
			Debug.LogErrorFormat("Attempted to add fighter at invalid slot [{0}]", slot);
			return;
		}

		// Clones the hidden template, activates it, and copies its parent, local position and
		// scale; the slot index becomes the object's id for the tap handlers.
		GameObject newFighter = GameObject.Instantiate(FighterSelectionTemplate);
		newFighter.SetActive(true);
		Transform trans = newFighter.transform;
		Transform templateTrans = FighterSelectionTemplate.transform;
		trans.SetParent(templateTrans.parent);
		trans.localPosition = templateTrans.localPosition;
		trans.localScale = templateTrans.localScale;
		newFighter.SetId(slot);

		CharacterData character = selectedCharacters[slot];

		Transform[] allTransforms = newFighter.GetComponentsInChildren<Transform>();
		foreach (Transform child in allTransforms)
		{
			switch (child.name)
			{
				case "Remove":
				case "Image":
				case "Text":
					child.gameObject.SetActive(character != null);
					break;

				case "Icon":
					DisplayUtils.SetCharacterIcon(character == null ? 0 : character.CharacterId, character == null ? 2 : character.Evolution, child.GetComponent<RawImage>(), false, false);
					break;
			}
		}

		if (character != null)
		{
			newFighter.GetComponentInChildren<LocalizedText>().SetText(character.Level.ToString());
		}
	}


	void UpdateBoostSelection()
	{
		// RemoveBoost is shown only when the chosen id is a key in boost metadata; the BattleBoost
		// icon is drawn from the id either way.
		Transform[] allTransforms = GetImmediateChildren(BattleBoostSelection, true);
		foreach (Transform child in allTransforms)
		{
			switch (child.name)
			{
				case "RemoveBoost":
					child.gameObject.SetActive(GameMetadata.BattleBoosts.ContainsKey(selectedBoost));
					break;

				case "BattleBoost":
					DisplayUtils.SetBattleBoostIcon(selectedBoost, child.GetComponent<RawImage>(), false, false);
					break;
			}
		}
	}


	bool VerifySelections()
	{
		bool valid = true;

		// selectedCount counts null slots here, so the team is invalid only when all three are
		// empty, and one fighter is enough.
		int selectedCount = 0;
		foreach (CharacterData data in selectedCharacters)
		{
			if (data == null)
			{
				selectedCount++;
			}
		}

		if (selectedCount == 3)
		{
			valid = false;
		}


		//Update start button status.
		if (valid)
		{
			// The button sprite only mirrors validity; a tap still goes through StartBattle, which
			// checks again.
			StartBattleButtonBG.sprite = SpriteMap.GetSprite("button_main_action");
		}
		else
		{
			StartBattleButtonBG.sprite = SpriteMap.GetSprite("button_main_inactive");
		}

		return valid;
	}

	void StartBattle()
	{
		// An invalid team does nothing and leaves input enabled.
		if (!VerifySelections()) return;

		// Input stays blocked from here until CancelBattle runs.
		isReady = false;

		StartBattleConfirmed();
	}

	void StartBattleConfirmed()
	{
		if (VerifySelections())
		{
			List<CharacterData> chars = new List<CharacterData>();
			foreach (CharacterData data in selectedCharacters)
			{
				if (data != null)
				{
					chars.Add(data);
				}
			}

			// A team of one or two asks for confirmation: Yes continues to StartBattleConfirmed_2,
			// and No cancels and re-enables input.
			if (chars.Count < 3)
			{
				Dictionary<string, System.Action> options = new Dictionary<string, System.Action>();
				options.Add(Localization.GetString(Localization.CommonStrings.Yes), StartBattleConfirmed_2);
				options.Add(Localization.GetString(Localization.CommonStrings.No), CancelBattle);
				ModalAlert.ShowAlert(Localization.GetString(Localization.CommonStrings.Are_you_sure), Localization.GetString(Localization.CommonStrings.Team_not_full), options);
			}
			else
			{
				StartBattleConfirmed_2();
			}
		}
		else
		{
			// An invalid team shows an alert and releases the input lock.
			ModalAlert.ShowAlert(Localization.GetString(112), Localization.GetString(113));
			CancelBattle();
		}
	}

	void StartBattleConfirmed_2()
	{
		SoundManager.ExecuteSoundEvent("StartBattle");

		if (Account.Alliance == null || Account.Alliance.ActiveRaid == null || Account.Alliance.ActiveRaid.ActiveEncounter == null) return;

		// Boss fights go through the role picker, whose answer arrives in OnBattleRoleSelected.
		var encounter = GameMetadata.AllianceRaidEncounters[Account.Alliance.ActiveRaid.ActiveEncounter.Id];

		if (encounter.BattleType == BattleTypes.Boss)
		{
			//Prompt for battle mode selection.
			ModalSelectBattleRole.Show(OnBattleRoleSelected);
		}
		else
		{
			// Non-boss encounters skip role selection and always use None.
			ReadyToStartBattle(TeamRoles.None);
		}
	}

	void OnBattleRoleSelected(TeamRoles role)
	{
		//Cancelled battle role selection.
		if (role == TeamRoles.None)
		{
			CancelBattle();
			return;
		}

		// Any role other than None is passed straight to the battle request.
		ReadyToStartBattle(role);
	}

	void ReadyToStartBattle(TeamRoles role)
	{
		// Collects the Guids of filled slots in slot order and skips empty ones, so slots [A,
		// null, B] send [A, B].
		var characterGuids = new System.Collections.Generic.List<System.Guid>();
		foreach (var character in selectedCharacters)
		{
			if (character != null)
			{
				characterGuids.Add(character.CharacterGuid);
			}
		}
		// Input stays blocked after the request is sent.
		GameOperations.RequestStartAllianceRaidEncounterBattle(characterGuids, selectedBoost, role);
	}

	void CancelBattle()
	{
		// The only place that releases the lock taken by StartBattle.
		isReady = true;
	}


	List<CharacterData> GetUnselectedCharacters()
	{
		List<CharacterData> unselectedCharacters = new List<CharacterData>();
		// Offers every account character not already in a slot, so one character cannot fill two
		// slots through the picker.
		foreach (var characterHeader in Account.account.CHaracters)
		{
			if (selectedCharacters.Contains(characterHeader)) continue;

			unselectedCharacters.Add(characterHeader);
		}
		return unselectedCharacters;
	}

	void OnCharacterSelected(CharacterData character)
	{
		// A null answer from the picker leaves the slot unchanged.
		if (character == null) return;

		// Fills the slot recorded by the last OnCharacterTapped.
		selectedCharacters[activeSlot] = character;
		UpdateCharacterSelections(activeSlot);
	}

	void OnBattleBoostSelected(int boostId)
	{
		// Accepts any id as given, including -1 from the remove button.
		selectedBoost = boostId;
		UpdateBoostSelection();
	}



	//==============================================================
	//	UNITY BUTTON EVENT RECEIVERS
	//==============================================================

	public void OnCharacterTapped(GameObject obj)
	{
		// Records the tapped slot before opening the picker, because the picker callback receives
		// only the character.
		if (!isReady) return;
		SoundManager.ExecuteSoundEvent("MenuClick");
		activeSlot = obj.GetId();
		ModalSelectCharacter.Show(GetUnselectedCharacters(), OnCharacterSelected);
	}

	public void OnRemoveCharacterTapped(GameObject obj)
	{
		if (!isReady) return;
		SoundManager.ExecuteSoundEvent("RemoveCharacter");
		int slot = obj.GetId();
		// Clearing can leave all three slots empty, and VerifySelections then marks the team
		// invalid.
		selectedCharacters[slot] = null;
		UpdateCharacterSelections(slot);
	}

	public void OnBoostTapped()
	{
		if (!isReady) return;
		// Only boosts with a positive count are offered.
		var availableBoosts = Account.BattleBoosts.Where(bb => bb.Value > 0).Select(bb => bb.Key).ToList();
		ModalSelectBattleBoost.Show(availableBoosts, OnBattleBoostSelected, true, true);
	}

	public void OnRemoveBoostTapped()
	{
		if (!isReady) return;
		OnBattleBoostSelected(-1);
	}

	public void OnEncounterInfoTapped()
	{
		if (!isReady) return;
		SoundManager.ExecuteSoundEvent("MenuClick");
		// Closes with the detail flag set, so the detail menu reopens after the slide-out.
		StartCoroutine(CloseSequence(true));
	}

	public void OnStartBattleTapped()
	{
		if (!isReady) return;
		StartBattle();
	}

	public void OnCloseTapped()
	{
		if (!isReady) return;
		SoundManager.ExecuteSoundEvent("MenuClick");
		StartCoroutine(CloseSequence());
	}

	//==============================================================
	//	Network event handlers
	//==============================================================



	void OnAllianceRaidCompleted()
	{
		// Either completion event closes the menu without reopening the detail menu and without
		// checking isReady.
		StartCoroutine(CloseSequence());
	}

	void OnAllianceRaidEncounterCompleted()
	{
		StartCoroutine(CloseSequence());
	}


	//==============================================================
	//	Tutorial Stuffs
	//==============================================================

	void Tutorial_FirstBoss()
	{
		// Tutorial_FirstBoss_2 runs as the dialogue callback and marks the tutorial done, so it is
		// not shown on later openings.
		ModalCharacterDialogue.Show(new CharacterDialogue[]
			{
				new CharacterDialogue(DialogueCharacters.Priestess, new []
				{
					Localization.GetString(40), 
					Localization.GetString(41), 
					Localization.GetString(42), 
					Localization.GetString(43)
				}, Alignment.RIGHT)
			}
		, Tutorial_FirstBoss_2, true);
	}

	void Tutorial_FirstBoss_2()
	{
		Account.ContextualTutorialCompleted(ContextualTutorials.Alliance_FirstBoss);
	}

	void Tutorial_FirstHorde()
	{
		// Tutorial_FirstHorde_2 runs as the dialogue callback and marks the horde tutorial done.
		ModalCharacterDialogue.Show(new CharacterDialogue[]
			{
				new CharacterDialogue(DialogueCharacters.Priestess, new []
				{
					Localization.GetString(44), 
					Localization.GetString(45)
				}, Alignment.RIGHT)
			}
		, Tutorial_FirstHorde_2, true);
	}

	void Tutorial_FirstHorde_2()
	{
		Account.ContextualTutorialCompleted(ContextualTutorials.Alliance_FirstHorde);
	}
}

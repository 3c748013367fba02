/*
 * Drives a mission setup screen. Show stores the mission id in a static field and asks UI_Menu to
 * display the menu, whose Awake reads that id, fills mission text and art, restores the three
 * fighter slots and the battle boost from PlayerPrefs, and starts the slide-in animation. Player
 * taps change selectedCharacters, selectedDifficulty and selectedBoost, and each change refreshes
 * the matching widgets, the reward preview and the start button through VerifySelections. The
 * isReady flag blocks input during the open and close animations and after a battle start begins.
 * OnDestroy writes the slots and boost back to PlayerPrefs for the next opening.
 */
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client.Data;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class CampaignMenu : UI_Menu
{
	#region Defines

	public LocalizedText 	MissionName;
	public LocalizedText 	MissionInfo;
	public LocalizedText 	MissionLevel;
	public LocalizedText 	MissionDescription;

	public LocalizedText 	RewardGold;
	public LocalizedText 	RewardOrbs;

	public Image 			StartBattleButtonBG;

	public RawImage 		RegionFlag;
	public RawImage 		RegionBanner;

	public GameObject 		Background;
	public GameObject 		Content;
	public GameObject 		DifficultyGrid;
	public GameObject 		EnemyBannerGrid;
	public GameObject 		EnemyBannerTemplate;
	public GameObject 		FighterSelectionGrid;
	public GameObject 		FighterSelectionTemplate;
	public GameObject 		BattleBoostSelection;

	#endregion

	#region Data

	/// <summary>
	/// Set in Awake; Show does nothing while it is non-null, and Hide closes through it.
	/// </summary>
	public static CampaignMenu ActiveInstance;

	/// <summary>
	/// Gates every tap handler; false while OpenSequence or CloseSequence runs, and from
	/// StartBattle until CancelBattle sets it again.
	/// </summary>
	private bool isReady;

	/// <summary>
	/// Index into selectedCharacters that the next OnCharacterSelected writes; set from the tapped
	/// slot's id, or to 2 by the tutorial.
	/// </summary>
	private int activeSlot 	= 1;
	/// <summary>
	/// Difficulty 1 to 3, matching the ids of the DifficultyGrid buttons; overwritten in Awake from
	/// the account's campaign difficulty.
	/// </summary>
	private int selectedDifficulty = 1;

	/// <summary>
	/// Awake fills this with exactly three entries, one per slot id 0 to 2; null means an empty
	/// slot.
	/// </summary>
	private List<CharacterData> selectedCharacters = new List<CharacterData>();
	/// <summary>
	/// -1 means no boost is chosen; OnRemoveBoostTapped sets it back to -1.
	/// </summary>
	private int selectedBoost = -1;

	/// <summary>
	/// Static so Show can pass the mission id to the instance that UI_Menu.Display creates, which
	/// reads it in Awake.
	/// </summary>
	private static int CurrentMission = -1;

	#endregion

	#region Display Calls

	public static void Show(int missionId)
	{
		// Ignores a second request while a menu is open, keeping CurrentMission unchanged for that
		// menu.
		if(ActiveInstance != null)
		{
			return;
		}

		CurrentMission = missionId;

		UI_Menu.Display("CampaignMenu");
	}

	public static void Hide()
	{
		if(ActiveInstance == null)
		{
			return;
		}

		ActiveInstance.Close();
	}

	#endregion

	#region UI_Menu Methods

	protected override void Awake()
	{
		base.Awake();
		ActiveInstance = this;

		EnemyBannerTemplate.SetActive(false);
		FighterSelectionTemplate.SetActive(false);

		// Reads CurrentMission, so Show must have set it before the menu is displayed.
		var mission = Account.GetMission(CurrentMission);

		MissionName.SetText(mission.NameId);
		MissionDescription.SetText(mission.DescriptionId);

		// Starts hidden: the background is transparent and the content sits two screen heights
		// above, and OpenSequence animates both back.
		DisplayUtils.SetUIObjectOpacity(Background, 0f);
		Content.transform.localPosition = Vector3.up * (Screen.height * 2f);
		
		DisplayUtils.SetRegionBanner(mission.RegionBannerID, RegionBanner);
		DisplayUtils.SetBattleFlagIcon(mission.BattleFlagId, RegionFlag);


		// Three null placeholders give slot ids 0, 1 and 2 valid indexes before the saved picks
		// are restored.
		selectedCharacters.Add(null);
		selectedCharacters.Add(null);
		selectedCharacters.Add(null);

		// Seeds default picks only for keys never written. Once OnDestroy has saved, even an empty
		// string makes HasKey true, so these defaults stop applying. SCMLCS1, SCMLCS2 and SCMLCS3
		// map to slots 0, 1 and 2.
		if(!PlayerPrefs.HasKey("SCMLCS1") && Account.HasCharacter(44))
		{
			PlayerPrefs.SetString("SCMLCS1", Account.GetCharactersById(44)[0].CharacterGuid.ToString());
		}

		if(!PlayerPrefs.HasKey("SCMLCS3") && Account.HasCharacter(50))
		{
			PlayerPrefs.SetString("SCMLCS3", Account.GetCharactersById(50)[0].CharacterGuid.ToString());
		}

		if(!PlayerPrefs.HasKey("SCMLCS2") && Account.HasCharacter(27))
		{
			PlayerPrefs.SetString("SCMLCS2", Account.GetCharactersById(27)[0].CharacterGuid.ToString());
		}

		Guid guid = Guid.Empty;

		// The length check skips the empty strings saved for empty slots, which the Guid
		// constructor would reject with a FormatException. A saved character that is no longer
		// owned or not deployable leaves its slot null.
		if(PlayerPrefs.HasKey("SCMLCS1") && PlayerPrefs.GetString("SCMLCS1").Length > 0)
		{
			guid = new Guid(PlayerPrefs.GetString("SCMLCS1"));
			if(Account.HasCharacter(guid) && Account.GetCharacterByGuid(guid).IsDeployable)
			{
				selectedCharacters[0] = Account.GetCharacterByGuid(guid);
			}
		}

		if(PlayerPrefs.HasKey("SCMLCS2") && PlayerPrefs.GetString("SCMLCS2").Length > 0)
		{
			guid = new Guid(PlayerPrefs.GetString("SCMLCS2"));
			if(Account.HasCharacter(guid) && Account.GetCharacterByGuid(guid).IsDeployable)
			{
				selectedCharacters[1] = Account.GetCharacterByGuid(guid);
			}
		}

		if(PlayerPrefs.HasKey("SCMLCS3") && PlayerPrefs.GetString("SCMLCS3").Length > 0)
		{
			guid = new Guid(PlayerPrefs.GetString("SCMLCS3"));
			if(Account.HasCharacter(guid) && Account.GetCharacterByGuid(guid).IsDeployable)
			{
				selectedCharacters[2] = Account.GetCharacterByGuid(guid);
			}
		}

		// The saved boost is restored only while the account still holds at least one of it.
		if(PlayerPrefs.HasKey("CMLBS"))
		{
			int id = PlayerPrefs.GetInt("CMLBS");
			if(Account.BattleBoosts.ContainsKey(id) && Account.BattleBoosts[id] > 0)
			{
				selectedBoost = id;
			}
		}

		// Each SetParent appends the clone as the last child, so this order puts slot 1 first,
		// then 0, then 2; enemy banners use the same ordering.
		AddFighterSelection(1);
		AddFighterSelection(0);
		AddFighterSelection(2);


		// Sets the difficulty before the first refresh so labels, lock icons, rewards and enemy
		// banners all reflect it.
		selectedDifficulty = Account.account.CampaignDifficulty;
		UpdateDifficultySelection();
		UpdateBoostSelection();

		StartCoroutine(OpenSequence());
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Empty slots are saved as empty strings rather than deleted, which stops Awake from
		// seeding defaults again.
		if(selectedCharacters != null && selectedCharacters.Count == 3)
		{
			if(selectedCharacters[0] != null)
			{
				PlayerPrefs.SetString("SCMLCS1", selectedCharacters[0].CharacterGuid.ToString());
			}
			else
			{
				PlayerPrefs.SetString("SCMLCS1", string.Empty);
			}

			if(selectedCharacters[1] != null)
			{
				PlayerPrefs.SetString("SCMLCS2", selectedCharacters[1].CharacterGuid.ToString());
			}
			else
			{
				PlayerPrefs.SetString("SCMLCS2", string.Empty);
			}

			if(selectedCharacters[2] != null)
			{
				PlayerPrefs.SetString("SCMLCS3", selectedCharacters[2].CharacterGuid.ToString());
			}
			else
			{
				PlayerPrefs.SetString("SCMLCS3", string.Empty);
			}
		}

		// Written even when it is -1, replacing any earlier boost.
		PlayerPrefs.SetInt("CMLBS", selectedBoost);

		PlayerPrefs.Save();
	}

	#endregion

	#region Methods

	/// <summary>
	/// Refreshes everything that depends on difficulty: the info text and displayed level, the
	/// button states, the rewards, the start button, and the enemy banners rebuilt from scratch.
	/// </summary>
	private void UpdateDifficultySelection()
	{
		var mission = Account.GetMission(CurrentMission);

		if(mission == null)
		{
			return;
		}

		// For a mission level of 10 the displayed level is 10 on difficulty 1, 45 on 2 and 105 on
		// 3; any other value leaves both labels unchanged.
		switch(selectedDifficulty)
		{
			case 1:
				MissionInfo.SetText(298);
				MissionLevel.SetText(mission.MissionLevel.ToString());
				break;
			case 2:
				MissionInfo.SetText(299);
				MissionLevel.SetText((mission.MissionLevel + 35).ToString());
				break;
			case 3:
				MissionInfo.SetText(300);
				MissionLevel.SetText((mission.MissionLevel + 95).ToString());
				break;
		}

		foreach(var child in GetImmediateChildren(DifficultyGrid, false))
		{
			UpdateDifficultyNode(child.gameObject);
		}

		UpdateMissionRewards();
		VerifySelections();

		#region Enemy Team
		// Old banners are removed before new ones are created, so repeated taps do not pile them
		// up.
		DestroyImmediateChildren(EnemyBannerGrid);
		List<Transform> transforms = new List<Transform>();

		var team = GetAdjustedTeamForDifficulty(mission.Team, selectedDifficulty);
		
		// Only the first three members get banners, placed with index 1 first to match the fighter
		// slot layout; an empty team shows none.
		if(team.Count >= 3)
		{
			transforms.Add(CreateEnemyBanner(team[1]));
			transforms.Add(CreateEnemyBanner(team[0]));
			transforms.Add(CreateEnemyBanner(team[2]));
		}
		else if(team.Count == 2)
		{
			transforms.Add(CreateEnemyBanner(team[1]));
			transforms.Add(CreateEnemyBanner(team[0]));
		}
		else if(team.Count == 1)
		{
			transforms.Add(CreateEnemyBanner(team[0]));
		}

		#endregion
	}

	/// <summary>
	/// Clones the hidden template under the same parent with its local position and scale, then
	/// shows the character's banner if the clone has a RawImage.
	/// </summary>
	private Transform CreateEnemyBanner(CharacterData data)
	{
		var clon = Instantiate(EnemyBannerTemplate);
		clon.SetActive(true);

		Transform tr = clon.transform;
		Transform temp = EnemyBannerTemplate.transform;

		tr.SetParent(temp.parent);
		tr.localPosition = temp.localPosition;
		tr.localScale = temp.localScale;

		var raw = clon.GetComponent<RawImage>();
		if(raw != null)
		{
			DisplayUtils.SetCharacterBanner(data.CharacterId, data.Evolution, raw, true);
		}

		return tr;
	}

	private void UpdateDifficultyNode(GameObject button)
	{
		var mission = Account.GetMission(CurrentMission);

		int id = button.GetId();

		// The button whose id equals selectedDifficulty gets the filled sprite; all others get the
		// empty one.
		button.GetComponent<Image>().sprite = SpriteMap.GetSprite(id == selectedDifficulty ? "Filled_Slot" : "Empty_Slot");

		foreach(var child in GetImmediateChildren(button, true))
		{
			switch(child.name)
			{
				case "Lock":
					// Locked when id - 1 exceeds CurrentDifficulty(): with CurrentDifficulty() at
					// 1, ids 1 and 2 are open and 3 is locked. VerifySelections applies the same
					// limit.
					child.gameObject.SetActive(id-1 > mission.CurrentDifficulty());
					break;
			}
		}
	}

	private void UpdateMissionRewards()
	{
		// Adds the levels of the non-null slots; for example, levels 12 and 20 with one empty slot
		// pass 32. It then shows reward[1] as gold and reward[0] as orbs.
		if(selectedCharacters != null && selectedCharacters.Count > 0)
		{
			int avgLvl = 0;

			foreach(var character in selectedCharacters)
			{
				if(character == null)
					continue;

				avgLvl += character.Level;
			}

			int[] reward = Account.GetMission(CurrentMission).GetReward(selectedDifficulty, avgLvl);
			RewardGold.SetText(reward[1].ToString());
			RewardOrbs.SetText(reward[0].ToString());
		}
		else
		{
			RewardGold.SetText("---");
			RewardOrbs.SetText("---");
		}
	}

	private List<CharacterData> GetAdjustedTeamForDifficulty(List<CharacterData> team, int difficulty)
	{
		List<CharacterData> retVal = new List<CharacterData>();

		foreach(var member in team)
		{
			retVal.Add(GetCharacterDataForDifficulty(member, difficulty));
		}

		return retVal;
	}

	/// <summary>
	/// Works on a new CharacterData built from data, evolved once for difficulty 2 and twice for
	/// difficulty 3, so enemy banners show the stronger forms.
	/// </summary>
	private CharacterData GetCharacterDataForDifficulty(CharacterData data, int difficulty)
	{
		CharacterData originalData = new CharacterData(data);

		if(difficulty > 1)
		{
			originalData.EvolveLocally();
		}

		if(difficulty > 2)
		{
			originalData.EvolveLocally();
		}

		return originalData;
	}

	/// <summary>
	/// Only the widget whose id matches the slot is redrawn; the start button and rewards are then
	/// refreshed for the new team.
	/// </summary>
	private void UpdateCharacterSelections(int slotModified)
	{
		foreach(var child in GetImmediateChildren(FighterSelectionGrid, false))
		{
			if(child.gameObject.GetId()== slotModified)
			{
				UpdateFighterSelection(child.gameObject);
			}
		}

		VerifySelections();
		UpdateMissionRewards();
	}

	/// <summary>
	/// Includes inactive children so Remove, Image and Text can be switched back on after a slot
	/// was emptied. An empty slot shows the icon for id 0 with evolution 2.
	/// </summary>
	private void UpdateFighterSelection(GameObject obj)
	{
		var character = selectedCharacters[obj.GetId()];
		
		foreach(var child in obj.GetComponentsInChildren<Transform>(true))
		{
			switch(child.name)
			{
				case "Remove":
				case "Image":
				case "Text":
					child.gameObject.SetActive(character != null);
					break;
				case "Icon":
					DisplayUtils.SetCharacterIcon(character == null ? 0 : character.CharacterId, character == null ? 2 : character.Evolution, child.GetComponent<RawImage>());
					break;
			}
		}

		if(character != null)
		{
			obj.GetComponentInChildren<LocalizedText>().SetText(character.Level.ToString());
		}
	}

	/// <summary>
	/// Builds one slot widget from the template the same way CreateEnemyBanner does, tagged with
	/// the slot id that tap handlers later read back.
	/// </summary>
	private void AddFighterSelection(int slot)
	{
		if(slot >= selectedCharacters.Count)
		{
			Debug.LogErrorFormat("Attempted to add fighter at invalid slot [{0}]", slot);
			return;
		}

		var clon = Instantiate(FighterSelectionTemplate);
		clon.SetActive(true);

		Transform tr = clon.transform;
		Transform temp = FighterSelectionTemplate.transform;

		tr.SetParent(temp.parent);
		tr.localPosition = temp.localPosition;
		tr.localScale = temp.localScale;

		clon.SetId(slot);

		var character = selectedCharacters[slot];

		foreach(var child in clon.GetComponentsInChildren<Transform>())
		{
			switch(child.name)
			{
				case "Remove":
				case "Image":
				case "Text":
					child.gameObject.SetActive(character != null);
					break;
				case "Icon":
					DisplayUtils.SetCharacterIcon(character == null ? 0 : character.CharacterId, character == null ? 2 : character.Evolution, child.GetComponent<RawImage>());
					break;
			}
		}

		if(character != null)
		{
			clon.GetComponentInChildren<LocalizedText>().SetText(character.Level.ToString());
		}
	}

	private void UpdateBoostSelection()
	{
		foreach(var child in GetImmediateChildren(BattleBoostSelection, true))
		{
			switch(child.name)
			{
				case "RemoveBoost":
					// The remove button shows only when selectedBoost is a known boost id, so -1
					// hides it.
					child.gameObject.SetActive(GameMetadata.BattleBoosts.ContainsKey(selectedBoost));
					break;
				case "BattleBoost":
					DisplayUtils.SetBattleBoostIcon(selectedBoost, child.GetComponent<RawImage>());
					break;
			}
		}
	}

	/// <summary>
	/// Returns false when all three slots are empty, the difficulty is below 1, or it is more than
	/// one above the mission's CurrentDifficulty(); the start button sprite follows the result.
	/// </summary>
	private bool VerifySelections()
	{
		bool retVal = true;

		int count = 0;

		foreach(var character in selectedCharacters)
		{
			if(character == null) count++;
		}

		if(count == 3)
		{
			retVal = false;
		}

		if(selectedDifficulty <= 0)
		{
			retVal = false;
		}

		if(selectedDifficulty > Account.GetMission(CurrentMission).CurrentDifficulty() + 1)
		{
			retVal = false;
		}

		if(retVal)
		{
			StartBattleButtonBG.sprite = SpriteMap.GetSprite("button_main_action");
		}
		else
		{
			StartBattleButtonBG.sprite = SpriteMap.GetSprite("button_main_inactive");
		}
		
		return retVal;
	}

	private void StartBattle()
	{
		if (!VerifySelections())
			return;
		
		// Input stays blocked while the confirmation is open. Only CancelBattle enables it again,
		// and a started mission leaves it false.
		isReady = false;
		StartBattleConfirmed();
	}

	private void StartBattleConfirmed()
	{
		List<CharacterData> characters = new List<CharacterData>();
		foreach (var character in selectedCharacters)
		{
			if (character != null)
			{
				characters.Add(character);
			}
		}
		
		if (VerifySelections())
		{
			// A team of one or two fighters needs a Yes from the alert; No calls CancelBattle.
			if (characters.Count < 3)
			{
				var buttons = new Dictionary<string, Action>();
				
				buttons.Add(Localization.GetString(Localization.CommonStrings.Yes),
				            () =>
				{
					StartBattleConfirmed_2();
				});
				
				buttons.Add(Localization.GetString(Localization.CommonStrings.No),
				            () =>
				{
					CancelBattle();
				});
				
				ModalAlert.ShowAlert(Localization.GetString(Localization.CommonStrings.Are_you_sure), 
				                     Localization.GetString(Localization.CommonStrings.Team_not_full),
				                     buttons);
			}
			else
				StartBattleConfirmed_2();
		}
		else
		{
			// Reached only if the selection became invalid after StartBattle checked it; input is
			// enabled again at once.
			ModalAlert.ShowAlert(Localization.GetString(112), Localization.GetString(113), (Action)null);
			CancelBattle();
		}
	}

	private void StartBattleConfirmed_2()
	{
		SoundManager.ExecuteSoundEvent("StartBattle");

		List<CharacterData> characters = new List<CharacterData>();
		foreach (var character in selectedCharacters)
		{
			if (character != null)
			{
				characters.Add(character);
			}
		}
		
		// Passes only the filled slots, in slot order, together with the difficulty and the boost
		// id (-1 for none).
		Account.StartMission(CurrentMission, selectedDifficulty, selectedBoost, characters);
	}
	
	private void CancelBattle()
	{
		isReady = true;
	}

	/// <summary>
	/// Every owned character not already in a slot, as judged by List.Contains; these are offered
	/// in the selection modal.
	/// </summary>
	private List<CharacterData> GetUnselectedCharacters()
	{
		List<CharacterData> retVal = new List<CharacterData>();

		foreach(var character in Account.account.CHaracters)
		{
			if(selectedCharacters.Contains(character))
				continue;

			retVal.Add(character);
		}

		return retVal;
	}

	private void OnCharacterSelected(CharacterData character)
	{
		if (character == null)
			return;

		// Writes into whichever slot was tapped last, replacing any fighter already there.
		selectedCharacters[activeSlot] = character;
		UpdateCharacterSelections(activeSlot);
	}

	private void OnBattleBoostSelected(int boostId)
	{
		Debug.LogFormat("OnBattleBoostSelected {0}", boostId);
		selectedBoost = boostId;
		UpdateBoostSelection();
	}

	#endregion

	#region Coroutines
	private IEnumerator OpenSequence()
	{
		isReady = false;

		LeanTween.alpha(Background.gameObject, 0.66f, 0.25f);

		yield return new WaitForSeconds(0.2f);

		LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutQuad);

		yield return new WaitForSeconds(0.3f);

		// The first-time tutorial runs only at campaign difficulty 1, with more than three
		// characters, and while it is not yet completed. isReady is set right after its first
		// dialogue is shown.
		if(Account.account.CampaignDifficulty == 1 &&
			Account.account.CHaracters.Count > 3 &&
			!Account.ContextualTutorialHasCompleted(ContextualTutorials.Tutorial_CampaignMenu_Base))
		{
			Tutorial_FirstTime();
		}

		isReady = true;
	}

	private IEnumerator CloseSequence()
	{
		isReady = false;

		// Reverses OpenSequence: the content slides two screen heights down, the background fades
		// out, and Close runs after both tweens end.
		LeanTween.moveLocal(Content, Vector3.up * (Screen.height * -2f), 0.3f).setEase(LeanTweenType.easeInQuad);

		yield return new WaitForSeconds(0.2f);
		LeanTween.alpha(Background.gameObject, 0f, 0.25f);

		yield return new WaitForSeconds(0.3f);

		Close();
	}
	#endregion
	#region UI_Events
	public void OnCharacterTapped(GameObject obj)
	{
		if(!isReady) return;

		SoundManager.ExecuteSoundEvent("MenuClick");

		// The tapped widget's id, 0 to 2, picks the slot that the chosen character will fill.
		activeSlot = obj.GetId();

		ModalSelectCharacter.Show(GetUnselectedCharacters(), OnCharacterSelected);
	}

	public void OnRemoveCharacterTapped(GameObject obj)
	{
		if(!isReady) return;

		SoundManager.ExecuteSoundEvent("RemoveCharacter");

		int target = obj.GetId();
		selectedCharacters[target] = null;
		UpdateCharacterSelections(target);
	}

	public void OnBoostTapped()
	{
		if(!isReady) return;

		// Offers only boosts that the account holds at least one of.
		ModalSelectBattleBoost.Show(Account.BattleBoosts.Where(bb => bb.Value > 0).Select(bb => bb.Key).ToList(), OnBattleBoostSelected, true, true);
	}

	public void OnRemoveBoostTapped()
	{
		Debug.Log("OnRemoveBoost tapped");

		if(!isReady) return;

		OnBattleBoostSelected(-1);
	}

	public void OnDifficultyTapped(GameObject obj)
	{
		if(!isReady) return;

		SoundManager.ExecuteSoundEvent("MenuClick");

		// The button's id becomes the selection even when that difficulty is locked;
		// VerifySelections then sets the inactive start button.
		selectedDifficulty = obj.GetId();

		var txt = obj.GetComponentInChildren<Text>();
		if(txt != null)
		{
			LeanTween.punchScale(txt.gameObject, 0.05f, 1f);
		}

		UpdateDifficultySelection();
	}

	public void OnStartBattleTapped()
	{
		if(!isReady) return;

		StartBattle();
	}

	public void OnCloseTapped()
	{
		if(!isReady) return;

		SoundManager.ExecuteSoundEvent("MenuClick");
		StartCoroutine(CloseSequence());
	}
	#endregion
	
	#region Tutorial_FirstTime Methods
	/// <summary>
	/// Tutorial chain: a dialogue, an overlay pointing at a slot, a character pick that fills slot
	/// 2, a closing dialogue, and then the tutorial is recorded as complete.
	/// </summary>
	private void Tutorial_FirstTime()
	{
		var Dialogue = new CharacterDialogue(DialogueCharacters.Priestess,
		                                     new []
		                                     {Localization.GetString(333), Localization.GetString(334)},
		                                     Alignment.RIGHT);
		
		ModalCharacterDialogue.Show(new []{Dialogue}, Tutorial_FirstTime_2, true);
	}
	
	private void Tutorial_FirstTime_2()
	{
		var emptyHitbox = new ModalTutorialOverlay.TutorialHitbox();
		emptyHitbox.Anchor = Anchor.Center;
		emptyHitbox.Position = new Vector2(46f, -128f);
		emptyHitbox.Size = new Vector2(128f, 128f);
		emptyHitbox.Name = "emptyslot";
		
		var emptyArrow = new ModalTutorialOverlay.TutorialArrow();
		emptyArrow.Anchor = Anchor.Center;
		emptyArrow.Position = new Vector2(53f, -115f);
		
		ModalTutorialOverlay.Show(new ModalTutorialOverlay.TutorialOverlayInput()
		                          {
			Hitboxes = new ModalTutorialOverlay.TutorialHitbox[]{emptyHitbox},
			Arrows = new ModalTutorialOverlay.TutorialArrow[]{emptyArrow},
			OnCompletedCallback = Tutorial_FirstTime_3,
		});
	}
	
	private void Tutorial_FirstTime_3(ModalTutorialOverlay.TutorialOverlayOutput output)
	{
		var charList = GetUnselectedCharacters();
		// With no spare characters the chain stops here without recording completion.
		if (charList == null || charList.Count == 0)
			return;
		
		SoundManager.ExecuteSoundEvent("MenuClick");
		
		// The tutorial always fills slot 2.
		activeSlot = 2;
		ModalSelectCharacter.Show(charList, Tutorial_FirstTime_6);
	}
	
	private void Tutorial_FirstTime_6(CharacterData selectedCharacter)
	{
		OnCharacterSelected(selectedCharacter);
		
		var Dialogue = new CharacterDialogue(DialogueCharacters.Priestess,
		                              new []{Localization.GetString(335)},
		                              Alignment.RIGHT);
		
		ModalCharacterDialogue.Show(new []{Dialogue}, Tutorial_FirstTime_7, true);
	}
	
	private void Tutorial_FirstTime_7()
	{
		Account.ContextualTutorialCompleted(ContextualTutorials.Tutorial_CampaignMenu_Base);
	}
	#endregion
}

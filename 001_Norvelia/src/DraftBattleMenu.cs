/*
 * Runs the elite draft tournament menu. Show turns away players below level 40, resumes a draft
 * that is still in progress, and otherwise displays a single instance. Awake restores the three
 * fighter slots and the boost from PlayerPrefs, creates the slot nodes, and picks a panel: intro,
 * details, or the reward flow for a finished draft. OnDestroy writes the selections back. The
 * static isReady guards every tap handler. It is cleared while a reward request, queueing, joining
 * or resigning is pending, and the static OnRewardReceived sets it back to true.
 */
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using UnityEngine;
using UnityEngine.UI;

public class DraftBattleMenu : UI_Menu
{
	/// <summary>
	/// This flag is static so the static OnRewardReceived can set it back to true.
	/// </summary>
	public static bool isReady = false;
	
	public GameObject IntroPanel;
	public GameObject InfoPanel;
	public GameObject DetailsPanel;
	

	public LocalizedText EntryCost;
	public LocalizedText InfoText;
	public Image StartBattleButtonBG;
	public GameObject RewardGrid;
	public GameObject RewardTemplate;
	public GameObject FighterSelectionGrid;
	public GameObject FighterSelectionTemplate;
	public GameObject BattleBoostSelection;
	public GameObject SaleTag;
	public GameObject CurrentRank;
	public GameObject InfoButton;
	public RawImage RankIcon;
	public LocalizedText RankName;
	
	public GameObject Modal;
	

	public static DraftBattleMenu ActiveInstance;
	
	
	/// <summary>
	/// This is the index into selectedCharacters that the character picker will fill.
	/// OnCharacterTapped sets it before ModalSelectCharacter opens.
	/// </summary>
	private int activeSlot = 1;
	
	/// <summary>
	/// A value of -1 means no boost. Any id that is not a key in GameMetadata.BattleBoosts hides
	/// the remove button.
	/// </summary>
	private int selectedBoost = -1;
	/// <summary>
	/// After Awake this list holds exactly three ids, indexed by slot id, where 0 marks an empty
	/// slot.
	/// </summary>
	private List<int> selectedCharacters = new List<int>();
	
	
	public static bool Show()
	{
		// Don't allow players below level 40 into draft
		if (Account.account.PlayerLevel < 40)
        {
			// The level check runs first, so a player below level 40 gets the alert even when a
			// draft is in progress.
			ModalAlert.ShowAlert(Localization.GetString(142), Localization.GetString(405), (System.Action)null);
			return false;
		}
		
		// A draft that has started but not finished resumes through ContinueDrafting instead of
		// opening this menu. The call still reports success.
		if (Account.DraftStarted && !Account.DraftCompleted) {
			Account.ContinueDrafting();
			return true;
		}
		
		if (ActiveInstance != null) return false;
		Display("DraftBattleMenu", true);
		return true;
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

		MenuBarTopMain.Set(MenuBarTopMain.State.Return);
		MenuBarBottomMain.Set(MenuBarBottomMain.State.Wallet, false);
		ModalQuickTab.Create();
		
		SoundManager.ExecuteSoundEvent("BattleStarted");
		PlayerPrefs.SetInt("mm_lbm", 3);
		
		isReady = true;
		
		
		RewardTemplate.SetActive(false);
		FighterSelectionTemplate.SetActive(false);
		
		
		// All three entries are filled with 0 first, so the restore steps below can safely write
		// indexes 0 to 2.
		selectedCharacters.Add(0);
		selectedCharacters.Add(0);
		selectedCharacters.Add(0);
		
		// Try to load up the last selected combatants for quick battle starting
		if (PlayerPrefs.HasKey("DBMLCS1")) {
			// A saved id is kept only if Account.HasDraftCharacter accepts it. Otherwise the slot
			// stays empty at 0.
			int characterId = PlayerPrefs.GetInt("DBMLCS1");
			if (Account.HasDraftCharacter(characterId)) {
				selectedCharacters[0] = characterId;
			}
		}
		if (PlayerPrefs.HasKey("DBMLCS2")) {
			int characterId = PlayerPrefs.GetInt("DBMLCS2");
			if (Account.HasDraftCharacter(characterId)) {
				selectedCharacters[1] = characterId;
			}
		}
		if (PlayerPrefs.HasKey("DBMLCS3")) {
			int characterId = PlayerPrefs.GetInt("DBMLCS3");
			if (Account.HasDraftCharacter(characterId)) {
				selectedCharacters[2] = characterId;
			}
		}
		
		// Load up last selected battle boost
		if (PlayerPrefs.HasKey("DBMLBS")) {
			int boostId = PlayerPrefs.GetInt("DBMLBS");
			// A saved boost is restored only while it is still among the drafted boosts. Otherwise
			// it stays -1.
			if (Account.DraftedBattleBoosts.Contains(boostId)) {
				selectedBoost = boostId;
			}
		}
		
		
		// Create empty slots
		AddFighterSelection(1);
		// New nodes are appended in creation order, so slot 1 becomes the first child, then 0,
		// then 2. The node ids, not their positions, link each node to selectedCharacters.
		AddFighterSelection(0);
		AddFighterSelection(2);
		
		UpdateBoostSelection();
		
		// Move to proper active display
		LoadDefaultPanel();
    }
	
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		// Negative ids are saved as -1, and empty slots are saved as 0. Both fail the ownership
		// check on the next Awake.
		if (selectedCharacters != null && selectedCharacters.Count == 3) {
			if (selectedCharacters[0] >= 0) {
				PlayerPrefs.SetInt("DBMLCS1", selectedCharacters[0]);
			} else {
				PlayerPrefs.SetInt("DBMLCS1", -1);
			}
			
			if (selectedCharacters[1] >= 0) {
				PlayerPrefs.SetInt("DBMLCS2", selectedCharacters[1]);
			} else {
				PlayerPrefs.SetInt("DBMLCS2", -1);
			}
			
			if (selectedCharacters[2] >= 0) {
				PlayerPrefs.SetInt("DBMLCS3", selectedCharacters[2]);
			} else {
				PlayerPrefs.SetInt("DBMLCS3", -1);
			}
		}
		
		// The boost is saved even when it is -1, which restores as no boost.
		PlayerPrefs.SetInt("DBMLBS", selectedBoost);
		PlayerPrefs.Save();
		
		SoundManager.ExecuteSoundEvent("startbattle");
	}
	
	
	
	private void LoadDefaultPanel()
	{
		if (Account.DraftCompleted) {
			// A finished draft opens the details panel only when draft characters remain and
			// victories are below EliteTournament.MaxRank. For example, victories equal to MaxRank
			// go to the reward flow.
			if (Account.EquippedDraftCharacters.Keys.Count > 0 && Account.CurrentDraftVictories < EliteTournament.MaxRank) {
				ShowDetails();
			}
			else {
				ShowReward();
			}
		} else {
			ShowIntro();
		}
	}
	
	
	
	private void UpdateCharacterSelections(int slotModified)
	{
		// Only the node whose id matches the changed slot is redrawn. VerifySelections then
		// refreshes the start button.
		Transform[] slots = GetImmediateChildren(FighterSelectionGrid, false);
		foreach (Transform slot in slots) {
			if (slot.gameObject.GetId() == slotModified) {
				UpdateFighterSelection(slot.gameObject);
			}
		}
		
		VerifySelections();
	}
	
	private void UpdateFighterSelection(GameObject obj)
	{
		// Reset slot
		int characterId = selectedCharacters[obj.GetId()];
		
		Transform[] children = obj.GetComponentsInChildren<Transform>(true);
		foreach (Transform child in children) {
			switch(child.name) {
			case "Remove":
			case "Image":
			case "Text":
				// The remove control, portrait and level text are visible only when the slot holds
				// a character id above 0.
				child.gameObject.SetActive(characterId > 0);
				break;
			case "Icon":
				// Id 0 draws the Spirit placeholder without a GameMetadata lookup. Any other id
				// draws the Elite or Base icon, depending on the character's IsElite flag.
				DisplayUtils.SetCharacterIcon(
					characterId,
					characterId == 0 ? CharacterData.EvolutionLevel.Spirit : GameMetadata.Characters[characterId].IsElite ? CharacterData.EvolutionLevel.Elite : CharacterData.EvolutionLevel.Base,
					child.GetComponent<RawImage>(),
					false
				);
				break;
			}
		}
		
		
		if (characterId > 0) {
			// Every filled slot shows the same AdjustedDraftCharacterLevel, not a per-character
			// level.
			obj.GetComponentInChildren<LocalizedText>().SetText(Account.AdjustedDraftCharacterLevel.ToString());
		}
	}

    private void AddFighterSelection(int slot)
    {
		// A slot index past the three-entry list is logged and no node is created.
		if (slot >= selectedCharacters.Count) {
			Debug.LogErrorFormat("Attempted to add fighter at invalid slot [{0}]", slot);
			return;
		}
		
        GameObject obj = GameObject.Instantiate(FighterSelectionTemplate);
        obj.SetActive(true);

        Transform clone_rect = obj.transform;
        Transform rect = FighterSelectionTemplate.transform;
        clone_rect.SetParent(rect.parent);
        clone_rect.localPosition = rect.localPosition;
        clone_rect.localScale = rect.localScale;

        obj.SetId(slot);
		
		UpdateFighterSelection(obj);
    }
	
	private void UpdateBoostSelection()
	{
		Transform[] children = GetImmediateChildren(BattleBoostSelection, true);
		foreach (Transform child in children) {
			switch(child.name) {
			case "RemoveBoost":
				// The remove-boost control is visible only for a boost id found in
				// GameMetadata.BattleBoosts.
				child.gameObject.SetActive(GameMetadata.BattleBoosts.ContainsKey(selectedBoost));
				break;
			case "BattleBoost":
				DisplayUtils.SetBattleBoostIcon(
					selectedBoost,
					child.GetComponent<RawImage>(),
					false
				);
				break;
			}
		}
	}
	
	private void ShowIntro()
	{
		Modal.SetActive(false);
		IntroPanel.SetActive(true);
		InfoPanel.SetActive(false);
		DetailsPanel.SetActive(false);
		InfoButton.SetActive(true);
		
		
		// The entry fee is the sale-adjusted EliteTournament.EntryFee. It is shown as 0 when
		// HasReceivedFreeTournament is false.
		int entryFee = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.ELITE_TOURNAMENT_ENTRY_FEE, EliteTournament.EntryFee);
		if (!Account.account.HasReceivedFreeTournament) entryFee = 0;
		EntryCost.SetText(entryFee.ToString());
		
		
		SaleTag.SetActive(GameMetadata.GetSaleForSaleType(SaleTypes.ELITE_TOURNAMENT_ENTRY_FEE) != null);
		
		
		// The "ETD_T1" profile item is written before the dialogue opens, so the tutorial lines
		// appear once per account.
		if (!Account.HasProfileItem("ETD_T1")) {
			Account.AddOrUpdateProfileItem("ETD_T1", "1");
			ModalCharacterDialogue.Show(
				new CharacterDialogue[] {
					new CharacterDialogue(
						DialogueCharacters.Priestess,
						new string[] {
							Localization.GetString(406),
							Localization.GetString(407),
							Localization.GetString(408),
							Localization.GetString(409),
							Localization.GetString(410),
							Localization.GetString(411)
						},
						Alignment.RIGHT
					)
				},
				null,
				true
			);
		}
	}
	
	private void ShowInfo()
	{
		IntroPanel.SetActive(false);
		InfoPanel.SetActive(true);
		DetailsPanel.SetActive(false);
		InfoButton.SetActive(false);
	}

    private void ShowReward()
    {
		// The details panel is drawn first so it sits behind the dimmed modal during the reward
		// request.
		ShowDetails();
		
		// Taps stay blocked and the modal fades to 0.65 opacity until the reward arrives and
		// OnRewardReceived undoes both.
		isReady = false;
		Modal.SetActive(true);
		DisplayUtils.FadeUIObjectOpacity(Modal, 0.65f, 0.5f);
		GameOperations.RequestEliteTournamentReward();
    }
	
	public static void OnRewardReceived()
	{
		// This static callback does nothing when the menu is not open. When it is open, it returns
		// the player to the intro for a new entry.
		if (ActiveInstance != null) {
			isReady = true;
			DisplayUtils.FadeUIObjectOpacity(ActiveInstance.Modal, 0.0f, 0.5f);
			ActiveInstance.ShowIntro();
		}
	}
	
	private void ShowDetails()
	{
		IntroPanel.SetActive(false);
		InfoPanel.SetActive(false);
		DetailsPanel.SetActive(true);
		InfoButton.SetActive(true);
		
		// When progress to the next rank is above 0, the formatted progress line is shown.
		// Otherwise a fixed line replaces it.
		if (EliteTournament.GetProgressToNextRank(Account.CurrentDraftVictories) > 0) {
			InfoText.SetText(3633, 0, EliteTournament.GetProgressToNextRank(Account.CurrentDraftVictories));
		} else {
			InfoText.SetText(308);
		}

		
		DisplayUtils.SetDraftRankIcon_ByVictories(Account.CurrentDraftVictories, RankIcon, true);
		RankName.SetText(EliteTournament.GetDraftRank(Account.CurrentDraftVictories));
		
		
		// Old reward nodes are cleared, then one node is added per nonzero crate count. For
		// example, 2 standard character crates and 1 premium item crate give two nodes.
		DestroyImmediateChildren(RewardGrid, false);
		CrateRewardModel rewards = EliteTournament.GetDraftRankRewards(Account.CurrentDraftVictories);
		if (rewards.StandardCharacterCrates > 0) AddRewardNode("charactercrate", rewards.StandardCharacterCrates);
		if (rewards.PremiumCharacterCrates > 0) AddRewardNode("premiumcharactercrate", rewards.PremiumCharacterCrates);
		
		if (rewards.StandardItemCrates > 0) AddRewardNode("craftingcrate", rewards.StandardItemCrates);
		if (rewards.PremiumItemCrates > 0) AddRewardNode("premiumcrate", rewards.PremiumItemCrates);
	}

    private void AddRewardNode(string type, int amount)
    {
        GameObject obj = GameObject.Instantiate(RewardTemplate);
        obj.SetActive(true);

        RectTransform clone_rect = obj.GetComponent<RectTransform>();
        RectTransform rect = RewardTemplate.GetComponent<RectTransform>();
        clone_rect.SetParent(rect.parent);
        clone_rect.localPosition = rect.localPosition;
        clone_rect.localScale = rect.localScale;

		Image img = obj.GetComponent<Image>();
		img.sprite = SpriteMap.GetSprite(type);
		
		obj.GetComponentInChildren<LocalizedText>().SetText("^{0}", 0, amount);
    }
	
	private bool VerifySelections()
	{
		bool ready = true;
		// This counts the empty slots. Battle is allowed when at least one slot is filled, so [0,
		// 12, 0] leaves 2 empty and is ready.
		int itterator = 0;
		
		foreach (int character in selectedCharacters) {
			if (character == 0) itterator++;
		}
		
		if (itterator == 3) {
			ready = false;
		}
		
		
		if (ready) {
			StartBattleButtonBG.sprite = SpriteMap.GetSprite("9slice_button");
		} else {
			StartBattleButtonBG.sprite = SpriteMap.GetSprite("button_inactive");
		}
		
		return ready;
	}

    private void StartBattle()
    {
		// VerifySelections also refreshes the button sprite. A failed check leaves isReady
		// untouched.
		if (!VerifySelections()) return;
		
		isReady = false;
		
		StartBattleConfirmed();
    }
	
	private void StartBattleConfirmed()
	{
		List<int> characters = new List<int>();
		foreach (int character in selectedCharacters) {
			// Empty slots are dropped, so [0, 12, 7] queues the two ids 12 and 7 in slot order.
			if (character > 0) characters.Add(character);
		}
		
		SoundManager.ExecuteSoundEvent("startbattle");
		Account.QueueForDraftMatch(characters, selectedBoost);
		MultiplayerQueue.Show(BattleTypes.EliteDraft, Localization.GetString(3635));
	}
	
	private void ResignFromTournament()
	{
		isReady = false;
		ModalQuitDraft.Show();
	}
	
	private List<CharacterData> GetUnselectedCharacters()
	{
		List<CharacterData> available = new List<CharacterData>();
		foreach (int character in Account.EquippedDraftCharacters.Keys) {
			// Characters already in any slot are left out, so one character can't fill two slots.
			// The character in the slot being edited is left out too.
			if (selectedCharacters.Contains(character)) continue;
			
			CharacterData cd = new CharacterData(character, Account.AdjustedDraftCharacterLevel, GameMetadata.Characters[character].IsElite ? 1 : 3);
			cd.CompletionTime = ServerTime.Now;
			cd.EQuippedItems = new List<ItemData>();
			
			// A null item list adds no items, and item ids missing from GameMetadata.Items are
			// skipped.
			if (Account.EquippedDraftCharacters[character] != null) {
				foreach (int item in Account.EquippedDraftCharacters[character]) {
					if (GameMetadata.Items.ContainsKey(item)) cd.EQuippedItems.Add(new ItemData(item));
				}
			}
			
			
			available.Add(cd);
		}
		
		return available;
	}
	
	private void OnCharacterSelected(CharacterData character)
	{
		// A null selection leaves the active slot unchanged.
		if (character == null) return;
		selectedCharacters[activeSlot] = character.CharacterId;
		UpdateCharacterSelections(activeSlot);
	}
	
	private void OnBattleBoostSelected(int boostId)
	{
		selectedBoost = boostId;
		UpdateBoostSelection();
	}

    public void OnCharacterTapped(GameObject obj)
    {
		if (!isReady) return;
        SoundManager.ExecuteSoundEvent("MenuClick");

		// The tapped node's id is recorded so OnCharacterSelected writes into that same slot.
		activeSlot = obj.GetId();
        ModalSelectCharacter.Show(GetUnselectedCharacters(), OnCharacterSelected);
    }
	
	public void OnRemoveCharacterTapped(GameObject obj)
	{
		if (!isReady) return;
		SoundManager.ExecuteSoundEvent("RemoveCharacter");
		
		int slot = obj.GetId();
		// Setting the slot to 0 marks it empty. This hides the node's controls and may make the
		// start button inactive.
		selectedCharacters[slot] = 0;
		UpdateCharacterSelections(slot);
	}
	
	public void OnBoostTapped()
	{
		if (!isReady) return;
		ModalSelectBattleBoost.Show(Account.DraftedBattleBoosts, OnBattleBoostSelected);
	}
	
	public void OnRemoveBoostTapped()
	{
		if (!isReady) return;
		// Passing -1 clears the boost through the same path as a normal pick.
		OnBattleBoostSelected(-1);
	}
	
	public void OnStartBattleTapped()
	{
		if (!isReady) return;
		StartBattle();
		SoundManager.ExecuteSoundEvent("startbattle");
	}
	
	public void OnBackButtonTapped()
	{
		if (!isReady) return;
		SoundManager.ExecuteSoundEvent("MenuClick");
		ShowDetails();
	}
	
	public void OnJoinButtonTapped()
	{
		if (!isReady) return;
		// isReady is cleared before entering the tournament, so a double tap can't call
		// EnterEliteTournament twice.
		isReady = false;
		
		// Hide the new flash
		if (Account.GetProfileItem("ETB_New") == "0") {
			// The "ETB_New" flag is changed only when it currently reads "0".
			Account.AddOrUpdateProfileItem("ETB_New", "1");
		}
		
		Account.EnterEliteTournament();
	}
	
	public void OnResignBattleTapped()
	{
		if (!isReady) return;
		ResignFromTournament();
	}
	
	public void OnViewInfoTapped()
	{
		if (!isReady) return;
		ShowInfo();
	}
	
	public void OnExitInfoTapped()
	{
		if (!isReady) return;
		// Leaving the info panel returns to whichever panel LoadDefaultPanel picks for the current
		// draft state.
		LoadDefaultPanel();
	}
	

	/// <summary>
	/// The navigation handlers share the isReady guard, so they do nothing while a request or modal
	/// is pending.
	/// </summary>
	public void ShowWorldMap()
	{
		if (!isReady) return;
		
		SoundManager.ExecuteSoundEvent("MenuClick");
		
		BattleMapMenu.Show();
	}
	
	public void ShowBattleMenu()
	{
		if (!isReady) return;
		SoundManager.ExecuteSoundEvent("MenuClick");
		
		BattleMenu.Show();
	}
	
	public void ShowChatMenu()
	{
		if (!isReady) return;
		SoundManager.ExecuteSoundEvent("MenuClick");
		
		ChatMenu.Show();
	}
	
	public void ShowMainMenu()
	{
		if (!isReady) return;
		SoundManager.ExecuteSoundEvent("MenuClick");
		
		MainMenu.Show();
	}
}

/*
 * Lets the player pick up to three fighters and an optional battle boost for a pending duel, then
 * submits that team. Show stores the duel request in a static field before displaying the menu.
 * Awake fills three slots from saved preferences, builds one node per slot tagged with its slot
 * index, and draws the boost; OnDestroy writes the choices back. Tap handlers change
 * selectedCharacters or selectedBoost and redraw only the affected part, and VerifySelections
 * switches the start button art. Starting with fewer than three fighters goes through a yes/no
 * alert whose buttons run StartBattleConfirmed and CancelBattle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

/*!
    \brief Controls the duel menu
*/
public class DuelMenu : UI_Menu
{
    /// <summary>
    /// The singleton instance of the DuelMenu
    /// </summary>
    public static DuelMenu ActiveInstance;

    /// <summary>
    /// The DuelData for the duel being waited on
    /// </summary>
    private static DuelRequestModel DuelData;

	/// <summary>
	/// Set in Awake and CancelBattle and cleared in StartBattle; this class only writes it.
	/// </summary>
	public static bool isReady = false;
    public Image StartBattleButtonBG;
    public GameObject FighterSelectionGrid;
	public GameObject FighterSelectionTemplate;
    public GameObject BattleBoostSelection;

    /// <summary>
    /// Slot index (0 to 2) that the next character pick goes into; OnCharacterTapped sets it before
    /// the picker opens, and OnCharacterSelected writes to it.
    /// </summary>
    int activeSlot = 1;

    /// <summary>
    /// Holds exactly three entries after Awake, one per slot, with null marking an empty slot;
    /// indexes match the ids given to the fighter nodes.
    /// </summary>
    List<CharacterData> selectedCharacters = new List<CharacterData>();

    /// <summary>
    /// Boost id sent with the battle request; -1 means none and is also what OnRemoveBoostTapped
    /// sets.
    /// </summary>
    int selectedBoost = -1;

    public static void Show(DuelRequestModel duelData)
    {
        // A second Show while ActiveInstance is set is ignored, as is a null request, and either
        // way the earlier DuelData is left untouched.
        if (ActiveInstance != null)
        {
            return;
        }

        if (duelData == null)
        {
            return;
        }

        // Kept static so StartBattleConfirmed can read the duel id when the team is submitted.
        DuelData = duelData;

        Display("DuelMenu", true);
    }

    public static void Hide()
    {
        if (ActiveInstance == null)
        {
            return;
        }

        ActiveInstance.Close();
    }

    protected override void Awake()
    {
        base.Awake();

        ActiveInstance = this;
        
        MenuBarTopMain.Set(MenuBarTopMain.State.Hidden);

		MenuBarBottomMain.Set(MenuBarBottomMain.State.Hidden, false);

		FighterSelectionTemplate.SetActive(false);

        isReady = true;

        // create a [null] in these slots
        selectedCharacters.Add(null);
        selectedCharacters.Add(null);
        selectedCharacters.Add(null);

        // One variable is reused for all three saved slots; each is parsed only when its stored
        // text is non-empty, because OnDestroy stores an empty string for an empty slot.
        Guid guid = Guid.Empty;

        //get last loadout chosen
        if (PlayerPrefs.HasKey("SDMLCS1") && PlayerPrefs.GetString("SDMLCS1").Length > 0)
        {
            guid = new Guid(PlayerPrefs.GetString("SDMLCS1"));

            // A saved fighter comes back only if the account still has it and it is deployable;
            // otherwise the slot stays null and shows as empty.
            if (Account.HasCharacter(guid) && Account.GetCharacterByGuid(guid).IsDeployable)
            {
                selectedCharacters[0] = Account.GetCharacterByGuid(guid);
            }
        }

        if (PlayerPrefs.HasKey("SDMLCS2") && PlayerPrefs.GetString("SDMLCS2").Length > 0)
        {
            guid = new Guid(PlayerPrefs.GetString("SDMLCS2"));

            if (Account.HasCharacter(guid) && Account.GetCharacterByGuid(guid).IsDeployable)
            {
                selectedCharacters[1] = Account.GetCharacterByGuid(guid);
            }
        }

        if (PlayerPrefs.HasKey("SDMLCS3") && PlayerPrefs.GetString("SDMLCS3").Length > 0)
        {
            guid = new Guid(PlayerPrefs.GetString("SDMLCS3"));

            if (Account.HasCharacter(guid) && Account.GetCharacterByGuid(guid).IsDeployable)
            {
                selectedCharacters[2] = Account.GetCharacterByGuid(guid);
            }
        }

        //get last boost chosen
        if (PlayerPrefs.HasKey("DMLBS"))
        {
            int boostId = PlayerPrefs.GetInt("DMLBS");

            // The saved boost is kept only while the account still holds at least one of it; with
            // a count of 0 the selection stays -1.
            if (Account.BattleBoosts.ContainsKey(boostId) && Account.BattleBoosts[boostId] > 0)
            {
                selectedBoost = boostId;
            }
        }

        // Nodes are parented in call order, so their sibling order is slot 1, then 0, then 2;
        // later lookups use each node's slot id, not its position.
        AddFighterSelection(1);
        AddFighterSelection(0);
        AddFighterSelection(2);

        UpdateBoostSelection();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // The count check guards the fixed indexes below; an empty slot is saved as an empty
        // string, which Awake skips when restoring.
        if (selectedCharacters != null && selectedCharacters.Count == 3)
        {
            if (selectedCharacters[0] != null)
            {
                PlayerPrefs.SetString("SDMLCS1", selectedCharacters[0].CharacterGuid.ToString());
            }
            else
            {
                PlayerPrefs.SetString("SDMLCS1", string.Empty);
            }

            if (selectedCharacters[1] != null)
            {
                PlayerPrefs.SetString("SDMLCS2", selectedCharacters[1].CharacterGuid.ToString());
            }
            else
            {
                PlayerPrefs.SetString("SDMLCS2", string.Empty);
            }

            if (selectedCharacters[2] != null)
            {
                PlayerPrefs.SetString("SDMLCS3", selectedCharacters[2].CharacterGuid.ToString());
            }
            else
            {
                PlayerPrefs.SetString("SDMLCS3", string.Empty);
            }
        }

        // Written even when -1, so a cleared boost replaces any older saved choice; Save then
        // flushes every key written here.
        PlayerPrefs.SetInt("DMLBS", selectedBoost);
        PlayerPrefs.Save();
    }

    #region Private Methods

    void UpdateCharacterSelections(int slotModified)
    {
        // Refreshes only the node whose id equals the changed slot, then re-checks whether the
        // start button should look active.
        foreach (Transform child in GetImmediateChildren(FighterSelectionGrid, false))
        {
            if (child.gameObject.GetId() == slotModified)
            {
                UpdateFighterSelection(child.gameObject);
            }
        }

        VerifySelections();
    }

    void UpdateFighterSelection(GameObject obj)
    {
        // The node's id is its slot index, so it also indexes selectedCharacters.
        CharacterData currentSelection = selectedCharacters[obj.GetId()];

        // Inactive children are included so Remove, Image and Text hidden for an empty slot can be
        // shown again once a fighter is picked.
        foreach (Transform transform in obj.GetComponentsInChildren<Transform>(true))
        {
            switch (transform.name)
            {
                case "Remove":
                case "Image":
                case "Text":
                    transform.gameObject.SetActive(currentSelection != null);
                    break;
                case "Icon":
                    // An empty slot draws the icon for character id 0 at Spirit evolution; a
                    // filled slot uses the fighter's own id and evolution.
                    DisplayUtils.SetCharacterIcon(currentSelection == null ? 0 : currentSelection.CharacterId, currentSelection == null ? CharacterData.EvolutionLevel.Spirit : currentSelection.Evolution, transform.GetComponent<RawImage>());
                    break;
            }
        }

        if (currentSelection != null)
        {
            obj.GetComponentInChildren<LocalizedText>().SetText(currentSelection.Level.ToString());
        }
    }

    void AddFighterSelection(int slot)
    {
        //make sure we're not trying to add a fighter to nonexistent slot
        if (slot >= selectedCharacters.Count)
        {
            Debug.LogErrorFormat("Attempted to add fighter at invalid slot [{0}]", slot);
            return;
        }

        // Each node is a clone of the hidden template, placed under the same parent with the
        // template's local position and scale.
        GameObject fighterNode = Instantiate(FighterSelectionTemplate);

        fighterNode.SetActive(true);
        Transform nodeTransform = fighterNode.transform;
        Transform templateTransform = FighterSelectionTemplate.transform;

        nodeTransform.SetParent(templateTransform.parent);
        nodeTransform.localPosition = templateTransform.localPosition;
        nodeTransform.localScale = templateTransform.localScale;

        // This id is how the tap handlers and UpdateCharacterSelections map a node back to its
        // slot.
        fighterNode.SetId(slot);

        //load existing selection
        CharacterData currentSelection = selectedCharacters[slot];

        // Unlike UpdateFighterSelection this search skips inactive children, so a child that is
        // inactive in the template is left as it is.
        foreach (Transform transform in fighterNode.GetComponentsInChildren<Transform>())
        {
            switch (transform.name)
            {
                case "Remove":
                case "Image":
                case "Text":
                    transform.gameObject.SetActive(currentSelection != null);
                    break;
                case "Icon":
                    DisplayUtils.SetCharacterIcon(currentSelection == null ? 0 : currentSelection.CharacterId, currentSelection == null ? CharacterData.EvolutionLevel.Spirit : currentSelection.Evolution, transform.GetComponent<RawImage>());
                    break;
            }
        }

        if (currentSelection != null)
        {
            fighterNode.GetComponentInChildren<LocalizedText>().SetText(currentSelection.Level.ToString());
        }
    }

    void UpdateBoostSelection()
    {
        foreach (Transform transform in GetImmediateChildren(BattleBoostSelection, true))
        {
            switch (transform.name)
            {
                case "RemoveBoost":
                    // The remove button is visible only while selectedBoost is a key of
                    // GameMetadata.BattleBoosts.
                    transform.gameObject.SetActive(GameMetadata.BattleBoosts.ContainsKey(selectedBoost));
                    break;
                case "BattleBoost":
                    DisplayUtils.SetBattleBoostIcon(selectedBoost, transform.GetComponent<RawImage>());
                    break;
            }
        }
    }

    /// <summary>
    /// Returns false only when all three slots are empty and sets the start button sprite to match;
    /// one fighter with two empty slots counts 2 empties and is valid.
    /// </summary>
    bool VerifySelections()
    {
        bool isSelectionValid = true;

        int emptySlots = 0;

        foreach (CharacterData character in selectedCharacters)
        {
            if (character == null)
            {
                emptySlots++;
            }
        }

        // the selection is only invalid if no characters are selected
        if (emptySlots == 3)
        {
            isSelectionValid = false;
        }

        // change starting battle button at this point
        if (isSelectionValid == true)
        {
            StartBattleButtonBG.sprite = SpriteMap.GetSprite("button_main_action");
        }
        else
        {
            StartBattleButtonBG.sprite = SpriteMap.GetSprite("button_main_inactive");
        }

        return isSelectionValid;
    }

    /// <summary>
    /// With three fighters the battle starts at once; with one or two the player is asked to
    /// confirm first.
    /// </summary>
    void StartBattle()
    {
        // if the starting battle button is an inactive color (not selectable) the we just return from this function
        if (VerifySelections() == false)
        {
            return;
        }

		// Cleared before the prompt; CancelBattle sets it back if the player answers No.
		isReady = false;

        // Used only for counting: two fighters give a count of 2 and open the alert, and
        // StartBattleConfirmed builds its own list from selectedCharacters when it runs.
        List<Guid> team = new List<Guid>();

        foreach (CharacterData character in selectedCharacters)
        {
            if (character != null)
            {
                team.Add(character.CharacterGuid);
            }
        }

        // if the player does not have 3 characters selected then ask the player if they want to continue
        if (team.Count < 3)
        {
            // set buttons
            Dictionary<string, Action> buttonList = new Dictionary<string, Action>();
            // The localized button labels are the dictionary keys, each mapped to the action run
            // when that button is tapped.
            buttonList.Add(Localization.GetString(Localization.CommonStrings.Yes), StartBattleConfirmed);
            buttonList.Add(Localization.GetString(Localization.CommonStrings.No), CancelBattle);

            // throw the alert for user confirmation
            ModalAlert.ShowAlert(Localization.GetString(Localization.CommonStrings.Are_you_sure),
                                 Localization.GetString(Localization.CommonStrings.Team_not_full),
                                 buttonList);
        }
        else
        {
            // otherwise just start the battle
            StartBattleConfirmed();
        }
    }
    
    /// <summary>
    /// Fighter guids are collected in slot order 0, 1, 2 with empty slots skipped, so filling slots
    /// 0 and 2 gives a two-entry team.
    /// </summary>
    void StartBattleConfirmed()
    {
        // build the moves
        List<Guid> battleTeam = new List<Guid>();

        foreach (CharacterData character in selectedCharacters)
        {
            if (character != null)
            {
                battleTeam.Add(character.CharacterGuid);
            }
        }

        // BattleBoostID is -1 when no boost is chosen; DuelId comes from the request stored by
        // Show.
        StartBattleRequestModel reqData = new StartBattleRequestModel
        {
            BattleType = BattleTypes.Duel,
            BattleBoostID = selectedBoost,
            Team = battleTeam,
			DuelId = DuelData.DuelId
        };

        //close the menu
        Hide();

        //send battle request
        GameOperations.SubmitTeamForDuel(reqData);

        // show the battle queue
        MultiplayerQueue.Show(BattleTypes.Duel, Localization.GetString(LocalizationKeys.Battle_StartingBattle));
    }

    void CancelBattle()
    {
		isReady = true;
    }

    /// <summary>
    /// Offers every account character that is not already in a slot, as judged by List.Contains.
    /// </summary>
    List<CharacterData> GetUnselectedCharacters()
    {
        List<CharacterData> validCharacters = new List<CharacterData>();

        foreach (CharacterData character in Account.account.CHaracters)
        {
            if (selectedCharacters.Contains(character))
            {
                continue;
            }

            validCharacters.Add(character);
        }

        return validCharacters;
    }

    #region Event Handlers

    /// <summary>
    /// A null pick leaves the slot as it was; otherwise the fighter goes into activeSlot and
    /// replaces whoever was there.
    /// </summary>
    void OnCharacterSelected(CharacterData character)
    {
        if (character == null)
        {
            return;
        }

        selectedCharacters[activeSlot] = character;
        UpdateCharacterSelections(activeSlot);
    }
    
    void OnBattleBoostSelected(int boostId)
    {
        selectedBoost = boostId;

        UpdateBoostSelection();
    }

    public void OnCharacterTapped(GameObject obj)
    {
        SoundManager.ExecuteSoundEvent("MenuClick");

        // The slot is remembered here because the picker later calls back with only the character.
        activeSlot = obj.GetId();
        ModalSelectCharacter.Show(GetUnselectedCharacters(), OnCharacterSelected);
    }

    public void OnRemoveCharacterTapped(GameObject obj)
    {
        SoundManager.ExecuteSoundEvent("RemoveCharacter");

        // obj must be the fighter node carrying the slot id set in AddFighterSelection.
        int slot = obj.GetId();

        // remove character selection
        selectedCharacters[slot] = null;

        // redraw character selection
        UpdateCharacterSelections(slot);
    }

    public void OnBoostTapped()
    {
        // Only boosts with a positive count are offered.
        List<int> ownedBoosts = Account.BattleBoosts.Where(bb => bb.Value > 0).Select(bb => bb.Key).ToList();
        ModalSelectBattleBoost.Show(ownedBoosts, OnBattleBoostSelected, true, true);
    }

    public void OnRemoveBoostTapped()
    {
        // Removing a boost is the same as selecting -1, which also redraws the boost area.
        OnBattleBoostSelected(-1);
    }

    public void OnStartBattleTapped()
    {
        StartBattle();
    }

    #endregion

    #endregion
}

/*
 * Builds the world event screen. Awake picks the current or next event and restores up to three
 * saved fighters and a battle boost from PlayerPrefs. It then builds the three fighter slot nodes
 * and fills in the banner, rewards and info panel. Tap handlers change selectedCharacters,
 * selectedBoost or activeSlot and redraw the affected parts, and VerifySelections recolors the
 * start button after each fighter change. A battle start passes from OnStartBattleTapped through
 * StartBattle and an optional confirmation alert to StartBattleConfirmed, and OnDestroy writes the
 * slots and boost back to PlayerPrefs for the next opening.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using TorlaNex.MightAndMayhem.Client.Data;

using UnityEngine;
using UnityEngine.UI;

public class WorldEventMenu : UI_Menu
{
    /// <summary>
    /// Static, so it is shared across instances and read by each On...Tapped handler; Awake sets it
    /// true, StartBattle clears it while a battle start is pending, and CancelBattle sets it back.
    /// </summary>
    public static bool isReady = false;

    public GameObject DifficultyGrid;
    public GameObject RewardGrid;
    public GameObject RewardTemplate;
    public GameObject FighterSelectionGrid;
    public GameObject FighterSelectionTemplate;
    public GameObject BattleBoostSelection;
    public GameObject BattleContainer;
    public GameObject InfoContainer;
    public GameObject BeginButton;
    public GameObject BattleButton;
    public RawImage EventBanner;
    public Image StartBattleButtonBG;
    public LocalizedText EventTitle;
    public LocalizedText EventDescription;
    public LocalizedText EventLevel;
    public LocalizedText EventCompletedText;
    public LocalizedText HowItWorksText;
    public LocalizedText RulesText;
    public LocalizedText OnCooldownText;
    public LocalizedText CooldownTimerText;

    /// <summary>
    /// Set in Awake to the EventID of whichever event the screen shows.
    /// </summary>
    int cachedWorldEventId = 0;

    /// <summary>
    /// Index into selectedCharacters of the slot last tapped; OnCharacterTapped sets it before
    /// opening the picker so OnCharacterSelected knows where to put the choice.
    /// </summary>
    Int32 activeSlot = 1;
    /// <summary>
    /// Chosen battle boost id, or -1 for none; it is saved under SWEMLBS when the menu is
    /// destroyed.
    /// </summary>
    Int32 selectedBoost = -1;
    /// <summary>
    /// Holds exactly three entries after Awake, one per fighter slot, with null for an empty slot;
    /// the list index matches the id given to each slot node.
    /// </summary>
    List<CharacterData> selectedCharacters = new List<CharacterData>();

    #region UI Singleton
    public static WorldEventMenu ActiveInstance;
    /// <summary>
    /// Returns false without opening anything when world events are locked (after showing an alert)
    /// or when a menu instance already exists; otherwise displays the menu and returns true.
    /// </summary>
    public static bool Show()
    {
        if (!Account.WorldEventsAccessible)
        {
            Debug.LogFormat("World events not accessible.");
            ModalAlert.ShowAlert(Localization.GetString(LocalizationKeys.Not_Yet), Localization.GetString(LocalizationKeys.World_Event_First_Chapter_Unlock_Requirement), (Action)null);
            return false;
        }

        if (ActiveInstance != null)
        {
            return false;
        }

        Display("WorldEventMenu", false);
        return true;
    }
    /// <summary>
    /// Does nothing when no instance is open.
    /// </summary>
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

        PlayerPrefs.SetInt("mm_lbm", 2);

        // Templates stay hidden; only their clones are shown.
        RewardTemplate.SetActive(false);
        FighterSelectionTemplate.SetActive(false);

        isReady = true;

        WorldEvent worldEvent = Account.CurrentWorldEvent;
        // When no wave is in progress, the screen previews the next event instead of the current
        // one.
        if (Account.WorldEventWaveState != TorlaNex.MightAndMayhem.Client.Models.WorldEventWaveStates.WorldEventInProgress)
        {
            worldEvent = Account.NextWorldEvent;
        }
        cachedWorldEventId = worldEvent.EventID;

        DisplayUtils.SetRegionBanner(worldEvent.EventBannerId, EventBanner, false);
        EventTitle.SetText(worldEvent.TitleId);
        EventDescription.SetText(worldEvent.DescriptionId);

        // All three slots are filled with null first, so the indexed assignments below and later
        // slot lookups stay in range.
        selectedCharacters.Add(null);
        selectedCharacters.Add(null);
        selectedCharacters.Add(null);

        Guid tempGuid = Guid.Empty;
        // A saved slot is restored only if the key holds a non-empty string and the account still
        // owns that character and it is deployable; otherwise the slot stays empty. OnDestroy
        // stores an empty string for an empty slot, and this length check skips it.
        if (PlayerPrefs.HasKey("SWEMLCS1") && PlayerPrefs.GetString("SWEMLCS1").Length > 0)
        {
            tempGuid = new Guid(PlayerPrefs.GetString("SWEMLCS1"));
            if (Account.HasCharacter(tempGuid) && Account.GetCharacterByGuid(tempGuid).IsDeployable)
            {
                selectedCharacters[0] = Account.GetCharacterByGuid(tempGuid);
            }
        }
        if (PlayerPrefs.HasKey("SWEMLCS2") && PlayerPrefs.GetString("SWEMLCS2").Length > 0)
        {
            tempGuid = new Guid(PlayerPrefs.GetString("SWEMLCS2"));
            if (Account.HasCharacter(tempGuid) && Account.GetCharacterByGuid(tempGuid).IsDeployable)
            {
                selectedCharacters[1] = Account.GetCharacterByGuid(tempGuid);
            }
        }
        if (PlayerPrefs.HasKey("SWEMLCS3") && PlayerPrefs.GetString("SWEMLCS3").Length > 0)
        {
            tempGuid = new Guid(PlayerPrefs.GetString("SWEMLCS3"));
            if (Account.HasCharacter(tempGuid) && Account.GetCharacterByGuid(tempGuid).IsDeployable)
            {
                selectedCharacters[2] = Account.GetCharacterByGuid(tempGuid);
            }
        }

        // The saved boost is reused only if the account still has at least one of it; otherwise
        // selectedBoost stays -1.
        if (PlayerPrefs.HasKey("SWEMLBS"))
        {
            Int32 tempInt = PlayerPrefs.GetInt("SWEMLBS");
            if (Account.BattleBoosts.ContainsKey(tempInt) && Account.BattleBoosts[tempInt] > 0)
            {
                selectedBoost = tempInt;
            }
        }

        // Each clone is appended as the last child of the template's parent, so this order places
        // slot 1 ahead of slots 0 and 2 in the grid.
        AddFighterSelection(1);
        AddFighterSelection(0);
        AddFighterSelection(2);

        UpdateBoostSelection();
        UpdateDifficultySelection();

        // UpdateTimer runs for the life of this component and refreshes the cooldown text once a
        // second.
        StartCoroutine(UpdateTimer());

        // The menu always opens on the info panel rather than the battle panel.
        ShowInfo();
    }
    /// <summary>
    /// Closes any open character or boost picker, since those were handed callbacks on this menu.
    /// It then saves the three slots and the boost for the next Awake.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (ModalSelectCharacter.ActiveInstance != null)
        {
            ModalSelectCharacter.Hide();
        }
        if (ModalSelectBattleBoost.ActiveInstance != null)
        {
            ModalSelectBattleBoost.Hide();
        }

        // Slots are saved only when the list has its three entries; an empty slot is stored as an
        // empty string so that Awake leaves it empty.
        if (selectedCharacters != null && selectedCharacters.Count == 3)
        {
            if (selectedCharacters[0] != null)
            {
                PlayerPrefs.SetString("SWEMLCS1", selectedCharacters[0].CharacterGuid.ToString());
            }
            else
            {
                PlayerPrefs.SetString("SWEMLCS1", string.Empty);
            }

            if (selectedCharacters[1] != null)
            {
                PlayerPrefs.SetString("SWEMLCS2", selectedCharacters[1].CharacterGuid.ToString());
            }
            else
            {
                PlayerPrefs.SetString("SWEMLCS2", string.Empty);
            }

            if (selectedCharacters[2] != null)
            {
                PlayerPrefs.SetString("SWEMLCS3", selectedCharacters[2].CharacterGuid.ToString());
            }
            else
            {
                PlayerPrefs.SetString("SWEMLCS3", string.Empty);
            }
        }
        PlayerPrefs.SetInt("SWEMLBS", selectedBoost);

        PlayerPrefs.Save();
    }
    #endregion UI Singleton

    #region UI Utilities
    /// <summary>
    /// Shows the event level for the account's CampaignDifficulty. The difficulty node whose id
    /// equals that difficulty gets Filled_Slot and every other node gets Empty_Slot, then the
    /// rewards are rebuilt and the team rechecked.
    /// </summary>
    void UpdateDifficultySelection()
    {
        EventLevel.SetText(WorldEvent.GetCharacterLevelForDifficulty(3, Account.account.CampaignDifficulty).ToString());

        foreach (Transform difficultyNode in GetImmediateChildren(DifficultyGrid))
        {
            difficultyNode.GetComponent<Image>().sprite = SpriteMap.GetSprite(difficultyNode.gameObject.GetId() == Account.account.CampaignDifficulty ? "Filled_Slot" : "Empty_Slot");
        }

        UpdateRewards();

        VerifySelections();
    }
    void UpdateRewards()
    {
        DestroyImmediateChildren(RewardGrid);

        List<Int32> rewards = WorldEvent.GetWaveRewardsForDifficulty(5, Account.account.CampaignDifficulty);

        // Add up to 6 of the last rewards
        for (Int32 i = 1; i <= 6; i++)
        {
            // The loop ends once the list runs out. With 8 rewards, i = 1..6 adds indexes 7 down
            // to 2; with 4 rewards it adds 3 down to 0 and stops at i = 5.
            if (rewards.Count < i)
            {
                break;
            }

            CreateRewardNode((WorldEventReward)rewards[rewards.Count - i]);
        }
    }
    /// <summary>
    /// Clones RewardTemplate under the template's own parent with its local position and scale,
    /// shows the clone, and sets its icon from the reward value.
    /// </summary>
    Transform CreateRewardNode(WorldEventReward reward)
    {
        GameObject clone = GameObject.Instantiate(RewardTemplate);
        clone.SetActive(true);

        Transform t = RewardTemplate.transform;
        Transform ct = clone.transform;
        ct.SetParent(t.parent);
        ct.localPosition = t.localPosition;
        ct.localScale = t.localScale;

        DisplayUtils.SetWorldEventRewardIcon(reward, clone.GetComponentInChildren<RawImage>(), false);

        return ct;
    }

    /// <summary>
    /// Redraws only the slot node whose id matches slotModified, then rechecks the team so the
    /// start button's look follows the change.
    /// </summary>
    void UpdateCharacterSelections(Int32 slotModified)
    {
        foreach (Transform transform in GetImmediateChildren(FighterSelectionGrid))
        {
            if (transform.gameObject.GetId() == slotModified)
            {
                UpdateFighterSelection(transform.gameObject);
            }
        }

        VerifySelections();
    }
    /// <summary>
    /// Includes inactive children so hidden Remove, Image and Text parts can be turned back on when
    /// a fighter fills the slot. An empty slot passes character id 0 and evolution 2 to the icon
    /// call, and its level text is left unchanged because the Text child is hidden.
    /// </summary>
    void UpdateFighterSelection(GameObject obj)
    {
        CharacterData character = selectedCharacters[obj.GetId()];
        foreach (Transform objTransform in obj.GetComponentsInChildren<Transform>(true))
        {
            switch (objTransform.name)
            {
                case "Remove":
                case "Image":
                case "Text":
                    objTransform.gameObject.SetActive(character != null);
                    break;

                case "Icon":
                    DisplayUtils.SetCharacterIcon(character == null ? 0 : character.CharacterId, character == null ? 2 : character.Evolution, objTransform.GetComponent<RawImage>(), false, false);
                    break;

                default:
                    break;
            }
        }

        if (character != null)
        {
            obj.GetComponentInChildren<LocalizedText>().SetText(character.Level.ToString());
        }
    }
    /// <summary>
    /// Clones the slot template and tags it with the slot index through SetId, so handlers can map
    /// a tapped node back to selectedCharacters. It draws the node the same way
    /// UpdateFighterSelection does. A slot index past the end of the list is logged and skipped.
    /// </summary>
    void AddFighterSelection(Int32 slot)
    {
        if (slot >= selectedCharacters.Count)
        {
            Debug.LogErrorFormat("Attempted to add fighter at invalid slot [{0}]", slot);
            return;
        }

        GameObject clone = GameObject.Instantiate(FighterSelectionTemplate);
        clone.SetActive(true);

        Transform t = clone.transform;
        Transform ct = FighterSelectionTemplate.transform;
        t.SetParent(ct.parent);
        t.localPosition = ct.localPosition;
        t.localScale = ct.localScale;

        clone.SetId(slot);

        CharacterData character = selectedCharacters[slot];
        foreach (Transform objTransform in clone.GetComponentsInChildren<Transform>())
        {
            switch (objTransform.name)
            {
                case "Remove":
                case "Image":
                case "Text":
                    objTransform.gameObject.SetActive(character != null);
                    break;

                case "Icon":
                    DisplayUtils.SetCharacterIcon(character == null ? 0 : character.CharacterId, character == null ? 2 : character.Evolution, objTransform.GetComponent<RawImage>(), false, false);
                    break;

                default:
                    break;
            }
        }

        if (character != null)
        {
            clone.GetComponentInChildren<LocalizedText>().SetText(character.Level.ToString());
        }
    }

    /// <summary>
    /// RemoveBoost is shown only when selectedBoost is a key of GameMetadata.BattleBoosts; the
    /// BattleBoost icon is redrawn from selectedBoost in either case.
    /// </summary>
    void UpdateBoostSelection()
    {
        foreach (Transform objTransform in GetImmediateChildren(BattleBoostSelection, true))
        {
            switch (objTransform.name)
            {
                case "RemoveBoost":
                    objTransform.gameObject.SetActive(GameMetadata.BattleBoosts.ContainsKey(selectedBoost));
                    break;

                case "BattleBoost":
                    DisplayUtils.SetBattleBoostIcon(selectedBoost, objTransform.GetComponent<RawImage>());
                    break;

                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Asks Account to show the wave-start dialogue, then switches to the battle panel and swaps
    /// the Begin button for the Battle button.
    /// </summary>
    void ShowBattle()
    {
        Account.ShowWorldEventWaveStartedDialogue();

        InfoContainer.SetActive(false);
        BattleContainer.SetActive(true);

        BeginButton.SetActive(false);
        BattleButton.SetActive(true);
    }
    /// <summary>
    /// Shows the info panel and sets the visible texts and buttons from the wave state. A complete
    /// or not-active event hides Begin and shows the cooldown texts, each with its own message. A
    /// wave in progress shows the rules and Begin. Any other state leaves these elements as they
    /// were, and the Battle button is hidden in every case.
    /// </summary>
    void ShowInfo()
    {
        InfoContainer.SetActive(true);
        BattleContainer.SetActive(false);

        switch (Account.WorldEventWaveState)
        {
            case TorlaNex.MightAndMayhem.Client.Models.WorldEventWaveStates.WorldEventComplete:
                BeginButton.SetActive(false);

                HowItWorksText.gameObject.SetActive(false);
                RulesText.gameObject.SetActive(false);
                EventCompletedText.gameObject.SetActive(true);
                OnCooldownText.gameObject.SetActive(true);
                CooldownTimerText.gameObject.SetActive(true);

                EventCompletedText.SetText(LocalizationKeys.Coming_Soon);
                break;

            case TorlaNex.MightAndMayhem.Client.Models.WorldEventWaveStates.WorldEventNotActive:
                BeginButton.SetActive(false);

                HowItWorksText.gameObject.SetActive(false);
                RulesText.gameObject.SetActive(false);
                EventCompletedText.gameObject.SetActive(true);
                OnCooldownText.gameObject.SetActive(true);
                CooldownTimerText.gameObject.SetActive(true);

                EventCompletedText.SetText(LocalizationKeys.World_Event_Completed);
                break;

            case TorlaNex.MightAndMayhem.Client.Models.WorldEventWaveStates.WorldEventInProgress:
                BeginButton.SetActive(true);

                HowItWorksText.gameObject.SetActive(true);
                RulesText.gameObject.SetActive(true);
                EventCompletedText.gameObject.SetActive(false);
                OnCooldownText.gameObject.SetActive(false);
                CooldownTimerText.gameObject.SetActive(false);
                break;

            default:
                break;
        }

        BattleButton.SetActive(false);
    }

    /// <summary>
    /// A team is valid when at least one of the three slots holds a fighter. The loop counts empty
    /// slots, so three empties means invalid. The start button background switches between the
    /// action and inactive sprites to match, and the result is returned.
    /// </summary>
    Boolean VerifySelections()
    {
        Boolean teamValid = true;
        Int32 count = 0;

        foreach (CharacterData data in selectedCharacters)
        {
            if (data == null)
            {
                count++;
            }
        }

        if (count == 3)
        {
            teamValid = false;
        }

        if (teamValid)
        {
            StartBattleButtonBG.sprite = SpriteMap.GetSprite("button_main_action");
        }
        else
        {
            StartBattleButtonBG.sprite = SpriteMap.GetSprite("button_main_inactive");
        }

        return teamValid;
    }
    /// <summary>
    /// An invalid team returns before input is blocked. Otherwise isReady is cleared first: the No
    /// choice runs CancelBattle to restore it, while Yes or a full team goes on to
    /// StartBattleConfirmed. For example, slots [A, null, B] give two guids and trigger the alert.
    /// </summary>
    void StartBattle()
    {
        if (!VerifySelections())
        {
            return;
        }
        isReady = false;

        List<Guid> cleanedSelectedCharacters = new List<Guid>();
        foreach (CharacterData data in selectedCharacters)
        {
            if (data != null)
            {
                cleanedSelectedCharacters.Add(data.CharacterGuid);
            }
        }

        if (cleanedSelectedCharacters.Count < 3)
        {
            // Inform player that team is not full and ask if they are sure they want to continue.
            Dictionary<string, Action> choices = new Dictionary<string, Action>();
            choices.Add(Localization.GetString(Localization.CommonStrings.Yes), StartBattleConfirmed);
            choices.Add(Localization.GetString(Localization.CommonStrings.No), CancelBattle);

            ModalAlert.ShowAlert(Localization.GetString(Localization.CommonStrings.Are_you_sure), Localization.GetString(Localization.CommonStrings.Team_not_full), choices);
        }
        else
        {
            StartBattleConfirmed();
        }
    }
    /// <summary>
    /// Null slots are dropped, so the server gets one to three fighters in slot order. On success
    /// the menu closes when its battle starts; on failure it closes here.
    /// </summary>
    void StartBattleConfirmed()
    {
        List<CharacterData> cleanedSelectedCharacters = new List<CharacterData>();
        foreach (CharacterData data in selectedCharacters)
        {
            if (data != null)
            {
                cleanedSelectedCharacters.Add(data);
            }
        }

        Boolean successful = Account.StartWorldEventBattle(Account.account.CampaignDifficulty, selectedBoost, cleanedSelectedCharacters);

        if (!successful)
        {
            ModalPushAlert.ShowAlert(Localization.GetString(LocalizationKeys.Challenge_Start_Failed), string.Empty);
            Hide();
        }
    }
    /// <summary>
    /// Used as the No choice of the team-not-full alert; it only re-enables input and leaves
    /// selections as they are.
    /// </summary>
    void CancelBattle()
    {
        isReady = true;
    }
    #endregion UI Utilities

    #region UI Handlers
    /// <summary>
    /// Returns each account character not already in a slot, compared with List.Contains, so the
    /// picker never offers a fighter placed in another slot; null entries for empty slots exclude
    /// nothing.
    /// </summary>
    List<CharacterData> GetUnselectedCharacters()
    {
        List<CharacterData> unselectedCharacters = new List<CharacterData>();
        foreach (CharacterData character in Account.account.CHaracters)
        {
            if (selectedCharacters.Contains(character))
            {
                continue;
            }

            unselectedCharacters.Add(character);
        }

        return unselectedCharacters;
    }
    /// <summary>
    /// Picker callback: a null choice is ignored; otherwise the fighter goes into activeSlot and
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

    /// <summary>
    /// Also called with -1 by OnRemoveBoostTapped to clear the boost.
    /// </summary>
    void OnBattleBoostSelected(Int32 boostId)
    {
        selectedBoost = boostId;

        UpdateBoostSelection();
    }

    /// <summary>
    /// Runs until the component is destroyed. The text is rewritten only while CooldownTimerText is
    /// active in the hierarchy, which ShowInfo turns on only for the complete and not-active
    /// states.
    /// </summary>
    IEnumerator UpdateTimer()
    {
        while (true)
        {
            if (CooldownTimerText.gameObject.activeInHierarchy)
            {
                CooldownTimerText.SetText(DisplayUtils.TimespanToLocalizedString(GameMetadata.CurrentWorldEventDowntimeRemaining));
            }

            yield return new WaitForSeconds(1f);
        }
    }
    #endregion UI Handlers

    #region Input Handlers
    /// <summary>
    /// Redraws the difficulty view after the tap feedback; the value shown comes from the account's
    /// CampaignDifficulty, not from the tapped node.
    /// </summary>
    public void OnDifficultyTapped(GameObject obj)
    {
        if (!isReady)
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("MenuClick");

        Text difficultyText = obj.GetComponentInChildren<Text>();
        if (difficultyText != null)
        {
            LeanTween.punchScale(difficultyText.gameObject, 0.05f, 1f);
        }

        UpdateDifficultySelection();
    }

    public void OnCharacterTapped(GameObject obj)
    {
        if (!isReady)
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("MenuClick");

        // The tapped node's id is its slot index, set in AddFighterSelection.
        activeSlot = obj.GetId();

        ModalSelectCharacter.Show(GetUnselectedCharacters(), OnCharacterSelected);
    }

    public void OnRemoveCharacterTapped(GameObject obj)
    {
        if (!isReady)
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("RemoveCharacter");

        // Clearing the slot also makes its fighter available in the picker again.
        Int32 slot = obj.GetId();
        selectedCharacters[slot] = null;

        UpdateCharacterSelections(slot);
    }

    public void OnBoostTapped()
    {
        if (!isReady)
        {
            return;
        }

        // Only boosts the account holds at least one of are offered.
        ModalSelectBattleBoost.Show(Account.BattleBoosts.Where(bb => bb.Value > 0).Select(bb => bb.Key).ToList(), OnBattleBoostSelected, true, true);
    }
    public void OnRemoveBoostTapped()
    {
        if (!isReady)
        {
            return;
        }

        OnBattleBoostSelected(-1);
    }

    public void OnStartBattleTapped()
    {
        if (!isReady)
        {
            return;
        }

        StartBattle();
    }

    public void OnCloseTapped()
    {
        if (!isReady)
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("MenuClick");

        Close();
    }

    public void OnInfoButtonTapped()
    {
        if (!isReady)
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("MenuClick");

        ShowInfo();
    }
    public void OnBeginButtonTapped()
    {
        if (!isReady)
        {
            return;
        }

        // Begin does nothing unless a wave is in progress, even if the button is visible.
        if (Account.WorldEventWaveState != TorlaNex.MightAndMayhem.Client.Models.WorldEventWaveStates.WorldEventInProgress)
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("MenuClick");

        ShowBattle();
    }
    public void OnShowRewardsTapped()
    {
        if (!isReady)
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("MenuClick");

        ModalWorldEventRewards.Show();
    }
    #endregion Input Handlers
}

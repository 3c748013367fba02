/*
 * Lets the player pick up to three fighters and an optional battle boost, then queues them for a
 * standard match. Awake fills selectedCharacters with three empty slots, restores earlier picks
 * and the boost from PlayerPrefs, and builds one grid entry per slot from the hidden template.
 * OnDestroy writes the current picks back. A tap on a slot sets activeSlot and opens a picker; its
 * callback fills that slot, redraws the matching grid entry and re-evaluates the start button's
 * sprite. The static isReady flag gates every public tap handler; StartBattle clears it, and
 * CancelBattle or MultiplayerQueue's cancel sets it again.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using TorlaNex.MightAndMayhem.Client.Data;

public class MultiplayerMenu : UI_Menu
{
    // Custom UI elements
    public Image StartBattleButtonBG = null;
    public GameObject FighterSelectionGrid = null;
    public GameObject FighterSelectionTemplate = null;
    public GameObject BattleBoostSelection = null;

    // Instance
    public static MultiplayerMenu ActiveInstance = null;

    // Fields
    public static bool isReady = false;

    /// <summary>
    /// Index (0 to 2) into selectedCharacters that the next picker result fills; OnCharacterTapped
    /// sets it from the tapped grid entry's id.
    /// </summary>
    private int activeSlot = 1;
    /// <summary>
    /// Id of the chosen battle boost, or -1 for none; -1 is also what gets saved under MMLBS when
    /// nothing is chosen.
    /// </summary>
    private int selectedBoost = -1;
    /// <summary>
    /// After Awake this holds exactly three entries, one per slot, where null means an empty slot;
    /// grid entries carry these index positions as their id.
    /// </summary>
    private List<CharacterData> selectedCharacters = new List<CharacterData>();

    // Menu functions
    public static bool Show()
    {
        // Refuses to open while the arena is locked, showing an alert and returning false to the
        // caller.
        if (!Account.ArenaAccessible)
        {
            ModalAlert.ShowAlert(Localization.GetString(142), Localization.GetString(2611), (Action)null);
            return false;
        }

        // Prevent two duplicate instances
        if (ActiveInstance != null)
        {
            return false;
        }

        Display("MultiplayerMenu", true);
        return true;
    }
    private static void OnSeasonEndedConfirmed()
    {
        BattleMenu.Show();
    }
    public static void Hide()
    {
        // Do not close a non-existing instance
        if (ActiveInstance == null)
        {
            return;
        }

        ActiveInstance.Close();
    }

    // Lifetime
    protected override void Awake()
    {
        base.Awake();

        ActiveInstance = this;

        // The template stays hidden; AddFighterSelection clones it and activates each clone.
        FighterSelectionTemplate.SetActive(false);

        MenuBarTopMain.Set(MenuBarTopMain.State.Return);
        MenuBarBottomMain.Set(MenuBarBottomMain.State.Wallet, false);

        ModalQuickTab.Create();

        PlayerPrefs.SetInt("mm_lbm", 1);

        // Opens the tap handlers; this static flag is shared with MultiplayerQueue and cleared
        // again by StartBattle.
        isReady = true;

        // Setup the character selection list
        selectedCharacters.Add(null);
        // The three placeholders must exist before the saved picks are restored below, because
        // those assign by index 0, 1 and 2 and AddFighterSelection rejects any slot at or past
        // Count.
        selectedCharacters.Add(null);
        selectedCharacters.Add(null);

        // Set up default characters
        if (!PlayerPrefs.HasKey("SMMLCS1") && Account.HasCharacter(44))
        {
            // A default is written only when its key was never saved and the account owns that
            // character id, taking the first matching character. A key saved as an empty string
            // still counts as present, so a slot the player cleared is not refilled.
            PlayerPrefs.SetString("SMMLCS1", Account.GetCharactersById(44)[0].CharacterGuid.ToString());
        }
        if (!PlayerPrefs.HasKey("SMMLCS3") && Account.HasCharacter(50))
        {
            PlayerPrefs.SetString("SMMLCS3", Account.GetCharactersById(50)[0].CharacterGuid.ToString());
        }
        if (!PlayerPrefs.HasKey("SMMLCS2") && Account.HasCharacter(27))
        {
            PlayerPrefs.SetString("SMMLCS2", Account.GetCharactersById(27)[0].CharacterGuid.ToString());
        }

        // Add saved characters
        Guid gid = Guid.Empty;
        // The Length check skips keys that OnDestroy saved as empty for cleared slots; a non-empty
        // value must parse as a Guid or the Guid constructor throws.
        if (PlayerPrefs.HasKey("SMMLCS1") && PlayerPrefs.GetString("SMMLCS1").Length > 0)
        {
            gid = new Guid(PlayerPrefs.GetString("SMMLCS1"));
            // A saved character is restored only if the account still has it and it is deployable;
            // otherwise the slot stays null.
            if (Account.HasCharacter(gid) && Account.GetCharacterByGuid(gid).IsDeployable)
            {
                selectedCharacters[0] = Account.GetCharacterByGuid(gid);
            }
        }
        if (PlayerPrefs.HasKey("SMMLCS2") && PlayerPrefs.GetString("SMMLCS2").Length > 0)
        {
            gid = new Guid(PlayerPrefs.GetString("SMMLCS2"));
            if (Account.HasCharacter(gid) && Account.GetCharacterByGuid(gid).IsDeployable)
            {
                selectedCharacters[1] = Account.GetCharacterByGuid(gid);
            }
        }
        if (PlayerPrefs.HasKey("SMMLCS3") && PlayerPrefs.GetString("SMMLCS3").Length > 0)
        {
            gid = new Guid(PlayerPrefs.GetString("SMMLCS3"));
            if (Account.HasCharacter(gid) && Account.GetCharacterByGuid(gid).IsDeployable)
            {
                selectedCharacters[2] = Account.GetCharacterByGuid(gid);
            }
        }

        // Setup battle boost
        if (PlayerPrefs.HasKey("MMLBS"))
        {
            int bb = PlayerPrefs.GetInt("MMLBS");
            // The saved boost is restored only while the account holds a positive count of it;
            // otherwise selectedBoost keeps -1.
            if (Account.BattleBoosts.ContainsKey(bb) && Account.BattleBoosts[bb] > 0)
            {
                this.selectedBoost = bb;
            }
        }

        // Setup all character selections
        this.AddFighterSelection(1);
        this.AddFighterSelection(0);
        this.AddFighterSelection(2);

        // Setup the battle boost
        this.UpdateBoostSelection();
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Saves only when the list still has its three slots. Each slot writes its character's
        // Guid, or an empty string, so Awake later leaves that slot empty instead of applying a
        // default.
        if (selectedCharacters != null && selectedCharacters.Count == 3)
        {
            if (selectedCharacters[0] != null)
            {
                PlayerPrefs.SetString("SMMLCS1", selectedCharacters[0].CharacterGuid.ToString());
            }
            else
            {
                PlayerPrefs.SetString("SMMLCS1", string.Empty);
            }

            if (selectedCharacters[1] != null)
            {
                PlayerPrefs.SetString("SMMLCS2", selectedCharacters[1].CharacterGuid.ToString());
            }
            else
            {
                PlayerPrefs.SetString("SMMLCS2", string.Empty);
            }

            if (selectedCharacters[2] != null)
            {
                PlayerPrefs.SetString("SMMLCS3", selectedCharacters[2].CharacterGuid.ToString());
            }
            else
            {
                PlayerPrefs.SetString("SMMLCS3", string.Empty);
            }        
        }

        // Saved even when it is -1; Awake restores it only if the account holds a positive count
        // under that key.
        PlayerPrefs.SetInt("MMLBS", this.selectedBoost);

        PlayerPrefs.Save();
    }

    // Visual Helpers
    private void UpdateCharacterSelections(int slotModified)
    {
        // Only the grid child whose id equals the changed slot is redrawn; the other entries keep
        // their current look.
        foreach (Transform t in GetImmediateChildren(FighterSelectionGrid, false))
        {
            if (t.gameObject.GetId() == slotModified)
            {
                UpdateFighterSelection(t.gameObject);
            }
        }

        // Re-evaluates after every change so the start button's sprite follows the new team.
        this.VerifySelections();
    }
    private void UpdateFighterSelection(GameObject obj)
    {
        // The object's id is the slot index that AddFighterSelection gave it with SetId.
        CharacterData charData = this.selectedCharacters[obj.GetId()];
        foreach (Transform t in obj.GetComponentsInChildren<Transform>(true))
        {
            switch (t.name)
            {
                case "Remove":
                case "Image":
                case "Text":
                    // The remove button, image and level text show only for a filled slot; for an
                    // empty slot the icon call receives character id 0 and evolution 2.
                    t.gameObject.SetActive(charData != null);
                    break;
                case "Icon":
                    DisplayUtils.SetCharacterIcon(
                        charData == null ? 0 : charData.CharacterId,
                        charData == null ? 2 : charData.Evolution,
                        t.GetComponent<RawImage>());
                    break;
            }
        }

        if (charData != null)
        {
            // Expects a LocalizedText among the entry's children and shows the character's level
            // in it.
            obj.GetComponentInChildren<LocalizedText>().SetText(charData.Level.ToString());
        }
    }

    // Visual Instantiators
    private void AddFighterSelection(int slot)
    {
        // Rejects slots beyond the three placeholders, logging an error instead of creating an
        // entry.
        if (slot >= this.selectedCharacters.Count)
        {
            Debug.LogErrorFormat("Attempted to add fighter at invalid slot [{0}]", slot);
            return;
        }

        GameObject obj = Instantiate(this.FighterSelectionTemplate);
        obj.SetActive(true);
        Transform objTransform = obj.transform;
        Transform templateTransform = this.FighterSelectionTemplate.transform;

        // Copies the template's parent, position and scale so each clone sits where the template
        // would; SetId then tags the clone with its slot for later taps and redraws.
        objTransform.SetParent(templateTransform.parent);
        objTransform.localPosition = templateTransform.localPosition;
        objTransform.localScale = templateTransform.localScale;

        obj.SetId(slot);
        CharacterData charData = this.selectedCharacters[slot];
        // Applies the name-based setup also used by UpdateFighterSelection, here to the new clone.
        foreach (Transform t in obj.GetComponentsInChildren<Transform>())
        {
            switch(t.name)
            {
                case "Remove":
                case "Image":
                case "Text":
                    t.gameObject.SetActive(charData != null);
                    break;
                case "Icon":
                    DisplayUtils.SetCharacterIcon(
                        charData == null ? 0 : charData.CharacterId, 
                        charData == null ? 2 : charData.Evolution, 
                        t.GetComponent<RawImage>());
                    break;
            }
        }

        if (charData != null)
        {
            obj.GetComponentInChildren<LocalizedText>().SetText(charData.Level.ToString());
        }
    }
    private void UpdateBoostSelection()
    {
        foreach (Transform t in GetImmediateChildren(BattleBoostSelection, true))
        {
            switch (t.name)
            {
                case "RemoveBoost":
                    // The remove button shows only when selectedBoost is a known boost id in
                    // GameMetadata, so -1 hides it.
                    t.gameObject.SetActive(GameMetadata.BattleBoosts.ContainsKey(this.selectedBoost));
                    break;
                case "BattleBoost":
                    // The icon call receives selectedBoost as it is, including -1 when no boost is
                    // chosen.
                    DisplayUtils.SetBattleBoostIcon(this.selectedBoost, t.GetComponent<RawImage>());
                    break;
            }
        }
    }

    // Function Helpers
    private bool VerifySelections()
    {
        bool requirementsMet = true;
        // Counts the empty slots.
        int charcterSelectionCount = 0;
        foreach (CharacterData charData in selectedCharacters)
        {
            if (charData == null)
            {
                charcterSelectionCount++;
            }
        }

        // Only a fully empty team fails. For [null, A, null] the count is 2 and the check passes;
        // for three nulls it is 3 and the button gets the inactive sprite.
        if (charcterSelectionCount == 3)
        {
            requirementsMet = false;
        }

        if (requirementsMet)
        {
            this.StartBattleButtonBG.sprite = SpriteMap.GetSprite("button_main_action");
        }
        else
        {
            this.StartBattleButtonBG.sprite = SpriteMap.GetSprite("button_main_inactive");
        }

        return requirementsMet;
    }
    private void StartBattle()
    {
        if (!VerifySelections())
        {
            return;
        }

        // Cleared before the team size is checked, so all taps are ignored while the confirmation
        // alert is open or the match is queued.
        MultiplayerMenu.isReady = false;

        List<Guid> queuedCharacterIds = new List<Guid>();
        foreach (CharacterData charData in selectedCharacters)
        {
            if(charData != null)
            {
                queuedCharacterIds.Add(charData.CharacterGuid);
            }
        }

        // With one or two fighters the player must confirm: Yes goes on to StartBattleConfirmed,
        // and No runs CancelBattle to reopen the menu's taps.
        if (queuedCharacterIds.Count < 3)
        {
            Dictionary<string, Action> buttons = new Dictionary<string, Action>();
            buttons.Add(Localization.GetString(Localization.CommonStrings.Yes), this.StartBattleConfirmed);
            buttons.Add(Localization.GetString(Localization.CommonStrings.No), this.CancelBattle);
            ModalAlert.ShowAlert(Localization.GetString(Localization.CommonStrings.Are_you_sure), Localization.GetString(Localization.CommonStrings.Team_not_full), buttons);
        }
        else
        {
            this.StartBattleConfirmed();
        }
    }
    private void StartBattleConfirmed()
    {
        // Rebuilds the Guid list because the alert's Yes button calls this with no arguments;
        // empty slots are skipped, so the list holds one to three Guids.
        List<Guid> queuedCharacterIds = new List<Guid>();
        foreach (CharacterData charData in selectedCharacters)
        {
            if (charData != null)
            {
                queuedCharacterIds.Add(charData.CharacterGuid);
            }
        }

        // The boost goes out as stored, which is -1 when none is chosen.
        GameOperations.RequestEnqueueForMatch(queuedCharacterIds, this.selectedBoost);

        // isReady stays false here; MultiplayerQueue.OnCancelTapped sets it back to true.
        MultiplayerQueue.Show(TorlaNex.MightAndMayhem.Client.Models.BattleSystem.BattleTypes.Standard, Localization.GetString(3635));
    }
    private void CancelBattle()
    {
        MultiplayerMenu.isReady = true;
    }
    private List<CharacterData> GetUnselectedCharacters()
    {
        List<CharacterData> characters = new List<CharacterData>();

        // Offers every account character that is not already in a slot, using the list's Contains
        // check; unlike the restore in Awake, deployability is not checked here.
        foreach (CharacterData character in Account.account.CHaracters)
        {
            // Skip selected characters
            if (this.selectedCharacters.Contains(character))
            {
                continue;
            }

            characters.Add(character);
        }

        return characters;
    }

    // UI
    private void OnCharacterSelected(CharacterData character)
    {
        // A null result from the picker leaves the slot unchanged.
        if (character == null)
        {
            return;
        }

        // Writes into the slot remembered by OnCharacterTapped, replacing any fighter already
        // there.
        selectedCharacters[this.activeSlot] = character;

        this.UpdateCharacterSelections(this.activeSlot);
    }
    private void OnBattleBoostSelected(int boostId)
    {
        // Called both by the boost picker and by OnRemoveBoostTapped, which passes -1 to clear the
        // choice.
        this.selectedBoost = boostId;

        this.UpdateBoostSelection();
    }

    // Callbacks
    public void OnCharacterTapped(GameObject obj)
    {
        if (!isReady)
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("MenuClick");

        // Remembers which slot opened the picker, so OnCharacterSelected knows where to put the
        // result.
        this.activeSlot = obj.GetId();

        // The picker lists only characters that are not in any slot at that moment, so the same
        // character is not offered for a second slot.
        ModalSelectCharacter.Show(this.GetUnselectedCharacters(), this.OnCharacterSelected);
    }
    public void OnRemoveCharacterTapped(GameObject obj)
    {
        if (!isReady)
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("RemoveCharacter");

        int slot = obj.GetId();

        // Empties the slot; OnDestroy will then save it as an empty string.
        selectedCharacters[slot] = null;

        this.UpdateCharacterSelections(slot);
    }
    public void OnBoostTapped()
    {
        if (!isReady)
        {
            return;
        }

        // Offers only the boosts that the account holds at least one of.
        ModalSelectBattleBoost.Show(
            Account.BattleBoosts.Where(bb => bb.Value > 0).Select(bb => bb.Key).ToList(),
            this.OnBattleBoostSelected, true, true);
    }
    public void OnRemoveBoostTapped()
    {
        if (!isReady)
        {
            return;
        }

        this.OnBattleBoostSelected(-1);
    }
    public void OnStartBattleTapped()
    {
        if (!isReady)
        {
            return;
        }

        this.StartBattle();
    }
    public void ShowWorldMap()
    {
        if (!isReady)
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("MenuClick");

        BattleMapMenu.Show();
    }
    public void ShowBattleMenu()
    {
        if (!isReady)
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("MenuClick");

        BattleMenu.Show();
    }
    public void ShowChatMenu()
    {
        if (!isReady)
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("MenuClick");

        ChatMenu.Show();
    }
    public void ShowMainMenu()
    {
        if (!isReady)
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("MenuClick");

        MainMenu.Show();
    }
    public void ShowLeaderboards()
    {
        if (!isReady)
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("MenuClick");

        LeaderboardsMenu.Show();
    }
}

/*
 * Runs a fixed sequence of steps on the home screen, in which each step opens a modal and passes
 * the next method as its callback. Show stores a completion handler and displays the menu. Awake
 * subscribes to HomeSceneManager events, sets camera and manager flags, and loads scene "e0_3"
 * additively. Once that scene reports loaded, the chain runs through a dialogue, a chest, an
 * overlay, and a castle upgrade. It resumes only when HomeSceneManager raises its
 * upgrade-completed event, then continues through character unlock, dialogues, display-name entry
 * and a battle-button overlay that opens game mode selection. OnDestroy undoes the subscriptions
 * and the scene load, then invokes the stored handler.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;


public class MainMenu_Tutorial : UI_Menu
{
    public GameObject Content;
    public AnimatedText Gold;
    public AnimatedText Gems;
    public LocalizedText CastleLevel;
    public LocalizedText DisplayName;

    /// <summary>
    /// Set in Awake; Show and Hide use it to decide whether a menu is already up.
    /// </summary>
    public static MainMenu_Tutorial ActiveInstance;

    /// <summary>
    /// Static so it can be set in Show before any instance exists and read later in OnDestroy.
    /// </summary>
    private static System.Action CompletionHandler;

    public static void Show(System.Action completionHandler)
    {
        // A second Show while an instance exists is ignored, and its handler is dropped; the first
        // handler stays in place.
        if (ActiveInstance != null)
        {
            return;
        }

        CompletionHandler = completionHandler;

        MainMenu_Tutorial.Display("MainMenu_Tutorial", true);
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
        MainMenu_Tutorial.ActiveInstance = this;

        // Stays hidden until OnDisplayNameSet fills it in.
        DisplayName.gameObject.SetActive(false);

        // Each subscription to these static events is paired with a removal in OnDestroy; without
        // that, the static events would keep calling into a destroyed menu.
        HomeSceneManager.OnSceneLoaded += OnSceneLoaded;
        HomeSceneManager.OnTutorialUpgradeCompleted += OnUpgradeAllCompleted;

        // Both flags are set before the scene load below starts.
        HomeSceneCamera.IgnorePresets = true;
        HomeSceneManager.TutorialOverride = true;

        // Additive, so the menu's own scene stays loaded; the chain starts only when
        // HomeSceneManager raises OnSceneLoaded.
        UnityEngine.SceneManagement.SceneManager.LoadScene("e0_3", UnityEngine.SceneManagement.LoadSceneMode.Additive);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        HomeSceneManager.OnSceneLoaded -= OnSceneLoaded;
        HomeSceneManager.OnTutorialUpgradeCompleted -= OnUpgradeAllCompleted;

        // Undoes the additive load from Awake.
        UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync("e0_3");

        // UnloadSceneAsync returns at once, so the handler runs before the unload has finished.
        if (CompletionHandler != null)
        {
            CompletionHandler();
        }
    }

    private void OnSceneLoaded()
    {
        this.Content.SetActive(true);

        // Precondition: the active scene camera must carry a HomeSceneCamera_Orbit, since the
        // result is used without a null check.
        HomeSceneCamera_Orbit CameraOrbit = HomeSceneManager.ActiveSceneCamera.GetComponent<HomeSceneCamera_Orbit>();
        CameraOrbit.Distance = 700f;
        CameraOrbit.Yaw = 192f;
        CameraOrbit.Pitch = 10f;

        // Finishing this dialogue calls DropChest; this is the only dialogue here shown with
        // freezeTime false.
        ModalCharacterDialogue.Show(new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.Sorcerer, new string[] { Localization.GetString(3828), Localization.GetString(3829) }, Alignment.RIGHT) }, DropChest, freezeTime: false);

        Analytics.LogEvent("Tutorial", "Completed", "10. Main Menu Tutorial Intro Dialogue" );
    }

    private void DropChest()
    {
        // The chest holds 1000 gold and 100 gems; RebuildCastle is the callback.
        ModalChest.Show(new TreasureChest() {ChestType = ChestTypes.NORMAL, Gold = 1000, Gems = 100}, true, RebuildCastle, true);

        Analytics.LogEvent("Tutorial", "Completed", "11. Main Menu Tutorial Opening Chest" );
        
    }

    private void RebuildCastle()
    {
        // Display counters restart at zero and count up to the chest's 1000 gold and 100 gems,
        // while the account itself is credited 500 gold and 100 gems on the next lines.
        Gold.SetValue(0);
        Gold.AnimateValue(1000);
        Gems.SetValue(0);
        Gems.AnimateValue(100);
        Account.Gold += 500;
        Account.Gems += 100;

        // One textbox, one hitbox and one arrow: the 300x300 hitbox at bottom offset 333 is the
        // tap target, the arrow sits at offset 350, and completing the overlay calls
        // UpgradeButtonPressed.
        ModalTutorialOverlay.TutorialTextbox Textbox = new ModalTutorialOverlay.TutorialTextbox();
        Textbox.Anchor = Anchor.Center;
        Textbox.Position = new Vector2(100f, 120f);
        Textbox.Title = Localization.GetString(3831);
        Textbox.Info = Localization.GetString(3832);

        ModalTutorialOverlay.TutorialHitbox Hitbox = new ModalTutorialOverlay.TutorialHitbox();
        Hitbox.Anchor = Anchor.Bottom;
        Hitbox.Position = new Vector2(0, 333f);
        Hitbox.Size = new Vector2(300f, 300f);

        ModalTutorialOverlay.TutorialArrow Arrow = new ModalTutorialOverlay.TutorialArrow();
        Arrow.Anchor = Anchor.Bottom;
        Arrow.Position = new Vector2(0, 350f);

        ModalTutorialOverlay.Show(new ModalTutorialOverlay.TutorialOverlayInput()
        {
            Textboxes = new ModalTutorialOverlay.TutorialTextbox[] { Textbox },
            Hitboxes = new ModalTutorialOverlay.TutorialHitbox[] { Hitbox },
            Arrows = new ModalTutorialOverlay.TutorialArrow[] { Arrow },
            OnCompletedCallback = UpgradeButtonPressed
        });
    }

    private void UpgradeButtonPressed(ModalTutorialOverlay.TutorialOverlayOutput output)
    {
        // The overlay output is not read; only the purchase callback matters.
        ModalUpgradeCastle_Tutorial.Show(OnCastleUpgradePurchased);
    }

    private void OnCastleUpgradePurchased()
    {
        // Gold animates from 1000 down to 500, and the level label is set straight to "1". The
        // next step waits for HomeSceneManager to raise OnTutorialUpgradeCompleted, subscribed in
        // Awake, rather than for a callback.
        Gold.AnimateValue(500);
        CastleLevel.SetText("1");
        HomeSceneManager.ActiveInstance.TutorialUpgrade();

        Analytics.LogEvent("Tutorial", "Completed", "12. Main Menu Tutorial Castle Upgrade" );
    }

    private void OnUpgradeAllCompleted()
    {
        // The unlock list holds the single character id 27.
        ModalUnlockedCharacters.Show(new List<int>(){ 27 }, OnCharactersUnlocked);
    }

    private void OnCharactersUnlocked()
    {
        ModalCharacterDialogue.Show(new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.Bandit_Girl, new string[] { Localization.GetString(3834), Localization.GetString(3835) }, Alignment.RIGHT) }, RequestDisplayName, freezeTime: true);
    }

    private void RequestDisplayName()
    {
        // The event is logged when the dialog opens, before a name has been entered.
        ModalSetDisplayName.Show(OnDisplayNameSet);

        Analytics.LogEvent("Tutorial", "Completed", "13. Main Menu Tutorial Display Name Set" );
    }

    private void OnDisplayNameSet()
    {
        DisplayName.gameObject.SetActive(true);
        // Reads the name back from Account rather than from the dialog.
        DisplayName.SetText(Account.DisplayName, Account.DisplayNameLanguageId);
        ModalCharacterDialogue.Show(new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.Sorcerer, new string[] { Localization.GetString(3837), Localization.GetString(3838) }, Alignment.LEFT) }, TapBattleButton, freezeTime: true);
    }

    private void TapBattleButton()
    {
        // The hitbox, named "battle", is 240x180 at bottom offset 96, with the arrow above it at
        // 175; completing it calls BattleButtonPressed.
        ModalTutorialOverlay.TutorialHitbox Hitbox = new ModalTutorialOverlay.TutorialHitbox();
        Hitbox.Anchor = Anchor.Bottom;
        Hitbox.Position = new Vector2(0, 96f);
        Hitbox.Size = new Vector2(240f, 180f);
        Hitbox.Name = "battle";

        ModalTutorialOverlay.TutorialArrow Arrow = new ModalTutorialOverlay.TutorialArrow();
        Arrow.Anchor = Anchor.Bottom;
        Arrow.Position = new Vector2(0f, 175f);

        ModalTutorialOverlay.Show(new ModalTutorialOverlay.TutorialOverlayInput()
        {
            Hitboxes = new ModalTutorialOverlay.TutorialHitbox[] { Hitbox },
            Arrows = new ModalTutorialOverlay.TutorialArrow[] { Arrow },
            OnCompletedCallback = BattleButtonPressed
        });
    }

    private void BattleButtonPressed(ModalTutorialOverlay.TutorialOverlayOutput output)
    {
        SoundManager.ExecuteSoundEvent("MainMenuClick");

        Analytics.LogEvent("Tutorial", "Completed", "14. Main Menu Tutorial Completed");

        // Sets zone mode and zone 1 before opening game mode selection; this menu is not closed
        // here.
        Account.CurrentMapMode = Account.MapModes.ZONE;
        Account.CurrentZone = 1;
        ModalSelectGameMode.Show();
    }

    private void OnSelectCharacterDialogueCompleted()
    {
        // Subscribes before showing the selector so its event is caught; OnStartingCharactersSet
        // removes itself, so it handles one event only.
        GameOperations.OnStartingCharactersSet += OnStartingCharactersSet;
        ModalSelectStartingCharacters.Show();
    }

    private void OnStartingCharactersSet()
    {
        GameOperations.OnStartingCharactersSet -= OnStartingCharactersSet;

        // Collects the id of every character on the account, not just newly added ones.
        List<int> CharacterIds = new List<int>();
        foreach(CharacterData character in Account.account.CHaracters)
        {
            CharacterIds.Add(character.CharacterId);
        }

        ModalUnlockedCharacters.Show(CharacterIds, OnStartingCharactersShown);
    }

    private void OnStartingCharactersShown()
    {
        // The dialogue is picked by the group name that the selector recorded. "Humans", any
        // unmatched name and null all fall to the Knight_Errant line, and every branch continues
        // to the same handler.
        switch (ModalSelectStartingCharacters.TypeSelected)
        {
            case "Beasts":
                ModalCharacterDialogue.Show(new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.Sorcerer, new string[] { "So you're a furry eh?", "You better not have given me fleas..." }, Alignment.RIGHT) }, OnStartingCharactersShownDialogueCompleted, freezeTime: true);
                break;
            case "Dragons":
                ModalCharacterDialogue.Show(new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.Sorcerer, new string[] { "Sleeping with the enemy!", "Traitor..." }, Alignment.RIGHT) }, OnStartingCharactersShownDialogueCompleted, freezeTime: true);
                break;
            case "Magical":
                ModalCharacterDialogue.Show(new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.Sorcerer, new string[] { "Good luck with that bag of misfits..." }, Alignment.RIGHT) }, OnStartingCharactersShownDialogueCompleted, freezeTime: true);
                break;
            case "Goblins":
                ModalCharacterDialogue.Show(new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.Sorcerer, new string[] { "Fat, lazy, stupid...", "Does that about sum you up then?"}, Alignment.RIGHT) }, OnStartingCharactersShownDialogueCompleted, freezeTime: true);
                break;            
            case "Robots":
                ModalCharacterDialogue.Show(new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.QuestBot, new string[] { "Oh I didn't notice!", "Are you the new QB-1000 Model?", "Oh no... oh god..", "You aren't here to take my job are you?" }, Alignment.RIGHT) }, OnStartingCharactersShownDialogueCompleted, freezeTime: true);
                break;
            case "Humans":
            default:
                ModalCharacterDialogue.Show(new CharacterDialogue[] { new CharacterDialogue(DialogueCharacters.Knight_Errant, new string[] { "Good choice friend. We are honored fight with you!" }, Alignment.RIGHT) }, OnStartingCharactersShownDialogueCompleted, freezeTime: true);
                break;
        }        
    }

    private void OnStartingCharactersShownDialogueCompleted()
    {
        // Ends in the same state as BattleButtonPressed.
        Account.CurrentMapMode = Account.MapModes.ZONE;
        Account.CurrentZone = 1;
        ModalSelectGameMode.Show();
    }
}

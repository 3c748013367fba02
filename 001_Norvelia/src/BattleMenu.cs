/*
 * Runs the main battle-selection screen. Show opens one copy through UI_Menu.Display, and Awake
 * records it in ActiveInstance, sets the menu bars and toggles each mode's locked and unlocked
 * objects from Account flags. Awake then starts the scripted intro when tutorial progress is low,
 * and runs the password and display-name checks; if neither opens a modal, it requests pending
 * rewards, sets the event timer and picks at most one contextual tutorial or the daily reward
 * modal. Reward events fill a shared queue that a coroutine drains one modal at a time, waiting on
 * the static WaitingForReward flag. The mode buttons share the isReady flag so that repeated taps
 * are ignored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.AppUtilities;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using Facebook.Unity;

public class BattleMenu : UI_Menu
{
    /// <summary>
    /// Set in Awake. Both Show overloads do nothing while it is non-null, and the reward loops in
    /// ShowAccountRewards run only while it is non-null.
    /// </summary>
    public static BattleMenu ActiveInstance = null;

    public GameObject ArenaUnlocked;
    public GameObject ArenaLocked;

    public GameObject WorldEventsUnlocked;
    public GameObject WorldEventsLocked;

    public GameObject TournamentUnlocked;
    public GameObject TournamentLocked;

    public GameObject AlliancesUnlocked;
    public GameObject AlliancesLocked;

    public GameObject SalesGrid;
    public GameObject SaleTemplate;
    public GameObject WatchAdButton;
    public LocalizedText WorldEventTimer;
    public Transform DragPanel;

    /// <summary>
    /// Starts true and is cleared by a button handler once another menu has opened, or is about to
    /// open.
    /// </summary>
    private bool isReady = true;

    /// <summary>
    /// Set true after each reward modal is shown. Nothing in this class clears it while the loop
    /// waits, so the queue advances only when other code sets it false.
    /// </summary>
    public static bool WaitingForReward = false;
    /// <summary>
    /// True while ShowAccountRewards is running, so that new rewards join the queue instead of
    /// starting a second coroutine.
    /// </summary>
    private bool showingAccountRewards = false;
    /// <summary>
    /// Stays null until the first reward event arrives, then works as a first-in, first-out queue.
    /// Duplicates are filtered with Contains, which uses AccountReward equality.
    /// </summary>
    private List<AccountReward> accountRewards = null;
    /// <summary>
    /// Static, so it outlives the menu instance. Show() without an argument keeps the handler
    /// stored by an earlier Show(Action), and the last intro tutorial step invokes it.
    /// </summary>
    private static Action CompletionHandler;

    /// <summary>
    /// Static, so the registration prompt is offered at most once per process run, however many
    /// times this menu is rebuilt.
    /// </summary>
    private static bool hasShownRegistrationTutorial = false;

    #region Public Static Methods
    /// <summary>
    /// If a menu is already open, the handler is dropped and never stored.
    /// </summary>
    public static void Show(Action completionHandler)
    {
        if (ActiveInstance != null)
            return;
        CompletionHandler = completionHandler;
        UI_Menu.Display("BattleMenu", true);
    }

    public static void Show()
    {
        if (ActiveInstance != null)
            return;
        UI_Menu.Display("BattleMenu", true);
    }
    #endregion

    protected override void Awake()
    {
        base.Awake();
        ActiveInstance = this;

        MenuBarTopMain.Set(MenuBarTopMain.State.Default);
        MenuBarBottomMain.Set(MenuBarBottomMain.State.Menu, false);

        // Progress 4 or lower means the player has not finished the intro. The chain starts here,
        // but the code below still runs in this same call.
        if (Account.TutorialProgress <= 4)
            LoadIntroTutorial();

        // Static events keep a reference to this instance. OnDestroy removes both handlers.
        GameOperations.OnAccountRewardsReceived += OnAccountRewardsReceived;
        GameOperations.OnAccountRewardNotification += OnAccountRewardNotification;

        // The template stays hidden; CreateSaleNode activates each clone it makes.
        SaleTemplate.SetActive(false);

        ArenaUnlocked.SetActive(Account.ArenaAccessible);
        ArenaLocked.SetActive(!Account.ArenaAccessible);

        WorldEventsUnlocked.SetActive(Account.WorldEventsAccessible);
        WorldEventsLocked.SetActive(!Account.WorldEventsAccessible);

        TournamentUnlocked.SetActive(Account.AlliancesAccessible);
        TournamentLocked.SetActive(!Account.AlliancesAccessible);

        AlliancesUnlocked.SetActive(Account.AlliancesAccessible);
        AlliancesLocked.SetActive(!Account.AlliancesAccessible);

        WatchAdButton.SetActive(false);

        // A true result means a password or display-name modal was opened. The reward request, the
        // timer text and all tutorials are then skipped until the next Awake.
        if (!CheckForTempPassword())
        {
            // Replies come back through OnAccountRewardsReceived, which is why the subscription
            // above must come first.
            GameOperations.RequestPendingAccountRewards();

            // Update World Event Timer
            if (Account.WorldEventsAccessible
                && GameMetadata.CurrentWorldEventActive
                && Account.WorldEventWaveState == WorldEventWaveStates.WorldEventInProgress)
            {
                // An event wave in progress shows fixed localized text. Any other case shows
                // "label: remaining downtime", built from
                // GameMetadata.CurrentWorldEventDowntimeRemaining.
                WorldEventTimer.SetText(4872);
            }
            else
            {
                WorldEventTimer.SetText(String.Format("{0}: {1}", Localization.GetString(5198), DisplayUtils.TimespanToLocalizedString(GameMetadata.CurrentWorldEventDowntimeRemaining)));
            }

            // Show contextual tutorials
            if (!Account.ContextualTutorialHasCompleted(ContextualTutorials.BattleMap_CampaignUnlocked))
            {
                // The else-if chain runs at most one branch, in priority order. For example, an
                // account that holds crates but has not completed the campaign tutorial only gets
                // that tutorial marked here, and the barracks prompt waits for a later Awake.
                Tutorial_CampaignUnlocked();
            }
            else if (!Account.ContextualTutorialHasCompleted(ContextualTutorials.BarracksVisited)
                && (Account.account.StandardCharacterCrates > 0 || Account.account.PremiumCharacterCrates > 0 || Account.account.EliteCharacterCrates > 0))
            {
                Tutorial_EnterBarracks();
            }
            else if (!Account.ContextualTutorialHasCompleted(ContextualTutorials.BattleMap_ArenaUnlocked)
                && Account.ArenaAccessible)
            {
                Tutorial_ArenaUnlocked();
            }
            else if (Account.WorldEventsAccessible
                && !Account.ContextualTutorialHasCompleted(ContextualTutorials.BattleMap_WorldEventsUnlocked)
                && Account.WorldEventsAccessible)
            {
                Tutorial_WorldEventsUnlocked();
            }
            else if (!Account.ContextualTutorialHasCompleted(ContextualTutorials.BattleMap_AlliancesUnlocked)
                && Account.AlliancesAccessible)
            {
                Tutorial_AlliancesUnlocked();
            }
            else if (Account.TutorialProgress > 4
                && Account.account.DailyRewardOptions != null
                && Account.account.DailyRewardOptions.Count > 0)
            {
                // Shown only after the intro (progress above 4), and only when the server sent at
                // least one option.
                DailyRewardModal.Show();
            }
            else if (!AuthManager.IsRegistered
                && Account.TutorialProgress > 4
                && !Account.ContextualTutorialHasCompleted(ContextualTutorials.MainMenu_Registration)
                && !hasShownRegistrationTutorial)
            {
                // Needs an unregistered account that is past the intro, has not completed this
                // tutorial and has not already been prompted in this process run.
                Tutorial_Registration();
            }
        }

        SoundManager.ExecuteSoundEvent("TallyMusicCompleted");
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // These removals balance the subscriptions in Awake. Without them, a destroyed menu would
        // still receive reward events.
        GameOperations.OnAccountRewardsReceived -= OnAccountRewardsReceived;
        GameOperations.OnAccountRewardNotification -= OnAccountRewardNotification;
    }

    #region Account Rewards

    /// <summary>
    /// Takes the front reward, shows its modal, then waits one frame at a time until
    /// WaitingForReward turns false. Rewards added by the handlers during the wait are appended to
    /// the same list, and the outer loop picks them up. The coroutine ends when the queue is empty
    /// or the menu is gone.
    /// </summary>
    private IEnumerator ShowAccountRewards()
    {
        // An empty or absent queue returns at once and leaves showingAccountRewards false.
        if (accountRewards == null || accountRewards.Count == 0)
            yield break;

        showingAccountRewards = true;
        WaitingForReward = false;
        while (ActiveInstance != null && accountRewards.Count > 0)
        {
            AccountReward ar = accountRewards[0];
            // Remove deletes the first equal element, which here is index 0.
            accountRewards.Remove(ar);

            ModalClaimAccountReward.Show(ar);

            //	Wait until we've claimed before continuing.
            WaitingForReward = true;
            while (ActiveInstance != null && WaitingForReward)
                yield return null;
        }
        // Also reached when ActiveInstance goes null during a wait; the rewards still queued are
        // then left unshown.
        showingAccountRewards = false;
    }

    /// <summary>
    /// Merges a batch into the queue, skipping rewards already queued. Contains only sees rewards
    /// that are still waiting, so a reward that was already shown and removed would be added again.
    /// Example: a batch [A, B] while A is queued appends only B.
    /// </summary>
    private void OnAccountRewardsReceived(List<AccountReward> rewards)
    {
        if (accountRewards == null)
            accountRewards = new List<AccountReward>();
        foreach (var a in rewards)
        {
            if (!accountRewards.Contains(a))
                accountRewards.Add(a);
        }

        if (showingAccountRewards)
            return;
        // Started only when no drain is running; a running drain picks up the new entries by
        // itself.
        StartCoroutine(ShowAccountRewards());
    }

    /// <summary>
    /// Same merge as above for a single reward pushed by a notification.
    /// </summary>
    private void OnAccountRewardNotification(AccountReward reward)
    {
        if (accountRewards == null)
            accountRewards = new List<AccountReward>();

        if (accountRewards.Contains(reward))
            return;
        accountRewards.Add(reward);
        if (showingAccountRewards)
            return;
        StartCoroutine(ShowAccountRewards());
    }

    #endregion

    #region Sale Notifications
    /// <summary>
    /// Clears the grid, orders a copy of the sales by EndDate (soonest first) and builds nodes for
    /// sales running right now, with strict comparisons at both ends. At most five are built: seven
    /// active sales give the five that end soonest.
    /// </summary>
    private void RebuildSales()
    {
        DestroyImmediateChildren(SalesGrid);

        List<Transform> nodes = new List<Transform>();

        List<Sale> sales = GameMetadata.Sales.ToList();
        sales.Sort((x, y) => { return x.EndDate.CompareTo(y.EndDate); });
        foreach (var sale in sales)
        {
            if (sale.StartDate < ServerTime.Now
                && sale.EndDate > ServerTime.Now)
                nodes.Add(CreateSaleNode(sale));
            // The count is checked after adding, so the loop stops as soon as the fifth node
            // exists.
            if (nodes.Count >= 5)
                break;
        }
    }

    /// <summary>
    /// Clones the hidden template, activates the clone and places it beside the template under the
    /// same parent. Local position and scale are copied after SetParent because SetParent keeps the
    /// world transform by default.
    /// </summary>
    private Transform CreateSaleNode(Sale data)
    {
        // Create the new node.
        GameObject go = GameObject.Instantiate(SaleTemplate);
        go.SetActive(true);

        // Parent and transform
        Transform t = go.transform;
        Transform tp = SaleTemplate.transform;
        t.SetParent(tp.parent);
        t.localPosition = tp.localPosition;
        t.localScale = tp.localScale;

        // Set Game Object
        MainMenuSaleNotification sg = go.GetComponent<MainMenuSaleNotification>();
        // A template without a MainMenuSaleNotification component still produces an empty node.
        if (sg != null)
            sg.Set(data);

        return t;
    }
    #endregion

    #region Authentication

    /// <summary>
    /// Checks the temporary password first. Its modal calls CheckForTempDisplayName when it closes,
    /// so both fixes can run in one visit. The name test treats "Player" in any letter case as
    /// needing an update.
    /// </summary>
    private bool CheckForTempPassword()
    {
        if (AuthManager.AuthConfig.IsTempPassword)
        {
            ModalChangePassword.Show(CheckForTempDisplayName);
            return true;
        }

        if (Account.account.RequiresNameUpdate || Account.DisplayName.ToLower() == "player")
        {
            CheckForTempDisplayName();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Checks again at call time, so a name already fixed by then shows no modal.
    /// </summary>
    private void CheckForTempDisplayName()
    {
        if (Account.account.RequiresNameUpdate || Account.DisplayName.ToLower() == "player")
            ModalSetDisplayName.Show(null);
    }

    #endregion

    #region Battle Menu Buttons

    public void CampaignButtonPressed()
    {
        // isReady blocks double taps. It is never reset in this class: the buttons that clear it
        // open a menu that replaces this one.
        if (!isReady)
            return;
        isReady = false;

        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        if (Account.WorldEventsAccessible)
            // Show the world map (which may switch to the Battle Map or World Event)
            WorldMapMenu.Show();
        else
            // Skip to the battle map
            BattleMapMenu.Show();
    }

    public void CampaignLockedButtonPressed()
    {

    }

    /// <summary>
    /// isReady is cleared only when MultiplayerMenu.Show reports success, so a refused open can be
    /// retried by tapping again.
    /// </summary>
    public void ArenaButtonPressed()
    {
        if (!isReady)
            return;

        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        if (MultiplayerMenu.Show())
            isReady = false;
    }

    public void ArenaLockedButtonPressed()
    {
        
    }

    public void WorldEventButtonPressed()
    {
        if (!isReady)
            return;

        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        // The world event menu opens over this one and refuses a second copy, so isReady stays
        // true. If any condition fails, or the menu refuses to open, the downtime alert is shown.
        if (!(Account.WorldEventsAccessible
            && GameMetadata.CurrentWorldEventActive
            && Account.WorldEventWaveState == WorldEventWaveStates.WorldEventInProgress
            && WorldEventMenu.Show()))
            ModalAlert.ShowAlert(
                Localization.GetString(2781), 
                String.Format("{0} {1}", 
                    Localization.GetString(2795), 
                    DisplayUtils.TimespanToLocalizedString(GameMetadata.CurrentWorldEventDowntimeRemaining)), 
                (Action)null);
    }

    public void WorldEventLockedButtonPressed()
    {

    }

    /// <summary>
    /// Same pattern as the arena button: the flag is cleared only if the draft menu actually opens.
    /// </summary>
    public void EliteTournamentButtonPressed()
    {
        if (!isReady)
            return;

        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        if (DraftBattleMenu.Show())
            isReady = false;
    }

    public void EliteTournamentLockedButtonPressed()
    {

    }

    /// <summary>
    /// Same pattern as the arena button, using AllianceMenu.Show(false).
    /// </summary>
    public void AllianceButtonPressed()
    {
        if (!isReady)
            return;

        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        if (AllianceMenu.Show(false))
            isReady = false;
    }

    public void AllianceLockedButtonPressed()
    {

    }

    /// <summary>
    /// Unlike the other buttons, this one clears isReady unconditionally before opening the
    /// treasure shop.
    /// </summary>
    public void WatchAdButtonTapped()
    {
        if (!isReady)
            return;
        isReady = false;
        ShopMenu_Treasure.Show();
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
    }
    #endregion

    #region Intro Definition

    /// <summary>
    /// Starts the intro chain. Each step passes the next step as its modal's completion callback:
    /// dialogue, DropChest, CompleteChestDrop, OnUpgradeAllCompleted, unlocked characters,
    /// OnCharactersUnlocked, RequestDisplayName, OnDisplayNameSet, TapBattleButton, and finally
    /// CampaignButtonPressed(output).
    /// </summary>
    private void LoadIntroTutorial()
    {
        ModalCharacterDialogue.Show(
            new CharacterDialogue[]
            {
                new CharacterDialogue(DialogueCharacters.Sorcerer, new string[] { Localization.GetString(3828) }, Alignment.LEFT),
                new CharacterDialogue(DialogueCharacters.Knight_Errant, new string[] { Localization.GetString(3829) }, Alignment.RIGHT),
            },
            DropChest, false);

        // Logged when the dialogue opens, not when the player finishes it.
        Analytics.LogEvent("Tutorial", "Completed", "10. Main Menu Tutorial Intro Dialogue", 0L);
    }

    /// <summary>
    /// The chest shows 500 gold and 100 gems. CompleteChestDrop adds those same amounts, so the two
    /// must be changed together.
    /// </summary>
    private void DropChest()
    {
        ModalChest.Show(
            new TreasureChest()
            {
                ChestType = ChestTypes.NORMAL,
                Gold = 500,
                Gems = 100
            },
            true,
            CompleteChestDrop,
            true);

        Analytics.LogEvent("Tutorial", "Completed", "11. Main Menu Tutorial Opening Chest", 0L);
    }

    /// <summary>
    /// Animates both counters from 0 up to the chest amounts whatever the previous balance, then
    /// adds the amounts to the account. Example: gold animates 0 to 500, and Account.Gold rises by
    /// 500.
    /// </summary>
    private void CompleteChestDrop()
    {
        // Direct updates on our resources
        AnimatedText text = MenuBarBottomMain.instance.GoldText;
        text.SetValue(0);
        text.AnimateValue(500);

        // Direct updates on our gems
        text = MenuBarBottomMain.instance.GemsText;
        text.SetValue(0);
        text.AnimateValue(100);

        // Update account.
        Account.Gold += 500;
        Account.Gems += 100;

        OnUpgradeAllCompleted();
    }

    private void OnUpgradeAllCompleted()
    {
        // Shows the unlock modal for the single id in the list, then continues the chain.
        ModalUnlockedCharacters.Show(
            new List<int>() {
                27
            },
            OnCharactersUnlocked);
    }

    private void OnCharactersUnlocked()
    {
        ModalCharacterDialogue.Show(
            new CharacterDialogue[] {
                new CharacterDialogue(DialogueCharacters.Bandit_Girl, new string[] { Localization.GetString(3834), Localization.GetString(3835)}, Alignment.LEFT),
            },
            RequestDisplayName, 
            true);
    }

    private void RequestDisplayName()
    {
        ModalSetDisplayName.Show(OnDisplayNameSet);

        Analytics.LogEvent("Tutorial", "Completed", "13. Main Menu Tutorial Display Name Set", 0L);
    }

    private void OnDisplayNameSet()
    {
        ModalCharacterDialogue.Show(
            new CharacterDialogue[] 
            { 
                new CharacterDialogue(DialogueCharacters.Sorcerer, new string[] { Localization.GetString(3837), Localization.GetString(3838) }, Alignment.LEFT),
            }, 
            TapBattleButton, 
            true);
    }

    /// <summary>
    /// Puts a bottom-anchored hitbox and arrow over the battle button. Tapping the hitbox completes
    /// the overlay and calls the CampaignButtonPressed overload that takes an output argument.
    /// </summary>
    private void TapBattleButton()
    {
        ModalTutorialOverlay.TutorialHitbox battleHitbox = new ModalTutorialOverlay.TutorialHitbox();
        battleHitbox.Anchor = Anchor.Bottom;
        battleHitbox.Position = new Vector2(-318, 357);
        battleHitbox.Size = new Vector2(330, 540);
        battleHitbox.Name = "battle";

        ModalTutorialOverlay.TutorialArrow battleArrow = new ModalTutorialOverlay.TutorialArrow();
        battleArrow.Anchor = Anchor.Bottom;
        battleArrow.Position = new Vector2(-306, 600);

        ModalTutorialOverlay.Show(new ModalTutorialOverlay.TutorialOverlayInput()
        {
            Hitboxes = new ModalTutorialOverlay.TutorialHitbox[] { battleHitbox },
            Arrows = new ModalTutorialOverlay.TutorialArrow[] { battleArrow },
            OnCompletedCallback = CampaignButtonPressed
        });
    }

    /// <summary>
    /// Sets the map mode and zone before checking isReady, so they change even if a tap has already
    /// cleared the flag. The mission call takes the first three characters, and GetRange throws if
    /// the account has fewer than three.
    /// </summary>
    private void CampaignButtonPressed(ModalTutorialOverlay.TutorialOverlayOutput output)
    {
        SoundManager.ExecuteSoundEvent("MainMenuClick");

        Analytics.LogEvent("Tutorial", "Completed", "14. Main Menu Tutorial Completed", 0L);

        //Make sure we start the PvE tutorial
        Account.CurrentMapMode = Account.MapModes.ZONE;
        Account.CurrentZone = 1;

        if (!isReady)
            return;

        isReady = false;
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        Analytics.LogEvent("Tutorial", "Selected", "PvE", 0L);
        Account.StartMission(1, 1, 0, Account.account.CHaracters.GetRange(0, 3));

        // Go down the chain of events
        if (CompletionHandler != null)
            CompletionHandler();
    }
    #endregion

    #region Contextual Tutorials
    private void Tutorial_Registration()
    {
        // Only show one version of the tutorial per session. Otherwise, we'll flood the player.
        hasShownRegistrationTutorial = true;

        // Let's not show this variation every time.
        if (!PlayerPrefs.HasKey("LRR"))
            PlayerPrefs.SetInt("LRR", 0);

        // The stored counter cycles 0, 1, 2, 0. Only 0 shows the dialogue, so the prompt appears
        // on every third eligible visit. Trace: a stored 0 shows it and stores 1; then 1 skips and
        // stores 2; then 2 skips and stores 0.
        var CurrentReminderLevel = PlayerPrefs.GetInt("LRR");
        if (CurrentReminderLevel != 0)
        {
            Debug.Log(string.Format("Ignoring Registration Tutorial for now [{0}].", CurrentReminderLevel));
        }
        else
        {
            ModalCharacterDialogue.Show(
                new CharacterDialogue[]
                {
                    new CharacterDialogue(DialogueCharacters.Shield_Keeper, new string[] { Localization.GetString(3816), Localization.GetString(3817), Localization.GetString(3818)}, Alignment.LEFT)
                },
                Tutorial_Registration_2, true);
        }
        PlayerPrefs.SetInt("LRR", (CurrentReminderLevel + 1) % 3);
    }

    /// <summary>
    /// Opens registration, with separate dialogues for success and failure.
    /// </summary>
    private void Tutorial_Registration_2()
    {
        ModalRegisterAccount.Show(Tutorial_RegistrationSuccess, Tutorial_RegistrationFailed);
    }

    private void Tutorial_RegistrationSuccess()
    {
        ModalCharacterDialogue.Show(
            new CharacterDialogue[]
            {
                new CharacterDialogue(DialogueCharacters.Shield_Keeper, new string[] { Localization.GetString(3819) }, Alignment.RIGHT)
            },
            null, true);
    }

    private void Tutorial_RegistrationFailed()
    {
        ModalCharacterDialogue.Show(
            new CharacterDialogue[]
            {
                new CharacterDialogue(DialogueCharacters.Shield_Keeper, new string[] { Localization.GetString(3822), Localization.GetString(3823), Localization.GetString(3824) }, Alignment.RIGHT)
            },
            null, true);
    }

    /// <summary>
    /// Marks the tutorial complete without showing anything, which lets the Awake chain move on to
    /// the next tutorial on a later visit.
    /// </summary>
    private void Tutorial_CampaignUnlocked()
    {
        Account.ContextualTutorialCompleted(ContextualTutorials.BattleMap_CampaignUnlocked);
    }

    /// <summary>
    /// Has the overlay-callback signature: it marks the same tutorial complete and then opens the
    /// battle map.
    /// </summary>
    private void Tutorial_CampaignUnlocked_2(ModalTutorialOverlay.TutorialOverlayOutput output)
    {
        Account.ContextualTutorialCompleted(ContextualTutorials.BattleMap_CampaignUnlocked);
        BattleMapMenu.Show();
    }

    /// <summary>
    /// The tutorial is recorded as complete only in the dialogue's callback, so closing the app
    /// mid-dialogue leaves it pending for the next Awake.
    /// </summary>
    private void Tutorial_ArenaUnlocked()
    {
        ModalCharacterDialogue.Show(
            new CharacterDialogue[]
            {
                new CharacterDialogue(DialogueCharacters.Priestess, new string[] { Localization.GetString(272), Localization.GetString(273) }, Alignment.RIGHT)
            },
            Tutorial_ArenaUnlocked_2, true);
    }

    private void Tutorial_ArenaUnlocked_2()
    {
        Account.ContextualTutorialCompleted(ContextualTutorials.BattleMap_ArenaUnlocked);
    }

    /// <summary>
    /// Offered only while the account holds crates. After the dialogue, an overlay points at the
    /// barracks button.
    /// </summary>
    private void Tutorial_EnterBarracks()
    {
        ModalCharacterDialogue.Show(
            new CharacterDialogue[]
            {
                new CharacterDialogue(DialogueCharacters.Priestess, new string[] { Localization.GetString(5457), Localization.GetString(5458) }, Alignment.RIGHT)
            },
            Tutorial_EnterBarracks_2, true);
    }

    private void Tutorial_EnterBarracks_2()
    {
        ModalTutorialOverlay.TutorialArrow c1 = new ModalTutorialOverlay.TutorialArrow();
        c1.Anchor = Anchor.Bottom;
        c1.Position = new Vector2(-375, 78);

        // The bottom-anchored hitbox sits under the arrow. Tapping it completes the overlay and
        // calls Tutorial_EnterBarracks_3.
        ModalTutorialOverlay.TutorialHitbox h1 = new ModalTutorialOverlay.TutorialHitbox();
        h1.Anchor = Anchor.Bottom;
        h1.Position = new Vector2(-375, 0);
        h1.Size = new Vector2(180, 120);
        h1.Name = "barracks";

        ModalTutorialOverlay.Show(new ModalTutorialOverlay.TutorialOverlayInput()
        {
            Arrows = new ModalTutorialOverlay.TutorialArrow[] { c1 },
            Hitboxes = new ModalTutorialOverlay.TutorialHitbox[] { h1 },
            OnCompletedCallback = Tutorial_EnterBarracks_3,
        });
    }

    private void Tutorial_EnterBarracks_3(ModalTutorialOverlay.TutorialOverlayOutput output)
    {
        // Marked before pressing barracks, because pressing it replaces this menu.
        Account.ContextualTutorialCompleted(ContextualTutorials.BarracksVisited);
        MenuBarBottomMain.instance.BarracksPressed();
    }

    /// <summary>
    /// Same two-step pattern: a dialogue, then its callback records completion.
    /// </summary>
    private void Tutorial_WorldEventsUnlocked()
    {
        ModalCharacterDialogue.Show(
            new CharacterDialogue[]
            {
                new CharacterDialogue(DialogueCharacters.Priestess, new string[] { Localization.GetString(274), Localization.GetString(275) }, Alignment.RIGHT)
            },
            Tutorial_WorldEventsUnlocked_2, true);
    }

    private void Tutorial_WorldEventsUnlocked_2()
    {
        Account.ContextualTutorialCompleted(ContextualTutorials.BattleMap_WorldEventsUnlocked);
    }

    /// <summary>
    /// Same dialogue-then-record pattern, recording the tournament tutorial.
    /// </summary>
    private void Tutorial_TournamentUnlocked()
    {
        ModalCharacterDialogue.Show(
            new CharacterDialogue[]
            {
                new CharacterDialogue(DialogueCharacters.Priestess, new string[] { Localization.GetString(276), Localization.GetString(277) }, Alignment.RIGHT)
            },
            Tutorial_TournamentUnlocked_2, true);
    }

    private void Tutorial_TournamentUnlocked_2()
    {
        Account.ContextualTutorialCompleted(ContextualTutorials.BattleMap_TournamentUnlocked);
    }

    /// <summary>
    /// Same dialogue-then-record pattern, recording the alliances tutorial.
    /// </summary>
    private void Tutorial_AlliancesUnlocked()
    {
        ModalCharacterDialogue.Show(
            new CharacterDialogue[]
            {
                new CharacterDialogue(DialogueCharacters.Priestess, new string[] { Localization.GetString(278), Localization.GetString(279) }, Alignment.RIGHT)
            },
            Tutorial_AlliancesUnlocked_2, true);
    }

    private void Tutorial_AlliancesUnlocked_2()
    {
        Account.ContextualTutorialCompleted(ContextualTutorials.BattleMap_AlliancesUnlocked);
    }
    #endregion
}

/*
 * Runs the results screen shown after a campaign battle, from an animated star intro through loot
 * counting to the buttons that lead to the next step. Awake hides and zeroes every widget and
 * builds one tally node per account character on the team. It then starts the victory or defeat
 * coroutine, which hands off to ShowTally, then ShowCharacters, which ends in
 * UpdateMissionButtons. Dialogue, chest and level-up pauses are all coordinated through the one
 * sequenceReady flag: it is cleared before a wait and set by the NextSequence callback. Battle
 * data and results are always read from BattleSystem.CurrentBattle, and the replay and
 * next-mission paths relaunch only troops that are still deployable.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BattleResults_Campaign : UI_Menu
{
    public LocalizedText MissionName;
    public LocalizedText MissionStatus;
    public LocalizedText TroopDetails;
    /// <summary>
    /// Both counters are set to zero in Awake and animated up to the summed gold and orb totals
    /// late in ShowTally.
    /// </summary>
    public AnimatedText LootGold;
    public AnimatedText LootOrbs;

    /// <summary>
    /// Main-panel banners start transparent and are faded in and scaled down from five times their
    /// size by ShowTally.
    /// </summary>
    public LocalizedText Flawless;
    public LocalizedText Victory;
    public LocalizedText Defeat;

    /// <summary>
    /// Awake reads the starburst's scene scale, resets it to one and tweens back to that scale over
    /// 0.15 seconds.
    /// </summary>
    public Image Starburst;
    public Image Star1;
    public Image Star2;
    public Image Star3;

    /// <summary>
    /// VictorySequence enables these together with their intro twins, so the earned star count is
    /// already shown when the main panel slides in.
    /// </summary>
    public Image Star1_Filled;
    public Image Star2_Filled;
    public Image Star3_Filled;

    /// <summary>
    /// Intro banners are faded in and scaled down from ten times their size while the intro panel
    /// is on screen.
    /// </summary>
    public LocalizedText Intro_Flawless;
    public LocalizedText Intro_Victory;
    public LocalizedText Intro_Defeat;

    public Image Intro_Star1;
    public Image Intro_Star2;
    public Image Intro_Star3;

    public Image Intro_Star1_Filled;
    public Image Intro_Star2_Filled;
    public Image Intro_Star3_Filled;

    /// <summary>
    /// Update toggles these every frame between the enabled and disabled look and pulses the
    /// background while the Next action is available.
    /// </summary>
    public Image NextButtonEnabled;
    public Image NextButtonDisabled;
    public Image NextButtonBackground;

    /// <summary>
    /// Inactive prototype; AddTallyCharacterNode clones it, and only the clones are activated.
    /// </summary>
    public GameObject CharacterTemplate;

    public GameObject ContinueButton;
    public GameObject NextButton;
    public GameObject RetryButton;
    public GameObject MapButton;
    public GameObject TapToContinue;

    /// <summary>
    /// Main_Panel is parked two screen heights below its resting spot in Awake and slides to local
    /// zero in ShowTally; Intro_Panel slides up out of view before that.
    /// </summary>
    public GameObject Main_Panel;
    public GameObject Intro_Panel;

    public Transform BackgroundContainer;

    /// <summary>
    /// Loading-screen background that is created only when no BattleManager instance exists.
    /// </summary>
    private RectTransform ActiveBackground;

    private int specialOfferId;

    /// <summary>
    /// Phase of the sine pulse on the Next button background, advanced in Update and reset to zero
    /// when pulsing stops.
    /// </summary>
    private float elapsedTime;

    /// <summary>
    /// Cached from the results in Awake so Update can check it every frame without a lookup.
    /// </summary>
    private bool isVictory;

    /// <summary>
    /// Assigned in Awake; Show and Hide use it to decide whether a screen is already up.
    /// </summary>
    public static BattleResults_Campaign ActiveInstance;

    /// <summary>
    /// Opens the screen only if no instance is registered, so a second call while it is visible
    /// does nothing.
    /// </summary>
    public static void Show()
    {
        // Only allow one instance
        if (ActiveInstance != null)
        {
            return;
        }

        Display("BattleResults_Campaign", true);
    }

    /// <summary>
    /// Closes the registered instance if one exists; with none registered the call is a no-op.
    /// </summary>
    public static void Hide()
    {
        // Nothing to do if we're not visible
        if (ActiveInstance == null)
        {
            return;
        }

        ActiveInstance.Close();
    }

    /// <summary>
    /// Registration comes right after base.Awake so Show and Hide see this instance before the
    /// sequence coroutines start.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        ActiveInstance = this;

        // Setup the top & bottom bars
        MenuBarTopMain.Set(MenuBarTopMain.State.Tally);
        MenuBarBottomMain.Set(MenuBarBottomMain.State.Tally, false);

        // The results entry is looked up by the local account ID; its Losses list drives the troop
        // text, star count and flawless banner.
        BattleResultsAccountModel playerModel = BattleSystem.CurrentBattle.BattleResults.GetAccountModel(Account.AccountID);

        // A tally background is built only when no battle scene is loaded, and any earlier copy is
        // destroyed first so at most one exists.
        if (BattleManager.Instance == null && BackgroundContainer != null)
        {
            if (ActiveBackground != null) { Destroy(ActiveBackground.gameObject); }
            GameObject copy = Instantiate(Resources.Load("UI/LoadingScreens/Tally") as GameObject);
            ActiveBackground = copy.GetComponent<RectTransform>();
            ActiveBackground.SetParent(BackgroundContainer);
            ActiveBackground.localScale = Vector3.one;
            ActiveBackground.anchoredPosition = Vector2.zero;
            ActiveBackground.sizeDelta = Vector2.zero;
        }

        // Every element is hidden or made transparent here so the coroutines can reveal each one
        // with its own tween.
        Main_Panel.transform.localPosition = new Vector3(0, -Screen.height * 2, 0);
        Main_Panel.SetActive(false);
        Intro_Panel.SetActive(false);

        CharacterTemplate.SetActive(false);

        ContinueButton.SetActive(false);
        NextButton.SetActive(false);
        RetryButton.SetActive(false);
        MapButton.SetActive(false);

        TapToContinue.SetActive(false);

        MissionName.alpha = 0;
        MissionStatus.alpha = 0;

        LootOrbs.Label.alpha = 0;
        LootGold.Label.alpha = 0;

        LootGold.SetValue(0);
        LootOrbs.SetValue(0);

        Intro_Victory.alpha = 0;
        Intro_Flawless.alpha = 0;
        Intro_Defeat.alpha = 0;

        Victory.alpha = 0;
        Flawless.alpha = 0;
        Defeat.alpha = 0;

        DisplayUtils.SetAlpha(Starburst, 0);

        DisplayUtils.SetAlpha(Intro_Star1, 0);
        DisplayUtils.SetAlpha(Intro_Star2, 0);
        DisplayUtils.SetAlpha(Intro_Star3, 0);

        Intro_Star1_Filled.enabled = false;
        Intro_Star2_Filled.enabled = false;
        Intro_Star3_Filled.enabled = false;

        Star1_Filled.enabled = false;
        Star2_Filled.enabled = false;
        Star3_Filled.enabled = false;

        // Any loss at all selects the defeated-troops text; an empty Losses list selects the other
        // one.
        TroopDetails.SetText(playerModel.Losses.Count > 0 ? LocalizationKeys.Results_TroopDetails_Defeated : LocalizationKeys.Results_TroopDetails_NoDefeated);

        Vector3 scale = Starburst.transform.localScale;
        Starburst.transform.localScale = Vector3.one;
        LeanTween.scale(Starburst.gameObject, scale, 0.15f);

        // The name is set only when the mission exists in metadata. Difficulty 2 or 3 appends the
        // matching suffix, any other value appends nothing.
        if (GameMetadata.Missions.ContainsKey(BattleSystem.CurrentBattle.BattleResults.MissionID))
        {
            Mission mission = GameMetadata.Missions[BattleSystem.CurrentBattle.BattleResults.MissionID];
            string difficultyStr = string.Empty;
            if (BattleSystem.CurrentBattle.BattleResults.Difficulty == 2)
                difficultyStr = Localization.GetString(LocalizationKeys.ModalBattleBoast_Heroic);
            else if (BattleSystem.CurrentBattle.BattleResults.Difficulty == 3)
                difficultyStr = Localization.GetString(LocalizationKeys.ModalBattleBoast_Legendary);
            MissionName.SetText(Localization.GetString(mission.NameId) + difficultyStr);
        }

        // The nodes must exist before the coroutines start, because ShowCharacters walks
        // TallyCharacters.
        BuildTallyCharacters();

        // Both branches end in ShowTally; only the intro before it differs.
        isVictory = playerModel.Victory;

        if (playerModel.Victory)
        {
            MissionStatus.SetText(LocalizationKeys.Results_Victory);
            StartCoroutine(VictorySequence());
        }
        else
        {
            MissionStatus.SetText(LocalizationKeys.Results_Stage2_Defeated);
            StartCoroutine(DefeatSequence());
        }
    }

    /// <summary>
    /// Unloading the battle here ties the battle scene's lifetime to this screen.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        BattleManager.Unload();
    }

    /// <summary>
    /// Brings in the three empty intro stars 0.1 seconds apart, shows the victory and maybe
    /// flawless banners, fills stars by losses, then waits for any boss dialogue before the tally.
    /// </summary>
    private IEnumerator VictorySequence()
    {
        Intro_Panel.SetActive(true);

        BattleResultsAccountModel player = BattleSystem.CurrentBattle.BattleResults.GetAccountModel(Account.AccountID);

        Transform is1t = Intro_Star1.transform;
        Transform is2t = Intro_Star2.transform;
        Transform is3t = Intro_Star3.transform;

        // Each star grows from a tenth of its scene scale with an overshooting ease while fading
        // in.
        LeanTween.alpha(Intro_Star1.gameObject, 1, 0.2f);
        LeanTween.scale(Intro_Star1.gameObject, is1t.localScale, 0.2f).setFrom(is1t.localScale * 0.1f).setEase(LeanTweenType.easeOutBack);
        yield return new WaitForSeconds(0.1f);
        LeanTween.alpha(Intro_Star2.gameObject, 1, 0.2f);
        LeanTween.scale(Intro_Star2.gameObject, is2t.localScale, 0.2f).setFrom(is2t.localScale * 0.1f).setEase(LeanTweenType.easeOutBack);
        yield return new WaitForSeconds(0.1f);
        LeanTween.alpha(Intro_Star3.gameObject, 1, 0.2f);
        LeanTween.scale(Intro_Star3.gameObject, is3t.localScale, 0.2f).setFrom(is3t.localScale * 0.1f).setEase(LeanTweenType.easeOutBack);
        yield return new WaitForSeconds(0.1f);

        SoundManager.ExecuteSoundEvent("OnResults");
        LeanTween.alpha(Intro_Victory.gameObject, 1, 0.2f);
        LeanTween.scale(Intro_Victory.gameObject, Intro_Victory.cachedTransform.localScale, 0.2f).setFrom(Intro_Victory.cachedTransform.localScale * 10);

        // The flawless banner follows the victory banner by 0.1 seconds only when no troop was
        // lost.
        if (player.Losses.Count == 0)
        {
            yield return new WaitForSeconds(0.1f);
            SoundManager.ExecuteSoundEvent("OnResults");
            LeanTween.alpha(Intro_Flawless.gameObject, 1, 0.2f);
            LeanTween.scale(Intro_Flawless.gameObject, Intro_Flawless.cachedTransform.localScale, 0.2f).setFrom(Intro_Flawless.cachedTransform.localScale * 10);
        }

        yield return new WaitForSeconds(0.75f);

        // Stars fill by losses: fewer than 3 fills the first, fewer than 2 the second, none the
        // third. For example, 1 loss passes the first two checks and fails the third, giving two
        // stars.
        if (player.Losses.Count < 3)
        {
            SoundManager.ExecuteSoundEvent("OnStar");
            Intro_Star1_Filled.enabled = true;
            Star1_Filled.enabled = true;
            var ps1 = DisplayUtils.LoadUIParticle("Menu_Results_Stars", Intro_Star1_Filled.transform);
            // Particles for the first and third stars are shifted 30 units right; the middle one
            // keeps its default position.
            ps1.rectTransform.anchoredPosition += new Vector2(30, 0);
            yield return new WaitForSeconds(0.4f);
        }

        if (player.Losses.Count < 2)
        {
            SoundManager.ExecuteSoundEvent("OnStar");
            Intro_Star2_Filled.enabled = true;
            Star2_Filled.enabled = true;
            DisplayUtils.LoadUIParticle("Menu_Results_Stars", Intro_Star2_Filled.transform);
            yield return new WaitForSeconds(0.4f);
        }

        if (player.Losses.Count < 1)
        {
            SoundManager.ExecuteSoundEvent("OnStar");
            Intro_Star3_Filled.enabled = true;
            Star3_Filled.enabled = true;
            var ps3 = DisplayUtils.LoadUIParticle("Menu_Results_Stars", Intro_Star3_Filled.transform);
            ps3.rectTransform.anchoredPosition += new Vector2(30, 0);
            yield return new WaitForSeconds(0.4f);
        }

        // With a battle scene still loaded, a prompt waits until any key or mouse button is held
        // or 3 seconds pass, whichever is first.
        if (BattleManager.Instance != null)
        {
            TapToContinue.SetActive(true);
            
            float elapsed = 0f;
            while (!Input.anyKey && elapsed < 3)
            {
                elapsed += Time.deltaTime;
                yield return null;
            }

            TapToContinue.SetActive(false);
        }

        // Cleared before the dialogue check so the loop below blocks until the dialogue's
        // NextSequence callback fires; unmatched values set it straight back to true.
        sequenceReady = false;

        if (PlayerPrefs.GetInt("lmc") == 9)
        {
            Account.ShowDialogue(Account.Dialogues.LordBot_4_Defeated, NextSequence);
        }
        else if (PlayerPrefs.GetInt("lmc") == 18)
        {
            Account.ShowDialogue(Account.Dialogues.Big_Chief_4_Defeated, NextSequence);
        }
        else if (PlayerPrefs.GetInt("lmc") == 55)
        {
            Account.ShowDialogue(Account.Dialogues.Urmuk_4_Defeated, NextSequence);
        }
        else if (PlayerPrefs.GetInt("lmc") == 34)
        {
            Account.ShowDialogue(Account.Dialogues.Banditron_4_Defeated, NextSequence);
        }
        else if (PlayerPrefs.GetInt("lmc") == 43)
        {
            Account.ShowDialogue(Account.Dialogues.Faceless_Knight_4_Defeated, NextSequence);
        }
        else if (PlayerPrefs.GetInt("lmc") == 52)
        {
            Account.ShowDialogue(Account.Dialogues.KingDragon_4_Defeated, NextSequence);
        }
        else
        {
            sequenceReady = true;
        }

        // Polling once per frame keeps the coroutine suspended while the dialogue is up.
        while (!sequenceReady)
        {
            yield return null;
        }

        StartCoroutine(ShowTally());
    }

    /// <summary>
    /// Defeat has no intro animation: stars are forced empty, then after 1.25 seconds and the
    /// optional tap prompt it moves on to the tally.
    /// </summary>
    private IEnumerator DefeatSequence()
    {
        Star1_Filled.enabled = false;
        Star2_Filled.enabled = false;
        Star3_Filled.enabled = false;

        yield return new WaitForSeconds(1.25f);

        if (BattleManager.Instance != null)
        {
            TapToContinue.SetActive(true);
            
            float elapsed = 0f;
            while (!Input.anyKey && elapsed < 3)
            {
                elapsed += Time.deltaTime;
                yield return null;
            }

            TapToContinue.SetActive(false);
        }

        StartCoroutine(ShowTally());
    }

    /// <summary>
    /// Handles level-up, bonus gold and chest modals in order, then slides in the main panel and
    /// animates banners, texts and loot counters.
    /// </summary>
    private IEnumerator ShowTally()
    {
        BattleResultsAccountModel player = BattleSystem.CurrentBattle.BattleResults.GetAccountModel(Account.AccountID);

        // When the boost reports true, the coroutine waits first for the level-up modal to appear
        // and then for it to close, so the tally never runs under it.
        if (Account.BoostPlayer_Local(player.AutoBoostAmount))
        {
            yield return new WaitUntil(() => { return ModalPlayerLevelUp.ActiveInstance != null; });

            yield return new WaitUntil(() => { return ModalPlayerLevelUp.ActiveInstance == null; });
        }

        // Add the base amount of gold earned as bonus loot from the battle
        Account.Gold += player.BonusLoot;

        // The displayed gold starts from the bonus loot; chest gold and orbs are added on top as
        // the chests are shown.
        int goldLooted = player.BonusLoot;
        int orbsLooted = 0;

        // The intro panel slides one screen height up over 0.25 seconds, matched by the wait that
        // follows.
        LeanTween.moveLocal(Intro_Panel, new Vector3(0, Screen.height, 0), 0.25f);

        yield return new WaitForSeconds(0.25f);

        if (player.Rewards != null && player.Rewards.Count > 0)
        {
            foreach (var reward in player.Rewards)
            {
                // Null chests and chests of the EMPTY type add nothing and show no modal.
                if (reward.RewardChest != null && reward.RewardChest.ChestType != ChestTypes.EMPTY)
                {
                    goldLooted += reward.RewardChest.Gold;
                    orbsLooted += reward.RewardChest.Orbs;

                    // Each chest modal blocks the loop until its callback sets sequenceReady, so
                    // chests are shown one at a time in reward order.
                    sequenceReady = false;

                    // Show the chest display
                    ModalChest.Show(reward.RewardChest, BattleManager.Instance == null, NextSequence);

                    while (!sequenceReady)
                    {
                        yield return null;
                    }
                }
            }
        }

        // Same dialogue gate as after the victory intro, using the post-chest dialogues for the
        // same stored values.
        sequenceReady = false;

        if (PlayerPrefs.GetInt("lmc") == 9)
        {
            Account.ShowDialogue(Account.Dialogues.LordBot_5_PostChest, NextSequence);
        }
        else if (PlayerPrefs.GetInt("lmc") == 18)
        {
            Account.ShowDialogue(Account.Dialogues.Big_Chief_5_PostChest, NextSequence);
        }
        else if (PlayerPrefs.GetInt("lmc") == 55)
        {
            Account.ShowDialogue(Account.Dialogues.Urmuk_5_PostChest, NextSequence);
        }
        else if (PlayerPrefs.GetInt("lmc") == 34)
        {
            Account.ShowDialogue(Account.Dialogues.Banditron_5_PostChest, NextSequence);
        }
        else if (PlayerPrefs.GetInt("lmc") == 43)
        {
            Account.ShowDialogue(Account.Dialogues.Faceless_Knight_5_PostChest, NextSequence);
        }
        else if (PlayerPrefs.GetInt("lmc") == 52)
        {
            Account.ShowDialogue(Account.Dialogues.KingDragon_5_PostChest, NextSequence);
        }
        else
        {
            sequenceReady = true;
        }

        while (!sequenceReady)
        {
            yield return null;
        }

        // The panel is activated before its tween so the move is visible from its parked position.
        Main_Panel.SetActive(true);
        LeanTween.moveLocal(Main_Panel, Vector3.zero, 0.25f);

        yield return new WaitForSeconds(0.15f);

        // The result is read again from the results model instead of isVictory, with the same
        // outcome.
        if (player.Victory)
        {
            LeanTween.alpha(Victory.gameObject, 1, 0.25f);
            LeanTween.scale(Victory.gameObject, Victory.cachedTransform.localScale, 0.25f).setFrom(Victory.cachedTransform.localScale * 5);

            SoundManager.ExecuteSoundEvent("OnResults");

            if (player.Losses.Count == 0)
            {
                yield return new WaitForSeconds(0.1f);
                SoundManager.ExecuteSoundEvent("OnResults");
                LeanTween.alpha(Flawless.gameObject, 1, 0.2f);
                LeanTween.scale(Flawless.gameObject, Flawless.cachedTransform.localScale, 0.2f).setFrom(Flawless.cachedTransform.localScale * 5);
            }
        }
        else
        {
            LeanTween.alpha(Defeat.gameObject, 1, 0.25f);
            LeanTween.scale(Defeat.gameObject, Defeat.cachedTransform.localScale, 0.25f).setFrom(Defeat.cachedTransform.localScale * 5);
        }

        yield return new WaitForSeconds(0.15f);

        LeanTween.alpha(MissionName.gameObject, 1, 0.3f);

        yield return new WaitForSeconds(0.15f);

        LeanTween.alpha(MissionStatus.gameObject, 1, 0.3f);

        yield return new WaitForSeconds(0.15f);

        // The loot rows fade in together, but their counters start 0.15 seconds apart, orbs first.
        LeanTween.alpha(LootOrbs.gameObject, 1, 0.3f);
        LeanTween.alpha(LootGold.gameObject, 1, 0.3f);

        yield return new WaitForSeconds(0.15f);

        LootOrbs.AnimateValue(orbsLooted);

        yield return new WaitForSeconds(0.15f);

        LootGold.AnimateValue(goldLooted);

        yield return new WaitForSeconds(0.15f);

        StartCoroutine(ShowCharacters());
    }

    /// <summary>
    /// Runs each tally character, waits until all report ready, plays the tutorial dialogue, then
    /// updates the buttons.
    /// </summary>
    private IEnumerator ShowCharacters()
    {
        // Without battle data the coroutine stops before running any character.
        if (BattleSystem.CurrentBattle.BattleData == null)
        {
            yield break;
        }

        // Characters start 0.25 seconds apart in the order BuildTallyCharacters added them.
        foreach (BattleResults_ResultsCharacter c in TallyCharacters)
        {
            c.Run();

            yield return new WaitForSeconds(0.25f);
        }

        bool tutorialsComplete = false;
        // Polls once per frame until every character reports IsReady; with an empty list the first
        // pass completes at once.
        while (!tutorialsComplete)
        {
            bool complete = true;

            foreach (BattleResults_ResultsCharacter c in TallyCharacters)
            {
                if (!c.IsReady)
                {
                    complete = false;
                    break;
                }
            }

            if (complete)
            {
                tutorialsComplete = true;
            }

            yield return null;
        }

        // Both dialogue calls report to the same NextSequence callback, so the wait below ends on
        // the first completion.
        sequenceReady = false;
        Account.ShowDialogue(Account.Dialogues.QuestBot_8_Mission1_1_1, NextSequence);

        if (Account.CurrentMission == 6 && Account.account.CampaignDifficulty == 1) // Mission 3
        {
            Account.ShowDialogue(Account.Dialogues.QuestBot_9_Mission3, NextSequence);
        }

        while (!sequenceReady)
        {
            yield return null;
        }

        // The short pause lets the last animation settle before the buttons appear.
        yield return new WaitForSeconds(0.25f);

        UpdateMissionButtons();
    }

    /// <summary>
    /// Shared handshake between the coroutines and modal or dialogue callbacks: false means
    /// waiting, true means continue.
    /// </summary>
    private bool sequenceReady = false;

    /// <summary>
    /// Passed as the completion callback to dialogues and chest modals.
    /// </summary>
    private void NextSequence()
    {
        sequenceReady = true;
    }

    /// <summary>
    /// Filled in Awake through BuildTallyCharacters and read by ShowCharacters.
    /// </summary>
    private List<BattleResults_ResultsCharacter> TallyCharacters = new List<BattleResults_ResultsCharacter>();

    /// <summary>
    /// The clone takes the template's parent, local position and scale, so every node sits where
    /// the template sits.
    /// </summary>
    protected void AddTallyCharacterNode(CharacterData data, bool isDead = false)
    {
        GameObject node = Instantiate<GameObject>(CharacterTemplate);
        node.SetActive(true);
        Transform tt = node.transform;
        Transform ot = CharacterTemplate.transform;
        tt.SetParent(ot.parent);
        tt.localPosition = ot.localPosition;
        tt.localScale = ot.localScale;

        // The character GUID is stored on the node so ReviveTroop can read it back from the tapped
        // object.
        node.SetGuid(data.CharacterGuid);

        BattleResultsAccountModel player = BattleSystem.CurrentBattle.BattleResults.GetAccountModel(Account.AccountID);

        BattleResults_ResultsCharacter cTally = node.GetComponent<BattleResults_ResultsCharacter>();
        // isDead reflects whether this character is in the battle's Losses list; the auto-boost
        // amount is passed along for the node's display.
        cTally.Set(data, isDead, player.AutoBoostAmount);
        TallyCharacters.Add(cTally);
    }

    /// <summary>
    /// Revives a tapped character only if it belongs to the account, died in this battle and is
    /// currently not deployable; each failed check returns without change.
    /// </summary>
    private void ReviveTroop(GameObject obj)
    {
        Guid guid = obj.GetGuid();

        if (!Account.HasCharacter(guid))
        {
            return;
        }

        BattleResultsAccountModel player = BattleSystem.CurrentBattle.BattleResults.GetAccountModel(Account.AccountID);

        // Player must have died this combat
        if (!player.Losses.Contains(guid))
        {
            return;
        }

        CharacterData charData = Account.GetCharacterByGuid(guid);

        if (charData == null)
        {
            return;
        }

        // Player can't be too tired to revive this combat
        if (charData.IsDeployable)
        {
            return;
        }

        // The sound plays before ReviveCharacter is attempted, so it also plays when the revive
        // then returns false.
        SoundManager.ExecuteSoundEvent("OnRevive");

        if (!Account.ReviveCharacter(guid))
        {
            return;
        }

        // On success the node is reset to alive and run again.
        BattleResults_ResultsCharacter charComp = obj.GetComponent<BattleResults_ResultsCharacter>();
        charComp.Set(charData, false);
        charComp.Run();
    }

    private void OfferAccepted()
    {
        Account.SpecialPurchaseCharacter(specialOfferId, BarracksMenu.Show, OfferDismissed);
    }

    private void OfferDismissed()
    {
        BattleMapMenu.Show();
    }

    /// <summary>
    /// True only if every team member the account still owns is deployable; characters not found
    /// are skipped, so an all-unknown team counts as ready.
    /// </summary>
    private bool AllTroopsReady()
    {
        BattleAccountModel player = BattleSystem.CurrentBattle.BattleData.GetPlayerAccount();

        foreach (BattleCharacterModel character in player.Team.Characters)
        {
            CharacterData charData = Account.GetCharacterByGuid(character.BattleCharacterGuid);

            if (charData == null)
            {
                continue;
            }

            // Player can't be too tired to revive this combat
            if (!charData.IsDeployable)
            {
                // One non-deployable troop is enough to block both replay and next mission.
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// With no campaign missions left this opens the battle menu; otherwise it relaunches with
    /// deployable troops after the readiness check.
    /// </summary>
    private void StartNextMission()
    {
        if (Account.account.CampaignMissions.Count == 0)
        {
            BattleMenu.Show();
        }
        else
        {
            if (!AllTroopsReady())
            {
                // Show alert that user must wait before going into battle
                ModalAlert.ShowAlert(Localization.GetString(LocalizationKeys.CampaignCutScene_7_AlertTitle), Localization.GetString(LocalizationKeys.CampaignCutScene_7_AlertBody), (Action)null);
            }
            else
            {
                // Uses the account's current mission, which may differ from the one just played.
                Mission nextMission = Account.GetMission(Account.CurrentMission);

                if (nextMission == null)
                {
                    return;
                }

                int difficulty = BattleSystem.CurrentBattle.BattleData.Difficulty;

                // Difficulty is capped at one above the next mission's current difficulty. For
                // example, a difficulty 3 battle against a mission at difficulty 1 gives 1 + 1 =
                // 2; a difficulty 2 battle keeps 2.
                if (BattleSystem.CurrentBattle.BattleData.Difficulty > nextMission.CurrentDifficulty() + 1)
                {
                    difficulty = nextMission.CurrentDifficulty() + 1;
                }

                BattleAccountModel player = BattleSystem.CurrentBattle.BattleData.GetPlayerAccount();

                BattleResultsAccountModel results = BattleSystem.CurrentBattle.BattleResults.GetAccountModel(Account.AccountID);

                // The battle's boost is kept unless it was consumed and the account no longer has
                // one, in which case 0 is passed.
                int boostID = player.BattleBoostID;

                if (results.BoostConsumed && !Account.HasBattleBoost(boostID))
                {
                    boostID = 0;
                }

                // Null slots, unknown characters and non-deployable characters are left out;
                // readiness has already been checked, so normally every known troop is included.
                List<CharacterData> troops = new List<CharacterData>();

                foreach (BattleCharacterModel character in player.Team.Characters)
                {
                    if (character == null)
                    {
                        continue;
                    }

                    CharacterData charData = Account.GetCharacterByGuid(character.BattleCharacterGuid);

                    if (charData == null)
                    {
                        continue;
                    }

                    // Player can't be too tired to revive this combat
                    if (!charData.IsDeployable)
                    {
                        continue;
                    }

                    troops.Add(charData);
                }

                // The screen closes before the mission starts.
                Close();

                Account.StartMission(Account.CurrentMission, difficulty, boostID, troops);
            }
        }
    }

    /// <summary>
    /// Chooses the buttons shown at the end of the sequence from the outcome, the tutorial state,
    /// the mission's ID and the next mission's zone.
    /// </summary>
    private void UpdateMissionButtons()
    {
        Mission currentMission = Account.GetMission(BattleSystem.CurrentBattle.BattleData.MissionID);
        Mission nextMission = Account.GetMission(Account.CurrentMission);

        BattleResultsAccountModel results = BattleSystem.CurrentBattle.BattleResults.GetAccountModel(Account.AccountID);

        // Continue is on by default; each branch below hides or moves it as needed.
        ContinueButton.SetActive(true);

        if (results.Victory)
        {
            // For difficulty 1 with the first-missions tutorial unfinished, missions 1 and 2 show
            // only Next, and mission 3 marks the tutorial complete and shows only the centered Map
            // button.
            if (Account.account.CampaignDifficulty == 1 && !Account.ContextualTutorialHasCompleted(ContextualTutorials.Campaign_FirstMissions))
            {
                if (currentMission.ID == 1 || currentMission.ID == 2)
                {
                    NextButton.SetActive(true);
                    RetryButton.SetActive(false);
                    ContinueButton.SetActive(false);
                    return;
                }

                if (currentMission.ID == 3)
                {
                    Account.ContextualTutorialCompleted(ContextualTutorials.Campaign_FirstMissions);
                    NextButton.SetActive(false);
                    RetryButton.SetActive(false);
                    ContinueButton.SetActive(false);
                    MapButton.SetActive(true);
                    MapButton.transform.localPosition = new Vector3(0, MapButton.transform.localPosition.y, 0);
                    return;
                }
            }

            // Hiding here does not return, so the checks that follow still set the final state.
            if (Account.account.CampaignMissions.Count == 0)
            {
                NextButton.SetActive(false);
                RetryButton.SetActive(false);
            }

            // Boss missions send the player back to the map
            if (currentMission.ID == 9 || currentMission.ID == 18 || currentMission.ID == 55 || currentMission.ID == 34 || currentMission.ID == 43)
            {
                // For these mission IDs the result is the Map button alone, centered horizontally.
                NextButton.SetActive(false);
                RetryButton.SetActive(false);
                ContinueButton.SetActive(false);
                MapButton.SetActive(true);
                MapButton.transform.localPosition = new Vector3(0, MapButton.transform.localPosition.y, 0);
                return;
            }

            // With no next mission, a next mission in another zone or the same mission again, only
            // Continue remains and is centered.
            if (nextMission == null || nextMission.ZoneID != currentMission.ZoneID || nextMission.ID == currentMission.ID)
            {
                NextButton.SetActive(false);
                RetryButton.SetActive(false);
                ContinueButton.transform.localPosition = new Vector3(0, ContinueButton.transform.localPosition.y, 0);
                return;
            }

            // Victory with a next mission in the same zone shows Next beside Continue.
            NextButton.SetActive(true);
            RetryButton.SetActive(false);
        }
        else
        {
            // A defeat always offers Retry next to Continue.
            RetryButton.SetActive(true);
            NextButton.SetActive(false);
        }

        // Continue shifts 100 units left to make room for Next or Retry; the early returns above
        // skip this.
        ContinueButton.transform.localPosition = new Vector3(-100, ContinueButton.transform.localPosition.y, 0);
    }

    /// <summary>
    /// Runs every frame and checks troop readiness each time, so the Next button look changes as
    /// soon as a revive makes all troops deployable.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (isVictory && AllTroopsReady())
        {
            // Lerp the color of the Start/Next button
            if (NextButtonBackground != null && NextButtonBackground.enabled)
            {
                // The phase advances 8 radians per second, and t maps the sine into 0 to 1. At t =
                // 1 the scale is 1.05 and the color is (0.7, 1, 0.7); at t = 0 it is 1 and white.
                elapsedTime += Time.deltaTime * 8f;
                float t = (Mathf.Sin(elapsedTime) + 1f) * 0.5f;
                NextButtonBackground.transform.localScale = new Vector3(1f + (t * 0.05f), 1f + (t * 0.05f), 1f);
                NextButtonBackground.color = new Color(1f - (t * 0.3f), 1f, 1f - (t * 0.3f), 1f);
            }

            if (NextButtonEnabled != null)
            {
                NextButtonEnabled.enabled = true;
            }

            if (NextButtonDisabled != null)
            {
                NextButtonDisabled.enabled = false;
            }
        }
        else
        {
            // Outside the pulse state the background is reset to scale one and white, and the
            // phase restarts at zero.
            if (NextButtonBackground != null && NextButtonBackground.enabled)
            {
                elapsedTime = 0;
                NextButtonBackground.transform.localScale = Vector3.one;
                NextButtonBackground.color = new Color(1f, 1f, 1f, 1f);
            }

            if (NextButtonEnabled != null)
            {
                NextButtonEnabled.enabled = false;
            }

            if (NextButtonDisabled != null)
            {
                NextButtonDisabled.enabled = true;
            }
        }
    }

    /// <summary>
    /// Builds one tally node per team character that the account owns, marking those in Losses as
    /// dead.
    /// </summary>
    private void BuildTallyCharacters()
    {
        BattleAccountModel player = BattleSystem.CurrentBattle.BattleData.GetPlayerAccount();

        BattleResultsAccountModel results = BattleSystem.CurrentBattle.BattleResults.GetAccountModel(Account.AccountID);

        // The list is copied so the swap below does not change the team order stored in the battle
        // data.
        List<BattleCharacterModel> charData = player.Team.Characters.ToList();

        // Swap brute & ranger, brute should be on the right
        if (charData.Count == 3)
        {
            BattleCharacterModel cache = charData[0];
            charData[0] = charData[1];
            charData[1] = cache;
        }

        foreach (BattleCharacterModel team in charData)
        {
            // Characters the account does not have get no node.
            if (Account.HasCharacter(team.BattleCharacterGuid))
            {
                AddTallyCharacterNode(Account.GetCharacterByGuid(team.BattleCharacterGuid), results.Losses.Contains(team.BattleCharacterGuid));
            }
        }
    }

    /// <summary>
    /// Taps are ignored until the node reports ready, so a revive cannot start during its tally
    /// animation.
    /// </summary>
    public void OnCharacterTapped(GameObject obj)
    {
        BattleResults_ResultsCharacter character = obj.GetComponent<BattleResults_ResultsCharacter>();

        if (character == null || !character.IsReady)
        {
            return;
        }

        ReviveTroop(obj);
    }

    /// <summary>
    /// All three action buttons are hidden before the battle menu opens, so this screen cannot
    /// start a second action.
    /// </summary>
    public void OnContinueTapped()
    {
        SoundManager.ExecuteSoundEvent("MenuClick");
        ContinueButton.SetActive(false);
        NextButton.SetActive(false);
        RetryButton.SetActive(false);

        BattleMenu.Show();
    }

    /// <summary>
    /// Map and the two mission buttons are hidden before the battle map opens.
    /// </summary>
    public void OnBattleMapTapped()
    {
        SoundManager.ExecuteSoundEvent("MenuClick");
        MapButton.SetActive(false);
        NextButton.SetActive(false);
        RetryButton.SetActive(false);

        BattleMapMenu.Show();
    }

    /// <summary>
    /// Both mission handlers play the click sound, then run the same readiness-checked launch path.
    /// </summary>
    public void OnNextMissionTapped()
    {
        SoundManager.ExecuteSoundEvent("MenuClick");
        StartNextMission();
    }

    public void OnReplayMissionTapped()
    {
        SoundManager.ExecuteSoundEvent("MenuClick");
        ReplayMission();
    }

    /// <summary>
    /// Replays the finished battle's mission with the same troop filter and boost rule as
    /// StartNextMission.
    /// </summary>
    private void ReplayMission()
    {
        if (!AllTroopsReady())
        {
            // Show alert that user must wait before going into battle
            ModalAlert.ShowAlert(Localization.GetString(LocalizationKeys.CampaignCutScene_7_AlertTitle), Localization.GetString(LocalizationKeys.CampaignCutScene_7_AlertBody), (Action)null);
        }
        else
        {
            Mission nextMission = Account.GetMission(BattleSystem.CurrentBattle.BattleData.MissionID);

            // Difficulty is taken as played, without the cap that StartNextMission applies to the
            // next mission.
            int difficulty = BattleSystem.CurrentBattle.BattleData.Difficulty;

            BattleAccountModel player = BattleSystem.CurrentBattle.BattleData.GetPlayerAccount();

            BattleResultsAccountModel results = BattleSystem.CurrentBattle.BattleResults.GetAccountModel(Account.AccountID);

            int boostID = player.BattleBoostID;

            if (results.BoostConsumed && !Account.HasBattleBoost(boostID))
            {
                boostID = 0;
            }

            List<CharacterData> troops = new List<CharacterData>();

            foreach (BattleCharacterModel character in player.Team.Characters)
            {
                if (character == null)
                {
                    continue;
                }

                CharacterData charData = Account.GetCharacterByGuid(character.BattleCharacterGuid);

                if (charData == null)
                {
                    continue;
                }

                // Player can't be too tired to revive this combat
                if (!charData.IsDeployable)
                {
                    continue;
                }

                troops.Add(charData);
            }

            Close();

            Account.StartMission(nextMission.ID, difficulty, boostID, troops);
        }
    }
}

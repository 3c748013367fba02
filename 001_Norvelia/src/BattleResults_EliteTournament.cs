/*
 * Plays the results screen after an elite tournament battle and updates the account's gold and
 * draft victory count as the tally runs. Awake hides and resets every animated element, builds one
 * character column per team member, and then starts either the victory or the defeat intro
 * coroutine. Both intros hand off to ShowTally, which opens reward chests one at a time, counts up
 * the loot and advances the draft rank progress bar. ShowTally then starts ShowCharacters, which
 * runs each column and shows the continue button once all are ready. The static ActiveInstance,
 * set in Awake, is what Show and Hide check.
 */
using System.Collections;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using UnityEngine;
using UnityEngine.UI;

public class BattleResults_EliteTournament : UI_Menu
{
    #region Component Fields
    /// <summary>
    /// The current icon is drawn from the account's current draft victories, and the next icon from
    /// a victory count further ahead; both are redrawn when the bar wraps in ShowTally.
    /// </summary>
    public RawImage CurrentRankIcon;
    public RawImage NextRankIcon;
    /// <summary>
    /// Holds a 0 to 1 ratio of progress toward the next rank, taken from
    /// EliteTournament.GetProgressToNextRankRatio.
    /// </summary>
    public Slider CurrentRankProgressBar;
    public ParticleSystem ProgressBarParticle;

    /// <summary>
    /// Both loot counters start at zero and fully transparent, then fade in and count up to the
    /// totals worked out in ShowTally.
    /// </summary>
    public AnimatedText LootGold;
    public AnimatedText LootOrbs;
    public LocalizedText Flawless;
    public LocalizedText Victory;
    public LocalizedText Defeat;
    public Image Starburst;
    public Image Star1;
    public Image Star2;
    public Image Star3;
    /// <summary>
    /// Filled main-panel stars are switched on together with their intro counterparts in
    /// VictorySequence, so both panels show the same star count.
    /// </summary>
    public Image Star1_Filled;
    public Image Star2_Filled;
    public Image Star3_Filled;

    /// <summary>
    /// Intro elements live on Intro_Panel, which only VictorySequence activates; ShowTally slides
    /// that panel off screen.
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
    /// Kept inactive and cloned once per team character into its own parent by
    /// AddTallyCharacterNode.
    /// </summary>
    public GameObject CharacterTemplate;

    public GameObject ContinueButton;
    public GameObject Main_Panel;
    public GameObject Intro_Panel;
    public GameObject TapToContinue;
    public Transform BackgroundContainer;

    /// <summary>
    /// Instance of the Tally background prefab, created only when no BattleManager is present.
    /// </summary>
    private RectTransform ActiveBackground;

    #endregion

    #region Properties
    /// <summary>
    /// Filled in team order by BuildTallyCharacters; ShowCharacters runs these nodes and polls
    /// their IsReady flags.
    /// </summary>
    private List<BattleResults_ResultsCharacter> TallyCharacters = new List<BattleResults_ResultsCharacter>();

    /// <summary>
    /// Set in Awake; Show does nothing while it is non-null, and Hide closes it.
    /// </summary>
    public static BattleResults_EliteTournament ActiveInstance;
    #endregion

    /// <summary>
    /// Passes this menu's name to Display only when no instance is already registered, so repeated
    /// calls do not open a second results screen.
    /// </summary>
    public static void Show()
    {
        if(ActiveInstance != null)
        {
            //Battle Results Already Visible.
            return;
        }

        Display("BattleResults_EliteTournament", true);
    }

    /// <summary>
    /// Does nothing when no results screen is registered.
    /// </summary>
    public static void Hide()
    {
        if (ActiveInstance == null)
        {
            //Battle Results not visible.
            return;
        }

        ActiveInstance.Close();
    }

    protected override void Awake()
    {
        base.Awake();

        // Registered before anything else so that Show calls made during setup see the screen as
        // open.
        ActiveInstance = this;

        MenuBarTopMain.Set(MenuBarTopMain.State.Tally);
        MenuBarBottomMain.Set(MenuBarBottomMain.State.Tally, false);

        // The local account's results entry; its Victory flag selects the intro coroutine below.
        BattleResultsAccountModel me = BattleSystem.CurrentBattle.BattleResults.GetAccountModel(Account.AccountID);
        
        // The background is loaded only when no BattleManager instance exists, and any earlier
        // background is destroyed first so only one remains.
        if (BattleManager.Instance == null && BackgroundContainer != null)
        {
            if (ActiveBackground != null)
            { Destroy(ActiveBackground.gameObject); }

            GameObject background = Instantiate(Resources.Load("UI/LoadingScreens/Tally") as GameObject);
            ActiveBackground = background.GetComponent<RectTransform>();
            ActiveBackground.SetParent(BackgroundContainer);
            ActiveBackground.localScale = Vector3.one;
            ActiveBackground.anchoredPosition = Vector2.zero;
            // With zero anchored position and zero size delta, the background fills the rectangle
            // its anchors define inside the container.
            ActiveBackground.sizeDelta = Vector2.zero;
        }

        // Parked two screen heights below its resting place; ShowTally tweens it back to the
        // origin.
        Main_Panel.transform.localPosition = new Vector3(0, -Screen.height * 2, 0);
        Main_Panel.SetActive(false);
        Intro_Panel.SetActive(false);
        CharacterTemplate.SetActive(false);

        ContinueButton.SetActive(false);
        TapToContinue.SetActive(false);

        // Every label and star starts invisible so that the coroutines can fade or pop each one
        // in.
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

        // Records the starburst's scale, resets it to one, then tweens back to the recorded scale;
        // for example, a scale of 2 grows from 1 to 2 over 0.15 seconds.
        Transform trans = Starburst.transform;
        Vector3 scale = new Vector3(trans.localScale.x, trans.localScale.y, trans.localScale.z);
        trans.localScale = Vector3.one;
        LeanTween.scale(Starburst.gameObject, scale, 0.15f);

        BuildTallyCharacters();

        DisplayUtils.SetDraftRankIcon_ByVictories(Account.CurrentDraftVictories, CurrentRankIcon, false);
        // The next rank icon uses current victories plus GetProgressToNextRank plus one; for
        // example, 4 victories with a progress value of 2 draws the icon for 7 victories.
        DisplayUtils.SetDraftRankIcon_ByVictories(Account.CurrentDraftVictories + EliteTournament.GetProgressToNextRank(Account.CurrentDraftVictories) + 1, NextRankIcon, false);

        // The same 0.7 and 0.45 scales are used again when the icons pop back in after a rank-up.
        CurrentRankIcon.rectTransform.localScale = new Vector3(0.7f, 0.7f, 1);
        NextRankIcon.rectTransform.localScale = new Vector3(0.45f, 0.45f, 1);

        if (me.Victory)
        {
            StartCoroutine(VictorySequence());
        }
        else
        {
            StartCoroutine(DefeatSequence());
        }
    }

    protected override void OnDestroy()
    {
        // Leaving the screen unloads the BattleManager and fires the BattleStarted sound event.
        base.OnDestroy();

        BattleManager.Unload();
        SoundManager.ExecuteSoundEvent("BattleStarted");
        Debug.Log("Stopping Menu Pulse");
    }

    private IEnumerator VictorySequence()
    {
        Intro_Panel.SetActive(true);
        BattleResultsAccountModel player = BattleSystem.CurrentBattle.BattleResults.GetAccountModel(Account.AccountID);

        Transform is1t = Intro_Star1.transform;
        Transform is2t = Intro_Star2.transform;
        Transform is3t = Intro_Star3.transform;
        LeanTween.alpha(Intro_Star1.gameObject, 1, 0.2f);
        // Each empty star punches in from a tenth of its own scale, 0.1 seconds after the previous
        // one.
        LeanTween.scale(Intro_Star1.gameObject, is1t.localScale, 0.2f).setFrom(is1t.localScale * 0.1f).setEase(LeanTweenType.punch);
        yield return new WaitForSeconds(0.1f);
        LeanTween.alpha(Intro_Star2.gameObject, 1, 0.2f);
        LeanTween.scale(Intro_Star2.gameObject, is2t.localScale, 0.2f).setFrom(is2t.localScale * 0.1f).setEase(LeanTweenType.punch);
        yield return new WaitForSeconds(0.1f);
        LeanTween.alpha(Intro_Star3.gameObject, 1, 0.2f);
        LeanTween.scale(Intro_Star3.gameObject, is3t.localScale, 0.2f).setFrom(is3t.localScale * 0.1f).setEase(LeanTweenType.punch);
        yield return new WaitForSeconds(0.1f);
        SoundManager.ExecuteSoundEvent("OnResults");
        LeanTween.alpha(Intro_Victory.gameObject, 1, 0.2f);
        // The label shrinks from ten times its size to its normal scale while it fades in.
        LeanTween.scale(Intro_Victory.gameObject, Intro_Victory.cachedTransform.localScale, 0.2f).setFrom(Intro_Victory.cachedTransform.localScale * 10);
        // A win with no losses also shows the flawless label.
        if(player.Losses.Count == 0)
        {
            yield return new WaitForSeconds(0.1f);
            SoundManager.ExecuteSoundEvent("OnResults");
            LeanTween.alpha(Intro_Flawless.gameObject, 1, 0.2f);
            LeanTween.scale(Intro_Flawless.gameObject, Intro_Flawless.cachedTransform.localScale, 0.2f).setFrom(Intro_Flawless.cachedTransform.localScale * 10);
        }

        yield return new WaitForSeconds(0.75f);

        // Star count comes from the player's own losses: 0 losses fills three stars, 1 fills two,
        // 2 fills one, and 3 or more fill none.
        if (player.Losses.Count < 3)
        {
            SoundManager.ExecuteSoundEvent("OnStar");
            Intro_Star1_Filled.enabled = true;
            Star1_Filled.enabled = true;
            // The particles for the first and third stars are shifted 30 units right; the second
            // star's particle is not.
            DisplayUtils.LoadUIParticle("Menu_Results_Stars", Intro_Star1_Filled.transform, 1.0f, 1.0f).rectTransform.anchoredPosition += new Vector2(30, 0);
            yield return new WaitForSeconds(0.4f);
        }

        if (player.Losses.Count < 2)
        {
            SoundManager.ExecuteSoundEvent("OnStar");
            Intro_Star2_Filled.enabled = true;
            Star2_Filled.enabled = true;
            DisplayUtils.LoadUIParticle("Menu_Results_Stars", Intro_Star2_Filled.transform, 1.0f, 1.0f);
            yield return new WaitForSeconds(0.4f);
        }

        if (player.Losses.Count < 1)
        {
            SoundManager.ExecuteSoundEvent("OnStar");
            Intro_Star3_Filled.enabled = true;
            Star3_Filled.enabled = true;
            DisplayUtils.LoadUIParticle("Menu_Results_Stars", Intro_Star3_Filled.transform, 1.0f, 1.0f).rectTransform.anchoredPosition += new Vector2(30, 0);
            yield return new WaitForSeconds(0.4f);
        }

        // When a BattleManager exists, the tally waits until any key is pressed or three seconds
        // pass; otherwise it continues at once.
        if (BattleManager.Instance != null)
        {
            TapToContinue.SetActive(true);
            
            float elapsed = 0.0f;
            while (!Input.anyKey && elapsed < 3.0f)
            {
                elapsed += Time.deltaTime;
                yield return null;
            }
            TapToContinue.SetActive(false);
        }

        // The tally runs as its own coroutine, and this one ends.
        StartCoroutine(ShowTally());
        yield break;
    }

    /// <summary>
    /// A loss skips the intro panel: all stars are cleared, and after 1.25 seconds the same
    /// tap-or-timeout wait is used.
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

            float elapsed = 0.0f;
            while (!Input.anyKey && elapsed < 3.0f)
            {
                elapsed += Time.deltaTime;
                yield return null;
            }
            TapToContinue.SetActive(false);
        }

        StartCoroutine(ShowTally());
        yield break;
    }

    private IEnumerator ShowTally()
    {
        //Animate Account Updates
        BattleResultsAccountModel player = BattleSystem.CurrentBattle.BattleResults.GetAccountModel(Account.AccountID);

        // Only the bonus loot is added to Account.Gold here; chest gold and orbs below are added
        // only to the displayed totals.
        Account.Gold += player.BonusLoot;
        int goldLooted = player.BonusLoot;
        int orbsLooted = 0;
        int OldRank = EliteTournament.GetDraftRank(Account.CurrentDraftVictories);
        // The bar starts at the ratio for the victory count before this battle's victories are
        // added.
        CurrentRankProgressBar.value = EliteTournament.GetProgressToNextRankRatio(Account.CurrentDraftVictories);
    
        LeanTween.moveLocal(Intro_Panel, new Vector3(0, Screen.height, 0), 0.25f);
        yield return new WaitForSeconds(0.25f);

        // Each non-empty chest opens a modal; sequenceReady is cleared first and the loop waits
        // until the NextSequence callback sets it, so chests appear one after another.
        if (player.Rewards != null && player.Rewards.Count > 0)
        {
            foreach (var reward in player.Rewards)
            {
                if (reward.RewardChest != null && reward.RewardChest.ChestType != ChestTypes.EMPTY)
                {
                    goldLooted += reward.RewardChest.Gold;
                    orbsLooted += reward.RewardChest.Orbs;
                    sequenceReady = false;
                    // The second argument is true only when no BattleManager exists.
                    ModalChest.Show(reward.RewardChest, BattleManager.Instance == null, NextSequence, false);
                    while (!sequenceReady)
                    {
                        yield return null;
                    }
                }
            }
        }

        Main_Panel.SetActive(true);
        LeanTween.moveLocal(Main_Panel, Vector3.zero, 0.25f);
        yield return new WaitForSeconds(0.15f);

        if (player.Victory)
        {
            LeanTween.alpha(Victory.gameObject, 1, 0.25f);
            LeanTween.scale(Victory.gameObject, Vector3.one, 0.25f).setFrom(new Vector3(5, 5, 1));
            SoundManager.ExecuteSoundEvent("OnResults");
        }
        else
        {
            LeanTween.alpha(Defeat.gameObject, 1, 0.25f);
            LeanTween.scale(Defeat.gameObject, Vector3.one, 0.25f).setFrom(new Vector3(5, 5, 1));
        }

        yield return new WaitForSeconds(0.15f);

        LeanTween.alpha(LootOrbs.gameObject, 1, 0.3f);
        LeanTween.alpha(LootGold.gameObject, 1, 0.3f);

        yield return new WaitForSeconds(0.15f);
        // Orbs start counting 0.15 seconds before gold.
        LootOrbs.AnimateValue(orbsLooted);
        yield return new WaitForSeconds(0.15f);
        LootGold.AnimateValue(goldLooted);
        yield return new WaitForSeconds(0.15f);

        if (ProgressBarParticle != null)
        {
            var emission = ProgressBarParticle.emission;
            emission.enabled = true;
            ProgressBarParticle.Play();
        }

        // Every loss suffered by any other player counts as one draft victory; for example,
        // opponents with 2 and 1 losses give 3 increments.
        int counter = 0;
        int opponentLosses = 0;
        foreach (BattleResultsAccountModel input in BattleSystem.CurrentBattle.BattleResults.Players)
        {
            if (input.Id == Account.AccountID) { continue; }
            if (input.Losses == null || input.Losses.Count < 1) { continue; }
            opponentLosses += input.Losses.Count;
        }

        // Victories are added one at a time, and the bar is animated toward each new ratio before
        // the next is added.
        while(counter < opponentLosses)
        { 
            Account.CurrentDraftVictories++;
            counter++;
        
            while (!Mathf.Approximately(CurrentRankProgressBar.value, EliteTournament.GetProgressToNextRankRatio(Account.CurrentDraftVictories))) 
            {
                float newValue = CurrentRankProgressBar.value;
                // The bar climbs at half a unit per second, so a full bar takes two seconds.
                newValue += Time.deltaTime * 0.5f;
                
                // Reaching 1 means a rank was passed: the bar resets to 0, OldRank is updated, and
                // both icons fade out, are redrawn for the new count, pop back in from ten times
                // scale, and the panel shakes.
                if(newValue >= 1)
                {
                    CurrentRankProgressBar.value = 0;

                    OldRank = EliteTournament.GetDraftRank(Account.CurrentDraftVictories);
                    yield return null;
                    LeanTween.alpha(CurrentRankIcon.gameObject, 0, 0.3f);
                    yield return new WaitForSeconds(0.2f);
                    LeanTween.alpha(NextRankIcon.gameObject, 0, 0.3f);
                    yield return new WaitForSeconds(0.2f);
                    DisplayUtils.SetDraftRankIcon_ByVictories(Account.CurrentDraftVictories, CurrentRankIcon, false);
                    yield return new WaitForSeconds(0.2f);
                    DisplayUtils.SetDraftRankIcon_ByVictories(Account.CurrentDraftVictories + EliteTournament.GetProgressToNextRank(Account.CurrentDraftVictories) + 1, NextRankIcon, false);

                    LeanTween.scale(CurrentRankIcon.gameObject, new Vector3(0.7f, 0.7f, 1), 0.3f).setFrom(Vector3.one * 10).setEase(LeanTweenType.easeInOutSine);
                    LeanTween.alpha(CurrentRankIcon.gameObject, 1, 0.3f).setEase(LeanTweenType.easeInOutSine);
                    yield return new WaitForSeconds(0.2f);
                    
                    LeanTween.scale(NextRankIcon.gameObject, new Vector3(0.45f, 0.45f, 1), 0.3f).setFrom(Vector3.one * 10).setEase(LeanTweenType.easeInOutSine);
                    LeanTween.alpha(NextRankIcon.gameObject, 1, 0.3f).setEase(LeanTweenType.easeInOutSine);
                    yield return new WaitForSeconds(0.1f);

                    LeanTween.punchScale(Main_Panel,0.15f, 1);
                    LeanTween.shakePosition(Main_Panel, 15, 0.3f, false);
                    SoundManager.ExecuteSoundEvent("OnStar");
                    DisplayUtils.LoadUIParticle("WaveBonus_ImpactDust", CurrentRankIcon.transform, (Vector2)new Vector3(0, 0, -15), 1, 1, null);
                    yield return new WaitForSeconds(0.3f);

                }
                else
                {
                    // While the rank is unchanged, overshooting the target snaps the bar onto it
                    // so the Approximately check can end the loop. After a rank-up, OldRank
                    // differs and the bar runs on to 1 and wraps. For example, moving from 0.8 to
                    // a new rank at 0.2 climbs to 1, resets to 0, then stops at 0.2.
                    if(newValue > EliteTournament.GetProgressToNextRankRatio(Account.CurrentDraftVictories) && OldRank == EliteTournament.GetDraftRank(Account.CurrentDraftVictories))
                    {
                        newValue = EliteTournament.GetProgressToNextRankRatio(Account.CurrentDraftVictories);
                    }

                    CurrentRankProgressBar.value = newValue;
                }

                yield return null;
            }

            // Resynced after each victory so the next one is compared against the latest rank.
            OldRank = EliteTournament.GetDraftRank(Account.CurrentDraftVictories);
            yield return null;
        }

        // Emission is only disabled, so particles already emitted finish on their own.
        if (ProgressBarParticle != null)
        {
            var emission = ProgressBarParticle.emission;
            emission.enabled = false;
        }

        yield return new WaitForSeconds(0.15f);

        StartCoroutine(ShowCharacters());
        yield break;
    }

    IEnumerator ShowCharacters()
    {
        // Without battle data, the coroutine ends here and the continue button stays hidden.
        if (BattleSystem.CurrentBattle.BattleData == null) { yield break;  }

        foreach (var node in TallyCharacters)
        {
            // Each column starts 0.25 seconds after the previous one.
            node.Run();
            yield return new WaitForSeconds(0.25f);
        }

        bool tutorialsComplete = false;
        // Polled once per frame until every column reports IsReady; an empty list counts as ready
        // on the first pass.
        while (!tutorialsComplete)
        {
            bool complete = true;
            foreach (var node in TallyCharacters)
            {
                if (!node.IsReady)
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

        ContinueButton.SetActive(true);
    }

    /// <summary>
    /// Cleared before each chest modal in ShowTally and set by NextSequence, which is passed to
    /// ModalChest.Show as the callback.
    /// </summary>
    private bool sequenceReady;
    private void NextSequence()
    {
        sequenceReady = true;
    }

    #region Tally Management
    /// <summary>
    /// Create Columns for all Characters
    /// </summary>
    private void BuildTallyCharacters()
    {
        // One column is built for each character on the local player's battle team.
        BattleAccountModel account = BattleSystem.CurrentBattle.BattleData.GetPlayerAccount();
        BattleResultsAccountModel picks = BattleSystem.CurrentBattle.BattleResults.GetAccountModel(Account.AccountID);

        foreach (var characterModel in account.Team.Characters)
        {
            // Level comes from AdjustedDraftCharacterLevel; the third argument is 1 for elite
            // characters and 3 for all others.
            CharacterData data = new CharacterData(characterModel.CharacterID, Account.AdjustedDraftCharacterLevel, GameMetadata.Characters[characterModel.CharacterID].IsElite ? 1 : 3);
            data.CharacterGuid = characterModel.BattleCharacterGuid;
            // A character is shown as dead when its battle GUID appears in the local player's
            // Losses list.
            AddTallyCharacterNode(data, picks.Losses.Contains(characterModel.BattleCharacterGuid));
        }
    }

    protected void AddTallyCharacterNode(CharacterData data, bool isDead = false)
    {
        // The clone copies the template's parent, local position and scale, and is activated
        // because the template itself stays inactive.
        GameObject node = Instantiate(CharacterTemplate);
        node.SetActive(true);
        Transform trans = node.transform;
        Transform template = CharacterTemplate.transform;
        trans.SetParent(template.parent);
        trans.localPosition = template.localPosition;
        trans.localScale = template.localScale;
        node.SetGuid(data.CharacterGuid);
        var nodeComponent = node.GetComponent<BattleResults_ResultsCharacter>();
        nodeComponent.Set(data, isDead, 0, true);

        // When the parent has exactly three children after this one is added, the new node moves
        // to sibling index 1, which changes its place in the layout order.
        if (trans.parent.childCount == 3)
        {
            trans.SetSiblingIndex(1);
        }

        TallyCharacters.Add(nodeComponent);
    }

    #endregion

    /// <summary>
    /// Plays the click sound and opens DraftBattleMenu; this screen is not closed here.
    /// </summary>
    public void OnContinueTapped()
    {
        SoundManager.ExecuteSoundEvent("MenuClick");
        DraftBattleMenu.Show();
    }
}

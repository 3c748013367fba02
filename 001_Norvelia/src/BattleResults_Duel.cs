/*
 * Shows the end-of-duel results screen for the local account: an intro panel with stars and a
 * victory or defeat label, then a tally panel listing the player's team. Awake reads the battle
 * results, resets every animated element to hidden, builds one tally node per owned team character
 * and starts either the victory or the defeat coroutine. Each path optionally waits for a key
 * press, then chains ShowTally and then ShowCharacters, which reveals the Continue button once
 * every node reports ready. While a node is ready, tapping it can revive that character if it was
 * lost in this battle. The static ActiveInstance keeps at most one screen open through Show and
 * Hide.
 */
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using TorlaNex.MightAndMayhem.Client.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class BattleResults_Duel : UI_Menu
{
    public LocalizedText WinnerText;
    public LocalizedText WinnerName;
    public LocalizedText TroopDetails;
    public LocalizedText Flawless;
    public LocalizedText Victory;
    public LocalizedText Defeat;
    public Image Starburst;
    public Image Star1;
    public Image Star2;
    public Image Star3;
    public Image Star1_Filled;
    public Image Star2_Filled;
    public Image Star3_Filled;
    public LocalizedText Intro_Flawless;
    public LocalizedText Intro_Victory;
    public LocalizedText Intro_Defeat;
    public Image Intro_Star1;
    public Image Intro_Star2;
    public Image Intro_Star3;
    public Image Intro_Star1_Filled;
    public Image Intro_Star2_Filled;
    public Image Intro_Star3_Filled;
    public GameObject CharacterTemplate;
    public GameObject ContinueButton;
    public GameObject Main_Panel;
    public GameObject Intro_Panel;
    public GameObject TapToContinue;
    // Tally Background
    public Transform BackgroundContainer;
    /// <summary>
    /// Only set when Awake loads the tally background itself, which happens only when no
    /// BattleManager instance exists.
    /// </summary>
    private RectTransform ActiveBackground;

    // Active Instance
    public static BattleResults_Duel ActiveInstance;

    // Tally Characters
    private List<BattleResults_ResultsCharacter> TallyCharacters = new List<BattleResults_ResultsCharacter>();

    /// <summary>
    /// Does nothing if a screen is already open, so repeated calls never stack duplicate menus.
    /// </summary>
    public static void Show()
    {
        if (ActiveInstance != null)
        {
            return;
        }

        Display("BattleResults_Duel", true);
    }

    public static void Hide()
    {
        if (ActiveInstance == null)
        {
            return;
        }

        ActiveInstance.Close();
    }

    /// <summary>
    /// The setup order matters: the panels and labels must be hidden and the tally nodes built
    /// before the victory or defeat coroutine starts animating them.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        ActiveInstance = this;

        MenuBarTopMain.Set(MenuBarTopMain.State.Tally);
        MenuBarBottomMain.Set(MenuBarBottomMain.State.Tally, false);

        BattleResultsAccountModel player = BattleSystem.CurrentBattle.BattleResults.GetAccountModel(Account.AccountID);


        // A background is loaded only when there is no BattleManager instance, and any previous
        // one is destroyed first so re-running this never leaves two stacked. Zero sizeDelta with
        // zero anchoredPosition makes it fill the container to its anchors.
        if (BattleManager.Instance == null && BackgroundContainer != null)
        {
            if (ActiveBackground != null)
            {
                Destroy(ActiveBackground.gameObject);
            }

            var backgroundGameObject = Instantiate(Resources.Load("UI/LoadingScreens/Tally") as GameObject);

            ActiveBackground = backgroundGameObject.GetComponent<RectTransform>();
            ActiveBackground.SetParent(BackgroundContainer);
            ActiveBackground.localScale = Vector3.one;
            ActiveBackground.anchoredPosition = Vector2.zero;
            ActiveBackground.sizeDelta = Vector2.zero;
        }

        // Parks the tally panel two screen heights below center; ShowTally later slides it to
        // zero.
        Main_Panel.transform.localPosition = new Vector3(0, -Screen.height * 2, 0);
        Main_Panel.SetActive(false);
        Intro_Panel.SetActive(false);
        CharacterTemplate.SetActive(false);
        ContinueButton.SetActive(false);

        WinnerText.alpha = 0;
        WinnerName.alpha = 0;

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

        TroopDetails.SetText(player.Losses.Count > 0 ? 231 : 232);

        // Keeps the scale set on the starburst in the editor, drops it to one, and tweens back to
        // the kept scale over 0.15 seconds; e.g. an authored scale of 1.4 grows from 1 to 1.4.
        Transform starburstTransform = Starburst.transform;
        Vector3 starburstScale = new Vector3(starburstTransform.localScale.x, starburstTransform.localScale.y, starburstTransform.localScale.z);
        starburstTransform.localScale = Vector3.one;
        LeanTween.scale(Starburst.gameObject, starburstScale, 0.15f);

        BuildTallyCharacters();

        // The winner name is the local player's account when the results say it won, otherwise the
        // opponent's.
        if (player.Victory)
        {
            var playerAccountModel = BattleSystem.CurrentBattle.BattleResults.GetPlayerAccount();

            WinnerName.SetText(playerAccountModel.Name, playerAccountModel.NameLanguageId);

            StartCoroutine(VictorySequence());
        }
        else
        {
            var opponentAccountModel = BattleSystem.CurrentBattle.BattleResults.GetOpponentAccount();

            WinnerName.SetText(opponentAccountModel.Name, opponentAccountModel.NameLanguageId);

            StartCoroutine(DefeatSequence());
        }
    }

    /// <summary>
    /// Unloads the BattleManager whenever this screen is destroyed, regardless of which instance it
    /// was.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (ActiveInstance == this)
        {
            ActiveInstance = null;
        }

        BattleManager.Unload();
    }

    /// <summary>
    /// The three empty stars pop in 0.1 seconds apart, each growing from 10% of its size with an
    /// overshooting ease.
    /// </summary>
    IEnumerator VictorySequence()
    {
        Intro_Panel.SetActive(true);

        BattleResultsAccountModel player = BattleSystem.CurrentBattle.BattleResults.GetAccountModel(Account.AccountID);

        Transform is1t = Intro_Star1.transform;
        Transform is2t = Intro_Star2.transform;
        Transform is3t = Intro_Star3.transform;

        LeanTween.alpha(Intro_Star1.gameObject, 1.0f, 0.2f);
        LeanTween.scale(Intro_Star1.gameObject, is1t.localScale, 0.2f).setFrom(is1t.localScale * 0.1f).setEase(LeanTweenType.easeOutBack);
        yield return new WaitForSeconds(0.1f);

        LeanTween.alpha(Intro_Star2.gameObject, 1.0f, 0.2f);
        LeanTween.scale(Intro_Star2.gameObject, is2t.localScale, 0.2f).setFrom(is2t.localScale * 0.1f).setEase(LeanTweenType.easeOutBack);
        yield return new WaitForSeconds(0.1f);

        LeanTween.alpha(Intro_Star3.gameObject, 1.0f, 0.2f);
        LeanTween.scale(Intro_Star3.gameObject, is3t.localScale, 0.2f).setFrom(is3t.localScale * 0.1f).setEase(LeanTweenType.easeOutBack);
        yield return new WaitForSeconds(0.1f);

        SoundManager.ExecuteSoundEvent("OnResults");
        LeanTween.alpha(Intro_Victory.gameObject, 1.0f, 0.2f);
        LeanTween.scale(Intro_Victory.gameObject, Intro_Victory.cachedTransform.localScale, 0.2f).setFrom(Intro_Victory.cachedTransform.localScale * 10);

        // Flawless is shown only when the player lost no characters.
        if (player.Losses.Count == 0)
        {
            yield return new WaitForSeconds(0.1f);

            SoundManager.ExecuteSoundEvent("OnResults");
            LeanTween.alpha(Intro_Flawless.gameObject, 1.0f, 0.2f);
            LeanTween.scale(Intro_Flawless.gameObject, Intro_Flawless.cachedTransform.localScale, 0.2f).setFrom(Intro_Flawless.cachedTransform.localScale * 10);
        }

        yield return new WaitForSeconds(0.75f);

        // Stars fill by losses: 0 losses fill all three, 1 fills two, 2 fills one, 3 or more fill
        // none. Each filled star adds a 0.4 second pause, and both the intro and the tally copies
        // are enabled together.
        if (player.Losses.Count < 3)
        {
            SoundManager.ExecuteSoundEvent("OnStar");
            Intro_Star1_Filled.enabled = true;
            Star1_Filled.enabled = true;

            var particle = DisplayUtils.LoadUIParticle("Menu_Results_Stars", Intro_Star1_Filled.transform);
            particle.rectTransform.anchoredPosition += new Vector2(30, 0);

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

            var particle = DisplayUtils.LoadUIParticle("Menu_Results_Stars", Intro_Star3_Filled.transform);
            particle.rectTransform.anchoredPosition += new Vector2(30, 0);

            yield return new WaitForSeconds(0.4f);
        }

        // Wait for user input.
        if (BattleManager.Instance != null)
        {
            TapToContinue.SetActive(true);
            float elapsed = 0.0f;
            while (Input.anyKey == false && elapsed < 3.0f)
            {
                elapsed += Time.deltaTime;
                yield return null;
            }
            TapToContinue.SetActive(false);
        }

        StartCoroutine(ShowTally());
    }

    /// <summary>
    /// Defeat skips the intro panel entirely, keeping it inactive, and only clears the tally stars
    /// before the same wait for input.
    /// </summary>
    IEnumerator DefeatSequence()
    {
        Star1_Filled.enabled = false;
        Star2_Filled.enabled = false;
        Star3_Filled.enabled = false;

        yield return new WaitForSeconds(1.25f);

        if (BattleManager.Instance != null)
        {
            TapToContinue.SetActive(true);
            float elapsed = 0.0f;
            while (Input.anyKey == false && elapsed < 3.0f)
            {
                elapsed += Time.deltaTime;
                yield return null;
            }
            TapToContinue.SetActive(false);
        }

        StartCoroutine(ShowTally());
    }

    /// <summary>
    /// The intro panel slides up one screen height while the tally panel slides from its parked
    /// position to center, both over 0.25 seconds.
    /// </summary>
    IEnumerator ShowTally()
    {
        BattleResultsAccountModel player = BattleSystem.CurrentBattle.BattleResults.GetAccountModel(Account.AccountID);

        LeanTween.moveLocal(Intro_Panel, new Vector3(0, Screen.height, 0), 0.25f);
        Main_Panel.SetActive(true);
        LeanTween.moveLocal(Main_Panel, Vector3.zero, 0.25f);

        yield return new WaitForSeconds(0.15f);

        if (player.Victory)
        {
            LeanTween.alpha(Victory.gameObject, 1.0f, 0.25f);
            // Labels here grow from five times their size down to normal, while the intro labels
            // start at ten times.
            LeanTween.scale(Victory.gameObject, Victory.cachedTransform.localScale, 0.25f).setFrom(Victory.cachedTransform.localScale * 5);
            SoundManager.ExecuteSoundEvent("OnResults");

            if (player.Losses.Count == 0)
            {
                yield return new WaitForSeconds(0.1f);

                SoundManager.ExecuteSoundEvent("OnResults");
                LeanTween.alpha(Flawless.gameObject, 1.0f, 0.2f);
                LeanTween.scale(Flawless.gameObject, Flawless.cachedTransform.localScale, 0.2f).setFrom(Flawless.cachedTransform.localScale * 5);
            }
        }
        else
        {
            LeanTween.alpha(Defeat.gameObject, 1.0f, 0.25f);
            LeanTween.scale(Defeat.gameObject, Defeat.cachedTransform.localScale, 0.25f).setFrom(Defeat.cachedTransform.localScale * 5);
        }

        yield return new WaitForSeconds(0.15f);

        LeanTween.alpha(WinnerText.gameObject, 1.0f, 0.3f);

        yield return new WaitForSeconds(0.15f);

        LeanTween.alpha(WinnerName.gameObject, 1.0f, 0.3f);

        yield return new WaitForSeconds(0.15f);

        StartCoroutine(ShowCharacters());
    }

    /// <summary>
    /// With no battle data the coroutine ends here and the Continue button is never shown.
    /// </summary>
    IEnumerator ShowCharacters()
    {
        if (BattleSystem.CurrentBattle.BattleData == null)
        {
            yield break;
        }

        // Starts each node's own animation 0.25 seconds apart, in the order BuildTallyCharacters
        // added them.
        foreach (BattleResults_ResultsCharacter res in TallyCharacters)
        {
            res.Run();
            yield return new WaitForSeconds(0.25f);
        }

        bool tutorialsComplete = false;

        // Polls once per frame until every node reports IsReady; an empty list passes on the first
        // check.
        while (!tutorialsComplete)
        {
            bool complete = true;

            foreach (BattleResults_ResultsCharacter res in TallyCharacters)
            {
                if (!res.IsReady)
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

        yield return new WaitForSeconds(0.25f);

        TapToContinue.SetActive(false);
        ContinueButton.SetActive(true);
    }

    /// <summary>
    /// Each guard returns quietly: the character must belong to the account, appear in this
    /// battle's losses, exist, and not already be deployable.
    /// </summary>
    void ReviveTroop(GameObject obj)
    {
        // Gets the Battle Character.
        var battleCharacterGuid = GameObjectExtensions.GetGuid(obj);
        if (!Account.HasCharacter(battleCharacterGuid))
        {
            return;
        }

        // Validate results.
        var player = BattleSystem.CurrentBattle.BattleResults.GetAccountModel(Account.AccountID);
        if (!player.Losses.Contains(battleCharacterGuid))
        {
            return;
        }

        var character = Account.GetCharacterByGuid(battleCharacterGuid);
        if (character == null)
        {
            return;
        }

        if (character.IsDeployable)
        {
            return;
        }

        // The revive sound plays before the revive call, so it is heard even when ReviveCharacter
        // returns false and the node is left unchanged.
        SoundManager.ExecuteSoundEvent("OnRevive");

        if (!Account.ReviveCharacter(battleCharacterGuid))
        {
            return;
        }

        var resultsCharacter = obj.GetComponent<BattleResults_ResultsCharacter>();
        // Resets the node as alive and replays its animation so the tally shows the revived state.
        resultsCharacter.Set(character, false);
        resultsCharacter.Run();
    }

    void BuildTallyCharacters()
    {
        var player = BattleSystem.CurrentBattle.BattleData.GetPlayerAccount();
        var playerResults = BattleSystem.CurrentBattle.BattleResults.GetAccountModel(Account.AccountID);

        // Works on a list copy so reordering does not touch the team's own collection.
        var characterModelArrayOriginal = player.Team.Characters;
        var characterModelArray = characterModelArrayOriginal.ToList();

        // With exactly three characters the first two swap places, e.g. [A, B, C] becomes [B, A,
        // C]; other team sizes keep their order.
        if (characterModelArray.Count == 3)
        {
            var t = characterModelArray[0];
            characterModelArray[0] = characterModelArray[1];
            characterModelArray[1] = t;
        }

        foreach (var characterModel in characterModelArray)
        {
            // Characters the account does not own are skipped, and a node is drawn as dead when
            // its guid is in the player's losses.
            if (Account.HasCharacter(characterModel.BattleCharacterGuid))
            {
                AddTallyCharacterNode(Account.GetCharacterByGuid(characterModel.BattleCharacterGuid), playerResults.Losses.Contains(characterModel.BattleCharacterGuid));
            }
        }
    }

    /// <summary>
    /// Each clone sits under the template's parent and copies its local position and scale, so any
    /// layout on that parent places the nodes.
    /// </summary>
    protected void AddTallyCharacterNode(CharacterData data, bool isDead = false)
    {
        var result = Instantiate(CharacterTemplate);

        result.SetActive(true);

        var resultTransform = result.transform;
        var templateTransform = CharacterTemplate.transform;

        resultTransform.SetParent(templateTransform.parent);
        resultTransform.localPosition = templateTransform.localPosition;
        resultTransform.localScale = templateTransform.localScale;

        // Stores the character guid on the object so ReviveTroop can read it back with GetGuid
        // when the node is tapped.
        result.SetGuid(data.CharacterGuid);

        var content = result.GetComponent<BattleResults_ResultsCharacter>();
        content.Set(data, isDead);
        TallyCharacters.Add(content);
    }

    public void OnCharacterTapped(GameObject obj)
    {
        var content = obj.GetComponent<BattleResults_ResultsCharacter>();

        // Taps are ignored while a node is missing its results component or is still animating.
        if (content == null || !content.IsReady)
        {
            return;
        }

        ReviveTroop(obj);
    }

    /// <summary>
    /// Opens the main menu without closing this screen here.
    /// </summary>
    public void OnContinueTapped()
    {
        SoundManager.ExecuteSoundEvent("MenuClick");

        MainMenu.Show();
    }
}

/*
 * Shows the results screen after a sandbox battle. Awake makes every animated element transparent,
 * builds cards from the battle's own character models, sets the winner name to the player or the
 * opponent, and starts either the victory or the defeat intro. The victory intro reveals a logo,
 * victory text and, when no characters were lost, flawless text. The defeat intro simply waits
 * 1.25 s. Both intros can wait for a tap, then start ShowTally, which swaps the intro panel for
 * the main panel and fades in the results. ShowTally ends by starting ShowCharacters, which runs
 * the cards and shows the continue button once all are ready.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using TorlaNex.AppUtilities;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using TorlaNex.MightAndMayhem.Client.Data;
using UnityEngine;
using UnityEngine.UI;

public class BattleResults_Sandbox : UI_Menu
{
    public LocalizedText    WinnerText;
    public LocalizedText    WinnerName;
    public LocalizedText    Flawless;
    public LocalizedText    Victory;
    public LocalizedText    Defeat;
    public Image            Starburst;
    public Image            DuelLogo;
    public LocalizedText    Intro_Flawless;
    public LocalizedText    Intro_Victory;
    public LocalizedText    Intro_Defeat;
    public Image            Intro_DuelLogo;
    public GameObject       CharacterTemplate;
    public GameObject       ContinueButton;
    public GameObject       Main_Panel;
    public GameObject       Intro_Panel;
    public GameObject       TapToContinue;
    public Transform        BackgroundContainer;

    /// <summary>
    /// Holds the tally background, which is created only when no BattleManager instance exists.
    /// </summary>
    private RectTransform   ActiveBackground;
    /// <summary>
    /// Holds the result cards in build order. ShowCharacters runs each card and polls its IsReady.
    /// </summary>
    private List<BattleResults_ResultsCharacter>   TallyCharacters = new List<BattleResults_ResultsCharacter>();

    /// <summary>
    /// Set in Awake and cleared in OnDestroy only while it still points at this instance.
    /// Destroying an older instance therefore leaves a newer one registered.
    /// </summary>
    public static BattleResults_Sandbox ActiveInstance;

    public static void Show()
    {
        if(null != ActiveInstance)
        {
            return;
        }

        Display(StringUtils.GetTypeString(typeof(BattleResults_Sandbox)), true);
    }

    public static void Hide()
    {
        if(null == ActiveInstance)
        {
            return;
        }

        ActiveInstance.Close();
    }

    protected override void Awake()
    {
        base.Awake();

        ActiveInstance = this;

        // Unlike the horde screen, the top bar switches to its Tally state instead of being
        // hidden.
        MenuBarTopMain.Set(MenuBarTopMain.State.Tally);
        MenuBarBottomMain.Set(MenuBarBottomMain.State.Tally);

        BattleResultsAccountModel player_results = BattleSystem.CurrentBattle.BattleResults.GetAccountModel(Account.AccountID);
        
        // A background is added only when no BattleManager instance exists and a container is
        // assigned. It is stretched to its anchors inside the container.
        if((null == BattleManager.Instance) && (null != BackgroundContainer))
        {
            if(null != ActiveBackground)
            {
                Destroy(ActiveBackground.gameObject);
            }

            var loading_screen  = Instantiate(Resources.Load("UI/LoadingScreens/Tally") as GameObject);
                ActiveBackground = loading_screen.GetComponent<RectTransform>();
                ActiveBackground.SetParent(BackgroundContainer);
                ActiveBackground.localScale = Vector3.one;
                ActiveBackground.anchoredPosition = Vector2.zero;
                ActiveBackground.sizeDelta = Vector2.zero;
        }
        
        // The main panel starts two screen heights down and inactive. ShowTally activates it
        // before tweening it to zero.
        Main_Panel.transform.localPosition = new Vector3(0, -Screen.height * 2, 0);
        Main_Panel.SetActive(false);
        Intro_Panel.SetActive(false);
        CharacterTemplate.SetActive(false);
        ContinueButton.SetActive(false);
        TapToContinue.SetActive(false);

        // All result texts and logos start fully transparent so the sequences can fade them in
        // with LeanTween.alpha.
        WinnerText.alpha = 0;
        WinnerName.alpha = 0;

        DisplayUtils.SetAlpha(Intro_DuelLogo, 0.0f);
        Intro_Victory.alpha = 0.0f;
        Intro_Flawless.alpha = 0.0f;
        Intro_Defeat.alpha = 0.0f;
        Victory.alpha = 0;
        Flawless.alpha = 0;
        Defeat.alpha = 0;

        DisplayUtils.SetAlpha(Starburst, 0);
        // Copies the starburst's scale set in the scene, resets it to one and tweens it back to
        // the copy over 0.15 s while its alpha stays zero. A starburst set to scale 2 grows from 1
        // to 2.
        var itt = Starburst.transform;
        var starburstScale = new Vector3(itt.localScale.x, itt.localScale.y, itt.localScale.z);
        itt.localScale = Vector3.one;
        LeanTween.scale(Starburst.gameObject, starburstScale, 0.15f);

        // The cards are built before either sequence starts.
        BuildTallyCharacters();
        // On victory the winner name is the player's; otherwise it is the opponent's. Each name is
        // passed with its language id.
        if(player_results.Victory)
        {
            WinnerName.SetText(BattleSystem.CurrentBattle.BattleResults.GetPlayerAccount().Name, BattleSystem.CurrentBattle.BattleResults.GetPlayerAccount().NameLanguageId);
            StartCoroutine(VictorySequence());
        }
        else
        {
            WinnerName.SetText(BattleSystem.CurrentBattle.BattleResults.GetOpponentAccount().Name, BattleSystem.CurrentBattle.BattleResults.GetOpponentAccount().NameLanguageId);
            StartCoroutine(DefeatSequence());
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if(this == ActiveInstance)
        {
            ActiveInstance = null;
        }

        BattleManager.Unload();
    }

    /// <summary>
    /// The logo fades in while growing from a tenth of its scale. The victory text then shrinks
    /// from 10x to normal size. When the player lost no characters, the flawless text follows 0.1 s
    /// later with a second results sound.
    /// </summary>
    IEnumerator VictorySequence()
    {
        Intro_Panel.SetActive(true);
        
        BattleResultsAccountModel player = BattleSystem.CurrentBattle.BattleResults.GetAccountModel(Account.AccountID);
        // The logo's current scale is both the tween target and the base for the 0.1x start.
        var itt = Intro_DuelLogo.transform;
        yield return new WaitForSeconds(0.15f);

        LeanTween.alpha(Intro_DuelLogo.gameObject, 1.0f, 0.25f);
        LeanTween.scale(Intro_DuelLogo.gameObject, itt.localScale, 0.25f).setFrom(itt.localScale * 0.1f);

        yield return new WaitForSeconds(0.25f);

        SoundManager.ExecuteSoundEvent("OnResults");
        LeanTween.alpha(Intro_Victory.gameObject, 1.0f, 0.2f);
        LeanTween.scale(Intro_Victory.gameObject, Intro_Victory.cachedTransform.localScale, 0.2f).setFrom(Intro_Victory.cachedTransform.localScale * 10.0f);

        if(0 == player.Losses.Count)
        {
            yield return new WaitForSeconds(0.1f);

            SoundManager.ExecuteSoundEvent("OnResults");
            LeanTween.alpha(Intro_Flawless.gameObject, 1.0f, 0.2f);
            LeanTween.scale(Intro_Flawless.gameObject, Intro_Flawless.cachedTransform.localScale, 0.2f).setFrom(Intro_Flawless.cachedTransform.localScale * 10.0f);
        }

        yield return new WaitForSeconds(0.25f);
        
        // When a BattleManager instance exists, waits for any key or at most 3 seconds before the
        // tally.
        if(null != BattleManager.Instance)
        {
            TapToContinue.SetActive(true);
            float elapsed = 0;

            while(!Input.anyKey && elapsed < 3)
            {
                elapsed += Time.deltaTime;
                yield return null;
            }

            TapToContinue.SetActive(false);
        }

        StartCoroutine(ShowTally());
    }

    /// <summary>
    /// Keeps the intro panel hidden and waits 1.25 s before the optional tap wait.
    /// </summary>
    IEnumerator DefeatSequence()
    {
        Intro_Panel.SetActive(false);
        yield return new WaitForSeconds(1.25f);
        
        if(null != BattleManager.Instance)
        {
            TapToContinue.SetActive(true);
            float elapsed = 0;

            while(!Input.anyKey && elapsed < 3)
            {
                elapsed += Time.deltaTime;
                yield return null;
            }

            TapToContinue.SetActive(false);
        }

        StartCoroutine(ShowTally());
    }

    /// <summary>
    /// Moves the intro panel up by one screen height while the main panel, activated here, slides
    /// from its parked position to zero over 0.25 s.
    /// </summary>
    IEnumerator ShowTally()
    {
        BattleResultsAccountModel player = BattleSystem.CurrentBattle.BattleResults.GetAccountModel(Account.AccountID);

        LeanTween.moveLocal(Intro_Panel, new Vector3(0, Screen.height, 0), 0.25f);
        Main_Panel.SetActive(true);
        LeanTween.moveLocal(Main_Panel, Vector3.zero, 0.25f);
        yield return new WaitForSeconds(0.15f);
        
        // Each badge fades in while shrinking from 5x. The flawless badge again requires zero
        // losses.
        if(player.Victory)
        {
            LeanTween.alpha(Victory.gameObject, 1.0f, 0.25f);
            LeanTween.scale(Victory.gameObject, Victory.cachedTransform.localScale, 0.25f).setFrom(Victory.cachedTransform.localScale * 5.0f);

            SoundManager.ExecuteSoundEvent("OnResults");

            if(0 == player.Losses.Count)
            {
                yield return new WaitForSeconds(0.1f);

                SoundManager.ExecuteSoundEvent("OnResults");
                LeanTween.alpha(Flawless.gameObject, 1.0f, 0.2f);
                LeanTween.scale(Flawless.gameObject, Flawless.cachedTransform.localScale, 0.2f).setFrom(Flawless.cachedTransform.localScale * 5.0f);
            }
        }
        else
        {
            LeanTween.alpha(Defeat.gameObject, 1.0f, 0.25f);
            LeanTween.scale(Defeat.gameObject, Defeat.cachedTransform.localScale, 0.25f).setFrom(Defeat.cachedTransform.localScale * 5.0f);
        }
        yield return new WaitForSeconds(0.15f);

        // The winner label and then the name fade in over 0.3 s, starting 0.15 s apart.
        LeanTween.alpha(WinnerText.gameObject, 1.0f, 0.3f);
        yield return new WaitForSeconds(0.15f);

        LeanTween.alpha(WinnerName.gameObject, 1.0f, 0.3f);
        yield return new WaitForSeconds(0.15f);
        
        StartCoroutine(ShowCharacters());
    }

    IEnumerator ShowCharacters()
    {
        // With no battle data, logs an error and stops, so the continue button never appears.
        if(null == BattleSystem.CurrentBattle.BattleData)
        {
            Debug.LogError("BattleResultsMenu.ShowCharacters : BattleData is null.");
            yield break;
        }

        // Show Results of each character

        foreach(var c in TallyCharacters)
        {
            // Cards start 0.25 s apart.
            c.Run();
            yield return new WaitForSeconds(0.25f);
        }

        // wait for all characters to complete their sequence
        bool tutorialsComplete = false;

        // Polls every frame until every card reports IsReady. An empty list passes on the first
        // frame.
        while(!tutorialsComplete)
        {
            bool complete = true;

            foreach(var c in TallyCharacters)
            {
                if(!c.IsReady)
                {
                    complete = false;
                    break;
                }
            }

            if(complete)
            {
                tutorialsComplete = true;
            }

            yield return null;
        }
        
        yield return new WaitForSeconds(0.25f);
        ContinueButton.SetActive(true);
    }

    #region Data Methods
    /// <summary>
    /// Builds a new CharacterData from each battle model's id, level and evolution, and gives it
    /// the battle guid. Every team character therefore gets a card, whether or not the account owns
    /// it. When there are exactly three characters, the first two swap places first.
    /// </summary>
    void BuildTallyCharacters()
    {
        BattleAccountModel account = BattleSystem.CurrentBattle.BattleData.GetPlayerAccount();
        var result = BattleSystem.CurrentBattle.BattleResults.GetAccountModel(Account.AccountID);

        var characters = account.Team.Characters.ToList();

        // re-order
        if(3 == characters.Count)
        {
            var firstChar = characters[0];
            characters[0] = characters[1];
            characters[1] = firstChar;
        }

        foreach(BattleCharacterModel character in characters)
        {
            CharacterData data = new CharacterData(character.CharacterID, character.Level, character.Evolution);
            data.CharacterGuid = character.BattleCharacterGuid;
            
            AddTallyCharacterNode(data, result.Losses.Contains(character.BattleCharacterGuid));
        }
    }

    /// <summary>
    /// Clones the template in place, tags it with the character guid, sets up the card with the
    /// dead flag and appends it to TallyCharacters.
    /// </summary>
    protected void AddTallyCharacterNode(CharacterData data, bool isDead = false)
    {
        GameObject characterBox = Instantiate(CharacterTemplate);
        characterBox.SetActive(true);

        characterBox.transform.SetParent(CharacterTemplate.transform.parent);
        characterBox.transform.localPosition    = CharacterTemplate.transform.localPosition;
        characterBox.transform.localScale       = CharacterTemplate.transform.localScale;

        characterBox.SetGuid(data.CharacterGuid);

        var charScreen = characterBox.GetComponent<BattleResults_ResultsCharacter>();
            charScreen.Set(data, isDead, 0, true);

        TallyCharacters.Add(charScreen);
    }

    #endregion

    #region UI Handlers
    /// <summary>
    /// Plays the click sound and returns to the main menu.
    /// </summary>
    public void OnContinueTapped()
    {
        SoundManager.ExecuteSoundEvent("MenuClick");

        MainMenu.Show();
    }
    #endregion
}

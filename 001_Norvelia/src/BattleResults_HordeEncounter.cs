/*
 * Shows the results screen after a horde encounter. Awake hides the top bar, adds a tally
 * background when no BattleManager instance exists, and parks the main panel off-screen. It also
 * fills in the alliance stats, builds one result card per team character the account owns, and
 * starts ShowTally. ShowTally waits for battle processing, an optional tap and any level-up modal,
 * fills in the summary fields and slides the panel in. It then starts ShowCharacters, which runs
 * the cards, waits until every card is ready, plays the post-battle dialogues one at a time
 * through NextSequence and shows the continue button. Tapping a ready card can revive a lost
 * character.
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

public class BattleResults_HordeEncounter : UI_Menu
{
    public LocalizedText      AllianceMembersOnline;
    public LocalizedText      AllianceTrophies;
    public RawImage           AllianceFlag1;
    public RawImage           AllianceFlag2;
    public RawImage           AllianceFlag3;
    public LocalizedText      TroopDetails;
    public LocalizedText      BattleType;
    public LocalizedText      Difficulty;
    public LocalizedText      Rounds;
    public LocalizedText      TotalKOs;
    public LocalizedText      TopFighter;
    public GameObject         Victory;
    public GameObject         Defeat;
    public GameObject         CharacterTemplate;
    public GameObject         ContinueButton;
    public GameObject         Main_Panel;
    public GameObject         TapToContinue;
    public Transform          BackgroundContainer;

    /// <summary>
    /// Holds the tally background, which is created only when no BattleManager instance exists. If
    /// one is already set, it is destroyed before a new one is made.
    /// </summary>
    private RectTransform   ActiveBackground;
    /// <summary>
    /// Holds the result cards in build order. AddTallyCharacterNode fills this list, and
    /// ShowCharacters runs each card and polls its IsReady.
    /// </summary>
    private List<BattleResults_ResultsCharacter>   TallyCharacters = new List<BattleResults_ResultsCharacter>();

    /// <summary>
    /// Set in Awake. Show treats a non-null value as the screen already being open, and Hide closes
    /// through it.
    /// </summary>
    public static BattleResults_HordeEncounter ActiveInstance;

    public static void Show()
    {
        if(null != ActiveInstance)
        {
            return;
        }
        
        Display(StringUtils.GetTypeString(typeof(BattleResults_HordeEncounter)), true);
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

        // Assigned first, so Show and Hide see this instance before the rest of setup runs.
        ActiveInstance = this;

        MenuBarTopMain.Set(MenuBarTopMain.State.Hidden);
        MenuBarBottomMain.Set(MenuBarBottomMain.State.Tally);

        // Looked up by the local account id. Its Losses list chooses the troop text below and must
        // not be null.
        BattleResultsAccountModel player_results = BattleSystem.CurrentBattle.BattleResults.GetAccountModel(Account.AccountID);
        
        // A background is added only when no BattleManager instance exists and a container is
        // assigned.
        if((null == BattleManager.Instance) && (null != BackgroundContainer))
        {
            if(null != ActiveBackground)
            {
                Destroy(ActiveBackground.gameObject);
            }

            var loading_screen  = Instantiate(Resources.Load("UI/LoadingScreens/Tally") as GameObject);
                ActiveBackground = loading_screen.GetComponent<RectTransform>();
                ActiveBackground.SetParent(BackgroundContainer);
                // With scale one, zero anchored position and zero sizeDelta, the instance's rect
                // matches its anchors inside the container.
                ActiveBackground.localScale = Vector3.one;
                ActiveBackground.anchoredPosition = Vector2.zero;
                ActiveBackground.sizeDelta = Vector2.zero;
        }

        // Parks the panel two screen heights below its resting place; on a 1080-pixel-tall screen
        // it starts at y = -2160. ShowTally later tweens it back to zero.
        Main_Panel.transform.localPosition = new Vector3(0, -Screen.height * 2, 0);

        // The template stays inactive. AddTallyCharacterNode activates each clone on its own.
        CharacterTemplate.SetActive(false);
        ContinueButton.SetActive(false);
        TapToContinue.SetActive(false);

        // Without an alliance or member list, the stats show "---" and all three flag images are
        // turned off.
        if((null != Account.Alliance) && (null != Account.Alliance.Members))
        {
            AllianceMembersOnline.SetText(Account.Alliance.Members.Count.ToString());
            AllianceTrophies.SetText(Account.Alliance.AllianceTrophies.ToString());
            DisplayUtils.SetAllianceFlag(Account.Alliance.FlagData, AllianceFlag1, AllianceFlag2, AllianceFlag3);
        }
        else
        {
            AllianceMembersOnline.SetText("---");
            AllianceTrophies.SetText("---");
            AllianceFlag1.enabled = false;
            AllianceFlag2.enabled = false;
            AllianceFlag3.enabled = false;
        }

        // Passes one of two values to SetText, depending on whether the player lost any
        // characters.
        TroopDetails.SetText(player_results.Losses.Count > 0 ? 231 : 232);

        // The cards are built before ShowTally starts, so ShowCharacters finds the list filled.
        BuildTallyCharacters();

        StartCoroutine(ShowTally());
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Unloads the battle manager whenever this screen is destroyed, however it was closed.
        BattleManager.Unload();
    }

    IEnumerator ShowTally()
    {
        while(BattleManager.IsWaitingOnProcessing()) yield return null;

        // When a BattleManager instance exists, shows the tap prompt and waits for any key or 3
        // seconds, whichever comes first. At 60 fps that is about 180 frames if nothing is
        // pressed.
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
        
        // Two models are used. The results model gives the boost amount and the win flag, and the
        // battle data gives the team whose damage picks the top fighter.
        BattleResultsAccountModel playerResults = BattleSystem.CurrentBattle.BattleResults.GetPlayerAccount();
        BattleAccountModel player               = BattleSystem.CurrentBattle.BattleData.GetPlayerAccount();

        // If the local boost returns true, the coroutine waits first for a level-up modal to
        // appear and then for it to close. The first wait covers a modal that does not exist yet
        // on this frame.
        if(Account.BoostPlayer_Local(playerResults.AutoBoostAmount))
        {
            yield return new WaitUntil(()=> ModalPlayerLevelUp.ActiveInstance != null);
            yield return new WaitUntil(()=> ModalPlayerLevelUp.ActiveInstance == null);
        }

        // Sums the loss counts of every results entry except the local account and skips null or
        // empty lists. For example, opponents with 2 and 3 losses give 5 KOs.
        int opponentLosses = 0;

        foreach(BattleResultsAccountModel model in BattleSystem.CurrentBattle.BattleResults.Players)
        {
            if(model.Id == Account.AccountID)
                continue;

            if((null == model.Losses) || (model.Losses.Count < 1))
                continue;

            opponentLosses += model.Losses.Count;
        }

        // The strict greater-than keeps the first character on ties. If no character dealt more
        // than 0 damage, the name stays a single space.
        int highestDamage = 0;
        string topFighter = " ";

        foreach(BattleCharacterModel character in player.Team.Characters)
        {
            if(character.DamageDealtThisBattle > highestDamage)
            {
                highestDamage = character.DamageDealtThisBattle;
                topFighter = character.GetName();
            }
        }

        BattleType.SetText(22);
        Difficulty.SetText(AllianceRaidData.GetNameForDifficulty(BattleSystem.CurrentBattle.BattleResults.Difficulty));
        Rounds.SetText(BattleSystem.CurrentBattle.BattleResults.Rounds.ToString());
        TotalKOs.SetText(opponentLosses.ToString());
        TopFighter.SetText(topFighter);

        // The slide takes 0.25 s. After 0.15 s the badge animation starts while the panel is still
        // moving.
        LeanTween.moveLocal(Main_Panel, Vector3.zero, 0.25f);
        yield return new WaitForSeconds(0.15f);
        
        if(playerResults.Victory)
        {
            Victory.SetActive(true);
            Defeat.SetActive(false);

            // The badge shrinks from 5x to normal size over 0.25 s. Only the victory branch plays
            // the results sound.
            LeanTween.scale(Victory.gameObject, Vector3.one, 0.25f).setFrom(Vector3.one * 5.0f);
            SoundManager.ExecuteSoundEvent("OnResults");
        }
        else
        {
            Victory.SetActive(false);
            Defeat.SetActive(true);

            LeanTween.scale(Defeat.gameObject, Vector3.one, 0.25f).setFrom(Vector3.one * 5.0f);
        }

        yield return new WaitForSeconds(0.15f);
        // Runs as a separate coroutine, so ShowTally ends here.
        StartCoroutine(ShowCharacters());
    }

    IEnumerator ShowCharacters()
    {
        // Without battle data no card runs and the continue button never appears.
        if(BattleSystem.CurrentBattle.BattleData == null)
            yield break;

        // Show Results of each character

        foreach(BattleResults_ResultsCharacter c in TallyCharacters)
        {
            c.Run();
            yield return new WaitForSeconds(0.25f);
        }

        // wait for all characters to complete their sequence
        bool tutorialsComplete = false;

        // Polls every frame until every card reports IsReady. An empty list counts as complete on
        // the first pass.
        while(!tutorialsComplete)
        {
            bool complete = true;

            foreach(BattleResults_ResultsCharacter c in TallyCharacters)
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

        BattleResultsAccountModel player = BattleSystem.CurrentBattle.BattleResults.GetPlayerAccount();

        if(player.Victory)
        {
            // Each dialogue step sets the flag to true first and clears it only if a dialogue was
            // shown. The wait below then blocks only until that dialogue calls NextSequence. The
            // post-chest step runs only after the victory step has finished.
            sequenceReady = true;

            if(Account.ShowEncounterVictoryDialogue(BattleSystem.CurrentBattle.BattleData.MissionID, NextSequence))
            {
                sequenceReady = false;
            }

            while(!sequenceReady) yield return null;

            sequenceReady = true;

            if(Account.ShowEncounterPostChestDropDialogue(BattleSystem.CurrentBattle.BattleData.MissionID, NextSequence))
            {
                sequenceReady = false;
            }

            while(!sequenceReady) yield return null;

        }
        else
        {
            // On defeat, only the random defeat dialogue is offered, with the same flag handshake.
            sequenceReady = true;

            if(Account.ShowEncounterDefeatRandomDialogue(BattleSystem.CurrentBattle.BattleData.MissionID, NextSequence))
            {
                sequenceReady = false;
            }

            while(!sequenceReady) yield return null;
        }

        ContinueButton.SetActive(true);
    }

    /// <summary>
    /// Shared by ShowCharacters and NextSequence. It is false only while a shown dialogue has yet
    /// to call back.
    /// </summary>
    bool sequenceReady = false;

    void NextSequence()
    {
        sequenceReady = true;
    }

    /// <summary>
    /// Revives only a character that the account owns, that is in the player's Losses, that has
    /// data and that is not deployable. If Account.ReviveCharacter succeeds, the card is reset to
    /// alive and run again.
    /// </summary>
    void ReviveTroop(GameObject obj)
    {
        // Reads the guid that AddTallyCharacterNode stored on the card object.
        Guid charGuid = obj.GetGuid();

        if(!Account.HasCharacter(charGuid))
            return;

        var result = BattleSystem.CurrentBattle.BattleResults.GetAccountModel(Account.AccountID);

        if(!result.Losses.Contains(charGuid))
            return;

        var charData = Account.GetCharacterByGuid(charGuid);

        if(null == charData)
            return;

        if(charData.IsDeployable)
            return;

        SoundManager.ExecuteSoundEvent("OnRevive");

        if(!Account.ReviveCharacter(charGuid))
            return;

        var charScreen = obj.GetComponent<BattleResults_ResultsCharacter>();
        charScreen.Set(charData, false, 0, false);
        charScreen.Run();
    }

    #region Data Methods
    /// <summary>
    /// When there are exactly three characters, the first two swap places, so [A, B, C] becomes [B,
    /// A, C]; other counts keep their order. Characters the account no longer has get no card. A
    /// card is marked dead when its guid is in Losses.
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
            if(!Account.HasCharacter(character.BattleCharacterGuid))
                continue;

            AddTallyCharacterNode(Account.GetCharacterByGuid(character.BattleCharacterGuid), result.Losses.Contains(character.BattleCharacterGuid));
        }
    }

    /// <summary>
    /// Clones the template under the same parent with the same position and scale, and tags the
    /// clone with the character guid for tap handling. It then sets up the card and appends it to
    /// TallyCharacters.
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
            charScreen.Set(data, isDead, 0, false);

        TallyCharacters.Add(charScreen);
    }

    #endregion

    #region UI Handlers
    /// <summary>
    /// Ignores objects without a card and cards that are not yet IsReady, so a revive cannot
    /// interrupt a card's running sequence.
    /// </summary>
    public void OnCharacterTapped(GameObject obj)
    {
        var charSlot = obj.GetComponent<BattleResults_ResultsCharacter>();

        if(null == charSlot)
            return;

        if(!charSlot.IsReady)
            return;

        ReviveTroop(obj);
    }

    /// <summary>
    /// Plays the click sound and opens the alliance menu.
    /// </summary>
    public void OnContinueTapped()
    {
        SoundManager.ExecuteSoundEvent("MenuClick");

        AllianceMenu.Show(true);
    }
    #endregion
}

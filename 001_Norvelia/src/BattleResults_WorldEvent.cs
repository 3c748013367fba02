using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using UnityEngine;
using UnityEngine.UI;

public class BattleResults_WorldEvent : UI_Menu
{

    public LocalizedText WavesCompleted;
    public LocalizedText HeaderText;
    public LocalizedText SubheaderText;
    public LocalizedText TroopDetails;

    public Image Starburst;

    public GameObject CharacterTemplate;

    public GameObject Main_Panel;
    public GameObject ContinueButton;
    public GameObject TapToContinue;
    public GameObject TapToOpen;
    /// <summary>
    /// Set only at the end of ShowCharacters; until then OnCharacterTapped and OnContinueTapped
    /// ignore input.
    /// </summary>
    bool introCompleted;

    public Transform BackgroundContainer;

    /// <summary>
    /// ShowTally reads indices 0, 1 and 2 with no length check, so at least three slots must be
    /// assigned.
    /// </summary>
    public BattleResults_WorldEvent_Reward[] RewardSlots;


    RectTransform ActiveBackground;

    /// <summary>
    /// Assigned in Awake; Show does nothing while it is non-null, and Hide closes whichever
    /// instance it holds.
    /// </summary>
    public static BattleResults_WorldEvent ActiveInstance;

    /// <summary>
    /// Filled in team order by AddTallyCharacterNode during Awake; ShowCharacters starts each node
    /// in this order and waits on their IsReady flags.
    /// </summary>
    List<BattleResults_ResultsCharacter> TallyCharacters = new List<BattleResults_ResultsCharacter>();

    public static void Show()
    {
        if (ActiveInstance != null)
        {
            return;
        }
        Display("BattleResults_WorldEvent", true);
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
        MenuBarBottomMain.Set(MenuBarBottomMain.State.Tally, false);

        // Results entry for the local account; its Victory flag, Rewards, Losses and
        // AutoBoostAmount drive the rest of the screen.
        var battleAccount              = BattleSystem.CurrentBattle.BattleResults.GetAccountModel(Account.AccountID);
        
        bool isVictory = battleAccount.Victory;
        
        // The Tally background prefab is loaded only when no BattleManager instance exists, and
        // any previously created background is destroyed first.
        if (BattleManager.Instance == null &&
            BackgroundContainer != null)
        {
            if (ActiveBackground != null)
            {
                Destroy(ActiveBackground.gameObject);
            }
            var menu = Instantiate(Resources.Load("UI/LoadingScreens/Tally") as GameObject);
            ActiveBackground = menu.GetComponent<RectTransform>();
            ActiveBackground.SetParent(BackgroundContainer);
            ActiveBackground.localScale = Vector3.one;
            ActiveBackground.anchoredPosition = Vector2.zero;
            // With a zero anchored position and zero size delta, the rect covers exactly the area
            // its anchors span inside BackgroundContainer.
            ActiveBackground.sizeDelta = Vector2.zero;
        }

        // Up to three rewards are assigned, one per slot; with two rewards, slot 2 is left as it
        // was.
        for(int i = 0; i < 3; ++i)
        {
            if (battleAccount.Rewards.Count > i)
            {
                RewardSlots[i].Set(battleAccount.Rewards[i]);
            }
        }
        
        // The panel starts two screen heights below its resting spot, and ShowTally slides it back
        // to zero.
        Main_Panel.transform.localPosition 	= new Vector3(0, -Screen.height * 2, 0);
        CharacterTemplate.SetActive(false);
        ContinueButton.SetActive(false);
        TapToContinue.SetActive(false);
        TroopDetails.alpha = 0;
        WavesCompleted.alpha = 0;
        HeaderText.alpha = 0;
        SubheaderText.alpha = 0;
        DisplayUtils.SetAlpha(Starburst, 0);
        
        // One of two text IDs is picked by whether the account lost any troops.
        TroopDetails.SetText(battleAccount.Losses.Count > 0 ? 231 : 232, 0);

        // The starburst's configured scale is saved, then it is set to one and tweened back to the
        // saved scale over 0.15 s, for example from 1 up to 2 if it was built at scale 2.
        var startburstX = Starburst.transform;
        var oldLocalX   = new Vector3(startburstX.localScale.x, startburstX.localScale.y, startburstX.localScale.z);
        startburstX.localScale   = Vector3.one;
        
        LeanTween.scale(Starburst.gameObject, oldLocalX, 0.15f);

        // Nodes must exist before the sequence coroutines start, because ShowCharacters iterates
        // TallyCharacters.
        BuildTallyCharacters();

        if (isVictory)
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
        base.OnDestroy();
        BattleManager.Unload();
    }

    /// <summary>
    /// Shared by both sequence coroutines and NextSequence. It starts true, so the tally runs at
    /// once when no dialogue is shown; when the dialogue call returns true, it is cleared and the
    /// coroutine waits for the dialogue callback to set it again.
    /// </summary>
    bool sequenceReady = false;
    IEnumerator VictorySequence()
    {
        sequenceReady = true;
        if (Account.ShowWorldEventBattleVictoryDialogue(() =>
        {
            NextSequence();
        }))
        {
            sequenceReady = false;
        }
        while (!sequenceReady)
        {
            yield return null;
        }

        StartCoroutine(ShowTally());
    }
    
    IEnumerator DefeatSequence()
    {
        sequenceReady = true;
        if (Account.ShowWorldEventBattleDefeatDialogue(() =>
        {
            NextSequence();
        }))
        {
            sequenceReady = false;
        }
        while (!sequenceReady)
        {
            yield return null;
        }

        StartCoroutine(ShowTally());
    }

    IEnumerator ShowTally()
    {
        var player        = BattleSystem.CurrentBattle.BattleResults.GetAccountModel(Account.AccountID);

        // When the local boost reports true, the tally waits for the level-up modal to open and
        // then to close before it continues.
        if (Account.BoostPlayer_Local(player.AutoBoostAmount))
        {
            yield return new WaitUntil(delegate ()
            {
                return ModalPlayerLevelUp.ActiveInstance != null;
            });
            yield return new WaitUntil(delegate ()
            {
                return ModalPlayerLevelUp.ActiveInstance == null;
            });
        }
        
        var opponentLosses = 0;
        foreach (var loss in BattleSystem.CurrentBattle.BattleResults.Players.Where(o=>o.Id != Account.AccountID).Select(o=>o.Losses.Count))
        {
            opponentLosses += loss;
        }
        // Integer division: 7 opponent losses give 2 waves, and 2 losses give 0.
        var wave = opponentLosses / 3;

        
        
        WavesCompleted.SetText(5325, 0, wave);
        
		Main_Panel.SetActive(true);
		LeanTween.moveLocal(Main_Panel, Vector3.zero, 0.25f);
		
		// The short waits stagger the header, subheader and wave count so they pop in one after
		// another.
		yield return new WaitForSeconds(0.15f);
		
		LeanTween.alpha(HeaderText.gameObject, 1f, 0.25f);
		LeanTween.scale(HeaderText.gameObject, Vector3.one, 0.25f).setFrom(new Vector3(3f, 3f, 1f));

		yield return new WaitForSeconds(0.1f);

		LeanTween.alpha(SubheaderText.gameObject, 1f, 0.25f);
		LeanTween.scale(SubheaderText.gameObject, Vector3.one, 0.25f).setFrom(new Vector3(3f, 3f, 1f));

		yield return new WaitForSeconds(0.1f);

		LeanTween.alpha(WavesCompleted.gameObject, 1f, 0.25f);
		LeanTween.scale(WavesCompleted.gameObject, Vector3.one, 0.25f).setFrom(new Vector3(3f, 3f, 1f)).setEase(LeanTweenType.easeOutBounce);

		SoundManager.ExecuteSoundEvent("OnResults");
        
        var rewardReceived = 0;
        
		var curTime = 0.01f;
        // Each wave is worth 0.1 of bar time, and the bars fill at 0.1, 0.3 and 0.5. For 3 waves,
        // maxTime is 0.3, so bars 0 and 1 fill while bar 2 stops at 0.6. With 0 waves the loop
        // never runs.
        var maxTime = wave * 0.1f;

        const float rewardBarDuration1 = 0.1f;
        const float rewardBarDuration2 = 0.3f;
        const float rewardBarDuration3 = 0.5f;

		while (curTime < maxTime)
		{
			// Bar time advances at a quarter of real time, so 0.3 takes about 1.2 seconds.
			curTime += (Time.deltaTime * 0.25f);
			if (curTime > maxTime)
			{
				curTime = maxTime;
			}
            
            RewardSlots[0].ProgressBar.value = Mathf.Min(1, curTime/rewardBarDuration1);
            RewardSlots[1].ProgressBar.value = Mathf.Min(1, curTime/rewardBarDuration2);
            RewardSlots[2].ProgressBar.value = Mathf.Min(1, curTime/rewardBarDuration3);
            
            // The else-if chain reveals at most one slot per frame. rewardReceived makes sure each
            // slot is revealed only once and in index order.
            if (RewardSlots[0].ProgressBar.value >= 1 && rewardReceived < 1)
            {
                rewardReceived++;
                RewardSlots[0].ShowRewards();
            }
            else if (RewardSlots[1].ProgressBar.value >= 1 && rewardReceived < 2)
            {
                rewardReceived++;
                RewardSlots[1].ShowRewards();
            }
            else if (RewardSlots[2].ProgressBar.value >= 1 && rewardReceived < 3)
            {
                rewardReceived++;
                RewardSlots[2].ShowRewards();
            }
            
			yield return null;
		}

		// The 2.2 s pause happens only if at least one slot was revealed.
		if (rewardReceived > 0)
		{
            yield return new WaitForSeconds(2.2f);
		}

		// Waits each frame until every slot that can receive a reward reports that it has received
		// it.
		while ((RewardSlots[0].CanReceiveReward && !RewardSlots[0].HasReceivedReward) ||
		       (RewardSlots[1].CanReceiveReward && !RewardSlots[1].HasReceivedReward) ||
		       (RewardSlots[2].CanReceiveReward && !RewardSlots[2].HasReceivedReward))
		{
			yield return null;
		}
		
		StartCoroutine(ShowCharacters());
    }
    
    private IEnumerator ShowCharacters()
    {
        // Without battle data the coroutine ends here, so introCompleted stays false and the
        // continue button stays hidden.
        if (BattleSystem.CurrentBattle.BattleData == null)
        {
            yield break;
        }
        TroopDetails.alpha = 1;
        foreach (var charNode in TallyCharacters)
        {
            charNode.Run();
            // Nodes start 0.25 s apart.
            yield return new WaitForSeconds(0.25f);
        }
        bool tutorialsComplete = false;
        // Polls every frame until all nodes report IsReady.
        while(!tutorialsComplete)
        {
            var complete = true;
            foreach(var node in TallyCharacters)
            {
                if (node.IsReady == false)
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

        introCompleted = true;
        ContinueButton.SetActive(true);
    }

    void NextSequence()
    {
        sequenceReady = true;
    }

    /// <summary>
    /// The tapped object's stored GUID is checked in order: the account must own the character, it
    /// must be among this battle's losses, it must resolve to character data, and it must not
    /// already be deployable.
    /// </summary>
    void ReviveTroop(GameObject obj)
    {
        var characterGuid = obj.GetGuid();

        if (!Account.HasCharacter(characterGuid))
        {
            return;
        }
        var accountModel = BattleSystem.CurrentBattle.BattleResults.GetAccountModel(Account.AccountID);
        if (!accountModel.Losses.Contains(characterGuid))
        {
            return;
        }
        var character = Account.GetCharacterByGuid(characterGuid);

        if (character == null)
        {
            return;
        }
        if (character.IsDeployable)
        {
            return;
        }
        
        // The sound plays before ReviveCharacter is called, so it plays even when the revive
        // returns false.
        SoundManager.ExecuteSoundEvent("OnRevive");
        if (!Account.ReviveCharacter(characterGuid))
        {
            return;
        }
        var node = obj.GetComponent<BattleResults_ResultsCharacter>();
        // On success the node is reset to alive with a boost amount of 0 and replayed.
        node.Set(character, false, 0, false);
        node.Run();
    }

    private void BuildTallyCharacters()
    {
        var playerAccount = BattleSystem.CurrentBattle.BattleData.GetPlayerAccount();
        var battleResults = BattleSystem.CurrentBattle.BattleResults.GetAccountModel(Account.AccountID);
        
        var characters    = playerAccount.Team.Characters.ToList();
        // With exactly three team members, the first two swap places: [A, B, C] becomes [B, A, C].
        if (characters.Count == 3)
        {
            var tempChar = characters[0];
            characters[0] = characters[1];
            characters[1] = tempChar;
        }
        foreach (var battleCharacterModel in characters)
        {
            // Team members the local account does not own get no node.
            if (Account.HasCharacter(battleCharacterModel.BattleCharacterGuid))
            {   
                AddTallyCharacterNode(Account.GetCharacterByGuid(battleCharacterModel.BattleCharacterGuid),
                    battleResults.Losses.Contains(battleCharacterModel.BattleCharacterGuid));
            }
        }
    }

    /// <summary>
    /// Clones the hidden template under the template's parent, at its local position and scale. It
    /// also tags the clone with the character GUID, which ReviveTroop later reads back with
    /// GetGuid.
    /// </summary>
    protected void AddTallyCharacterNode(CharacterData data, bool isDead = false)
    {
        var newCharacter = Instantiate(CharacterTemplate);
        
        newCharacter.SetActive(true);
        
        var addedCharacterTransform = newCharacter.transform;
        var originalTransform = CharacterTemplate.transform;
        addedCharacterTransform.SetParent(originalTransform.parent);
        addedCharacterTransform.localPosition = originalTransform.localPosition;
        addedCharacterTransform.localScale = originalTransform.localScale;
            
        newCharacter.SetGuid(data.CharacterGuid);

        var battleResults = BattleSystem.CurrentBattle.BattleResults.GetAccountModel(Account.AccountID);
        var characterNode = newCharacter.GetComponent<BattleResults_ResultsCharacter>();
        characterNode.Set(data, isDead, battleResults.AutoBoostAmount, false);

        TallyCharacters.Add(characterNode);
    }

    /// <summary>
    /// Taps are ignored until the intro is complete and the tapped node exists and is ready.
    /// </summary>
    public void OnCharacterTapped(GameObject obj)
    {
        if (!introCompleted)
        {
            return;
        }
            
        var charObject = obj.GetComponent<BattleResults_ResultsCharacter>();
        if (charObject == null || !charObject.IsReady)
        {
            return;
        }
        ReviveTroop(obj);
    }

    /// <summary>
    /// Ignored until ShowCharacters finishes; after that it plays a click sound and opens the world
    /// map.
    /// </summary>
    public void OnContinueTapped()
    {
        if (!introCompleted)
        {
            return;
        }
        SoundManager.ExecuteSoundEvent("MenuClick");
        WorldMapMenu.Show();
    }
}

/*
 * Runs the post-battle arena results screen, with one live instance tracked in the static
 * ActiveInstance. Awake hides and zeroes every panel, builds one character node per owned team
 * member, then starts the victory or defeat coroutine according to the results. Each of those
 * coroutines hands off to ShowTally, which then hands off to ShowCharacters; that last step runs
 * the character nodes and reveals the continue button. Modal dialogues and chests are awaited
 * through the shared sequenceReady flag: a coroutine clears it, shows the modal with NextSequence
 * as the callback, and polls every frame until the callback sets it again. The account's trophy
 * count is changed in both sequences.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

/// <summary>
/// Show and Hide use ActiveInstance to guard against opening the screen twice or closing it when
/// none is open.
/// </summary>
public class BattleResults_Arena : UI_Menu
{
	[Header("Result Panel")]
	public LocalizedText WinnerText = null;
	public LocalizedText WinnerName = null;
	public LocalizedText Trophies = null;
	public LocalizedText TroopDetails = null;
	public LocalizedText Flawless = null;
	public LocalizedText Victory = null;
	public LocalizedText Defeat = null;
	public AnimatedText LootGold = null;
	public AnimatedText LootOrbs = null;

	[Header("Introduction Panel")]
	public Image Starburst = null;
	public Image Trophy = null;
	public LocalizedText Intro_Flawless = null;
	public LocalizedText Intro_Victory = null;
	public LocalizedText Intro_Defeat = null;
	public LocalizedText Intro_Trophies = null;
	public Image Intro_Trophy = null;

	[Header("Character Panel")]
	public GameObject CharacterTemplate = null;
	public GameObject ContinueButton = null;

	[Header("Containers")]
	public GameObject Main_Panel = null;
	public GameObject Intro_Panel = null;
	public GameObject TapToContinue = null;
	public Transform BackgroundContainer = null;

	/// <summary>
	/// Holds the background instantiated in Awake, and only when no BattleManager is present.
	/// </summary>
	private RectTransform ActiveBackground = null;
	/// <summary>
	/// Filled in team order by BuildTallyCharacters during Awake, then iterated by ShowCharacters.
	/// </summary>
	private List<BattleResults_ResultsCharacter> TallyCharacters = new List<BattleResults_ResultsCharacter>();
	/// <summary>
	/// Set in Awake and cleared in OnDestroy only if it still points to the instance being
	/// destroyed.
	/// </summary>
	public static BattleResults_Arena ActiveInstance;

	/// <summary>
	/// Handshake flag between the coroutines and NextSequence: it is cleared before each modal and
	/// set by the modal's callback.
	/// </summary>
	private bool sequenceReady = false;

	public BattleResults_Arena()
		: base()
	{

	}

	/**
	 * Public Methods
	 */

	/// <summary>
	/// Loads the results panel.
	/// </summary>
	public static void Show()
	{
		// A second call while the screen is up does nothing.
		if (ActiveInstance != null)
			return;

		UI_Menu.Display("BattleResults_Arena", true);
	}

	/// <summary>
	/// Unloads the results panel.
	/// </summary>
	public static void Hide()
	{
		if (ActiveInstance == null)
			return;

		ActiveInstance.Close();
	}

	/**
	 * Override Methods
	 */

	protected override void Awake()
	{
		base.Awake();

		// Assigned first, so any Show call made during the rest of setup returns early.
		ActiveInstance = this;

		MenuBarTopMain.Set(MenuBarTopMain.State.Tally);
		MenuBarBottomMain.Set(MenuBarBottomMain.State.Tally, false);

		//
		// Setup some variables.
		//
		BattleResultsAccountModel player = BattleSystem.CurrentBattle.BattleResults.GetAccountModel(Account.AccountID);
		
		//
		// Setup the spinning background.
		//
		if (BattleManager.Instance == null && BackgroundContainer != null)
		{
			// Any earlier background is destroyed before it is replaced, so only one is ever
			// parented to the container.
			if (ActiveBackground != null)
				Destroy(ActiveBackground.gameObject);

			GameObject background = Instantiate(Resources.Load("UI/LoadingScreens/Tally") as GameObject);
			ActiveBackground = background.GetComponent<RectTransform>();
			ActiveBackground.SetParent(BackgroundContainer);
			ActiveBackground.localScale = Vector3.one;
			ActiveBackground.anchoredPosition = Vector2.zero;
			// Zero position and size delta make the instance match its container when its anchors
			// stretch.
			ActiveBackground.sizeDelta = Vector2.zero;
		}

		//
		// First off, hide the different panels and set a few values.
		//
		Main_Panel.transform.localPosition = new Vector3(0, -Screen.height * 2, 0);
		// The offset just set places the main panel two screen heights below; ShowTally activates
		// it and tweens it to zero.
		Main_Panel.SetActive(false);
		Intro_Panel.SetActive(false);
		CharacterTemplate.SetActive(false);
		ContinueButton.SetActive(false);
		TapToContinue.SetActive(false);

		// Alphas start at zero so the later LeanTween.alpha calls fade them in, and values start
		// at zero so AnimateValue counts up from 0.
		LootOrbs.Label.alpha = 0;
		LootGold.Label.alpha = 0;
		LootGold.SetValue(0);
		LootOrbs.SetValue(0);

		WinnerText.alpha = 0;
		WinnerName.alpha = 0;

		Intro_Trophy.SetAlpha(0);
		Intro_Victory.alpha = 0;
		Intro_Flawless.alpha = 0;
		Intro_Defeat.alpha = 0;
		Intro_Trophies.alpha = 0;
		Victory.alpha = 0;
		Flawless.alpha = 0;
		Defeat.alpha = 0;

		Starburst.SetAlpha(0);

		// The text ID depends only on whether the player lost any troops.
		TroopDetails.SetText(player.Losses.Count > 0 ? 231 : 232);

		//
		// Ease the starburst on.
		//
		Transform starburst = Starburst.transform;
		// The designer's scale is copied, the starburst is snapped to one, and then it tweens
		// back; for example, a scale of 3 starts at 1 and grows to 3 over 0.15 seconds.
		Vector3 starburstscale = new Vector3(starburst.localScale.x, starburst.localScale.y, starburst.localScale.z);
		starburst.localScale = Vector3.one;
		LeanTween.scale(Starburst.gameObject, starburstscale, 0.15f);

		//
		// Format the trophy adjustment strings.
		//
		if (player.TrophyAdjustment == 0)
		{
			// A zero adjustment shows a single space rather than "0", which leaves both trophy
			// labels blank.
			Intro_Trophies.SetText(" ");
			Trophies.SetText(" ");
		}
		else
		{
			// Only a positive value gets a sign added, since negatives already print one; +25
			// becomes "+25" and -10 stays "-10".
			Intro_Trophies.SetText((player.TrophyAdjustment > 0 ? "+" : string.Empty) + player.TrophyAdjustment);
			Trophies.SetText((player.TrophyAdjustment > 0 ? "+" : string.Empty) + player.TrophyAdjustment);
		}
        
		//
		// Build the tally characters.
		//
		BuildTallyCharacters();

		//
		// Start the switch for victory sequence or defeat.
		//
		if (player.Victory == true)
		{
			// The name shown is the player's on a victory and the opponent's on a defeat.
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

		// A newer instance may already have replaced ActiveInstance, so the reference is cleared
		// only when it still points here.
		if (ActiveInstance == this)
			ActiveInstance = null;

		// The battle is unloaded every time this screen is destroyed.
		BattleManager.Unload();
	}

	/// <summary>
	/// Plays the intro animation for a win, after an optional bot dialogue, then shows the tally.
	/// </summary>
	private IEnumerator VictorySequence()
	{
		Intro_Panel.SetActive(true);

		BattleResultsAccountModel player = BattleSystem.CurrentBattle.BattleResults.GetAccountModel(Account.AccountID);
		BattleAccountModel AIOpponent = null;

		// A bot opponent is looked up only for Training battles with exactly two players, using
		// account ID -1 in the battle data.
		if (BattleSystem.CurrentBattle.BattleResults.BattleType == BattleTypes.Training && BattleSystem.CurrentBattle.BattleResults.Players != null && BattleSystem.CurrentBattle.BattleResults.Players.Count == 2)
		{
			AIOpponent = BattleSystem.CurrentBattle.BattleData.GetAccountModel(-1);
		}

		// Bot 1 shows a fixed two-line dialogue and blocks until the modal calls NextSequence.
		if (AIOpponent != null && AIOpponent.UniqueBotId == 1)
		{
			sequenceReady = false;

			ModalCharacterDialogue.Show(new CharacterDialogue[]{
						new CharacterDialogue(DialogueCharacters.DragonoTron, new string[]{
							Localization.GetString(233),
							Localization.GetString(234)}, Alignment.LEFT)},
						new Action(NextSequence), true);

            // Polls once per frame; the coroutine stays here until the dialogue's callback fires.
            while (!sequenceReady)
				yield return null;
		}

		// Bot 2 picks one of two dialogues depending on whether the player wagered anything.
		if (AIOpponent != null && AIOpponent.UniqueBotId == 2)
		{
			sequenceReady = false;

			if (player.AmountWagered > 0)
			{
				Debug.Log("Player wins / Did Wager");

				ModalCharacterDialogue.Show(new CharacterDialogue[]{
				new CharacterDialogue(DialogueCharacters.Gambles, new string[]{
					Localization.GetString(5450),
					Localization.GetString(5451)}, Alignment.LEFT)},
						new Action(NextSequence), true);
			}
			else
			{
				Debug.Log("Player wins / No Wager");

				ModalCharacterDialogue.Show(new CharacterDialogue[]{
				new CharacterDialogue(DialogueCharacters.Gambles, new string[]{
					Localization.GetString(5452),
					Localization.GetString(5453)}, Alignment.LEFT)},
						new Action(NextSequence), true);
			}

            while (!sequenceReady)
				yield return null;
		}
				
		//
		// First show the trophy.
		//
		Transform trophy = Intro_Trophy.transform;

		yield return new WaitForSeconds(0.15f);

		LeanTween.alpha(Intro_Trophy.gameObject, 1f, 0.25f);
		// The trophy fades in while growing from 10% to its designed scale.
		LeanTween.scale(Intro_Trophy.gameObject, trophy.localScale, 0.25f).setFrom(trophy.localScale * 0.1f);

		yield return new WaitForSeconds(0.25f);

		//
		// Then the victory.
		//
		SoundManager.ExecuteSoundEvent("OnResults");
		LeanTween.alpha(Intro_Victory.gameObject, 1f, 0.2f);
		// Scaling from ten times down to the designed size gives a slam-in effect.
		LeanTween.scale(Intro_Victory.gameObject, Intro_Victory.cachedTransform.localScale, 0.2f).setFrom(Intro_Victory.cachedTransform.localScale * 10f);

		//
		// Check the deaths of the player. If they have no losses, display a Flawless.
		//
		if (player.Losses.Count == 0)
		{
			yield return new WaitForSeconds(0.1f);
			
			SoundManager.ExecuteSoundEvent("OnResults");
			LeanTween.alpha(Intro_Flawless.gameObject, 1f, 0.2f);
			LeanTween.scale(Intro_Flawless.gameObject, Intro_Flawless.cachedTransform.localScale, 0.2f).setFrom(Intro_Flawless.cachedTransform.localScale * 10f);
		}

		//
		// Then the trophies.
		//
		yield return new WaitForSeconds(0.25f);

		LeanTween.alpha(Intro_Trophies.gameObject, 1f, 0.25f);
		LeanTween.scale(Intro_Trophies.gameObject, Intro_Trophies.cachedTransform.localScale, 0.25f).setFrom(Intro_Trophies.cachedTransform.localScale * 10f);

		// On a win, trophies are added to the account only after the count has been shown; on a
		// defeat they are added at the start.
		Account.Trophies += player.TrophyAdjustment;
        
		//
		// Then our tap to continue text.
		//
		yield return new WaitForSeconds(0.25f);

		// The prompt appears only while a BattleManager exists, and it lasts until any key or
		// mouse button is held or 3 seconds pass.
		if (BattleManager.Instance != null)
		{
			//
			// Show the tap to continue prompt until an input is detected.
			//
			TapToContinue.SetActive(true);

			float elapsed = 0f;

			// Time.deltaTime is added each frame, so at 60 fps the timeout takes about 180 frames.
			while (Input.anyKey == false && elapsed < 3f)
			{
				elapsed += Time.deltaTime;
				yield return null;
			}

			TapToContinue.SetActive(false);
		}

		StartCoroutine(ShowTally());
	}

	/// <summary>
	/// Plays the defeat path: it applies trophies at once, shows any bot dialogue, hides the intro
	/// panel, waits 1.25 seconds, then shows the tally.
	/// </summary>
	private IEnumerator DefeatSequence()
	{
		BattleResultsAccountModel player = BattleSystem.CurrentBattle.BattleResults.GetAccountModel(Account.AccountID);
		Account.Trophies += player.TrophyAdjustment;

		BattleAccountModel AIOpponent = null;

		if (BattleSystem.CurrentBattle.BattleResults.BattleType == BattleTypes.Training && BattleSystem.CurrentBattle.BattleResults.Players != null && BattleSystem.CurrentBattle.BattleResults.Players.Count == 2)
		{
			AIOpponent = BattleSystem.CurrentBattle.BattleData.GetAccountModel(-1);
		}

		if (AIOpponent != null && AIOpponent.UniqueBotId == 1)
		{
			sequenceReady = false;

			ModalCharacterDialogue.Show(new CharacterDialogue[]{
						new CharacterDialogue(DialogueCharacters.DragonoTron, new string[]{
							Localization.GetString(235),
							Localization.GetString(236)}, Alignment.LEFT)},
						new Action(NextSequence), true);

			while (!sequenceReady)
				yield return null;
		}

		if (AIOpponent != null && AIOpponent.UniqueBotId == 2)
		{
			sequenceReady = false;

			if (player.AmountWagered > 0)
			{
				Debug.Log("Player lost / Did Wager");

				ModalCharacterDialogue.Show(new CharacterDialogue[]{
				new CharacterDialogue(DialogueCharacters.Gambles, new string[]{
					Localization.GetString(5446),
					Localization.GetString(5447)}, Alignment.LEFT)},
						new Action(NextSequence), true);
			}
			else
			{
				Debug.Log("Player lost / No Wager");

				ModalCharacterDialogue.Show(new CharacterDialogue[]{
				new CharacterDialogue(DialogueCharacters.Gambles, new string[]{
					Localization.GetString(5448),
					Localization.GetString(5449)}, Alignment.LEFT)},
						new Action(NextSequence), true);
			}

			while (!sequenceReady)
				yield return null;
		}

		//
		// Build the end sequence.
		//
		Intro_Panel.SetActive(false);

		yield return new WaitForSeconds(1.25f);

		if (BattleManager.Instance != null)
		{
			//
			// Show the tap to continue prompt until an input is detected.
			//
			TapToContinue.SetActive(true);

			float elapsed = 0f;

			while (Input.anyKey == false && elapsed < 3f)
			{
				elapsed += Time.deltaTime;
				yield return null;
			}

			TapToContinue.SetActive(false);
		}

		StartCoroutine(ShowTally());
	}

	/// <summary>
	/// Applies post-battle gains, shows reward chests one by one, then animates the main panel and
	/// its loot counters.
	/// </summary>
	private IEnumerator ShowTally()
	{
		BattleResultsAccountModel player = BattleSystem.CurrentBattle.BattleResults.GetAccountModel(Account.AccountID);

		// Add any boost points we gained from the battle
		if (Account.BoostPlayer_Local(player.AutoBoostAmount))
		{
			// When BoostPlayer_Local returns true, the coroutine waits first for a level-up modal
			// to open and then for it to close.
			yield return new WaitUntil(() => ModalPlayerLevelUp.ActiveInstance != null);
			yield return new WaitUntil(() => ModalPlayerLevelUp.ActiveInstance == null);
		}

		// Bonus loot is the only gold added to the account here; chest gold below is only counted
		// for the on-screen total.
		Account.Gold += player.BonusLoot;

		int goldLooted = player.BonusLoot;
		int orbsLooted = 0;

		//
		// Move the intro panel out.
		//
		LeanTween.moveLocal(Intro_Panel, new Vector3(0, Screen.height, 0), 0.25f);
		// The wait matches the 0.25 second tween that moves the intro panel off the top of the
		// screen.
		yield return new WaitForSeconds(0.25f);

		//
		// Show any wager rewards.
		//
		if (player.Victory && player.AmountWagered > 0)
		{
			sequenceReady = false;

			// Winning a wager shows a chest worth twice the wager; for example, 50 wagered gives
			// 100 gems.
			ModalChest.Show(new TreasureChest() { ChestType = ChestTypes.Dungeon, Gems = player.AmountWagered * 2 }, BattleManager.Instance == null, new Action(NextSequence), false);

			while (!sequenceReady)
				yield return null;
		}

		//
		// Show any rewards the player received from the battle.
		//
		if (player.Rewards != null && player.Rewards.Count > 0)
		{
			foreach (BattleRewardModel reward in player.Rewards)
			{
				// Null or EMPTY chests are skipped and add nothing to the displayed totals.
				if (reward.RewardChest == null || reward.RewardChest.ChestType == ChestTypes.EMPTY)
					continue;

				// Check for any orbs or loot, so we can animate it.
				goldLooted += reward.RewardChest.Gold;
				orbsLooted += reward.RewardChest.Orbs;

				sequenceReady = false;

				// Each chest waits for its modal callback before the next one opens, so chests
				// appear strictly in list order.
				ModalChest.Show(reward.RewardChest, BattleManager.Instance == null, new Action(NextSequence), false);

				while (!sequenceReady)
					yield return null;
			}
		}

		//
		// Move the main panel in.
		//
		Main_Panel.SetActive(true);

		// The panel slides up from its starting offset to the centre.
		LeanTween.moveLocal(Main_Panel, Vector3.zero, 0.25f);
		yield return new WaitForSeconds(0.15f);

		if (player.Victory)
		{
			//
			// Show the victory text, and play a sound.
			//
			LeanTween.alpha(Victory.gameObject, 1f, 0.25f);
			// The result text shrinks from five times its size into place.
			LeanTween.scale(Victory.gameObject, Victory.cachedTransform.localScale, 0.25f).setFrom(Victory.cachedTransform.localScale * 5f);

			SoundManager.ExecuteSoundEvent("OnResults");

			//
			// Show flawless here instead.
			//
			if (player.Losses.Count == 0)
			{
				yield return new WaitForSeconds(0.1f);

				SoundManager.ExecuteSoundEvent("OnResults");
				LeanTween.alpha(Flawless.gameObject, 1f, 0.2f);
				LeanTween.scale(Flawless.gameObject, Flawless.cachedTransform.localScale, 0.2f).setFrom(Flawless.cachedTransform.localScale * 5f);
			}
		}
		else
		{
			LeanTween.alpha(Defeat.gameObject, 1f, 0.25f);
			LeanTween.scale(Defeat.gameObject, Defeat.cachedTransform.localScale, 0.25f).setFrom(Defeat.cachedTransform.localScale * 5f);
		}

		yield return new WaitForSeconds(0.15f);

		//
		// Show the rest of the tally UI.
		//
		LeanTween.alpha(WinnerText.gameObject, 1f, 0.3f);
		
		yield return new WaitForSeconds(0.15f);

		LeanTween.alpha(WinnerName.gameObject, 1f, 0.3f);
		
		yield return new WaitForSeconds(0.15f);

		// 
		// Calculate any rewards.
		//
		LeanTween.alpha(LootOrbs.gameObject, 1f, 0.3f);
		LeanTween.alpha(LootGold.gameObject, 1f, 0.3f);
		
		yield return new WaitForSeconds(0.15f);

		// Orbs count up first, then gold 0.15 seconds later; both count from the zero set in
		// Awake.
		LootOrbs.AnimateValue(orbsLooted);
		
		yield return new WaitForSeconds(0.15f);

		LootGold.AnimateValue(goldLooted);

		yield return new WaitForSeconds(0.15f);

		// 
		// Show the characters.
		//
		StartCoroutine(ShowCharacters());
	}

	private IEnumerator ShowCharacters()
	{
		// Without battle data the coroutine ends here, without running any character or showing
		// the continue button.
		if (BattleSystem.CurrentBattle.BattleData == null)
			yield break;
		
		//
		// Run the tally characters.
		//
		foreach (BattleResults_ResultsCharacter character in TallyCharacters)
		{
			// Characters start 0.25 seconds apart, in the order BuildTallyCharacters added them.
			character.Run();

			yield return new WaitForSeconds(0.25f);
		}

		//
		// Wait until all tally characters are ready.
		//
		bool tutorialsComplete = false;

		// Checks every frame until all characters report IsReady; an empty list passes on the
		// first check.
		while (tutorialsComplete == false)
		{
			bool complete = true;

			foreach (BattleResults_ResultsCharacter character in TallyCharacters)
			{
				if (character.IsReady == false)
				{
					complete = false;
					break;
				}
			}

			if (complete == true)
				tutorialsComplete = true;

			yield return null;
		}

		// Ease the continue button on.
		yield return new WaitForSeconds(0.25f);

		// The continue button appears only after every character is ready.
		ContinueButton.SetActive(true);
	}

	/**
	 *  Private Methods
	 */

	private void NextSequence()
	{
		// Passed as the callback to every modal in the sequences, ending the matching polling
		// loop.
		sequenceReady = true;
	}

	/// <summary>
	/// Revives a lost troop only if the account owns it, it is listed in this battle's losses, its
	/// data exists and it is not already deployable.
	/// </summary>
	private void ReviveTroop(GameObject obj)
	{
		Guid charactermstrguid = obj.GetGuid();

		if (Account.HasCharacter(charactermstrguid) == false)
			return;

		BattleResultsAccountModel player = BattleSystem.CurrentBattle.BattleResults.GetAccountModel(Account.AccountID);

		if (player.Losses.Contains(charactermstrguid) == false)
			return;

		CharacterData character = Account.GetCharacterByGuid(charactermstrguid);

		if (character == null)
			return;

		if (character.IsDeployable)
			return;

		// The sound plays before ReviveCharacter is called, so it also plays when the revive
		// returns false.
		SoundManager.ExecuteSoundEvent("OnRevive");

		if (Account.ReviveCharacter(charactermstrguid) == false)
			return;

		BattleResults_ResultsCharacter resultsCharacter = obj.GetComponent<BattleResults_ResultsCharacter>();
		// The node is reset as alive with a boost of 0, unlike its first Set, which passes
		// AutoBoostAmount; it is then run again.
		resultsCharacter.Set(character, false, 0, false);
		resultsCharacter.Run();
	}

	/// <summary>
	/// Builds a results node for each team character the account owns and marks the ones listed in
	/// the player's losses as dead.
	/// </summary>
	private void BuildTallyCharacters()
	{
		BattleAccountModel playerTeamModel = BattleSystem.CurrentBattle.BattleData.GetPlayerAccount();
		BattleResultsAccountModel playerResultsModel = BattleSystem.CurrentBattle.BattleResults.GetAccountModel(Account.AccountID);

		List<BattleCharacterModel> list = playerTeamModel.Team.Characters.ToList();

		// Move the tank to the 'front'.
		if (list.Count == 3)
		{
			BattleCharacterModel first = list[0];
			list[0] = list[1];
			list[1] = first;
		}

		foreach (BattleCharacterModel character in list)
		{
			if (Account.HasCharacter(character.BattleCharacterGuid))
				AddTallyCharacterNode(Account.GetCharacterByGuid(character.BattleCharacterGuid), playerResultsModel.Losses.Contains(character.BattleCharacterGuid));
		}
	}

	/// <summary>
	/// Clones the hidden template into the same parent with its local position and scale, then tags
	/// the clone with the character's GUID for ReviveTroop to read.
	/// </summary>
	protected void AddTallyCharacterNode(CharacterData data, bool isDead = false)
	{
		//
		// Build the character picture node.
		//
		GameObject entry = Instantiate(CharacterTemplate);
		entry.SetActive(true);

		Transform entrytransform = entry.transform;
		Transform charactertemplatetransform = CharacterTemplate.transform;

		entrytransform.SetParent(charactertemplatetransform.parent);
		entrytransform.localPosition = charactertemplatetransform.localPosition;
		entrytransform.localScale = charactertemplatetransform.localScale;

		entry.SetGuid(data.CharacterGuid);

		BattleResultsAccountModel results = BattleSystem.CurrentBattle.BattleResults.GetAccountModel(Account.AccountID);

		BattleResults_ResultsCharacter tierCharacter = entry.GetComponent<BattleResults_ResultsCharacter>();
		tierCharacter.Set(data, isDead, results.AutoBoostAmount, false);

		//
		// Add the character to the tally list.
		//
		TallyCharacters.Add(tierCharacter);
	}

	/// <summary>
	/// Callback from the character being clicked.
	/// </summary>
	/// <param name="obj"></param>
	public void OnCharacterTapped(GameObject obj)
	{
		// Taps are ignored on objects without a results component and on nodes that are not yet
		// ready.
		BattleResults_ResultsCharacter character = obj.GetComponent<BattleResults_ResultsCharacter>();

		if (character == null || character.IsReady == false)
			return;

		ReviveTroop(obj);
	}

	/// <summary>
	/// Callback from the continue button being clicked.
	/// </summary>
	public void OnContinueTapped()
	{
		SoundManager.ExecuteSoundEvent("MenuClick");

		// Opens the multiplayer menu; this screen is not closed here.
		MultiplayerMenu.Show();
	}
}

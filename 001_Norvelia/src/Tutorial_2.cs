/*
 * Runs the scripted tutorial battle. Start builds a local battle model with a two-character player
 * team and a bot opponent, subscribes to battle events and asks GameOperations to begin the
 * battle. On turn 1 of rounds 1, 3 and 5, the turn-start handler opens chains of
 * ModalTutorialOverlay steps; each step's completion callback selects casters, abilities or
 * targets and opens the next step. Until the last step sets freePlayEnabled, taps outside an
 * overlay are ignored, and damage from anyone but the knight or the king dragon is cancelled
 * throughout. When results arrive, the battle is unloaded, the tutorial advances and this object
 * is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using UnityEngine;

public class Tutorial_2 : MonoBehaviour {

	/// <summary>
	/// Guids of the characters built in Start. They are used to select casters, limit overlay
	/// choices and filter damage; KingDragonId is filled only in Round7T2_1.
	/// </summary>
	Guid KnightId = Guid.Empty;
	Guid SorcererId = Guid.Empty;

	Guid HellkiteLeftId = Guid.Empty;
	Guid HellkiteRightId = Guid.Empty;
	Guid KingDragonId = Guid.Empty;

	Guid lastTargetSelected = Guid.Empty;
	/// <summary>
	/// Set once by Round7T2_2; from then on OnCharacterTapped lets every tap through.
	/// </summary>
	bool freePlayEnabled;

	// Use this for initialization
	void Start () {

		//subscribe to battle events
		BattleEvents.OnBattleStartIn += OnBattleStartIn;
		BattleEvents.OnRoundEndIn += OnRoundEndIn;
		BattleEvents.OnRoundEndOut += OnRoundEndOut;
		BattleEvents.OnTurnStartOut += OnTurnStartOut;
		BattleEvents.OnCharacterTapped += OnCharacterTapped;
		BattleEvents.OnAbilityEffectActivated += OnAbilityEffectActivated;
		BattleEvents.OnBattleResultsReceived += OnBattleResultsReceived;
	
		var battleDataModel = new BattleDataModel();
		// Marks the player's team, identified by the account ID, as the active team at the start.
		battleDataModel.ActiveTeamId = Account.AccountID;
		battleDataModel.APLimit = 10;
		battleDataModel.APPerRound = 1;
		battleDataModel.AssetBundleID = 4109;
		battleDataModel.BattleGuid = Guid.NewGuid();
		battleDataModel.BattleType = BattleTypes.Campaign;
		battleDataModel.CurrentAP = 0;
		battleDataModel.CurrentRoundNumber = 0;
		battleDataModel.CurrentTurnNumber = 0;
		battleDataModel.Difficulty = (int)DifficultyLevels.Easy;
		battleDataModel.HasShotClock = false;
		battleDataModel.MissionID = -1;
		battleDataModel.PrefabName = "e26_1";
		battleDataModel.RNGCounter = 0;
		battleDataModel.Seed = MathUtils.GetRandomInt(0, 1000000);
		battleDataModel.StartingAP = 0;

		var playerAccount = new BattleAccountModel();
		playerAccount.AccountLevel = 1;
		playerAccount.AIType = AITypes.Standard;
		playerAccount.AllyId = 0;
		playerAccount.BattleBoostID = 0;
		playerAccount.BattleFlagID = 1;
		playerAccount.ID = Account.AccountID;
		playerAccount.IsBot = false;
		playerAccount.Name = Localization.GetString(5156);
		playerAccount.NameLanguageId = Localization.CurrentLanguage;
		playerAccount.Rating = 0;
		playerAccount.StoredAP = 0;
		playerAccount.Trophies = 0;

		playerAccount.Team = new BattleTeamModel();
		playerAccount.Team.Owner = playerAccount.ID;

		// KNIGHT
		var playerChar1 = BattleCharacterModelExtensions.BuildBattleCharacter(
			characterId: 44,
			level: 5,
			ascensionLevel: 1,
			maxActiveAbilities: 1,
			teamRageBounus: 0f,
			items: null);

		var playerChar2 = BattleCharacterModelExtensions.BuildBattleCharacter(
			characterId: 50,
			level: 5,
			ascensionLevel: 1,
			maxActiveAbilities: 1,
			teamRageBounus: 0f,
			items: null);

		// The guids are read from the built models so later steps can look up these characters'
		// managers by guid.
		KnightId = playerChar1.BattleCharacterGuid;
		SorcererId = playerChar2.BattleCharacterGuid;

		playerAccount.Team.Characters = new List<BattleCharacterModel>() {
			playerChar1,
			playerChar2,
		};

		var opponentAccount = new BattleAccountModel();
		opponentAccount.AccountLevel = 1;
		opponentAccount.AIType = AITypes.Standard;
		opponentAccount.AllyId = 0;
		opponentAccount.BattleBoostID = 0;
		opponentAccount.BattleFlagID = 32;
		// This ID also becomes a key in Players, so it must differ from the player's AccountID;
		// Dictionary.Add throws on a duplicate key.
		opponentAccount.ID = MathUtils.GetRandomInt(1, 999999) * -1;
		opponentAccount.IsBot = true;
		opponentAccount.Name = Localization.GetString(10);


		opponentAccount.NameLanguageId = Localization.CurrentLanguage;
		opponentAccount.Rating = 0;
		opponentAccount.StoredAP = 0;
		opponentAccount.Trophies = 0;

		opponentAccount.Team = new BattleTeamModel();
		opponentAccount.Team.Owner = opponentAccount.ID;
		opponentAccount.Team.MaximumActiveCharacters = 2;
		opponentAccount.Team.HordeCounter = 3;

		// The single horde character is built with CharacterID 4150, the same id Round7T2_1 looks
		// for among the AI options to find the king dragon.
		opponentAccount.Team.HordeCharacters = new List<BattleCharacterModel>() {
			BattleCharacterModelExtensions.BuildBattleCharacter(
				characterId: 4150,
				level: 10,
				ascensionLevel: 1,
				maxActiveAbilities: 1,
				teamRageBounus: 0f,
				items: null),
		};

		Debug.LogFormat("Setting default values");

		PlayerPrefs.SetFloat("SCd", 22.5f);
		PlayerPrefs.SetFloat("SCp", 6.0f);
		PlayerPrefs.SetFloat("SCy", 177.0f);

		// Hellkites
		var playerChar3 = BattleCharacterModelExtensions.BuildBattleCharacter(
			characterId: 4130,
			level: 1,
			ascensionLevel: 1,
			maxActiveAbilities: 1,
			teamRageBounus: 0f,
			items: null);

		var playerChar4 = BattleCharacterModelExtensions.BuildBattleCharacter(
			characterId: 4130,
			level: 1,
			ascensionLevel: 1,
			maxActiveAbilities: 1,
			teamRageBounus: 0f,
			items: null);

		// Both hellkites are built from the same character id, so only these guids tell the left
		// and right ones apart in the overlays.
		HellkiteLeftId = playerChar3.BattleCharacterGuid;
		HellkiteRightId = playerChar4.BattleCharacterGuid;

		opponentAccount.Team.Characters = new List<BattleCharacterModel>() {
			playerChar3,
			playerChar4,
		};

		battleDataModel.Players = new Dictionary<int, BattleAccountModel>();
		battleDataModel.Players.Add(playerAccount.ID, playerAccount);
		battleDataModel.Players.Add(opponentAccount.ID, opponentAccount);


		ModalWaitScreen.Show(Localization.GetString(130), true);
		// The handlers are attached above, before the battle is requested, so events raised as the
		// battle starts reach them.
		GameOperations.BeginTutorialBattle(battleDataModel);
	}



	void OnDestroy()
	{
		// BattleEvents is used through its type, so without removing these handlers it would keep
		// calling into this destroyed component.
		BattleEvents.OnBattleStartIn -= OnBattleStartIn;
		BattleEvents.OnRoundEndIn -= OnRoundEndIn;
		BattleEvents.OnRoundEndOut -= OnRoundEndOut;
		BattleEvents.OnTurnStartOut -= OnTurnStartOut;
		BattleEvents.OnCharacterTapped -= OnCharacterTapped;
		BattleEvents.OnAbilityEffectActivated -= OnAbilityEffectActivated;
		BattleEvents.OnBattleResultsReceived -= OnBattleResultsReceived;
	}


	// EVENTS
	void OnBattleStartIn()
	{
		// Clicks stay off until OnTurnStartOut turns them back on at the first turn start.
		ClickableCharacter.ClickAllOff();
		Analytics.LogEvent("Tutorial", "Completed", "3. Tutorial Battle Start");
	}

	void OnRoundEndIn(int teamId)
	{
		// At the end of round 3, RoundEndIn5 handles the In event and RoundEndOut5 handles the Out
		// event of the same round.
		int currentRound = BattleSystem.CurrentBattle.BattleData.CurrentRoundNumber;
		if (currentRound == 3)
		{
			RoundEndIn5();
		}
	}

	void OnRoundEndOut(int teamId)
	{
		int currentRound = BattleSystem.CurrentBattle.BattleData.CurrentRoundNumber;
		if (currentRound == 3)
		{
			RoundEndOut5();
		}
	}


	void OnTurnStartOut()
	{
		// Every turn start hides the tooltip and re-enables clicks. Scripted steps follow only on
		// turn 1 of rounds 1, 3 and 5; other turns run with no overlay.
		BattleCharacterTooltip.Hide();
		ClickableCharacter.ClickAllOn();

		int currentRound = BattleSystem.CurrentBattle.BattleData.CurrentRoundNumber;
		int currentTurn = BattleSystem.CurrentBattle.BattleData.CurrentTurnNumber;

		if (currentRound == 1 && currentTurn == 1)
		{
			Round1_1();
		}

		if (currentRound == 3 && currentTurn == 1)
		{
			Round3_1();
		}

		if (currentRound == 5 && currentTurn == 1)
		{
			Round7T2_1();
		}
	}

	void OnCharacterTapped(CharacterManager character, ref bool ignore)
	{
		// A tap goes through while an overlay is open or after free play starts; any other tap is
		// marked ignored.
		if (ModalTutorialOverlay.ActiveInstance != null || freePlayEnabled)
			return;

		ignore = true;
	}

	void OnAbilityEffectActivated(BattleAbilityEffect effect, CharacterManager primaryTarget, ref bool cancelExecution)
	{
		// Null effects, null abilities and every non-damage ability pass untouched.
		if (effect == null)
			return;
		if (effect.SourceAbility == null)
			return;
		if (effect.SourceAbility.Type != AbilityTypes.Damage)
			return;

		// Damage goes ahead from the knight, and from the king dragon once Round7T2_1 has set its
		// guid. Damage from anyone else, including an effect with no source character, is
		// cancelled.
		if (effect.SourceCharacter != null)
		{
			if (effect.SourceCharacter.BattleCharacterGuid == KnightId || effect.SourceCharacter.BattleCharacterGuid == KingDragonId)
				return;
		}

		cancelExecution = true;
	}

	void OnBattleResultsReceived()
	{
		StartCoroutine(EndTutorialBattle_Routine());
	}

	IEnumerator EndTutorialBattle_Routine()
	{
		// Waits two seconds after the results arrive, then covers the battle with the loading
		// screen before unloading it.
		yield return new WaitForSeconds(2f);
		BattleLoadingScreen.Show(" ", " ", "0"); yield return new WaitForSeconds(0.5f);
		BattleManager.Unload(); yield return new WaitForSeconds(0.5f);
		Analytics.LogTiming("Retention", "Time To Complete", "Tutorial - Battle");
		Analytics.LogEvent("Tutorial", "Completed", "8. Tutorial Battle Completed");
		// Tutorial.Next runs before Destroy, which takes effect at the end of the frame and also
		// stops this coroutine.
		Tutorial.Next();
		//Destroy this script
		Destroy(gameObject);
	}



	/// <summary>
	/// The knight is selected as caster first, so the target chosen in the overlay is attacked by
	/// the knight. The overlay offers only the two hellkites and passes the choice to Round1_2.
	/// </summary>
	void Round1_1()
	{
		//Select knight
		BattleManager.SelectCaster(BattleManager.GetCharacterManager(KnightId));

		//TUTORIALIZED TEXT BOX
		var textBox = new ModalTutorialOverlay.TutorialTextbox();
		textBox.Anchor = Anchor.Center;
		textBox.Position = new Vector2(100, 180);
		textBox.Title = Localization.GetString(4853);
		textBox.Info = Localization.GetString(4855);

		//CHARACTERS
		var hellkite_left = new ModalTutorialOverlay.TutorialCharacter();
		hellkite_left.CharacterGuid = HellkiteLeftId;
		var hellkite_right = new ModalTutorialOverlay.TutorialCharacter();
		hellkite_right.CharacterGuid = HellkiteRightId;

		//ShowOverlay
		var input = new ModalTutorialOverlay.TutorialOverlayInput();
		input.Characters = new ModalTutorialOverlay.TutorialCharacter[] { hellkite_left, hellkite_right };
		input.Textboxes = new ModalTutorialOverlay.TutorialTextbox[] { textBox };
		input.OnCompletedCallback = Round1_2;
		ModalTutorialOverlay.Show(input);
	}

	void Round1_2(ModalTutorialOverlay.TutorialOverlayOutput output)
	{
		// Applies the character chosen in the overlay as the knight's target.
		BattleManager.SelectTarget(BattleManager.GetCharacterManager(output.SelectedCharacter), true);

		//SEND LOG
		Analytics.LogEvent("Tutorial", "Completed", "4. Tutorial Battle Round 1 (Attacking Tutorial)");
	}



	#region ROUND 3

	/// <summary>
	/// Starts a five-step chain in which each overlay's completion callback opens the next. The
	/// steps are: show the sorcerer, select its ability 170, show the ability hitbox, switch to
	/// ability 173, then pick a hellkite as the target.
	/// </summary>
	void Round3_1()
	{
		//TUTORIALIZED TEXT BOX
		var textBox_0 = new ModalTutorialOverlay.TutorialTextbox();
		textBox_0.Anchor = Anchor.Center;
		textBox_0.Position = new Vector2(100, 150);
		textBox_0.Title = Localization.GetString(4860);
		textBox_0.Info = Localization.GetString(4861);

		//ARROW
		var arrow0 = new ModalTutorialOverlay.TutorialArrow();
		arrow0.Anchor = Anchor.Center;
		arrow0.Position = new Vector2(-207, -81);

		//CHARACTERS
		var sorceror = new ModalTutorialOverlay.TutorialCharacter();
		sorceror.CharacterGuid = SorcererId;

		//ShowOverlay
		var input = new ModalTutorialOverlay.TutorialOverlayInput();
		input.Textboxes = new ModalTutorialOverlay.TutorialTextbox[] { textBox_0 };
		input.Arrows = new ModalTutorialOverlay.TutorialArrow[] { arrow0 };
		input.Characters = new ModalTutorialOverlay.TutorialCharacter[] { sorceror };
		input.OnCompletedCallback = Round3_2;
		ModalTutorialOverlay.Show(input);
	}

	void Round3_2(ModalTutorialOverlay.TutorialOverlayOutput output)
	{
		//Select Sorceror
		BattleManager.SelectCaster(BattleManager.GetCharacterManager(SorcererId));
		BattleManager.SelectAbility(BattleManager.GetBattleAbility(BattleManager.GetCharacterManager(SorcererId), 170));
		CharacterManager.ClearAllTargetingReticles();

		var textBox_0 = new ModalTutorialOverlay.TutorialTextbox();
		textBox_0.Anchor = Anchor.BottomLeft;
		textBox_0.Position = new Vector2(-270, 18);
		textBox_0.Title = Localization.GetString(4856);
		textBox_0.Info = Localization.GetString(4859);

		//ShowOverlay
		var input = new ModalTutorialOverlay.TutorialOverlayInput();
		input.Textboxes = new ModalTutorialOverlay.TutorialTextbox[] { textBox_0 };
		input.OnCompletedCallback = Round3_3;
		ModalTutorialOverlay.Show(input);
	}

	void Round3_3(ModalTutorialOverlay.TutorialOverlayOutput output)
	{
		//TUTORIALIZED TEXT BOX
		var textBox_0 = new ModalTutorialOverlay.TutorialTextbox();
		textBox_0.Anchor = Anchor.BottomRight;
		textBox_0.Position = new Vector2(309, 207);
		textBox_0.Title = Localization.GetString(4862);
		textBox_0.Info = Localization.GetString(4863);

		//HITBOX
		var hitbox = new ModalTutorialOverlay.TutorialHitbox();
		hitbox.Anchor = Anchor.BottomRight;
		hitbox.Position = new Vector2(-156, 45);
		hitbox.Size = new Vector2(120f, 120f);
		hitbox.Name = "ability";

		//ARROW
		var arrow = new ModalTutorialOverlay.TutorialArrow();
		arrow.Anchor = Anchor.BottomRight;
		arrow.Position = new Vector2(-204, 125);

		//ShowOverlay
		var input = new ModalTutorialOverlay.TutorialOverlayInput();
		input.Textboxes = new ModalTutorialOverlay.TutorialTextbox[] { textBox_0 };
		input.Hitboxes = new ModalTutorialOverlay.TutorialHitbox[] { hitbox };
		input.Arrows = new ModalTutorialOverlay.TutorialArrow[] { arrow };
		input.OnCompletedCallback = Round3_4;
		ModalTutorialOverlay.Show(input);
	}

	void Round3_4(ModalTutorialOverlay.TutorialOverlayOutput output)
	{
		//Select the sorcerer's second ability
		BattleManager.SelectAbility(BattleManager.GetBattleAbility(BattleManager.GetCharacterManager(SorcererId), 173));

		//TUTORIALIZED TEXT BOX
		var textBox = new ModalTutorialOverlay.TutorialTextbox();
		// Reuses the text and hellkite choices of Round1_1, now with the sorcerer as caster and
		// ability 173 selected.
		textBox.Anchor = Anchor.Center;
		textBox.Position = new Vector2(100, 180);
		textBox.Title = Localization.GetString(4853);
		textBox.Info = Localization.GetString(4855);

		//CHARACTERS
		var hellkite_left = new ModalTutorialOverlay.TutorialCharacter();
		hellkite_left.CharacterGuid = HellkiteLeftId;
		var hellkite_right = new ModalTutorialOverlay.TutorialCharacter();
		hellkite_right.CharacterGuid = HellkiteRightId;

		//ShowOverlay
		var input = new ModalTutorialOverlay.TutorialOverlayInput();
		input.Characters = new ModalTutorialOverlay.TutorialCharacter[] { hellkite_left, hellkite_right };
		input.Textboxes = new ModalTutorialOverlay.TutorialTextbox[] { textBox };
		input.OnCompletedCallback = Round3_5;

		ModalTutorialOverlay.Show(input);
	}

	void Round3_5(ModalTutorialOverlay.TutorialOverlayOutput output)
	{
		lastTargetSelected = output.SelectedCharacter;
		BattleManager.SelectTarget(BattleManager.GetCharacterManager(output.SelectedCharacter), true);

		//SEND LOG
		Analytics.LogEvent("Tutorial", "Completed", "5. Tutorial Battle Round 3 (Healing Tutorial)");
	}

	void RoundEndIn5()
	{
		Debug.Log("Unloading Dead Characters");
		// Survivors go into a new list that replaces CharacterManagers after the loop, rather than
		// being removed from the collection while it is enumerated.
		var newCharList = new List<CharacterManager>();
		foreach (var character in BattleManager.Instance.CharacterManagers)
		{
			//UNLOAD ONLY IF THE CHARACTER IS DEAD
			if (character.CachedCharacter.IsDead)
			{
				// A dead character is marked inactive before its manager unloads.
				character.CachedCharacter.IsActive = false;
				character.Unload();
			}
			else
			{
				newCharList.Add(character);
			}
		}
		BattleManager.Instance.CharacterManagers = newCharList;
		// Empties the opponent's entry in CharacterPositionsIndex, which is keyed by the opponent
		// account ID.
		BattleManager.Instance.CharacterPositionsIndex[BattleDataExtensions.GetOpponentAccount(BattleSystem.CurrentBattle.BattleData).ID].Clear();
	}

	void RoundEndOut5()
	{
		StartCoroutine(WaitForDragonIntro());
	}

	IEnumerator WaitForDragonIntro()
	{
		// The dragon's two-line dialogue opens ten seconds after the round 3 Out event.
		yield return new WaitForSeconds(10f);

		ModalCharacterDialogue.Show(new CharacterDialogue[] {
			new CharacterDialogue(DialogueCharacters.Dragon, new string[]{ Localization.GetString(4866), Localization.GetString(4867) }, Alignment.RIGHT),
		}, null, true);

		//SEND LOG
		Analytics.LogEvent("Tutorial", "Completed", "6. Tutorial Battle Round 5 (King Dragon intro)");
	}

	
	/// <summary>
	/// Runs on turn 1 of round 5. The knight is selected as caster with ability 72, and the overlay
	/// offers only the king dragon as the target.
	/// </summary>
	void Round7T2_1()
	{
		//Make sure knight has attack ability auto selected
		BattleManager.SelectCaster(BattleManager.GetCharacterManager(KnightId));
		BattleManager.SelectAbility(BattleManager.GetBattleAbility(BattleManager.GetCharacterManager(KnightId), 72));

		//TUTORIALIZED TEXT BOX
		var textBox = new ModalTutorialOverlay.TutorialTextbox();
		textBox.Anchor = Anchor.Center;
		textBox.Position = new Vector2(102, -102);
		textBox.Title = Localization.GetString(4868);
		textBox.Info = Localization.GetString(4869);

		//ARROW
		var arrow = new ModalTutorialOverlay.TutorialArrow();
		arrow.Anchor = Anchor.Top;
		arrow.Position = new Vector2(-18f, -150f);

		var ai = AI.GetAIForAccount(Account.AccountID);
		// Scans the targets the AI lists for the player's account. The last option whose character
		// has CharacterID 4150 sets KingDragonId, which also lets the dragon's damage through
		// OnAbilityEffectActivated. If no option matches, KingDragonId keeps its earlier value.
		foreach (var option in ai.Options)
		{
			if (BattleManager.GetCharacterManager(option.TargetId).CachedCharacter.CharacterID != 4150)
				continue;

			KingDragonId = option.TargetId;
		}

		//CHARACTERS
		var kingDragon = new ModalTutorialOverlay.TutorialCharacter();
		kingDragon.CharacterGuid = KingDragonId;

		//ShowOverlay
		var input = new ModalTutorialOverlay.TutorialOverlayInput();
		input.Textboxes = new ModalTutorialOverlay.TutorialTextbox[] { textBox };
		input.Characters = new ModalTutorialOverlay.TutorialCharacter[] { kingDragon };
		input.Arrows = new ModalTutorialOverlay.TutorialArrow[] { arrow };
		input.OnCompletedCallback = Round7T2_2;

		ModalTutorialOverlay.Show(input);
	}

	void Round7T2_2(ModalTutorialOverlay.TutorialOverlayOutput output)
	{
		lastTargetSelected = output.SelectedCharacter;
		BattleManager.SelectTarget(BattleManager.GetCharacterManager(output.SelectedCharacter), true);
		// Once this target is set, taps are no longer ignored, though the damage filter stays in
		// place.
		freePlayEnabled = true;

		//SEND LOG
		Analytics.LogEvent("Tutorial", "Completed", "7. Tutorial Battle Round 7 (Released from rails)");
	}
	#endregion

}

/*
 * Builds and plays the results screen shown after a boss encounter battle. Awake registers the
 * single instance, fills the alliance info, spawns one results node per owned team character and
 * starts ShowTally. ShowTally waits for battle processing and any level-up modal, fills the stat
 * labels, slides the panel in and shows victory or defeat, then chains into ShowCharacters.
 * ShowCharacters runs the nodes one after another, waits for all of them to be ready, plays the
 * follow-up dialogues through the NextSequence callback, and finally shows the continue button.
 * Tapping a ready node may revive a character lost in the battle.
 */
using UnityEngine;

using TorlaNex.AppUtilities;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using TorlaNex.MightAndMayhem.Client.Data;

using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class BattleResults_BossEncounter : UI_Menu
{
	#region Inspector

	public LocalizedText AllianceMembersOnline;
	public LocalizedText AllianceTrophies;
	public UnityEngine.UI.RawImage AllianceFlag1;
	public UnityEngine.UI.RawImage AllianceFlag2;
	public UnityEngine.UI.RawImage AllianceFlag3;

	public LocalizedText TroopDetails;
	public LocalizedText BattleType;
	public LocalizedText Difficulty;
	public LocalizedText Rounds;
	public LocalizedText BattleRole;
	public LocalizedText TotalDamage;
	public LocalizedText TopFighter;

	public GameObject Victory;
	public GameObject Defeat;
	public GameObject CharacterTemplate;
	public GameObject ContinueButton;

	public GameObject Main_Panel;
	public GameObject TapToContinue;

	public Transform BackgroundContainer;
	private RectTransform ActiveBackground;

	#endregion

	#region Members

	/// <summary>
	/// Set in Awake and cleared in OnDestroy only while it still points at this object; Show uses
	/// it so a second copy is never opened.
	/// </summary>
	public static BattleResults_BossEncounter ActiveInstance;
	/// <summary>
	/// Set true before each dialogue call; if the call returns true it is reset to false, and
	/// ShowCharacters waits until NextSequence sets it back. If the call returns false it stays
	/// true and there is no wait.
	/// </summary>
	private bool sequenceReady;

	#endregion

	#region Methods

	/// <summary>
	/// Returns at once if a screen is already open; otherwise opens the menu by its name.
	/// </summary>
	public static void Show()
	{
		if (ActiveInstance != null)
		{
			return;
		}

		Display("BattleResults_BossEncounter", true);
	}
	public static void Hide()
	{
		if (ActiveInstance == null)
		{
			return;
		}

		ActiveInstance.Close();
	}
	#endregion

	#region Menu Functions

	protected override void Awake()
	{
		base.Awake();
		ActiveInstance = this;

		MenuBarTopMain.Set(MenuBarTopMain.State.Tally);
		MenuBarBottomMain.Set(MenuBarBottomMain.State.Tally, false);

		// Fetched by account ID so that its Losses list can choose the troop details text below.
		var player = BattleSystem.CurrentBattle.BattleResults.GetAccountModel(Account.AccountID);

		// Spawn Background
		if (BattleManager.Instance == null &&
		   BackgroundContainer != null)
		{
			if (ActiveBackground != null)
			{
				Destroy(ActiveBackground.gameObject);
			}

			GameObject backgroundRef = GameObject.Instantiate(Resources.Load("UI/LoadingScreens/Tally") as GameObject);
			ActiveBackground = backgroundRef.GetComponent<RectTransform>();
			ActiveBackground.SetParent(BackgroundContainer);
			ActiveBackground.localScale = Vector3.one;
			ActiveBackground.anchoredPosition = Vector2.zero;
			// A zero sizeDelta makes the spawned background the same size as its anchor rectangle
			// inside the container.
			ActiveBackground.sizeDelta = Vector2.zero;
		}

		// Starts two screen heights below the centre; ShowTally later tweens it back to zero.
		Main_Panel.transform.localPosition = new Vector3(0, -Screen.height * 2, 0);

		CharacterTemplate.SetActive(false);
		ContinueButton.SetActive(false);
		TapToContinue.SetActive(false);

		// Set Alliance Flag
		if (Account.Alliance != null)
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
		// Text 231 when at least one character was lost, otherwise 232.
		TroopDetails.SetText(player.Losses.Count > 0 ? 231 : 232);
		BuildTallyCharacters();
		StartCoroutine(ShowTally());
	}
	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (ActiveInstance == this)
		{
			ActiveInstance = null;
		}
		BattleManager.Unload();
	}
	#endregion

	#region Tally Screen

	private IEnumerator ShowTally()
	{
		// Say "Tap to continue" for a couple seconds
		while (BattleManager.IsWaitingOnProcessing())
		{
			yield return null;
		}

		if (BattleManager.Instance != null)
		{
			TapToContinue.SetActive(true);

			float elapsed = 0;
			// Ends on any key press or after 3 seconds; at 60 frames per second that is about 180
			// frames.
			while (!Input.anyKey && elapsed < 3f)
			{
				elapsed += Time.deltaTime;
				yield return null;
			}

			TapToContinue.SetActive(false);
		}

		var playerResults = BattleSystem.CurrentBattle.BattleResults.GetPlayerAccount();
		var player = BattleSystem.CurrentBattle.BattleData.GetPlayerAccount();

		// Check and Show Level Up Reward
		if (Account.BoostPlayer_Local(playerResults.AutoBoostAmount))
		{
			// Wait until the menu is done displaying
			yield return new WaitUntil(() => ModalPlayerLevelUp.ActiveInstance != null);
			// Then Wait for it to close
			yield return new WaitUntil(() => ModalPlayerLevelUp.ActiveInstance == null);
		}

		// A team role not listed below leaves a single space as the label.
		string battleRole = " ";
		switch (player.Team.Role)
		{
			case TeamRoles.Damage:
				battleRole = LogCharacters.Role_Fighter + Localization.GetString(238);
				break;
			case TeamRoles.Tank:
				battleRole = LogCharacters.Role_Tank + Localization.GetString(239);
				break;
			case TeamRoles.Healer:
				battleRole = LogCharacters.Role_Healer + Localization.GetString(240);
				break;
		}

		// Strict greater-than keeps the first character on a tie, and if every character dealt 0
		// the top fighter stays blank. For damage 40, 70, 70 the total is 180 and the second
		// character is top fighter.
		int damageDealt = 0;
		int highestDamage = 0;
		string topFighter = " ";
		foreach (var dude in player.Team.Characters)
		{
			damageDealt += dude.DamageDealtThisBattle;
			if (dude.DamageDealtThisBattle > highestDamage)
			{
				highestDamage = dude.DamageDealtThisBattle;
				topFighter = dude.GetName();
			}
		}

		BattleType.SetText(21);
		Difficulty.SetText(AllianceRaidData.GetNameForDifficulty(BattleSystem.CurrentBattle.BattleResults.Difficulty));
		Rounds.SetText(BattleSystem.CurrentBattle.BattleResults.Rounds.ToString());
		BattleRole.SetText(battleRole);
		TotalDamage.SetText(damageDealt.ToString());
		TopFighter.SetText(topFighter);

		LeanTween.moveLocal(Main_Panel, Vector3.zero, 0.25f);
		// The wait is shorter than the 0.25 second tween, so the result banner starts before the
		// panel has finished sliding in.
		yield return new WaitForSeconds(0.15f);

		if (playerResults.Victory == true)
		{
			Victory.SetActive(true);
			Defeat.SetActive(false);

			// Win Modal scales in
			LeanTween.scale(Victory.gameObject, Vector3.one, 0.25f).setFrom(Vector3.one * 5f);
			SoundManager.ExecuteSoundEvent("OnResults");
		}
		else
		{
			Victory.SetActive(false);
			Defeat.SetActive(true);
			LeanTween.scale(Defeat.gameObject, Vector3.one, 0.25f).setFrom(Vector3.one * 5f);
		}
		yield return new WaitForSeconds(0.15f);

		StartCoroutine(ShowCharacters());
	}
	private IEnumerator ShowCharacters()
	{
		// Without battle data the coroutine stops here and the continue button stays hidden.
		if (BattleSystem.CurrentBattle.BattleData == null)
		{
			yield break;
		}

		// Start Coroutine for Character Sheets
		foreach (var tallyChar in TallyCharacters)
		{
			tallyChar.Run();
			yield return new WaitForSeconds(0.25f);
		}

		// Wait until every character sheet is ready
		bool tutorialsComplete = false;
		// Polls every frame until every node reports IsReady; with no nodes the first pass already
		// counts as complete.
		while (!tutorialsComplete)
		{
			bool complete = true;
			foreach (var tallyChar in TallyCharacters)
			{
				if (!tallyChar.IsReady)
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

		// On victory the victory dialogue and then the post-chest dialogue play in that order,
		// each waiting for its callback before the next starts.
		var player = BattleSystem.CurrentBattle.BattleResults.GetPlayerAccount();
		if (player.Victory == true)
		{
			sequenceReady = true;
			if (Account.ShowEncounterVictoryDialogue(
			BattleSystem.CurrentBattle.BattleData.MissionID,
			NextSequence))
			{
				sequenceReady = false;
			}

			while (!sequenceReady)
			{
				yield return null;
			}

			sequenceReady = true;
			if (Account.ShowEncounterPostChestDropDialogue(
			BattleSystem.CurrentBattle.BattleData.MissionID,
			NextSequence))
			{
				sequenceReady = false;
			}

			while (!sequenceReady)
			{
				yield return null;
			}
		}
		else
		{
			sequenceReady = true;
			if (Account.ShowEncounterDefeatRandomDialogue(
			BattleSystem.CurrentBattle.BattleData.MissionID,
			NextSequence))
			{
				sequenceReady = false;
			}

			while (!sequenceReady)
			{
				yield return null;
			}
		}

		ContinueButton.SetActive(true);
	}
	private void NextSequence()
	{
		sequenceReady = true;
	}
	/// <summary>
	/// Revives only a character the account owns, that is in this battle's losses, that can be
	/// found and that is not deployable. The sound plays before ReviveCharacter, so it is heard
	/// even when that call fails; on success the node is reset as alive and run again.
	/// </summary>
	private void ReviveTroop(GameObject obj)
	{
		var guid = obj.GetGuid();
		if (!Account.HasCharacter(guid))
		{
			return;
		}
		var playerResults = BattleSystem.CurrentBattle.BattleResults.GetAccountModel(Account.AccountID);
		if (!playerResults.Losses.Contains(guid)) { return; }

		var character = Account.GetCharacterByGuid(guid);
		if (character == null) { return; }
		if (character.IsDeployable) { return; }

		SoundManager.ExecuteSoundEvent("OnRevive");

		if (!Account.ReviveCharacter(guid)) { return; }

		var tallyComponent = obj.GetComponent<BattleResults_ResultsCharacter>();
		tallyComponent.Set(character, false);
		tallyComponent.Run();
	}
	/// <summary>
	/// One entry per spawned node, kept in display order.
	/// </summary>
	private List<BattleResults_ResultsCharacter> TallyCharacters = new List<BattleResults_ResultsCharacter>();

	private void BuildTallyCharacters()
	{
		var player = BattleSystem.CurrentBattle.BattleData.GetPlayerAccount();
		var playerResults = BattleSystem.CurrentBattle.BattleResults.GetAccountModel(Account.AccountID);

		// Get all characters that exist and we need to display
		var playerChars = player.Team.Characters.ToList();
		// For a team of three the first two slots are swapped, so [A, B, C] is shown as [B, A, C].
		if (playerChars.Count == 3)
		{
			// Swap the first two characters on teams of 3
			var tank = playerChars[0];
			playerChars[0] = playerChars[1];
			playerChars[1] = tank;
		}

		foreach (var character in playerChars)
		{
			// Only show characters the account owns
			if (Account.HasCharacter(character.BattleCharacterGuid))
			{
				var actualChar = Account.GetCharacterByGuid(character.BattleCharacterGuid);
				// Spawn object
				AddTallyCharacterNode(actualChar, playerResults.Losses.Contains(character.BattleCharacterGuid));
			}
		}
	}
	protected void AddTallyCharacterNode(CharacterData data, bool isDead = false)
	{
		// The clone copies the template's parent, position and scale, while the template itself
		// stays inactive.
		var tallyChar = GameObject.Instantiate(CharacterTemplate);
		tallyChar.SetActive(true);
		var tallyTransform = tallyChar.transform;
		var templateTransform = CharacterTemplate.transform;
		tallyTransform.SetParent(templateTransform.parent);
		tallyTransform.localPosition = templateTransform.localPosition;
		tallyTransform.localScale = templateTransform.localScale;
		// Keep the guid of the character in the instance so we remember it
		tallyChar.SetGuid(data.CharacterGuid);

		// Set the Data
		var tallyScript = tallyChar.GetComponent<BattleResults_ResultsCharacter>();
		tallyScript.Set(data, isDead);
		TallyCharacters.Add(tallyScript);
	}
	#endregion

	#region OnClick Functions

	public void OnCharacterTapped(GameObject obj)
	{
		var tallyScript = obj.GetComponent<BattleResults_ResultsCharacter>();
		// Taps are ignored until the node has finished running.
		if (tallyScript == null || !tallyScript.IsReady)
		{
			return;
		}

		ReviveTroop(obj);
	}
	public void OnContinueTapped()
	{
		SoundManager.ExecuteSoundEvent("MenuClick");

		// Continuing opens the alliance menu.
		AllianceMenu.Show(true);
	}
	#endregion
}

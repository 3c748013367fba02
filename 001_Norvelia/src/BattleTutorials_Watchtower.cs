/*
 * Drives scripted tutorial moments in the Watchtower battles by listening to static BattleEvents
 * and switching on the current battle's MissionID. At battle start it records the battle GUIDs of
 * the local player's characters by character ID. The turn-start, damage and turn-end handlers then
 * call per-mission routines, which preselect casters or abilities, show dialogues, or chain
 * ModalTutorialOverlay screens through completion callbacks. The triggered flag is shared.
 * MissionIDs 1 to 3 use it as a run-once latch per component, while MissionID 8 uses it as a
 * one-turn signal that damage sets and turn end consumes. BattleManager.NoChance is set here and
 * cleared at every round start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem;

public class BattleTutorials_Watchtower : MonoBehaviour
{
	/// <summary>
	/// Battle GUIDs of the player's characters, filled in OnBattleStartOut. Guid.Empty means that
	/// character was not found on the team, and the mission routines return early on it.
	/// </summary>
	Guid KnightId;
	Guid SorcererId;
	Guid BanditGirlId;
	/// <summary>
	/// Only Mission_5_Execute ever resets this, so within one instance each run-once tutorial fires
	/// at most once.
	/// </summary>
	bool triggered;
	/// <summary>
	/// True while the enemy-turn dialogue of mission 2 is open, so turn starts that arrive before
	/// it closes don't open it again.
	/// </summary>
	bool isDisplaying;
	
	/// <summary>
	/// Subscribes in Awake and unsubscribes in OnDestroy with the same handlers. The events are
	/// static, so an instance left subscribed would still be called after destruction.
	/// </summary>
	void Awake()
	{
		BattleEvents.OnBattleStartOut +=OnBattleStartOut;
		BattleEvents.OnTurnStartOut +=OnTurnStartOut;
		BattleEvents.OnDamageApplied +=OnDamageApplied;
		BattleEvents.OnTurnEndIn +=OnTurnEndIn;
		BattleEvents.OnRoundStartOut +=OnRoundStartOut;
	}
	
	void OnDestroy() {
		BattleEvents.OnBattleStartOut -=OnBattleStartOut;
		BattleEvents.OnTurnStartOut -=OnTurnStartOut;
		BattleEvents.OnDamageApplied -=OnDamageApplied;
		BattleEvents.OnTurnEndIn -=OnTurnEndIn;
		BattleEvents.OnRoundStartOut -=OnRoundStartOut;
	}

	void OnBattleStartOut()
	{
		if (BattleSystem.CurrentBattle == null || BattleSystem.CurrentBattle.BattleData == null) return;
		
		// Only the player entry whose ID equals the local AccountID is scanned. Characters with
		// any other ID leave their field unchanged.
		foreach (BattleAccountModel player in BattleSystem.CurrentBattle.BattleData.Players.Values) {
			if (player.ID != Account.AccountID) continue;
			
			foreach (BattleCharacterModel chr in player.Team.Characters) {
				switch (chr.CharacterID) {
				case 27: this.BanditGirlId = chr.BattleCharacterGuid; break;
				case 44: this.KnightId = chr.BattleCharacterGuid; break;
				case 50: this.SorcererId = chr.BattleCharacterGuid; break;
				}
			}
		}
	}

	void OnTurnStartOut()
	{
		if (BattleSystem.CurrentBattle == null || BattleSystem.CurrentBattle.BattleData == null || BattleManager.Instance == null || BattleManager.Instance.ActiveTeam == null) return;
		
		// MissionID 6 maps to Mission_4, and MissionID 8 is handled in the damage and turn-end
		// handlers. Other IDs do nothing here.
		switch (BattleSystem.CurrentBattle.BattleData.MissionID) {
		case 1: Mission_1(); break;
		case 2: Mission_2_BattleBoosts(); break;
		case 3: Mission_3_Autoplay(); break;
		case 6: Mission_4(); break;
		}
	}
		
	void OnRoundStartOut(int obj)
	{
		// Clearing NoChance at each round start means a NoChance set by a mission lasts at most
		// until the next round begins.
		if (BattleManager.NoChance) {
			BattleManager.NoChance = false;
		}
		if (BattleSystem.CurrentBattle == null || BattleSystem.CurrentBattle.BattleData == null || BattleManager.Instance == null || BattleManager.Instance.ActiveTeam == null) return;
	}
	
	void OnDamageApplied(BattleAbilityEffect effect, CharacterManager target, string source, float amount)
	{
		if (BattleSystem.CurrentBattle == null || BattleSystem.CurrentBattle.BattleData == null || BattleManager.Instance == null || BattleManager.Instance.ActiveTeam == null) return;
		
		switch (BattleSystem.CurrentBattle.BattleData.MissionID) {
		case 6:
			// Under MissionID 6, damage clears NoChance only while AP is above 4. With AP of 4 or
			// less it stays set.
			if (BattleManager.Instance.AP > 4) {
				Mission_4_ResetChance();
			}
			break;
		case 8:
			// Damage to any character with ID 27, on either team, arms Mission_5, and the next
			// OnTurnEndIn consumes that.
			if (target.CachedCharacter.CharacterID == 27) {
				Mission_5_Trigger();
			}
			break;
		}
	}
	
	void OnTurnEndIn()
	{
		if (BattleSystem.CurrentBattle == null || BattleSystem.CurrentBattle.BattleData == null || BattleManager.Instance == null || BattleManager.Instance.ActiveTeam == null) return;
		
		switch (BattleSystem.CurrentBattle.BattleData.MissionID) {
		case 8: Mission_5_Execute(); break;
		}
	}

	void Mission_1()
	{
		if (triggered) return;
		// Qualifies only in rounds 1 and 2, on the local player's turn, and only if the character
		// with ID 27 was found.
		if (BattleSystem.CurrentBattle.BattleData.CurrentRoundNumber != 1 && BattleSystem.CurrentBattle.BattleData.CurrentRoundNumber != 2) return;

		if (BattleSystem.CurrentBattle.BattleData.ActiveTeamId != Account.AccountID) {
			return;
		}
		if (BanditGirlId == Guid.Empty) {
			return;
		}
		// Latched before the UI calls, so later turn starts skip this even while the dialogue is
		// still open.
		triggered = true;
		BattleManager.SelectCaster(BattleManager.GetCharacterManager(BanditGirlId));
		BattleManager.SelectAbility(BattleManager.GetBattleAbility(BattleManager.GetCharacterManager(BanditGirlId), 53));
		// NoChance is set only when the dialogue callback runs, after the caster and ability 53
		// have already been selected.
		Account.ShowDialogue(Account.Dialogues.WatchtowerTutorials_Mission1, delegate {
			BattleManager.NoChance = true;
		});
	}
	
	void Mission_2_BattleBoosts()
	{
		if (triggered) return;
		
		// On each enemy turn start, until the boost tutorial latches, processing is halted while
		// this dialogue shows and resumed from its close callback.
		if (BattleSystem.CurrentBattle.BattleData.ActiveTeamId != Account.AccountID && BattleSystem.CurrentBattle.BattleData.MissionID == 2 && !isDisplaying) {
			isDisplaying = true;
			BattleManager.Instance.HaltProcessing = true;
			Debug.LogFormat("Halting Processing [{0}] for Priestess turn-tapper tutorial", BattleManager.Instance.HaltProcessing);
			Account.ShowDialogue(Account.Dialogues.WatchtowerTutorials_Mission2, delegate {
				BattleManager.Instance.HaltProcessing = false;
				Debug.LogFormat("Halting Processing [{0}]", BattleManager.Instance.HaltProcessing);
				isDisplaying = false;
			});
		}
		
		// The boost overlay needs round 3 or 4 on the player's turn, AI_BattleBoosts not yet
		// completed, and a CampaignDifficulty of 1 or lower.
		if (BattleSystem.CurrentBattle.BattleData.CurrentRoundNumber != 3 && BattleSystem.CurrentBattle.BattleData.CurrentRoundNumber != 4) return;
		
		if (BattleSystem.CurrentBattle.BattleData.ActiveTeamId != Account.AccountID) {
			return;
		}
		if (Account.ContextualTutorialHasCompleted(ContextualTutorials.AI_BattleBoosts)) {
			return;
		}
		if (Account.account.CampaignDifficulty > 1) {
			return;
		}
		triggered = true;
		Debug.Log("Battle Boost tutorial");
		ModalTutorialOverlay.TutorialTextbox textbox1 = new ModalTutorialOverlay.TutorialTextbox();
		textbox1.Anchor = Anchor.BottomLeft;
		textbox1.Position = new Vector2(0 - 192, 180 + 21);
		textbox1.Title = Localization.GetString(336);
		textbox1.Info = Localization.GetString(337);
		
		ModalTutorialOverlay.TutorialHitbox hitbox1 = new ModalTutorialOverlay.TutorialHitbox();
		hitbox1.Anchor = Anchor.BottomLeft;
		hitbox1.Position = new Vector2(231, 45);
		hitbox1.Size = new Vector2(120, 120);
		hitbox1.Name = "battleboost";
		
		ModalTutorialOverlay.TutorialArrow arrow1 = new ModalTutorialOverlay.TutorialArrow();
		arrow1.Anchor = Anchor.BottomLeft;
		arrow1.Position = new Vector2(282, 117);
		
		// The steps chain through callbacks: this overlay, then the boost picker in
		// Mission_2_BattleBoosts_2, then a target overlay that finishes in
		// Mission_2_BattleBoosts_3.
		ModalTutorialOverlay.Show(new ModalTutorialOverlay.TutorialOverlayInput {
			Textboxes = new[] { textbox1 },
			Hitboxes = new[] { hitbox1 },
			Arrows = new[] { arrow1 },
			OnCompletedCallback = Mission_2_BattleBoosts_2
		});
	}
	
	void Mission_2_BattleBoosts_2(ModalTutorialOverlay.TutorialOverlayOutput output)
	{
		BattleAccountModel account = BattleSystem.CurrentBattle.BattleData.GetPlayerAccount();
		
		// Offers only boosts this battle account has not consumed: owned keys {1, 2, 3} with {2}
		// consumed give [1, 3]. A positive id is loaded only if it differs from the current boost,
		// while zero or less clears BattleBoostID without calling LoadBattleBoost.
		ModalSelectBattleBoost.Show(Account.BattleBoosts.Keys.Where(b => !account.BattleBoostsConsumed.Contains(b)).ToList(), delegate(int id) {
			Debug.LogFormat("Selected boost [{0}]", id);
			if (id > 0) {
				// Load selected battle boost
				if (account.BattleBoostID != id) {
					account.BattleBoostID = id;
					BattleManager.Instance.LoadBattleBoost(account);
				}
			} else {
				// Remove battle boost
				account.BattleBoostID = 0;
			}
			// Regenerates and processes the AI player's options after any boost change, then
			// refreshes the HUD boost button.
			AI.Player.GenerateOptions();
			AI.Player.ProcessOptions();
			BattleHUD.ActiveInstance.UpdateBattleBoostButton();
			
			ModalTutorialOverlay.TutorialTextbox textbox2 = new ModalTutorialOverlay.TutorialTextbox();
			textbox2.Anchor = Anchor.Center;
			textbox2.Position = new Vector2(100, 180);
			textbox2.Title = Localization.GetString(18);
			textbox2.Info = Localization.GetString(5431);
			
			List<ModalTutorialOverlay.TutorialCharacter> characters = new List<ModalTutorialOverlay.TutorialCharacter>();
			// Every opponent character is collected, but the overlay below uses only the first
			// two, so the opponent team must have at least two.
			foreach (BattleCharacterModel character in BattleSystem.CurrentBattle.BattleData.GetOpponentAccount().Team.Characters) {
				characters.Add(new ModalTutorialOverlay.TutorialCharacter { CharacterGuid = character.BattleCharacterGuid});
			}
			
			ModalTutorialOverlay.Show(new ModalTutorialOverlay.TutorialOverlayInput {
				Characters = new[] { characters[0], characters[1] },
				Textboxes = new[] { textbox2 },
				OnCompletedCallback = Mission_2_BattleBoosts_3
			});
		}, true, false);
	}
	
	void Mission_2_BattleBoosts_3(ModalTutorialOverlay.TutorialOverlayOutput output)
	{
		// Recording completion makes the check in Mission_2_BattleBoosts skip this tutorial later.
		// The target selected is the character picked in the overlay.
		Account.ContextualTutorialCompleted(ContextualTutorials.AI_BattleBoosts);
		BattleManager.SelectTarget(BattleManager.GetCharacterManager(output.SelectedCharacter), true);
	}
	
	void Mission_3_Autoplay()
	{
		if (triggered) return;
		// Same gates as the boost tutorial, but for rounds 1 and 2 and the Battle_Autoplay
		// tutorial.
		if (BattleSystem.CurrentBattle.BattleData.CurrentRoundNumber != 1 && BattleSystem.CurrentBattle.BattleData.CurrentRoundNumber != 2) return;

		if (BattleSystem.CurrentBattle.BattleData.ActiveTeamId != Account.AccountID) {
			return;
		}
		if (Account.ContextualTutorialHasCompleted(ContextualTutorials.Battle_Autoplay)) {
			return;
		}
		if (Account.account.CampaignDifficulty > 1) {
			return;
		}
		triggered = true;
		Debug.Log("Autoplay tutorial");
		ModalTutorialOverlay.TutorialTextbox textbox1 = new ModalTutorialOverlay.TutorialTextbox();
		textbox1.Anchor = Anchor.BottomRight;
		textbox1.Position = new Vector2(0 + 270, 180 + 360);
		textbox1.Title = Localization.GetString(74);
		textbox1.Info = Localization.GetString(76);
		
		ModalTutorialOverlay.TutorialHitbox hitbox1 = new ModalTutorialOverlay.TutorialHitbox();
		hitbox1.Anchor = Anchor.BottomRight;
		hitbox1.Position = new Vector2(0 - 30, 150);
		hitbox1.Size = new Vector2(120, 120);
		hitbox1.Name = "autoplay";
		
		ModalTutorialOverlay.TutorialArrow arrow1 = new ModalTutorialOverlay.TutorialArrow();
		arrow1.Anchor = Anchor.BottomRight;
		arrow1.Position = new Vector2(0 - 81, 216);
		
		ModalTutorialOverlay.Show(new ModalTutorialOverlay.TutorialOverlayInput {
			Textboxes = new[] { textbox1 },
			Hitboxes = new[] { hitbox1 },
			Arrows = new[] { arrow1 },
			OnCompletedCallback = Mission_3_Autoplay_2
		});
	}
	
	void Mission_3_Autoplay_2(ModalTutorialOverlay.TutorialOverlayOutput output)
	{
		Account.ContextualTutorialCompleted(ContextualTutorials.Battle_Autoplay);
		// Completing the overlay calls the HUD's AI toggle handler directly, as a tap on it would.
		BattleHUD.ActiveInstance.OnToggleAITapped();
	}
	
	void Mission_4()
	{
		// This routine has no run-once latch. Every player turn start with AP of 3 or more and a
		// present SorcererId character selects that character again, reshows the dialogue and sets
		// NoChance.
		if (BattleManager.Instance.AP < 3) {
			return;
		}
		
		if (BattleSystem.CurrentBattle.BattleData.ActiveTeamId != Account.AccountID) {
			return;
		}
		if (SorcererId == Guid.Empty) {
			return;
		}
		CharacterManager sorcerer = BattleManager.GetCharacterManager(SorcererId);
		if (sorcerer == null) {
			return;
		}
		BattleManager.SelectCaster(sorcerer);
		Account.ShowDialogue(Account.Dialogues.WatchtowerTutorials_Mission4, null);
		BattleManager.NoChance = true;
		Debug.LogFormat("Setting NoChance to [{0}]", BattleManager.NoChance);
	}
	
	void Mission_4_ResetChance()
	{
		BattleManager.NoChance = false;
		Debug.LogFormat("Setting NoChance to [{0}]", BattleManager.NoChance);
	}
	
	void Mission_5_Trigger()
	{
		triggered = true;
	}

	void Mission_5_Execute()
	{
		// Runs only on the turn end after Mission_5_Trigger armed it. The flag is cleared first,
		// so a failing gate below still uses up that arming.
		if (!triggered) return;
		triggered = false;
		// It then needs AP of 4 or more, the player's turn and the KnightId character present
		// before selecting it and showing the dialogue.
		if (BattleManager.Instance.AP < 4) {
			return;
		}
		if (BattleSystem.CurrentBattle.BattleData.ActiveTeamId != Account.AccountID) {
			return;
		}
		if (KnightId == Guid.Empty) {
			return;
		}
		CharacterManager knight = BattleManager.GetCharacterManager(KnightId);
		if (knight == null) {
			return;
		}
		BattleManager.SelectCaster(knight);
		Account.ShowDialogue(Account.Dialogues.WatchtowerTutorials_Mission5, null);
	}
}

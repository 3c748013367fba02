/*
 * Makes a character untargetable by single-target ability effects from the other team for a number
 * of rounds, shown with a "Shroud" particle effect and a shader swap. Init hooks the handlers onto
 * BattleEvents, and Remove unhooks the same set, destroys the effect object and clears the shader
 * swap, so the handlers act only between those two calls. Stacks serves as the remaining round
 * count, and a repeat application merges into this instance instead of adding a second one.
 */
using System;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using UnityEngine;

public class StatusEffect_Shroud : StatusEffect {
	public override void Init () {
		base.Init ();
		BattleEvents.OnBattleStartIn += OnBattleStartIn;
		BattleEvents.OnRoundEndIn += OnRoundEndIn;
		BattleEvents.OnAbilityEffectRequestsTarget += OnAbilityEffectRequestsTarget;
		BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;
		BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
		BattleEvents.OnCharacterLoaded += OnCharacterLoaded;
	}

	public override void Activate () {
		base.Activate ();
		LoadFX ();
	}

	public override void Remove () {
		base.Remove ();
		BattleEvents.OnBattleStartIn -= OnBattleStartIn;
		BattleEvents.OnRoundEndIn -= OnRoundEndIn;
		BattleEvents.OnAbilityEffectRequestsTarget -= OnAbilityEffectRequestsTarget;
		BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;
		BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;
		BattleEvents.OnCharacterLoaded -= OnCharacterLoaded;
		if (fx != null) UnityEngine.Object.Destroy (fx);
		
		CharacterShaderSwap.Remove(TargetCharacter, ShaderSwapTypes.Shroud);
	}

	protected override string IconId () { return "iS13"; }

	void OnBattleStartIn () {
		// Visuals are rebuilt here only for an effect that has already activated; one that is
		// still pending waits for Activate.
		if (!Data.HasActivated) return;

		LoadFX ();
	}

	void OnRoundEndIn (int activeTeamId) {
		// Stacks counts down once at every round end, whichever team was active, so an effect with
		// 1 left drops to 0 here and is removed.
		Stacks -= 1;

		if (Stacks > 0) return;
		if (TargetCharacter == null) return;

		TargetCharacter.RemoveEffect (this);
	}
	
	void OnAbilityEffectRequestsTarget (BattleAbilityEffect effect, CharacterManager target, ref bool canTarget) {
		if (effect == null) return;
		if (TargetCharacter == null) return;
		if (TargetCharacter != target) return;
		// Allies and area effects can still reach the character; only an enemy single-target
		// effect has canTarget cleared.
		if (effect.TeamId == TargetCharacter.TeamId) return;
		if (!effect.IsSingleTarget) return;

		canTarget = false;
	}

	void OnStatusEffectAdded (BattleStatusEffectModel model, ref bool cancelApplication) {
		if (model.Type != Data.Type) return;
		if (model.Target != Data.Target) return;
		
		// The incoming copy is cancelled and the longer duration is kept: 2 remaining with 3
		// incoming gives 3, while 4 remaining with 3 incoming keeps 4.
		cancelApplication = true;
		Stacks = Math.Max (model.Stacks, Stacks);
	}

	void OnCharacterDefeated (CharacterManager character, BattleAbilityEffect source) {
		if (TargetCharacter == null) return;
		if (TargetCharacter != character) return;
		
		TargetCharacter.RemoveEffect (this);
	}

	void OnCharacterLoaded (CharacterManager character) {
		if (TargetCharacter == null) return;
		if (TargetCharacter != character) return;
		if (TargetCharacter.GetWorldObject () == null) return;
		if (fx != null) return;

		fx = BattleManager.LoadFX ("Shroud", TargetCharacter.GetWorldObject (), "b_Origin");
	}

	void LoadFX () {
		if (TargetCharacter == null) return;
		if (TargetCharacter.GetWorldObject () == null) return;
		if (fx != null) return;

		fx = BattleManager.LoadFX ("Shroud", TargetCharacter.GetWorldObject (), "b_Origin");
		CharacterShaderSwap.Set(TargetCharacter, ShaderSwapTypes.Shroud);
	}
}

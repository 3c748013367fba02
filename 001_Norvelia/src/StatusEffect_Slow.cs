/*
 * Raises the ability cost of the affected character by its stack count until it finishes an
 * ability. A repeat application adds its stacks to this instance. The effect is removed once a
 * non-trigger ability animation by the character completes, or when the character is defeated.
 */
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using UnityEngine;

public class StatusEffect_Slow : StatusEffect {
	public override void Init () {
		base.Init ();
		BattleEvents.OnAbilityCostCheck_Modify += OnAbilityCostCheck_Modify;
		BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;
		BattleEvents.OnAbilityAnimationComplete += OnAbilityAnimationComplete;
		BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
	}

	public override void Remove () {
		base.Remove ();
		BattleEvents.OnAbilityCostCheck_Modify -= OnAbilityCostCheck_Modify;
		BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;
		BattleEvents.OnAbilityAnimationComplete -= OnAbilityAnimationComplete;
		BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;
	}

	protected override string IconId () { return "iS28"; }

	void OnAbilityCostCheck_Modify (BattleAbility ability, ref int value) {
		if (ability == null) return;
		if (ability.SourceCharacter == null) return;
		if (ability.SourceCharacter != TargetCharacter) return;

		// Each stack adds one to the cost: a cost of 3 with 2 stacks is checked as 5.
		value += Stacks;
	}

	void OnStatusEffectAdded (BattleStatusEffectModel model, ref bool cancelApplication) {
		if (model.Type != Data.Type) return;
		if (model.Target != Data.Target) return;
		
		cancelApplication = true;
		// Stacks accumulate, so 2 held plus 1 incoming makes 3.
		Stacks += model.Stacks;
	}

	void OnAbilityAnimationComplete (BattleAbility ability) {
		if (TargetCharacter == null) return;
		if (ability == null) return;
		if (ability.SourceCharacter != TargetCharacter) return;
		if (ability.Type == AbilityTypes.Trigger) return;
		// While AddedThisTurn is set, finishing an ability does not end the effect.
		if (AddedThisTurn) return;

		TargetCharacter.RemoveEffect (this);
	}

	void OnCharacterDefeated (CharacterManager character, BattleAbilityEffect source) {
		if (TargetCharacter == null) return;
		if (TargetCharacter != character) return;
		
		TargetCharacter.RemoveEffect (this);
	}
}

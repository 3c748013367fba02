/*
 * Lowers the ability cost of the affected character by its stack count, the reverse of the slow
 * effect. It ends after the character's next non-trigger ability completes, or when the character
 * is defeated. A repeat application adds its stacks to this instance instead of creating another.
 */
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using UnityEngine;

public class StatusEffect_SpeedBoost : StatusEffect {
	public override void Init () {
		base.Init ();
		BattleEvents.OnAbilityCostCheck_Modify += OnAbilityCostCheck_Modify;
		BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;
		BattleEvents.OnAbilityComplete += OnAbilityComplete;
		BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
	}

	public override void Remove () {
		base.Remove ();
		BattleEvents.OnAbilityCostCheck_Modify -= OnAbilityCostCheck_Modify;
		BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;
		BattleEvents.OnAbilityComplete -= OnAbilityComplete;
		BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;
	}

	protected override string IconId () { return "iS65"; }

	void OnAbilityCostCheck_Modify (BattleAbility ability, ref int value) {
		if (ability == null) return;
		if (ability.SourceCharacter == null) return;
		if (ability.SourceCharacter != TargetCharacter) return;

		// A cost of 3 with 2 stacks is checked as 1; with 5 stacks this line gives -2, since
		// nothing here holds the value at zero.
		value -= Stacks;
	}

	void OnStatusEffectAdded (BattleStatusEffectModel model, ref bool cancelApplication) {
		if (model.Type != Data.Type) return;
		if (model.Target != Data.Target) return;
		
		cancelApplication = true;
		Stacks += model.Stacks;
	}

	void OnAbilityComplete (BattleAbility ability, CharacterManager target, bool success) {
		if (TargetCharacter == null) return;
		if (ability == null) return;
		if (ability.SourceCharacter != TargetCharacter) return;
		// Unlike the slow effect, there is no AddedThisTurn check here, and removal follows
		// OnAbilityComplete rather than the end of the animation.
		if (ability.Type == AbilityTypes.Trigger) return;

		TargetCharacter.RemoveEffect (this);
	}

	void OnCharacterDefeated (CharacterManager character, BattleAbilityEffect source) {
		if (TargetCharacter == null) return;
		if (TargetCharacter != character) return;
		
		TargetCharacter.RemoveEffect (this);
	}
}

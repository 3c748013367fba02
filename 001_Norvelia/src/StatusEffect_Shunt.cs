/*
 * Cuts damage from multi-target effects aimed at the affected character by the fraction held in
 * Potency, and keeps only the strongest Shunt on a character. Handlers are hooked in Init and
 * unhooked in Remove, and defeat removes the effect.
 */
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class StatusEffect_Shunt : StatusEffect {
	public override void Init () {
		base.Init ();
		BattleEvents.OnDamageAllocation += OnDamageAllocation;
		BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;
		BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
	}

	public override void Remove () {
		base.Remove ();
		BattleEvents.OnDamageAllocation -= OnDamageAllocation;
		BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;
		BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;
	}

	protected override string IconId () { return "iS9"; }

	void OnDamageAllocation (BattleAbilityEffect effect, CharacterManager target, string damageType, ref float value) {
		if (effect == null) return;
		if (TargetCharacter == null) return;
		if (TargetCharacter != target) return;
		if (effect.IsSingleTarget) return;

		// Only area damage is reduced: with value 100 and Potency 0.25, 25 is taken off and 75
		// goes on, while single-target hits pass unchanged.
		var redirectedDamage = value * Potency;
		value -= redirectedDamage;
	}

	void OnStatusEffectAdded (BattleStatusEffectModel model, ref bool cancelApplication) {
		if (model.Type != Data.Type) return;
		if (model.Target != Data.Target) return;
		// An equal or weaker reapplication is cancelled, and a stronger one removes this instance
		// so the new one can apply.
		if (model.Potency <= Potency) {
			cancelApplication = true;
			return;
		}

		TargetCharacter.RemoveEffect (this);
	}

	void OnCharacterDefeated (CharacterManager character, BattleAbilityEffect source) {
		if (TargetCharacter == null) return;
		if (TargetCharacter != character) return;
		
		TargetCharacter.RemoveEffect (this);
	}
}

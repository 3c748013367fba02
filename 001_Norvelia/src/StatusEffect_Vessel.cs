using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

/// <summary>
/// A hidden effect: its bearer is a vessel for anger. Each hit the bearer takes adds the damage
/// times Potency, floored, to its power, until the effect ends with the bearer's defeat.
/// </summary>
public class StatusEffect_Vessel : StatusEffect
{
	private int powerGained = 0;

	public override void Init()
	{
		base.Init();

		BattleEvents.OnDamageApplied += OnDamageApplied;
		BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;
		BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
	}

	public override void Remove()
	{
		base.Remove();

		BattleEvents.OnDamageApplied -= OnDamageApplied;
		BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;
		BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;

		if (TargetCharacter == null) return;
		TargetCharacter.CachedCharacter.PowerMod -= powerGained;
		powerGained = 0;
	}

	private void OnDamageApplied(BattleAbilityEffect effect, CharacterManager target, string damageType, float amount)
	{
		if (TargetCharacter == null) return;
		if (TargetCharacter != target) return;
		if (TargetCharacter.CachedCharacter.IsDead) return;
		// With Potency 0.5, a hit of 30 adds 15 power.
		int gain = Mathf.FloorToInt(amount * Data.Potency);
		TargetCharacter.CachedCharacter.PowerMod += gain;
		powerGained += gain;
	}

	private void OnStatusEffectAdded(BattleStatusEffectModel model, ref bool cancelApplication)
	{
		if (model.Type != Data.Type) return;
		if (model.Target != Data.Target) return;
		// A bearer is a vessel only once.
		cancelApplication = true;
	}

	private void OnCharacterDefeated(CharacterManager character, BattleAbilityEffect source)
	{
		if (TargetCharacter == null) return;
		if (TargetCharacter != character) return;
		TargetCharacter.RemoveEffect(this);
	}
}

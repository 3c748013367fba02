/*
 * Boosts the hero while it uses one of its own abilities that is not a normal attack. Activating
 * such an ability calls Activate, and ExecuteLogic raises the happened flag. While the flag is up,
 * every damage or heal amount allocated by an effect whose SourceCharacter is the hero is
 * multiplied by Multiplier. When the ability completes, the flag drops and a Retribution effect is
 * applied to the hero. Init and Remove hook and unhook the same four handlers, so each Init needs
 * a matching Remove.
 */
using System;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using UnityEngine;

/// <summary>
/// While the hero uses an ability other than a normal attack, its damage and heals are multiplied.
/// When that ability completes, the hero gains a Retribution stack.
/// </summary>
[System.Serializable, UsedImplicitly]
public class BattleAbilityEffect_Haymaker : BattleAbilityEffect
{
	public override void Init (BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init (ability, abilityEffect);

		//Ser up global events
		BattleEvents.OnAbilityActivated += OnAbilityActivated;
		BattleEvents.OnAbilityComplete += OnAbilityComplete;

		BattleEvents.OnDamageAllocation += OnDamageAllocation;
		BattleEvents.OnHealAllocation += OnHealAllocation;
	}

	public override void Remove ()
	{
		base.Remove ();

		//Remove global events
		BattleEvents.OnAbilityActivated -= OnAbilityActivated;
		BattleEvents.OnAbilityComplete -= OnAbilityComplete;

		BattleEvents.OnDamageAllocation -= OnDamageAllocation;
		BattleEvents.OnHealAllocation -= OnHealAllocation;
	}

	public override void ExecuteLogic (CharacterManager target)
	{
		base.ExecuteLogic (target);

		// OnAbilityComplete and both allocation handlers do nothing until this flag is true.
		happened = true;
	}

	private void OnAbilityActivated(BattleAbility ability, CharacterManager target, ref bool ignoreEffects)
	{
		if (ability == null)
		{
			return;
		}

		// Normal attacks never raise the flag.
		if (ability.Type == AbilityTypes.NormalAttack)
		{
			return;
		}

		if (SourceCharacter == null)
		{
			return;
		}

		// Only abilities cast by the character that owns this effect count, so an ally's ability
		// is ignored.
		if (SourceCharacter != ability.SourceCharacter)
		{
			return;
		}

		Activate(null, true, false);
	}

	private void OnAbilityComplete(BattleAbility ability, CharacterManager target, bool success)
	{
		if (SourceAbility == null)
		{
			return;
		}

		if (ability == null || ability.Type == AbilityTypes.NormalAttack || ability.SourceCharacter != SourceCharacter)
		{
			return;
		}

		if (!happened)
		{
			return;
		}

		// The flag is cleared before the null check below, so the boost ends even when the hero is
		// gone. A later ability needs a fresh activation.
		happened = false;

		if (SourceCharacter == null)
		{
			return;
		}

		// BaseValue is truncated for this argument, so 2.9 becomes 2. The potency is a fixed 0.5
		// rather than Multiplier.
		SourceCharacter.ApplyEffect(this, EffectTypes.Retribution, 5093, (int)BaseValue, 0.5f, true, true, true, string.Empty, string.Empty);
	}

	private void OnDamageAllocation(BattleAbilityEffect effect, CharacterManager target, string damageType, ref float damage)
	{
		if (effect == null)
		{
			return;
		}

		if (SourceCharacter == null)
		{
			return;
		}

		if (SourceCharacter != effect.SourceCharacter)
		{
			return;
		}

		if (!happened)
		{
			return;
		}

		// For example, 40 damage with a Multiplier of 1.5 becomes 60.
		damage = damage * Multiplier;
	}

	private void OnHealAllocation(BattleAbilityEffect effect, CharacterManager target, string healType, ref float heal)
	{
		if (effect == null)
		{
			return;
		}

		if (SourceCharacter == null)
		{
			return;
		}

		if (SourceCharacter != effect.SourceCharacter)
		{
			return;
		}

		if (!happened)
		{
			return;
		}

		// Heals scale the same way: 20 healing with a Multiplier of 1.5 becomes 30.
		heal = heal * Multiplier;
	}
}

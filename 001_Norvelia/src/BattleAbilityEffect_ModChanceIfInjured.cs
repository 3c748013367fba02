/*
 * Adds Multiplier to the execution chance of the effect whose EffectId equals BaseValue cast to
 * int, but only when the target has a ModSpeed status effect.
 */
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models;

public class BattleAbilityEffect_ModChanceIfInjured : BattleAbilityEffect
{

	public BattleAbilityEffect_ModChanceIfInjured()
	{

	}

	public override void Init(BattleAbility ability, TorlaNex.MightAndMayhem.Client.Data.AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);

		BattleEvents.OnAbilityEffectExecutionChanceRequest += OnAbilityEffectExecutionChanceRequest;
	}

	public override void Remove()
	{
		base.Remove();

		BattleEvents.OnAbilityEffectExecutionChanceRequest -= OnAbilityEffectExecutionChanceRequest;
	}

	void OnAbilityEffectExecutionChanceRequest(BattleAbilityEffect effect, CharacterManager target, ref float chance)
	{
		if (effect == null)
		{
			return;
		}

		if (effect.EffectId != (int)BaseValue)
		{
			return;
		}

		if (target == null)
		{
			return;
		}

		// Targets without a ModSpeed effect, as reported by HasStatusEffect with a second argument
		// of 0, leave the chance unchanged.
		if (!target.HasStatusEffect(EffectTypes.ModSpeed, 0))
		{
			return;
		}

		chance += Multiplier;
	}
}

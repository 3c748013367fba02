/*
 * Adds Multiplier to the execution chance of the effect whose EffectId equals BaseValue cast to
 * int when the target has a Stun status effect.
 */
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models;

public class BattleAbilityEffect_ModChanceIfStunned : BattleAbilityEffect
{

	public BattleAbilityEffect_ModChanceIfStunned()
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

		if (!target.HasStatusEffect(EffectTypes.Stun, 0))
		{
			return;
		}
		
		// The log prints the chance before the addition and the value it will reach, so it always
		// comes before the line that changes the chance.
		Debug.LogFormat("Target Stunned! Increasing Chance from [{0}] to [{1}]", chance, chance + Multiplier);
		chance += Multiplier;
	}
}

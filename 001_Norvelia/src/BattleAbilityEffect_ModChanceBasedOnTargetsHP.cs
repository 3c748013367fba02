/*
 * Adds to an effect's execution chance in proportion to how much health the target has lost, from
 * Init until Remove.
 */
using UnityEngine;

public class BattleAbilityEffect_ModChanceBasedOnTargetsHP : BattleAbilityEffect
{

	public BattleAbilityEffect_ModChanceBasedOnTargetsHP()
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

		// Only the effect whose EffectId equals BaseValue cast to int is adjusted; every other
		// request passes through unchanged.
		if (effect.EffectId != (int)BaseValue)
		{
			return;
		}

		if (target == null)
		{
			return;
		}

		// At a health ratio of 0.25 and Multiplier 0.5, the chance grows by 0.5 * 75 = 37.5; a
		// target at full health adds nothing.
		chance += Multiplier * ((1 - target.CachedCharacter.CurrentHealthRatio) * 100);
	}
}

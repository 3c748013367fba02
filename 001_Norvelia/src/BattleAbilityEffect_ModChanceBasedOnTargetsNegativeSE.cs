/*
 * Adds a fixed amount to one effect's execution chance for each negative status effect on the
 * target, through the chance-request event it holds between Init and Remove.
 */
using UnityEngine;

public class BattleAbilityEffect_ModChanceBasedOnTargetsNegativeSE : BattleAbilityEffect
{

	public BattleAbilityEffect_ModChanceBasedOnTargetsNegativeSE()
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

		// The request is matched to the effect whose EffectId equals BaseValue cast to int.
		if (effect.EffectId != (int)BaseValue)
		{
			return;
		}

		if (target == null)
		{
			return;
		}

		// The count starts at zero, so a target with no status effects leaves the chance
		// unchanged.
		float numNegativeEffects = 0;
		foreach (var se in target.CachedCharacter.StatusEffects)
		{
			if (se.IsNegative)
			{
				numNegativeEffects++;
			}
		}

		// With three negative effects and Multiplier 5, the chance rises by 15.
		chance += Multiplier * numNegativeEffects;
	}
}

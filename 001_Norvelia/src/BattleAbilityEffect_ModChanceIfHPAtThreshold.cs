/*
 * Adds Multiplier to one effect's execution chance when the target's health ratio is at or below
 * the threshold held in EffectData.Chance.
 */
using UnityEngine;

public class BattleAbilityEffect_ModChanceIfHPAtThreshold : BattleAbilityEffect
{

	public BattleAbilityEffect_ModChanceIfHPAtThreshold()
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

		// Only requests for the effect whose EffectId equals BaseValue cast to int are considered.
		if (effect.EffectId != (int)BaseValue)
		{
			return;
		}

		if (target == null)
		{
			return;
		}

		// The comparison is strict, so a ratio equal to the threshold still gets the bonus: with a
		// threshold of 0.3, a ratio of 0.3 qualifies and 0.31 does not.
		if (target.CachedCharacter.CurrentHealthRatio > EffectData.Chance)
		{
			return;
		}

		chance += Multiplier;
	}
}

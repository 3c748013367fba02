/*
 * Damages a poisoned enemy target by the sum of its Poison effects' potencies, each one multiplied
 * by Multiplier.
 */
using System;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;

/// <summary>
/// Damages a poisoned enemy target for the sum of its poison potencies * Multiplier.
/// </summary>
[System.Serializable, UsedImplicitly]
public class BattleAbilityEffect_Infect : BattleAbilityEffect
{
	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);

		if (target == null)
		{
			return;
		}

		// Targets on the effect's own team are skipped, so allies are never damaged.
		if (target.TeamId == this.TeamId)
		{
			return;
		}
		
		if (!target.HasStatusEffect(EffectTypes.Poison))
		{
			return;
		}

		// For example, poisons of potency 4 and 6 with a Multiplier of 1.5 give 6 + 9, which is 15
		// damage.
		var totalPotency = 0f;

		foreach(var effect in target.ActiveEffects)
		{
			if (effect.Data.Type == EffectTypes.Poison)
			{
				totalPotency += effect.Data.Potency * Multiplier;
			}
		}

		target.ApplyDamage(this, totalPotency, QueuedTextTriggers.OnVisualImpact, false, string.Empty);
	}
}

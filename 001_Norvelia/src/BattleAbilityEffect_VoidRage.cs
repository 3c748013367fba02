/*
 * Enrages targets after this effect's own ability lands. ExecuteLogic queues each target once.
 * When the visual impact of SourceAbility is reported, every queued target gets the Rage effect
 * with BaseValue truncated to int and the effect's Multiplier, and the queue is cleared. Impacts
 * from other abilities leave the queue waiting.
 */
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;

public class BattleAbilityEffect_VoidRage : BattleAbilityEffect
{
	private List<CharacterManager> targets = new List<CharacterManager>();

	public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);
		BattleEvents.OnVisualImpact += OnVisualImpact;
	}

	public override void Remove()
	{
		base.Remove();
		BattleEvents.OnVisualImpact -= OnVisualImpact;
	}

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);
		if (!targets.Contains(target))
		{
			targets.Add(target);
		}
	}

	private void OnVisualImpact(BattleAbility ability, CharacterManager target)
	{
		if (SourceAbility == null)
		{
			return;
		}
		if (SourceAbility != ability)
		{
			return;
		}
		if (targets.Count == 0)
		{
			return;
		}
		// Targets destroyed since they were queued are skipped, as in the transform effects.
		foreach (CharacterManager affectedTarget in targets)
		{
			if (affectedTarget == null)
			{
				continue;
			}
			affectedTarget.ApplyEffect(this, EffectTypes.Rage, 5148, (int)BaseValue, Multiplier, false, false, true, string.Empty, string.Empty);
		}
		// Clearing here means a target queued by one cast is enraged once, not again on the next
		// impact.
		targets.Clear();
	}
}

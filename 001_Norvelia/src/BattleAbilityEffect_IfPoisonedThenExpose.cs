/*
 * Applies a Retribution effect to each target that is poisoned when the ability hits it, but waits
 * for the ability's visual impact to do so. ExecuteLogic keeps only targets that are non-null,
 * poisoned and not yet listed. OnVisualImpact reacts only to this effect's own ability: it applies
 * Retribution, with Multiplier as the potency, to each listed target and clears the list.
 */
using System;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

/// <summary>
/// If the target is poisoned, then applies Retribution to the target.
/// </summary>
[System.Serializable, UsedImplicitly]
public class BattleAbilityEffect_IfPoisonedThenExpose : BattleAbilityEffect
{
	/// <summary>
	/// Holds the poisoned targets waiting for the visual impact, each at most once.
	/// </summary>
	private List<CharacterManager> targets = new List<CharacterManager>();

	public override void Init (BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init (ability, abilityEffect);

		//Ser up global events
		BattleEvents.OnVisualImpact += OnVisualImpact;
	}
	
	public override void Remove ()
	{
		base.Remove ();

		//Remove global events
		BattleEvents.OnVisualImpact -= OnVisualImpact;
	}

	public override void ExecuteLogic (CharacterManager target)
	{
		base.ExecuteLogic (target);

		if (target == null)
		{
			return;
		}
		
		// Poison is tested when ExecuteLogic runs, not at impact. A target cured in between still
		// receives Retribution.
		if (!target.HasStatusEffect(EffectTypes.Poison))
		{
			return;
		}

		if (targets.Contains(target))
		{
			return;
		}

		targets.Add(target);
	}

	private void OnVisualImpact (BattleAbility ability, CharacterManager target)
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

		for (int i = 0; i < targets.Count; i++)
		{
			if (targets[i] == null)
			{
				continue;
			}

			// The potency comes from Multiplier, and BaseValue is truncated to an int.
			targets[i].ApplyEffect(this, EffectTypes.Retribution, 5093, (int)BaseValue, Multiplier, true, true, true, string.Empty, string.Empty);
		}

		// Clearing stops a later impact of the same ability from applying the effect to these
		// targets again.
		targets.Clear();
	}
}

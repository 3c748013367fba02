/*
 * Applies a HealOverTime status effect to each target of the ability, but waits for the ability's
 * visual impact to do so. ExecuteLogic only gathers distinct targets into a list. OnVisualImpact
 * checks that the impact belongs to this effect's own ability, applies the effect to every
 * non-null listed target and clears the list.
 */
using System;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

/// <summary>
/// Applies a healing over time effect to the various targets.
/// </summary>
[System.Serializable, UsedImplicitly]
public class BattleAbilityEffect_HealOverTime: BattleAbilityEffect
{
	/// <summary>
	/// Holds the pending targets between ExecuteLogic and the matching visual impact, each
	/// character at most once.
	/// </summary>
	private List<CharacterManager> targets = new List<CharacterManager> ();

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

		// Impacts from other abilities are ignored, so the list keeps waiting for this ability's
		// own impact.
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
		
			// BaseValue is truncated to an int, and Potency is passed as it is.
			targets[i].ApplyEffect(this, EffectTypes.HealOverTime, 5080, (int)BaseValue, Potency, false, true, true, string.Empty, string.Empty);
		}
		
		// Emptying the list stops a later impact of the same ability from applying the effect
		// again.
		targets.Clear();
	}
}

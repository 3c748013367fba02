/*
 * Applies an Injury status effect to each target of the ability, but waits for the ability's
 * visual impact to do so. ExecuteLogic gathers distinct targets into a list. OnVisualImpact checks
 * that the impact belongs to this effect's own ability, applies Injury with Multiplier as the
 * potency to each non-null listed target and clears the list.
 */
using System;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

/// <summary>
/// Applys an Injury status effect to the various targets.
/// </summary>
[System.Serializable, UsedImplicitly]
public class BattleAbilityEffect_Injury : BattleAbilityEffect
{
	/// <summary>
	/// Holds the targets waiting for this ability's visual impact, each at most once.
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

		// Impacts of other abilities are ignored, so the list keeps waiting.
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

			// BaseValue is truncated to an int, so 3.6 becomes 3.
			targets[i].ApplyEffect(this, EffectTypes.Injury, 5090, (int)BaseValue, Multiplier, true, true, true, string.Empty, string.Empty);
		}

		// Clearing stops a later impact of the same ability from injuring these targets again.
		targets.Clear();
	}
}

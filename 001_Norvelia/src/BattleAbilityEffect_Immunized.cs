/*
 * Applies an Immunized status effect to each target of the ability once the ability's visual
 * impact arrives. ExecuteLogic gathers distinct targets into a list. OnVisualImpact reacts only to
 * this effect's own ability: it applies Immunized to every non-null listed target and clears the
 * list, so each target is handled once per impact.
 */
using System;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

/// <summary>
/// Applys an Immunized status effect to the various targets.
/// </summary>
[System.Serializable, UsedImplicitly]
public class BattleAbilityEffect_Immunized : BattleAbilityEffect
{
	/// <summary>
	/// Holds the targets collected since the last impact of this ability, and the Contains check
	/// keeps duplicates out.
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

		// Impacts of other abilities leave the list untouched.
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

			// BaseValue is truncated to an int, and the potency is a fixed 0 rather than
			// Multiplier or Potency.
			targets[i].ApplyEffect(this, EffectTypes.Immunized, 5113, (int)BaseValue, 0, false, true, true, string.Empty, string.Empty);
		}

		// Clearing stops a later impact of the same ability from applying the effect again.
		targets.Clear();
	}
}

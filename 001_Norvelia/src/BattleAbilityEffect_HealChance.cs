/*
 * Heals each target of the ability by Potency, then shows a floating text over every healed target
 * when the ability's visual impact arrives. ExecuteLogic heals the target and records it in
 * targets. OnVisualImpact reacts only to this effect's own ability: it shows the text for each
 * listed target and empties the list.
 */
using System;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;
using UnityEngine;

[Serializable, UsedImplicitly]
public class BattleAbilityEffect_HealChance : BattleAbilityEffect
{
	/// <summary>
	/// Holds the targets healed since the last visual impact of this ability.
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

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);

		// A target already in the list is not healed again until OnVisualImpact clears the list.
		if (targets.Contains(target))
		{
			return;
		}

		target.ApplyHeal(this, Potency, QueuedTextTriggers.OnVisualImpact, false, string.Empty);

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

			BattleHUD.ShowFloatingText(targets[i], Localization.GetString(4821), QueuedTextTriggers.Immediate);
		}

		// Clearing lets the same targets be healed again by the next use of the ability.
		targets.Clear();
	}
}

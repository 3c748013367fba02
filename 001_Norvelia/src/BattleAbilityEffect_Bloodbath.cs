using System.Collections.Generic;
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models;

/// <summary>
/// Caches targets and applies Bruised, scaled by Multiplier, when our ability's visual impact
/// lands.
/// </summary>
public class BattleAbilityEffect_Bloodbath : BattleAbilityEffect
{
	// Cached targets from this ability
	private List<CharacterManager> targets = new List<CharacterManager>();

	public override void Init(BattleAbility ability, TorlaNex.MightAndMayhem.Client.Data.AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);

		// Clear our target list
		targets.Clear();

		// Subscribe to the visual impact event
		BattleEvents.OnVisualImpact += OnVisualImpact;
	}

	public override void Remove()
	{
		base.Remove();

		// Clear our target list
		targets.Clear();

		// De-activate the visual impact event
		BattleEvents.OnVisualImpact -= OnVisualImpact;
	}

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);

		// Make sure this isnt already added
		if (targets.Contains(target))
		{
			return;
		}

		// Cache this target
		targets.Add(target);
	}

	private void OnVisualImpact(BattleAbility ability, CharacterManager target)
	{
		// Make sure we have a source ability
		if (SourceAbility == null)
		{
			return;
		}

		// Make sure this is referncing our ability
		if (SourceAbility != ability)
		{
			return;
		}

		// Make sure we have targets
		if (targets.Count == 0)
		{
			return;
		}

		// Go through each target
		foreach (CharacterManager characterManager in targets)
		{
			// Safety check
			if (characterManager == null)
			{
				continue;
			}

			// Apply bloodbath
			characterManager.ApplyEffect(this, EffectTypes.Bruised, 5097, (int)BaseValue, Multiplier);
		}

		// Clear our target list
		targets.Clear();
	}
}

using System.Collections.Generic;
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models;

/// <summary>
/// Gives each cached target a Blocker whose potency is that target's Power times Multiplier.
/// </summary>
public class BattleAbilityEffect_Buff : BattleAbilityEffect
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

	/// <summary>
	/// No ability check here, so any ability's impact applies the buff while targets are cached.
	/// </summary>
	private void OnVisualImpact(BattleAbility ability, CharacterManager target)
	{
		// Make sure we have targets
		if (targets.Count == 0)
		{
			return;
		}

		// Go through each target
		foreach (CharacterManager characterManager in targets)
		{
			if (characterManager == null)
			{
				continue;
			}

			// Apply buff
			characterManager.ApplyEffect(this, EffectTypes.Blocker, 5086, (int)BaseValue, Mathf.FloorToInt(characterManager.CachedCharacter.Power * Multiplier));
		}

		// Clear our target list
		targets.Clear();
	}
}

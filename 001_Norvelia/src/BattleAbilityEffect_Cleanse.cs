using System.Collections.Generic;
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models;

/// <summary>
/// Removes every negative, dispellable effect from each living cached target when any ability
/// animation completes.
/// </summary>
public class BattleAbilityEffect_Cleanse : BattleAbilityEffect
{
	// Cached targets from this ability
	private List<CharacterManager> targets = new List<CharacterManager>();

	public override void Init(BattleAbility ability, TorlaNex.MightAndMayhem.Client.Data.AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);

		// Clear our target list
		targets.Clear();

		// Subscribe to the animation complete event
		BattleEvents.OnAbilityAnimationComplete += OnAbilityAnimationComplete;
	}

	public override void Remove()
	{
		base.Remove();

		// Clear our target list
		targets.Clear();

		// De-activate the animation complete event
		BattleEvents.OnAbilityAnimationComplete -= OnAbilityAnimationComplete;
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

	private void OnAbilityAnimationComplete(BattleAbility ability)
	{
		// Make sure we have targets
		if (targets == null)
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

			// Make sure target lives
			if (characterManager.CachedCharacter.IsDead == true)
			{
				continue;
			}

			// Make a list of negatives
			List<StatusEffect> negatives = new List<StatusEffect>();

			// Scan for negatives
			foreach (StatusEffect activeEffect in characterManager.ActiveEffects)
			{
				// Skip if positive
				if (activeEffect.Data.IsNegative == false)
				{
					continue;
				}

				// Skip if undispellable
				if (activeEffect.Data.IsDispellable == false)
				{
					continue;
				}

				// Cache it
				negatives.Add(activeEffect);
			}

			// Remove found negative effects
			foreach (StatusEffect negativeEffect in negatives)
			{
				// Remove it
				characterManager.RemoveEffect(negativeEffect);
			}

			// Show cleanse
			BattleHUD.ShowFloatingText(characterManager, Localization.GetString(4818), QueuedTextTriggers.Immediate);
		}

		// Clear our target list
		targets.Clear();
	}
}

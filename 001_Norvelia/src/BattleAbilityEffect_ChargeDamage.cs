using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models;

/// <summary>
/// Consumes every Charge stack of the source and deals Potency per stack to each target.
/// </summary>
public class BattleAbilityEffect_ChargeDamage : BattleAbilityEffect
{
	// Our remembered stacks
	private int stacks = 0;

	public override void Init(BattleAbility ability, TorlaNex.MightAndMayhem.Client.Data.AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);

		// Clear cache
		stacks = 0;

		// Subscribe to the used event
		BattleEvents.OnAbilityActivated += OnAbilityActivated;
	}

	public override void Remove()
	{
		base.Remove();

		// Clear cache
		stacks = 0;

		// De-activate the used event
		BattleEvents.OnAbilityActivated -= OnAbilityActivated;
	}

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);

		// Get our total stacks
		if (happened == false)
		{
			// Sum up
			foreach(StatusEffect effect in SourceCharacter.ActiveEffects)
			{
				// Make sure its referencing us
				if (effect.Data.Type != EffectTypes.Charge)
				{
					continue;
				}

				// Add up
				stacks += effect.Stacks;
			}

			// Remove them all!
			SourceCharacter.RemoveAllEffectsByType(EffectTypes.Charge);

			happened = true;
		}

		// Apply damage
		if (stacks > 0)
		{
			// With Potency 12 and 3 stacks, each target takes 36.
			target.ApplyDamage(this, Potency * stacks, QueuedTextTriggers.OnVisualImpact);
		}
	}

	private void OnAbilityActivated(BattleAbility ability, CharacterManager target, ref bool ignoreEffects)
	{
		// Always clean up just in case something gets forgotten
		// Clean up
		stacks = 0;
		happened = false;
	}
}

using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models;

/// <summary>
/// Makes the next non-Shifter ability of its living source free, tracked from activation until
/// completion.
/// </summary>
public class BattleAbilityEffect_Burst : BattleAbilityEffect
{
	// Our given ability
	private BattleAbility targetAbility;

	public override void Init(BattleAbility ability, TorlaNex.MightAndMayhem.Client.Data.AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);

		// Clean up
		targetAbility = null;

		// Subscribe to the used event
		BattleEvents.OnAbilityActivated += OnAbilityActivated;
		BattleEvents.OnAbilityCostCheck_Set += OnAbilityCostCheck_Set;
		BattleEvents.OnAbilityComplete += OnAbilityComplete;
	}

	public override void Remove()
	{
		base.Remove();

		// Clean up
		targetAbility = null;

		// De-activate the used event
		BattleEvents.OnAbilityActivated -= OnAbilityActivated;
		BattleEvents.OnAbilityCostCheck_Set -= OnAbilityCostCheck_Set;
		BattleEvents.OnAbilityComplete -= OnAbilityComplete;
	}

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);

		happened = true;

		// Show effect
		BattleHUD.ShowFloatingText(SourceCharacter, Localization.GetString(4817), QueuedTextTriggers.Immediate);
	}

	private void OnAbilityActivated(BattleAbility ability, CharacterManager target, ref bool ignoreEffects)
	{
		// Safety check
		if (ability == null)
		{
			return;
		}

		// Make sure we have a source character
		if (SourceCharacter == null)
		{
			return;
		}

		// Make sure its from us
		if (SourceCharacter != ability.SourceCharacter)
		{
			return;
		}

		// Am I dead?
		if (SourceCharacter.CachedCharacter.IsDead == true)
		{
			return;
		}

		// Not on shifters
		if (ability.Type == AbilityTypes.Shifter)
		{
			return;
		}

		// Store it
		happened = false;
		targetAbility = ability;
		Activate(null, true, false);
	}

	private void OnAbilityCostCheck_Set(BattleAbility ability, ref int value)
	{
		// Safety check
		if (ability == null)
		{
			return;
		}

		// Make sure we are the right ability
		if (targetAbility != ability)
		{
			return;
		}

		// Have we happened?
		if (happened == false)
		{
			return;
		}

		// Set cost to zero
		value = 0;
	}

	private void OnAbilityComplete(BattleAbility ability, CharacterManager target, bool success)
	{
		// Safety check
		if (ability == null)
		{
			return;
		}

		// Make sure we are the right ability
		if (targetAbility != ability)
		{
			return;
		}

		// Clean up
		happened = false;
		targetAbility = null;
	}
}

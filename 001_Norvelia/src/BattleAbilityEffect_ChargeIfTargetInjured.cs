using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models;

/// <summary>
/// Like Charge, but earns a stack only when a target carries Injured.
/// </summary>
public class BattleAbilityEffect_ChargeIfTargetInjured : BattleAbilityEffect
{
	// Subscribe to events
	public override void Init(BattleAbility ability, TorlaNex.MightAndMayhem.Client.Data.AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);

		// Subscribe to the complete event
		BattleEvents.OnAbilityAnimationComplete += OnAbilityAnimationComplete;
	}

	// Unsubscribe to events
	public override void Remove()
	{
		base.Remove();

		// De-activate the complete event
		BattleEvents.OnAbilityAnimationComplete -= OnAbilityAnimationComplete;
	}

	// This effect is called when the effect is executed
	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);

		// Make sure we have a target
		if (target == null)
		{
			return;
		}

		// Make sure they are injured
		if (target.HasStatusEffect(EffectTypes.Injury) == false)
		{
			return;
		}

		// Do it!
		happened = true;
	}

	private void OnAbilityAnimationComplete(BattleAbility ability)
	{
		// Make sure we have a source ability
		if (SourceAbility == null)
		{
			return;
		}

		// Make sure its our ability
		if (SourceAbility != ability)
		{
			return;
		}

		// Make sure we happened
		if (happened == false)
		{
			return;
		}

		// Clean up
		happened = false;

		// Make sure we have a source character
		if (SourceCharacter == null)
		{
			return;
		}

		// Apply charge
		SourceCharacter.ApplyEffect(this, EffectTypes.Charge, 5099, 1);

		// Indicate
		BattleHUD.ShowFloatingIcon(SourceCharacter, "flamecharger", QueuedTextTriggers.Immediate);
	}
}

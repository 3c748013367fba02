using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models;

/// <summary>
/// Adds one Charge stack to the source after each animation of its ability that ran this effect.
/// </summary>
public class BattleAbilityEffect_Charge : BattleAbilityEffect
{
	public override void Init(BattleAbility ability, TorlaNex.MightAndMayhem.Client.Data.AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);

		// Subscribe to the complete event
		BattleEvents.OnAbilityAnimationComplete += OnAbilityAnimationComplete;
	}

	public override void Remove()
	{
		base.Remove();

		// De-activate the complete event
		BattleEvents.OnAbilityAnimationComplete -= OnAbilityAnimationComplete;
	}

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);

		// The flag carries execution through to animation completion, when the stack is applied.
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

using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models;

/// <summary>
/// Adds one Combo stack to the source at the impact of its ability after this effect executed.
/// </summary>
public class BattleAbilityEffect_Combo : BattleAbilityEffect
{
	public override void Init(BattleAbility ability, TorlaNex.MightAndMayhem.Client.Data.AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);

		// Subscribe to the impact event
		BattleEvents.OnVisualImpact += OnVisualImpact;
	}

	public override void Remove()
	{
		base.Remove();

		// De-activate the impact event
		BattleEvents.OnVisualImpact -= OnVisualImpact;
	}

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);

		// Several targets set the same flag, so one impact grants a single stack.
		happened = true;
	}

	private void OnVisualImpact(BattleAbility ability, CharacterManager target)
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

		// Apply combo
		SourceCharacter.ApplyEffect(this, EffectTypes.Combo, 5101, 1);

		// Indicate
		BattleHUD.ShowFloatingText(SourceCharacter, Localization.GetString(4819), QueuedTextTriggers.Immediate);
	}
}

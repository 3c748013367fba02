/*
 * Adds BaseValue, cast to int, to the shared BattleManager AP pool and shows floating text on the
 * source character, at most once per activation.
 */
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models;

public class BattleAbilityEffect_BatteryInstant : BattleAbilityEffect
{
	public override void Init(BattleAbility ability, TorlaNex.MightAndMayhem.Client.Data.AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);

		// Subscribe to the complete event
		BattleEvents.OnAbilityEffectComplete += OnAbilityEffectComplete;
	}

	public override void Remove()
	{
		base.Remove();

		// De-activate the complete event
		BattleEvents.OnAbilityEffectComplete -= OnAbilityEffectComplete;
	}

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);

		// Only the first ExecuteLogic call after a reset grants AP; OnAbilityEffectComplete clears
		// happened when this effect completes, so the next activation grants again.
		if (happened == true)
		{
			return;
		}

		happened = true;

		// Increase our AP
		BattleManager.Instance.AP += (int)BaseValue;

		// Show the effect
		BattleHUD.ShowFloatingText(SourceCharacter, Localization.GetString(4812, (int)BaseValue), QueuedTextTriggers.Immediate);
	}

	private void OnAbilityEffectComplete(BattleAbilityEffect effect, CharacterManager primaryTarget, bool success)
	{
		if (effect != this)
		{
			return;
		}

		happened = false;
	}
}

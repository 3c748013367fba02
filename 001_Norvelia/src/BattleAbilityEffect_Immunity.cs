/*
 * Removes negative status effects placed on the hero, in two steps. OnStatusEffectAdded stores the
 * Id of a negative effect aimed at the hero in effectToRemove and calls Activate, and ExecuteLogic
 * sets happened. OnStatusEffectApplied then removes the matching effect once it has been applied.
 * Finally it clears the flag and the stored Id and shows a floating text.
 */
using System;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using UnityEngine;

/// <summary>
/// When a negative status effect is added to the hero, it is removed 
/// once applied and will have no effect. 
/// </summary>
[System.Serializable, UsedImplicitly]
public class BattleAbilityEffect_Immunity : BattleAbilityEffect
{
	/// <summary>
	/// Holds the Id of the one negative effect waiting to be removed, and Guid.Empty means none. A
	/// second negative effect added before the first is applied replaces the stored Id.
	/// </summary>
	private Guid effectToRemove;

	public override void Init (BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init (ability, abilityEffect);

		//Ser up global events
		BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;
		BattleEvents.OnStatusEffectApplied += OnStatusEffectApplied;
	}

	public override void Remove()
	{
		base.Remove ();

		//Remove global events
		BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;
		BattleEvents.OnStatusEffectApplied -= OnStatusEffectApplied;
	}

	public override void ExecuteLogic (CharacterManager target)
	{
		base.ExecuteLogic (target);

		happened = true;
	}

	private void OnStatusEffectAdded(BattleStatusEffectModel model, ref bool cancelApplication)
	{
		if (SourceCharacter == null)
		{
			return;
		}

		// The check uses the hero's BattleCharacterGuid, so effects on other characters are
		// ignored.
		if (model.Target != SourceCharacter.BattleCharacterGuid)
		{
			return;
		}

		if (!model.IsNegative)
		{
			return;
		}

		// cancelApplication is left unchanged, so the effect still applies and is removed
		// afterwards in OnStatusEffectApplied.
		effectToRemove = model.Id;

		Activate(null, true, false);
	}
	
	private void OnStatusEffectApplied(StatusEffect effect)
	{
		if (effectToRemove == Guid.Empty)
		{
			return;
		}

		if (effect == null)
		{
			return;
		}

		if (effect.Data.Id != effectToRemove)
		{
			return;
		}
		
		// Removal waits until ExecuteLogic has set the flag. Until then the stored Id stays and
		// the effect remains.
		if (!happened)
		{
			return;
		}

		happened = false;

		effect.TargetCharacter.RemoveEffect(effect);

		// Resetting the Id lets the next negative effect be tracked from a clean state.
		effectToRemove = Guid.Empty;

		BattleHUD.ShowFloatingText(SourceCharacter, Localization.GetString(4840), QueuedTextTriggers.Immediate);
	}
}

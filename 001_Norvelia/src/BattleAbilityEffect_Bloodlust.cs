using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models;

/// <summary>
/// On a kill by its source, refreshes Provoked and can grant one extra activation of the ability
/// that lands next.
/// </summary>
public class BattleAbilityEffect_Bloodlust : BattleAbilityEffect
{
	public override void Init(BattleAbility ability, TorlaNex.MightAndMayhem.Client.Data.AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);

		// Subscribe to the event
		BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
		BattleEvents.OnVisualImpact += OnVisualImpact;
	}

	public override void Remove()
	{
		base.Remove();

		// De-activate the event
		BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;
		BattleEvents.OnVisualImpact -= OnVisualImpact;
	}

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);

		// Sets a flag that the next visual impact consumes.
		happened = true;
	}

	private void OnCharacterDefeated(CharacterManager character, BattleAbilityEffect source)
	{
		// Make sure we have a source
		if (source == null)
		{
			return;
		}

		// Make sure we have a source character
		if (SourceCharacter == null)
		{
			return;
		}

		// Make sure this is the same source character
		if (SourceCharacter != source.SourceCharacter)
		{
			return;
		}

		// Make sure we are alive
		if (SourceCharacter.CachedCharacter.IsDead == true)
		{
			return;
		}

		// Make sure we have a target
		if (character == null)
		{
			return;
		}

		// Make sure the target is dead
		if (character.CachedCharacter.IsDead == false)
		{
			return;
		}

		// OK so lets activate on ourselves here
		// Activate
		Activate(null, true, false);
	}

	private void OnVisualImpact(BattleAbility ability, CharacterManager target)
	{
		// Reacts to the impact of any of the source character's abilities, not only SourceAbility,
		// once a kill has been recorded.
		if (ability.SourceCharacter != SourceCharacter)
		{
			return;
		}

		if (happened == false)
		{
			return;
		}

		// OK so now lets refresh all provoke stacks
		happened = false;

		// Remove existing provokes
		SourceCharacter.RemoveAllEffectsByType(EffectTypes.Provoke);

		// Apply a new instance of provoke
		SourceCharacter.ApplyEffect(this, EffectTypes.Provoke, 5098, 1, BasePotency);

		// Make sure we have any AP to regain
		if (BaseValue == 0)
		{
			return;
		}

		// Make sure we are still in battle
		if (BattleSystem.CurrentBattle == null || BattleSystem.CurrentBattle.BattleEnded == true)
		{
			return;
		}

		// Make sure we have the AP
		if (ability.APCost > BattleManager.Instance.AP)
		{
			return;
		}

		// Make sure we dont exceed the activation limit
		if (ability.MaximumActivationsThisRound >= 2)
		{
			return;
		}

		// Give some back
		ability.MaximumActivationsThisRound += 1;

		// Say text
		BattleHUD.ShowFloatingText(SourceCharacter, Localization.GetString(4851), QueuedTextTriggers.OnAbilityComplete);
	}
}

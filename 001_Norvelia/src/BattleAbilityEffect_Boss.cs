using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

/// <summary>
/// Shields its character from disabling status effects, and from Adrenaline and Switch effects
/// aimed at it.
/// </summary>
public class BattleAbilityEffect_Boss : BattleAbilityEffect
{
	public override void Init(BattleAbility ability, TorlaNex.MightAndMayhem.Client.Data.AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);

		// Subscribe to the added event
		BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;

		// Subscribe to the ability event
		BattleEvents.OnAbilityEffectActivated += OnAbilityEffectActivated;
	}

	public override void Remove()
	{
		base.Remove();

		// De-activate the event
		BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;

		// De-activate the ability event
		BattleEvents.OnAbilityEffectActivated -= OnAbilityEffectActivated;
	}

	private void OnStatusEffectAdded(BattleStatusEffectModel model, ref bool cancelApplication)
	{
		// Make sure we have a source character
		if (SourceCharacter == null)
		{
			return;
		}

		// Make sure this is us
		if (model.Target != SourceCharacter.BattleCharacterGuid)
		{
			return;
		}

		// Is this a disabling effect?
		if ((model.Type != EffectTypes.ApSkip) &&
			(model.Type != EffectTypes.ActionSkip) &&
			(model.Type != EffectTypes.Stun) &&
			(model.Type != EffectTypes.Delay) &&
			(model.Type != EffectTypes.Frozen) &&
			(model.Type != EffectTypes.Trap) &&
			(model.Type != EffectTypes.Guard) &&
			(model.Type != EffectTypes.KO))
		{
			return;
		}

		// Cancel it
		cancelApplication = true;

		// Show it
		BattleHUD.ShowFloatingText(SourceCharacter, Localization.GetString(4833), QueuedTextTriggers.OnVisualImpact);
	}

	private void OnAbilityEffectActivated(BattleAbilityEffect effect, CharacterManager primaryTarget, ref bool cancelExecution)
	{
		// Make sure we have a source character
		if (SourceCharacter == null)
		{
			return;
		}

		// Make sure we are the target here
		if (SourceCharacter != primaryTarget)
		{
			return;
		}

		// Make sure we have a source effect
		if (effect == null)
		{
			return;
		}

		// Is this effect bad?
		if (effect.EffectType == EffectTypes.Adrenaline || effect.EffectType == EffectTypes.Switch)
		{
			cancelExecution = true;
		}
	}
}

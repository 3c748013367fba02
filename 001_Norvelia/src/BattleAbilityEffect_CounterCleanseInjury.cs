using System;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

/// <summary>
/// Executes with logic. Used for countering enemy abilities that damage the source by turning the attacker's injury into poison.
/// </summary>
public class BattleAbilityEffect_CounterCleanseInjury : BattleAbilityEffect
{
	/// <summary>
	/// Only the latest enemy that damaged the source is kept; earlier ones in the same cast are
	/// replaced.
	/// </summary>
	private CharacterManager damageSource;

	/// <summary>
	/// Generates the effect from the ability reference and the raw data.
	/// </summary>
	public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
	{
		// Init the effect.
		base.Init(ability, abilityEffect);
		this.damageSource = null;

		// Add listeners.
		BattleEvents.OnDamageApplied += this.OnDamageApplied;
		BattleEvents.OnAbilityAnimationComplete += this.OnAbilityAnimationComplete;
	}

	/// <summary>
	/// Event that is triggered upon removal of the effect.
	/// </summary>
	public override void Remove()
	{
		base.Remove();
		this.damageSource = null;

		// Remove listeners
		BattleEvents.OnDamageApplied -= this.OnDamageApplied;
		BattleEvents.OnAbilityAnimationComplete -= this.OnAbilityAnimationComplete;
	}

	/// <summary>
	/// Executes the logic of the ability.
	/// </summary>
	/// <param name="target">The target of the effect.</param>
	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);
		this.happened = true;
	}

	/// <summary>
	/// Event that is fired when damage has been applied.
	/// </summary>
	private void OnDamageApplied(BattleAbilityEffect effect, CharacterManager target, string damageType, float amount)
	{
		if (effect == null)
			return;

		if (effect.SourceCharacter == null)
			return;

		// Counter damage does not trigger this, so counters cannot chain.
		if (effect.SourceAbility != null && effect.SourceAbility.Type == AbilityTypes.Counter)
			return;

		if (this.SourceCharacter == null)
			return;

		if (this.SourceCharacter != target)
			return;

		// Team is read from the effect here, not from its source character.
		if (this.SourceCharacter.TeamId == effect.TeamId)
			return;

		this.damageSource = effect.SourceCharacter;
		this.Activate(null, true);
	}

	private void OnAbilityAnimationComplete(BattleAbility ability)
	{
		if (!this.happened)
			return;

		// Cleared first so one damage event yields at most one conversion.
		this.happened = false;
		if (this.damageSource == null)
			return;

		// Bail out if the target doesn't have injury.
		if (!this.damageSource.HasStatusEffect(EffectTypes.Injury))
			return;

		// The Injury is turned into two turns of poison at Potency, and Poison is applied before
		// Injury is removed.
		this.damageSource.ApplyEffect(this, EffectTypes.Poison, 5091, 2, this.Potency, true, true);
		this.damageSource.RemoveAllEffectsByType(EffectTypes.Injury, null);
	}
}

using System;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

/// <summary>
/// Executes with logic. Used for countering enemy abilities that damage the source by dealing the attacker's remaining poison at once and clearing it.
/// </summary>
public class BattleAbilityEffect_CounterCleansePoison : BattleAbilityEffect
{
	/// <summary>
	/// Only the most recent enemy attacker is kept until the animation ends.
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

		// Counter damage is ignored so this cannot fire on another counter's hit.
		if (effect.SourceAbility != null && effect.SourceAbility.Type == AbilityTypes.Counter)
			return;

		if (this.SourceCharacter == null)
			return;

		if (this.SourceCharacter != target)
			return;

		if (this.SourceCharacter.TeamId == effect.TeamId)
			return;

		this.damageSource = effect.SourceCharacter;
		this.Activate(null, true);
	}

	private void OnAbilityAnimationComplete(BattleAbility ability)
	{
		if (!this.happened)
			return;

		// Cleared first so a single hit resolves the poison burst once.
		this.happened = false;
		if (this.damageSource == null)
			return;

		float num = 0f;
		foreach (StatusEffect effect in this.damageSource.ActiveEffects)
		{
			if (effect.Data.Type != EffectTypes.Poison)
				continue;

			// Remaining poison is summed as potency times stacks, e.g. 4 potency with 3 stacks
			// adds 12.
			num += effect.Data.Potency * effect.Data.Stacks;
		}

		// Damage is dealt before poison is cleared, since the sum is read from the active effects.
		// With no poison this applies 0.
		this.damageSource.ApplyDamage(this, num, QueuedTextTriggers.Immediate, false, "voidscales");
		this.damageSource.RemoveAllEffectsByType(EffectTypes.Poison, null);
	}
}

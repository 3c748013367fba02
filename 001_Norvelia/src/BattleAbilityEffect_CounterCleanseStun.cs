using System;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

/// <summary>
/// Executes with logic. Used for countering enemy abilities that damage the source by clearing the attacker's stun.
/// </summary>
public class BattleAbilityEffect_CounterCleanseStun : BattleAbilityEffect
{
	/// <summary>
	/// Holds the latest enemy attacker until the animation finishes.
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

		// Counter damage does not trigger this, which prevents counter loops.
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

		// Cleared first so one hit removes stun once.
		this.happened = false;
		if (this.damageSource == null)
			return;

		this.damageSource.RemoveAllEffectsByType(EffectTypes.Stun, null);
	}
}

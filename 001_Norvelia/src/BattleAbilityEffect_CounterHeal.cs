using System;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

/// <summary>
/// Executes with logic. Used for healing the source by a share of the damage it received from an enemy ability.
/// </summary>
public class BattleAbilityEffect_CounterHeal : BattleAbilityEffect
{
	/// <summary>
	/// Heal amount from the latest qualifying hit; a later hit in the same cast overwrites it
	/// rather than adding.
	/// </summary>
	private float damageAmount;

	/// <summary>
	/// Generates the effect from the ability reference and the raw data.
	/// </summary>
	public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
	{
		// Init the effect.
		base.Init(ability, abilityEffect);
		this.damageAmount = 0f;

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
		this.damageAmount = 0f;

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

		// Counter damage is ignored so heals do not feed off other counters.
		if (effect.SourceAbility != null && effect.SourceAbility.Type == AbilityTypes.Counter)
			return;

		if (this.SourceCharacter == null)
			return;

		if (this.SourceCharacter != target)
			return;

		if (this.SourceCharacter.TeamId == effect.TeamId)
			return;

		// The heal is a share of the damage taken, e.g. 80 damage with Multiplier 0.5 heals 40.
		this.damageAmount = amount * this.Multiplier;
		this.Activate(null, true);
	}

	private void OnAbilityAnimationComplete(BattleAbility ability)
	{
		if (!this.happened)
			return;

		// Cleared first so each activation heals once. damageAmount is not reset, so a later
		// activation without new damage reuses it.
		this.happened = false;
		if (this.SourceCharacter == null)
			return;

		if (this.damageAmount <= 0)
			return;

		// Apply a heal.
		this.SourceCharacter.ApplyHeal(this, this.damageAmount, QueuedTextTriggers.Immediate, false, "voidspore");
	}
}

using System;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using System.Collections.Generic;

/// <summary>
/// Executes with logic. Used for countering enemy abilities that damage the source by slowing the attacker.
/// </summary>
public class BattleAbilityEffect_CounterSlow : BattleAbilityEffect
{
	/// <summary>
	/// Attackers collected through Activate; each is slowed once the animation ends.
	/// </summary>
	private List<CharacterManager> targets = new List<CharacterManager>();

	/// <summary>
	/// Generates the effect from the ability reference and the raw data.
	/// </summary>
	public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
	{
		// Init the effect.
		base.Init(ability, abilityEffect);
		this.targets.Clear();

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
		this.targets.Clear();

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
		if (this.targets.Contains(target))
			return;

		this.targets.Add(target);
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

		if (this.SourceCharacter == null)
			return;

		if (this.SourceCharacter != target)
			return;

		// Counter damage is skipped so counters cannot trigger each other.
		if (effect.SourceAbility != null && effect.SourceAbility.Type == AbilityTypes.Counter)
			return;

		// Allied damage never provokes a slow.
		if (this.SourceCharacter.TeamId == effect.SourceCharacter.TeamId)
			return;

		this.Activate(effect.SourceCharacter, true);
	}

	private void OnAbilityAnimationComplete(BattleAbility ability)
	{
		// Runs on every ability animation end, so pending attackers are slowed at the first
		// completion after their hit.
		if (this.targets.Count == 0)
			return;

		foreach (CharacterManager manager in this.targets)
		{
			if (manager == null)
				continue;

			// Slow duration is BaseValue cast to int, with fractions dropped, and no potency.
			manager.ApplyEffect(this, EffectTypes.Slow, 5092, (int)this.BaseValue, 0f, true, true);
		}

		this.targets.Clear();
	}
}

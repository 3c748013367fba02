using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

/// <summary>
/// Executes without logic. Used for countering enemy abilities that damage the source by dealing damage back to the attacker.
/// </summary>
public class BattleAbilityEffect_Counter : BattleAbilityEffect
{
	/// <summary>
	/// Attackers gathered through Activate while damage lands; they are struck back once the
	/// animation ends.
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

		// Ignoring counter damage stops two counters from triggering each other endlessly.
		if (effect.SourceAbility != null && effect.SourceAbility.Type == AbilityTypes.Counter)
			return;

		// Damage from allies never provokes a counter.
		if (this.SourceCharacter.TeamId == effect.SourceCharacter.TeamId)
			return;

		this.Activate(effect.SourceCharacter, true);
	}

	private void OnAbilityAnimationComplete(BattleAbility ability)
	{
		// Runs for every ability animation, not only this effect's own, so any pending attackers
		// are handled at the next completion.
		if (this.targets.Count == 0)
			return;

		if (this.Potency > 0)
		{
			foreach (CharacterManager manager in this.targets)
			{
				if (manager == null)
					continue;

				// Each attacker takes flat Potency damage; zero or lower Potency skips the strike
				// but still clears the list.
				manager.ApplyDamage(this, this.Potency, QueuedTextTriggers.Immediate, true, "counter");
				// A short delay between strikes keeps counters on several attackers from resolving
				// at once.
				BattleManager.DelayProcessing(0.2f);
			}
		}

		this.targets.Clear();
	}
}

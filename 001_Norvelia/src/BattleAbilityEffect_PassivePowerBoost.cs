/*
 * Keeps an AbilityPowerBoost on the owner's team while the owner is alive. Init activates it,
 * loads and revives apply it again, a Provoke on the owner strips every boost it granted, removing
 * that Provoke gives the boost back to the team, and Remove strips the boosts.
 */
using UnityEngine;

public class BattleAbilityEffect_PassivePowerBoost : BattleAbilityEffect
{

	public BattleAbilityEffect_PassivePowerBoost()
	{

	}

	public override void Init(BattleAbility ability, TorlaNex.MightAndMayhem.Client.Data.AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);

		BattleEvents.OnCharacterLoaded += OnCharacterLoaded;
		BattleEvents.OnCharacterRevived += OnCharacterRevived;
		BattleEvents.OnStatusEffectApplied += OnStatusEffectApplied;
		BattleEvents.OnStatusEffectRemoved += OnStatusEffectRemoved;

		// The subscriptions above are made even when the owner is absent or dead, so later loads
		// or revives can still activate the boost.
		if (SourceCharacter == null)
		{
			return;
		}

		if (SourceCharacter.CachedCharacter.IsDead)
		{
			return;
		}

		Activate();
	}

	public override void Remove()
	{
		base.Remove();

		BattleEvents.OnCharacterLoaded -= OnCharacterLoaded;
		BattleEvents.OnCharacterRevived -= OnCharacterRevived;
		BattleEvents.OnStatusEffectApplied -= OnStatusEffectApplied;
		BattleEvents.OnStatusEffectRemoved -= OnStatusEffectRemoved;

		if (SourceCharacter == null)
		{
			return;
		}

		// Cleanup runs only while the owner is alive; boosts from a dead owner are not stripped
		// here.
		if (SourceCharacter.CachedCharacter.IsDead)
		{
			return;
		}

		foreach (var man in BattleManager.Instance.CharacterManagers)
		{
			if (man == null)
			{
				continue;
			}

			man.RemoveAllEffectsByType(TorlaNex.MightAndMayhem.Client.Models.EffectTypes.AbilityPowerBoost, SourceCharacter);
		}
	}

	/// <summary>
	/// The target gets a boost worth its own Power times Multiplier, for example Power 200 and
	/// Multiplier 0.15 give 30; a null target gets nothing.
	/// </summary>
	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);

		if (target == null)
		{
			return;
		}

		// power will be based on target's power, so target determines that result's power

		target.ApplyEffect(this, TorlaNex.MightAndMayhem.Client.Models.EffectTypes.AbilityPowerBoost, 5224, 1, target.CachedCharacter.Power * Multiplier, false, false);
	}

	void OnStatusEffectApplied(StatusEffect effect)
	{
		if (SourceCharacter == null)
		{
			return;
		}

		if (SourceCharacter != effect.TargetCharacter)
		{
			return;
		}

		// While the owner is provoked, boosts it granted are removed from every character, not
		// only from its own team.
		if (effect.Data.Type == TorlaNex.MightAndMayhem.Client.Models.EffectTypes.Provoke)
		{
			foreach (var man in BattleManager.Instance.CharacterManagers)
			{
				if (man == null)
				{
					continue;
				}

				man.RemoveAllEffectsByType(TorlaNex.MightAndMayhem.Client.Models.EffectTypes.AbilityPowerBoost, SourceCharacter);
			}
		}
	}

	void OnStatusEffectRemoved(StatusEffect effect)
	{
		if (SourceCharacter == null)
		{
			return;
		}

		if (SourceCharacter != effect.TargetCharacter)
		{
			return;
		}

		if (effect.Data.Type == TorlaNex.MightAndMayhem.Client.Models.EffectTypes.Provoke)
		{
			// need to reapply to all our members now
			foreach (var man in BattleManager.Instance.CharacterManagers)
			{
				if (man == null)
				{
					continue;
				}

				// Members of the owner's team, the owner included, are activated one by one, so
				// each gets a boost based on its own Power.
				if (man.TeamId != SourceCharacter.TeamId)
				{
					continue;
				}

				Activate(man);
			}
		}
	}

	void OnCharacterLoaded(CharacterManager source)
	{
		if (SourceCharacter == null)
		{
			return;
		}

		// A character loaded on the owner's team gets the boost only while the owner is alive.
		if (SourceCharacter.TeamId != source.TeamId)
		{
			return;
		}

		if (SourceCharacter.CachedCharacter.IsDead)
		{
			return;
		}

		Activate(source);
	}

	void OnCharacterRevived(CharacterManager source)
	{
		if (SourceCharacter == null)
		{
			return;
		}

		if (SourceCharacter != source)
		{
			return;
		}

		// Only the owner's own revival triggers activation here, and only for the owner.
		Activate(source);
	}
}

/*
 * Listens for defeats caused by any effect belonging to the same source character and calls
 * Activate; ExecuteLogic then heals the owner by a share of its Health.
 */
using UnityEngine;

public class BattleAbilityEffect_Momentum : BattleAbilityEffect
{

	public BattleAbilityEffect_Momentum()
	{

	}

	public override void Init(BattleAbility ability, TorlaNex.MightAndMayhem.Client.Data.AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);

		BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
	}

	public override void Remove()
	{
		base.Remove();

		BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;
	}

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);

		if (SourceCharacter == null)
		{
			return;
		}

		// With Health 800 and Multiplier 0.1, the heal is 80; the heal is skipped when there is no
		// source character.
		SourceCharacter.ApplyHeal(this, SourceCharacter.CachedCharacter.Health * Multiplier,
			QueuedTextTriggers.OnAbilityComplete, false, "momentum");
	}

	void OnCharacterDefeated(CharacterManager character, BattleAbilityEffect source)
	{
		if (source == null)
		{
			return;
		}

		if (SourceCharacter == null)
		{
			return;
		}

		// Kills count when they come from any effect of the owner, not only from this ability.
		if (SourceCharacter != source.SourceCharacter)
		{
			return;
		}

		if (SourceCharacter.CachedCharacter.IsDead)
		{
			return;
		}

		if (character == null)
		{
			return;
		}

		if (!character.CachedCharacter.IsDead)
		{
			return;
		}

		Activate();
	}
}

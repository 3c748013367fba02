/*
 * Queues targets passed to ExecuteLogic and transforms them once the visual impact of this
 * effect's own ability lands. Unlike the damage-triggered variants it has no damage hook, so
 * targets arrive only through ExecuteLogic, and impacts from other abilities leave the queue
 * untouched.
 */
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

public class BattleAbilityEffect_Transform_ChickenOrDragon : BattleAbilityEffect
{
	private List<CharacterManager> targets = new List<CharacterManager>();

	public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);
		BattleEvents.OnVisualImpact += OnVisualImpact;
	}

	public override void Remove()
	{
		base.Remove();
		BattleEvents.OnVisualImpact -= OnVisualImpact;
	}

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);
		if (!targets.Contains(target))
		{
			targets.Add(target);
		}
	}

	private void OnVisualImpact(BattleAbility ability, CharacterManager target)
	{
		if (SourceAbility == null)
		{
			return;
		}
		// Compares by reference, so only impacts of this effect's SourceAbility flush the queue.
		if (SourceAbility != ability)
		{
			return;
		}
		if (targets.Count == 0)
		{
			return;
		}
		foreach (CharacterManager affectedTarget in targets)
		{
			if (!(affectedTarget == null))
			{
				affectedTarget.ApplyEffect(this, EffectTypes.Transform, 5141, (int)BaseValue, 1069f, true, true, true, "iS20", "Transmogrify");
			}
		}
		targets.Clear();
	}
}

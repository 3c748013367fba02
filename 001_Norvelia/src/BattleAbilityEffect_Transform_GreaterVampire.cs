/*
 * Queues each target given to ExecuteLogic once and applies the Transform effect to all of them at
 * the next visual-impact event. That event is not filtered by ability, so the first impact
 * reported by any ability after queueing flushes the list. With an empty list the handler returns
 * at once.
 */
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

public class BattleAbilityEffect_Transform_GreaterVampire : BattleAbilityEffect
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
		if (targets.Count == 0)
		{
			return;
		}
		foreach (CharacterManager affectedTarget in targets)
		{
			if (!(affectedTarget == null))
			{
				affectedTarget.ApplyEffect(this, EffectTypes.Transform, 5145, (int)BaseValue, 4158f, false, true, true, "iS70", "BatCloud");
			}
		}
		targets.Clear();
	}
}

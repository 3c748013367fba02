/*
 * Queues each target handed to ExecuteLogic once and transforms it when the visual impact of this
 * effect's own ability is reported. Impacts from any other ability return early without touching
 * the queue. The queue is cleared after each flush, so a later cast starts empty.
 */
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

public class BattleAbilityEffect_Transform_Frog : BattleAbilityEffect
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
				// BaseValue is truncated before use, so 3.7 passes 3.
				affectedTarget.ApplyEffect(this, EffectTypes.Transform, 5143, (int)BaseValue, 1078f, true, true, true, "iS22", "Polymorph");
			}
		}
		targets.Clear();
	}
}

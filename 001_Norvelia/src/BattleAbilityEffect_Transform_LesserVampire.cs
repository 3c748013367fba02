/*
 * Transforms enemies damaged by the owner's effects. The damage hook ignores Corrupt abilities,
 * effects not owned by SourceCharacter, null targets and targets on this effect's team, and
 * otherwise calls Activate with the target; ExecuteLogic queues that target once. At the next
 * visual impact of any ability, every queued non-null target gets the Transform effect and the
 * queue is cleared.
 */
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

public class BattleAbilityEffect_Transform_LesserVampire : BattleAbilityEffect
{
	private List<CharacterManager> targets = new List<CharacterManager>();

	public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);
		BattleEvents.OnDamageApplied += OnDamageApplied;
		BattleEvents.OnVisualImpact += OnVisualImpact;
	}

	public override void Remove()
	{
		base.Remove();
		BattleEvents.OnDamageApplied -= OnDamageApplied;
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

	private void OnDamageApplied(BattleAbilityEffect effect, CharacterManager target, string damageType, float amount)
	{
		if (effect == null)
		{
			return;
		}
		if (effect.SourceAbility != null && effect.SourceAbility.Type == AbilityTypes.Corrupt)
		{
			return;
		}
		if (SourceCharacter == null)
		{
			return;
		}
		// Owners are compared by reference: damage dealt by a different character, even a
		// teammate, does not count.
		if (SourceCharacter != effect.SourceCharacter)
		{
			return;
		}
		if (target == null)
		{
			return;
		}
		if (TeamId == target.TeamId)
		{
			return;
		}
		Activate(target);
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
				affectedTarget.ApplyEffect(this, EffectTypes.Transform, 5145, (int)BaseValue, 4156f, true, true, true, "iS71", "BatCloud");
			}
		}
		targets.Clear();
	}
}

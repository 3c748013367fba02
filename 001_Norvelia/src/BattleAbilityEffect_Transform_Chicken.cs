/*
 * Transforms enemies hit by the owner. Whenever an effect whose source is the owner damages a
 * target on another team, outside Corrupt abilities, Activate is called with that target and
 * ExecuteLogic queues it once. The next visual-impact event, from any ability, transforms every
 * queued non-null target and empties the queue.
 */
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

public class BattleAbilityEffect_Transform_Chicken : BattleAbilityEffect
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
		if (SourceCharacter != effect.SourceCharacter)
		{
			return;
		}
		if (target == null)
		{
			return;
		}
		// Compares this effect's TeamId with the target's, so damage to allies never queues a
		// transform.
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
				// Every entry gets the same fixed arguments; only BaseValue, truncated to int,
				// comes from the effect's data.
				affectedTarget.ApplyEffect(this, EffectTypes.Transform, 5141, (int)BaseValue, 1069f, true, true, true, "iS20", "Transmogrify");
			}
		}
		targets.Clear();
	}
}

/*
 * Queues the characters this effect's ability hits and, at that ability's visual impact, gives
 * each one a MarkedForDeath status. The arguments 2 and 1 are fixed rather than taken from the
 * effect data. ExecuteLogic adds each target once. The handler ignores impacts of other abilities
 * or an empty queue, skips null entries, and clears the queue afterward.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using System.Collections.Generic;

public class BattleAbilityEffect_MarkedForDeath : BattleAbilityEffect
{
	private List<CharacterManager> targets;

	public BattleAbilityEffect_MarkedForDeath() : base()
	{
		this.targets = new List<CharacterManager>();
		return;
	}

	public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);
		BattleEvents.OnVisualImpact += this.OnVisualImpact;
		return;
	}

	public override void Remove()
	{
		base.Remove();
		BattleEvents.OnVisualImpact -= this.OnVisualImpact;
		return;
	}

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);
		if (!this.targets.Contains(target))
		{
			this.targets.Add(target);
		}
		return;
	}

	private void OnVisualImpact(BattleAbility ability, CharacterManager target)
	{
		if (this.SourceAbility == null)
		{
			return;
		}
		if (this.SourceAbility != ability)
		{
			return;
		}
		if (this.targets.Count == 0)
		{
			return;
		}
		foreach (CharacterManager current in this.targets)
		{
			if (current == null)
			{
				continue;
			}
			current.ApplyEffect(this, EffectTypes.MarkedForDeath, 5120, 2, 1f, true, true, true, string.Empty, string.Empty);
		}
		this.targets.Clear();
		return;
	}
}

/*
 * Queues each target of this effect's ability and, on that ability's visual impact, gives it the
 * StunOnPoisonDamage status. BaseValue is passed as an integer and Multiplier is passed unchanged,
 * and the queue is then emptied.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using System.Collections.Generic;

public class BattleAbilityEffect_StunOnPoisonDamage : BattleAbilityEffect
{
	#region Members
	private List<CharacterManager> targets = new List<CharacterManager>();
	#endregion

	#region Methods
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

		if (targets.Contains(target))
			return;

		targets.Add(target);
	}

	/// <summary>
	/// Only this effect's own ability triggers the handler. The guard keeps impacts from other
	/// casts from emptying the queue early.
	/// </summary>
	private void OnVisualImpact(BattleAbility ability, CharacterManager target)
	{
		if (SourceAbility == null)
			return;

		if (SourceAbility != ability)
			return;

		if (targets.Count == 0)
			return;

		foreach (CharacterManager character in targets)
		{
			if (character == null)
				continue;

			character.ApplyEffect(this, EffectTypes.StunOnPoisonDamage, 5091, (int)BaseValue, Multiplier, true);
		}

		targets.Clear();
	}
	#endregion
}

using System;
using TorlaNex.MightAndMayhem.Client;

/// <summary>
/// Heals the target based on the potency of the ability.
/// </summary>
[Serializable, UsedImplicitly]
public class BattleAbilityEffect_Heal : BattleAbilityEffect
{
	public override void ExecuteLogic (CharacterManager target)
	{
		base.ExecuteLogic (target);

		if (target == null)
		{
			return;
		}

		// A null target gets no heal, but the base logic has still run.
		target.ApplyHeal(this, Potency, QueuedTextTriggers.OnVisualImpact, false, string.Empty);
	}
}

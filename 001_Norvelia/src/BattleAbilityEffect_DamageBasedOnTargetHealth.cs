/*
 * Deals damage that grows as the target loses health: Potency multiplied by the missing fraction
 * of health.
 */
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;

public class BattleAbilityEffect_DamageBasedOnTargetHealth : BattleAbilityEffect
{
    public override void ExecuteLogic(CharacterManager target)
    {
        base.ExecuteLogic(target);

        if (target == null)
        {
            return;
        }

        // Example: Potency 100 at a health ratio of 0.25 gives 100 × 0.75 = 75, and a ratio of 1
        // gives 0.
        float damage = Potency * (1f - target.CachedCharacter.CurrentHealthRatio);
        target.ApplyDamage(this, damage, QueuedTextTriggers.OnVisualImpact, false);
    }
}

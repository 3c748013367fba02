/*
 * Deals the effect's Potency as damage to each target it runs on, with the damage text queued for
 * the visual impact. When execution fails on a living target, a localized miss text is shown at
 * impact instead.
 */
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class BattleAbilityEffect_Damage : BattleAbilityEffect
{
    public override void ExecuteLogic(CharacterManager target)
    {
        base.ExecuteLogic(target);

        if (target == null)
        {
            return;
        }

        target.ApplyDamage(this, Potency, QueuedTextTriggers.OnVisualImpact, false);
    }

    public override void ExecutionFailed(CharacterManager target)
    {
        base.ExecutionFailed(target);

        if (target == null)
        {
            return;
        }

        // Dead targets get no miss text.
        if (target.CachedCharacter.IsDead == true)
        {
            return;
        }

        // display text indicating that the ability missed the character
        BattleHUD.ShowFloatingText(target, Localization.GetString(4837), QueuedTextTriggers.OnVisualImpact);
    }
}

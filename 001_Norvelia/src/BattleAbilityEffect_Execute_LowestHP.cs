/*
 * Ignores the given target and instead kills the living enemy with the least current health,
 * dealing damage equal to that health.
 */
using UnityEngine;
    
/// <summary>
/// Living character on enemy team with the lowest HP gets killed on impact.
/// </summary>
/// <inheritdoc />
public class BattleAbilityEffect_Execute_LowestHP : BattleAbilityEffect
{
    public override void ExecuteLogic(CharacterManager target)
    {
        base.ExecuteLogic(target);

        CharacterManager lowestHpTarget = null;
        
        foreach (var e in BattleManager.Instance.CharacterManagers)
        {
            if (e.TeamId == TeamId) { continue; }
            if (e.CachedCharacter.IsDead) { continue; }
            // Only a strictly lower health replaces the pick, so ties keep the earliest character
            // in CharacterManagers; healths 40, 25 and 25 pick the first 25.
            if (lowestHpTarget != null && lowestHpTarget.CachedCharacter.CurrentHealth <= e.CachedCharacter.CurrentHealth) { continue; }
            
            lowestHpTarget = e;
        }

        // If no enemy is alive, nothing is executed and no text is shown.
        if (lowestHpTarget == null) { return; }
        
        lowestHpTarget.ApplyDamage(this, lowestHpTarget.CachedCharacter.CurrentHealth, QueuedTextTriggers.OnVisualImpact, true, string.Empty);
        BattleHUD.ShowFloatingText(lowestHpTarget, Localization.GetString(StringIds.Execute), QueuedTextTriggers.OnVisualImpact);
    }
}

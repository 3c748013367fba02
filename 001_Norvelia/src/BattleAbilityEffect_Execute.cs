/*
 * Kills a target outright, but the effect runs only when the target's current health ratio is at
 * or below Multiplier. The cancel handler does the filtering, and ExecuteLogic deals damage equal
 * to the target's remaining health.
 */
using UnityEngine;

using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Data;

/// <summary>
/// Target with a health ratio <= `Multiplier` gets killed on impact.
/// </summary>
/// <inheritdoc />
public class BattleAbilityEffect_Execute : BattleAbilityEffect
{
    public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
    {
        base.Init(ability, abilityEffect);

        BattleEvents.OnAbilityEffectActivated += OnAbilityEffectActivated;
    }

    public override void Remove()
    {
        base.Remove();
        
        BattleEvents.OnAbilityEffectActivated -= OnAbilityEffectActivated;
    }
    
    public void OnAbilityEffectActivated(BattleAbilityEffect battleAbilityEffect,
        CharacterManager target, ref bool cancel)
    {
        // Other effects raise this event too, so only activations of this instance are checked.
        if (battleAbilityEffect != this) { return; }
        if (target == null) { return; }

        // With Multiplier 0.25, a target at 0.3 is cancelled, while one at exactly 0.25 goes
        // through.
        if (target.CachedCharacter.CurrentHealthRatio > Multiplier)
        {
            cancel = true;
        }
    }
    
    public override void ExecuteLogic(CharacterManager target)
    {
        base.ExecuteLogic(target);
        
        // The damage equals current health, so it brings health to zero however large that health
        // is.
        target.ApplyDamage(this, target.CachedCharacter.CurrentHealth, QueuedTextTriggers.OnVisualImpact, true, string.Empty);
        BattleHUD.ShowFloatingText(target, Localization.GetString(StringIds.Execute), QueuedTextTriggers.OnVisualImpact);
    }
}

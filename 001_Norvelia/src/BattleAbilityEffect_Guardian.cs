/*
 * Moves part of the damage aimed at this character's teammates onto this character. Each ability
 * activation resets the per-attack flags and, unless the guardian is the one acting, activates the
 * effect. ExecuteLogic then sets the inherited happened flag, and OnDamageAllocation takes the
 * Multiplier share of each qualifying hit. impactOccurred records whether a visual impact has
 * landed since the activation, which decides when the guardian's damage text appears.
 */
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Data;

public class BattleAbilityEffect_Guardian : BattleAbilityEffect
{
    private bool impactOccurred;
    
    public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
    {
        base.Init(ability, abilityEffect);
        
        impactOccurred = false;

        BattleEvents.OnAbilityActivated += OnAbilityActivated;
        BattleEvents.OnVisualImpact += OnVisualImpact;
        BattleEvents.OnDamageAllocation += OnDamageAllocation;
    }

    public override void Remove()
    {
        base.Remove();
        
        impactOccurred = false;

        BattleEvents.OnAbilityActivated -= OnAbilityActivated;
        BattleEvents.OnVisualImpact -= OnVisualImpact;
        BattleEvents.OnDamageAllocation -= OnDamageAllocation;
    }

    public override void ExecuteLogic(CharacterManager target)
    {
        base.ExecuteLogic(target);

        if (SourceCharacter == null) { return; }

        happened = true;
    }

    private void OnAbilityActivated(BattleAbility ability, CharacterManager target, ref bool ignoreEffects)
    {
        // Both flags are reset on every activation, including those that return early, so
        // protection never carries over from an earlier attack.
        happened = false;
        impactOccurred = false;
        if (ability == null) { return; }
        if (SourceCharacter == null) { return; }
        if (SourceCharacter == ability.SourceCharacter) { return; }

        Activate(null, true, false);
    }

    private void OnVisualImpact(BattleAbility ability, CharacterManager target)
    {
        // Set by any ability's impact on any target.
        impactOccurred = true;
    }

    private void OnDamageAllocation(BattleAbilityEffect effect,
        CharacterManager target, string damageType, ref float damage)
    {
        // Only hits on a teammate other than the guardian are shared, and only when they come from
        // an effect on another team that the guardian does not own.
        if (!happened) { return; }
        if (effect == null) { return; }
        if (target == null) { return; }
        if (SourceCharacter == null) { return; }
        if (SourceCharacter == target) { return; }
        if (SourceCharacter.TeamId == effect.TeamId) { return; }
        if (SourceCharacter.TeamId != target.TeamId) { return; }
        if (SourceCharacter == effect.SourceCharacter) { return; }

        // With damage 100 and Multiplier 0.3, the teammate takes 70 and the guardian takes 30.
        var amount = damage * Multiplier;
        var newDamage = 1f - Multiplier;
        damage = damage * newDamage;
        // Before the impact, the guardian's damage text is queued for the visual impact; after it,
        // the text shows immediately.
        SourceCharacter.ApplyDamage(this, amount,  impactOccurred ? QueuedTextTriggers.OnVisualImpact : QueuedTextTriggers.Immediate, false, "guardian");
    }
}

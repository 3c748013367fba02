/*
 * Heals this character's teammates by a share of damage dealt by the other team. OnDamageApplied
 * stores Multiplier times the damage in amountToHeal and then activates the effect. ExecuteLogic
 * heals every character on this effect's team except the source by that amount.
 */
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Data;

public class BattleAbilityEffect_GuardianHeal : BattleAbilityEffect
{
    private float amountToHeal;
    
    public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
    {
        base.Init(ability, abilityEffect);

        amountToHeal = 0;

        BattleEvents.OnDamageApplied += OnDamageApplied;
    }

    public override void Remove()
    {
        base.Remove();

        amountToHeal = 0;

        BattleEvents.OnDamageApplied -= OnDamageApplied;
    }

    public override void ExecuteLogic(CharacterManager target)
    {
        base.ExecuteLogic(target);        
        
        foreach (var e in BattleManager.Instance.CharacterManagers)
        {
            // The source is skipped, so only its teammates are healed.
            if (e == SourceCharacter) { continue; }
            if (e.TeamId != TeamId) { continue; }
            
            e.ApplyHeal(this, amountToHeal, QueuedTextTriggers.OnVisualImpact, false, "iA1_25");
        }
    }

    private void OnDamageApplied(BattleAbilityEffect effect,
        CharacterManager target, string damageType, float damage)
    {
        if (effect == null) { return; }
        // Qualifying damage lands on anyone but the source, comes from an effect on another team
        // that the source does not own, and is not from an Assist ability.
        if (effect.SourceAbility != null && effect.SourceAbility.Type == TorlaNex.MightAndMayhem.Client.Models.AbilityTypes.Assist) { return; }
        if (SourceCharacter == null) { return; }
        if (SourceCharacter == target) { return; }
        if (SourceCharacter == effect.SourceCharacter) { return; }
        if (SourceCharacter.TeamId == effect.TeamId) { return; }

        // 80 damage with Multiplier 0.25 stores 20; the value stays until the next qualifying hit
        // overwrites it.
        amountToHeal = damage * Multiplier;
        Activate(null, true, false);
    }
}

/*
 * Slows Rooted targets once the ability's visual impact lands. ExecuteLogic queues each target
 * that has the Rooted status and is not already queued. OnVisualImpact is raised through
 * BattleEvents and acts only when the impact belongs to this effect's own SourceAbility. It then
 * applies Slow to every queued non-null target and empties the queue. Init and Remove both clear
 * the queue and attach or detach the handler, so they must be called as a pair.
 */
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;

public class BattleAbilityEffect_Cripple : BattleAbilityEffect
{
    /// <summary>
    /// Targets waiting for the impact. The list is emptied after each matching impact, so the next
    /// cast starts empty.
    /// </summary>
    private List<CharacterManager> targets = new List<CharacterManager>();

    public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
    {
        base.Init(ability, abilityEffect);
        this.targets.Clear();
        BattleEvents.OnVisualImpact += OnVisualImpact;
    }

    public override void Remove()
    {
        base.Remove();
        this.targets.Clear();
        BattleEvents.OnVisualImpact -= OnVisualImpact;
    }

    public override void ExecuteLogic(CharacterManager target)
    {
        base.ExecuteLogic(target);

        // A target executed several times in one cast is queued only once, so one impact slows it
        // once.
        if (targets.Contains(target) == true)
        {
            return;
        }

        // Targets without Rooted are not queued, so this effect does not slow them.
        if (target.HasStatusEffect(EffectTypes.Rooted, 0) == false)
        {
            return;
        }

        // register the target
        targets.Add(target);
    }

    private void OnVisualImpact(BattleAbility ability, CharacterManager target)
    {
        if (SourceAbility == null)
        {
            return;
        }

        if (SourceAbility != ability)
        {
            return;
        }

        if (targets.Count == 0)
        {
            return;
        }

        foreach (CharacterManager characterToDamage in targets)
        {
            if (characterToDamage == null)
            {
                continue;
            }

            characterToDamage.ApplyEffect(this, EffectTypes.Slow, 0x13E4, (int)BaseValue, 0, true, true, true);
        }

        targets.Clear();
    }
}

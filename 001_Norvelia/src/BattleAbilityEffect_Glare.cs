/*
 * Puts a DebuffFrozen status, labelled Glared, on each target of its ability when that ability's
 * visual lands. ExecuteLogic queues each distinct target. OnVisualImpact for SourceAbility applies
 * the status with BaseValue truncated to int and 0, then empties the queue.
 */
using UnityEngine;
using System.Collections.Generic;

using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Data;

public class BattleAbilityEffect_Glare : BattleAbilityEffect
{
    private List<CharacterManager> targets = new List<CharacterManager>();

    public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
    {
        base.Init(ability, abilityEffect);

        targets.Clear();

        BattleEvents.OnVisualImpact += OnVisualImpact;
    }

    public override void Remove()
    {
        base.Remove();

        targets.Clear();

        BattleEvents.OnVisualImpact -= OnVisualImpact;
    }

    public override void ExecuteLogic(CharacterManager target)
    {
        base.ExecuteLogic(target);

        if (targets.Contains(target)) { return; }

        targets.Add(target);
    }

    private void OnVisualImpact(BattleAbility ability, CharacterManager target)
    {
        if (SourceAbility == null) { return; }
        // Impacts of other abilities leave the queue untouched until this ability's own impact.
        if (SourceAbility != ability) { return; }

        if (targets.Count == 0) { return; }

        foreach (var e in targets)
        {
            if (e == null) { continue; }

            e.ApplyEffect(this, EffectTypes.DebuffFrozen, StringIds.Glared, (int)BaseValue, 0, true, true, true, "iS68");
        }

        targets.Clear();
    }
}

/*
 * Applies a DebuffDifference status to each target of its ability once that ability's visual
 * lands. ExecuteLogic queues each distinct non-null target. OnVisualImpact for the same
 * SourceAbility applies the debuff to all of them, then empties the queue.
 */
using UnityEngine;
using System.Collections.Generic;

using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Data;

public class BattleAbilityEffect_Exposed : BattleAbilityEffect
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

        if (target == null) { return; }
        // A target is queued only once, even if the effect runs on it several times.
        if (targets.Contains(target)) { return; }
        
        targets.Add(target);
    }

    private void OnVisualImpact(BattleAbility ability, CharacterManager target)
    {
        if (SourceAbility == null) { return; }
        if (SourceAbility != ability) { return; }

        if (targets.Count == 0) { return; }

        foreach (var e in targets)
        {
            if (e == null) { continue; }

            // BaseValue is truncated to int, so 2.9 becomes 2; Multiplier is passed as it is.
            e.ApplyEffect(this, EffectTypes.DebuffDifference, StringIds.Dodging, (int)BaseValue, Multiplier, true, true, true);
        }

        // Emptied after applying, so the next use of the ability starts from an empty queue.
        targets.Clear();
    }
}

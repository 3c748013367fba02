/*
 * Puts a TargetManipulator status, labelled GuardianTargettedBy, on each target of its ability
 * when that ability's visual lands. The status gets BaseValue truncated to int and Multiplier.
 * ExecuteLogic queues each distinct target, and OnVisualImpact for SourceAbility applies the
 * status and then empties the queue.
 */
using UnityEngine;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Data;

public class BattleAbilityEffect_GuardianTarget : BattleAbilityEffect
{
    /// <summary>
    /// Init and Remove do not clear this list; only a matching impact does.
    /// </summary>
    private List<CharacterManager> targets = new List<CharacterManager>();
    
    public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
    {
        base.Init(ability, abilityEffect);

        BattleEvents.OnVisualImpact += OnVisualImpact;
    }

    public override void Remove()
    {
        base.Remove();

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
        // Impacts of other abilities leave the queued targets waiting.
        if (SourceAbility != ability) { return; }

        if (targets.Count == 0) { return; }

        foreach (var e in targets)
        {
            if (e == null) { continue; }

            e.ApplyEffect(this, EffectTypes.TargetManipulator, StringIds.GuardianTargettedBy, (int)BaseValue, Multiplier, false, true, true);
        }

        targets.Clear();
    }
}

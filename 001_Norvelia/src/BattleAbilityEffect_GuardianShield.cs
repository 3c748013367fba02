/*
 * Gives each target of its ability a PreventAllEffectPropagation status with value 1 when that
 * ability's visual lands. ExecuteLogic queues each distinct target. OnVisualImpact for
 * SourceAbility applies the status, then empties the queue.
 */
using UnityEngine;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Data;

public class BattleAbilityEffect_GuardianShield : BattleAbilityEffect
{
    /// <summary>
    /// Init and Remove leave this list as it is; only an impact of SourceAbility empties it.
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
        // Impacts of other abilities do not flush the queue.
        if (SourceAbility != ability) { return; }

        if (targets.Count == 0) { return; }

        foreach (var e in targets)
        {
            if (e == null) { continue; }

            e.ApplyEffect(this, EffectTypes.PreventAllEffectPropagation, StringIds.Shielded, 1, 0, false, true, true);
        }

        targets.Clear();
    }
}

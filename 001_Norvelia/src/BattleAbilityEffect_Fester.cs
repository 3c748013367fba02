/*
 * Spreads a team damage-over-time status to targets that already carry a DamageOverTimeOther
 * status, once its ability's visual lands. ExecuteLogic queues each distinct target that has that
 * status. OnVisualImpact for SourceAbility applies DamageOverTimeTeam with BaseValue truncated to
 * int and with Potency.
 */
using UnityEngine;
using System.Collections.Generic;

using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Data;

public class BattleAbilityEffect_Fester : BattleAbilityEffect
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
        // Targets without the status are never queued.
        if (!target.HasStatusEffect(EffectTypes.DamageOverTimeOther, 0)) { return; }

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
            // Checked again at impact, because the status may have ended between queueing and the
            // visual landing.
            if (!e.HasStatusEffect(EffectTypes.DamageOverTimeOther, 0)) { continue; }

            e.ApplyEffect(this, EffectTypes.DamageOverTimeTeam, StringIds.Dot, (int)BaseValue, Potency, true, true, true);
        }

        // The queue is emptied, including any targets skipped above.
        targets.Clear();
    }
}

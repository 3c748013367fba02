/*
 * Collects each distinct target passed to ExecuteLogic and, when its own ability's visual impact
 * event fires, gives every collected target a Provoke status effect and empties the list. Targets
 * must be executed before the impact of the same ability, or they wait for the next one.
 */
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using UnityEngine;

public class BattleAbilityEffect_Provoke : BattleAbilityEffect
{
    List<CharacterManager> targets = new List<CharacterManager>();

    public BattleAbilityEffect_Provoke() { }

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
        if (targets.Contains(target))
            return;
        targets.Add(target);
    }

    private void OnVisualImpact(BattleAbility ability, CharacterManager target)
    {
        if (SourceAbility == null)
            return;
        if (SourceAbility != ability)
            return;
        if (targets.Count == 0)
            return;
        foreach (var t in targets)
        {
            if (t == null)
                continue;
            // BaseValue is truncated to an int for the effect, so 2.9 becomes 2.
            t.ApplyEffect(this, EffectTypes.Provoke, 5126, (int)BaseValue, 0, true, true, true);
        }
        targets.Clear();
    }
}

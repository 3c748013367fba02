/*
 * Deals damage that scales with the battle's AP pool and forces the ability's cost check up to
 * that pool, with both reduced by the total stacks of RampageToggled effects on the source
 * character. A miss shows a floating text over a living target.
 */
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;

public class BattleAbilityEffect_Rampage : BattleAbilityEffect
{
    public BattleAbilityEffect_Rampage() { }

    public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
    {
        base.Init(ability, abilityEffect);
        BattleEvents.OnAbilityCostCheck_Modify += OnAbilityCostCheck_Modify;
    }

    public override void Remove()
    {
        base.Remove();
        BattleEvents.OnAbilityCostCheck_Modify -= OnAbilityCostCheck_Modify;
    }

    public override void ExecuteLogic(CharacterManager target)
    {
        base.ExecuteLogic(target);

        int apCost = BattleManager.Instance.AP;

        if (SourceCharacter != null)
        {
            foreach (var se in SourceCharacter.ActiveEffects)
            {
                if (se.Data.Type != EffectTypes.RampageToggled)
                    continue;
                // Each RampageToggled effect lowers the multiplier by its stacks: AP 6 with 2
                // stacks deals Potency × 4.
                apCost -= se.Data.Stacks;
            }
        }

        target.ApplyDamage(this, Potency * apCost, QueuedTextTriggers.OnVisualImpact);
    }

    public override void ExecutionFailed(CharacterManager target)
    {
        base.ExecutionFailed(target);
        if (target == null)
            return;
        if (target.CachedCharacter.IsDead)
            return;
        BattleHUD.ShowFloatingText(target, Localization.GetString(4837), QueuedTextTriggers.OnVisualImpact);
    }

    private void OnAbilityCostCheck_Modify(BattleAbility ability, ref int value)
    {
        if (ability != SourceAbility)
            return;
        // Adds the shortfall so value becomes at least AP: a cost of 2 with AP 5 becomes 5, a cost
        // of 7 stays 7, and the stack deduction below then applies.
        value += Mathf.Max(0, BattleManager.Instance.AP - value);
        if (SourceCharacter != null)
        {
            foreach (var se in SourceCharacter.ActiveEffects)
            {
                if (se.Data.Type != EffectTypes.RampageToggled)
                    continue;
                value -= se.Data.Stacks;
            }
        }
    }
}

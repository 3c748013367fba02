/*
 * Heals only targets with a negative HealthMod, spending a random share of a BaseValue-sized stack
 * pool that resets on each activation.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;

public class BattleAbilityEffect_RandomHeal : BattleAbilityEffect
{
    int stacksRemaining;

    public BattleAbilityEffect_RandomHeal() { }

    public override bool Activate(CharacterManager primaryTarget = null, bool resetTargets = true, bool cancelExecution = false)
    {
        stacksRemaining = (int)BaseValue;
        return base.Activate(primaryTarget, resetTargets, false);
    }

    public override void ExecuteLogic(CharacterManager target)
    {
        base.ExecuteLogic(target);

        if (target == null)
            return;

        if (stacksRemaining <= 0)
            return;

        if (target.CachedCharacter.HealthMod >= 0)
            return;

        // Rolls 0 to stacksRemaining - 1 stacks, so a heal of zero is possible: with 4 left and a
        // roll of 0.6 it takes 2.
        int applyStacks = Mathf.FloorToInt(BattleManager.Instance.GetRandomFloat() * stacksRemaining);
        stacksRemaining -= applyStacks;
        target.ApplyHeal(this, Potency * applyStacks, QueuedTextTriggers.OnVisualImpact);
    }
}

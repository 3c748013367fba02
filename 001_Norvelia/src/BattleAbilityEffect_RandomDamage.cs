/*
 * Splits BaseValue damage stacks randomly across the targets of one activation, with the last
 * target receiving whatever is left; misses discard a random part of the remaining stacks.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;

public class BattleAbilityEffect_RandomDamage : BattleAbilityEffect
{
    int stacksRemaining;
    int targetCount;
    public BattleAbilityEffect_RandomDamage() { }

    /// <summary>
    /// Resets the pool and target counter on each activation and always passes false for
    /// cancelExecution, whatever the caller gave.
    /// </summary>
    public override bool Activate(CharacterManager primaryTarget = null, bool resetTargets = true, bool cancelExecution = false)
    {
        stacksRemaining = (int)BaseValue;
        targetCount = 0;
        return base.Activate(primaryTarget, resetTargets, false);
    }

    public override void ExecuteLogic(CharacterManager target)
    {
        base.ExecuteLogic(target);

        if (target == null)
            return;

        if (stacksRemaining <= 0)
            return;

        targetCount++;

        int applyStacks = 0;
        if (targetCount < cachedTargets.Count)
        {
            // Gives a non-last target between 1 and stacksRemaining - 1 stacks: with 5 left and a
            // roll of 0.5, floor(0.5 × 4) + 1 = 3, leaving 2 for the next; with 1 left it still
            // takes 1.
            applyStacks = Mathf.FloorToInt(BattleManager.Instance.GetRandomFloat() * (stacksRemaining - 1)) + 1;
        }
        else
        {
            applyStacks = stacksRemaining;
        }
        stacksRemaining -= applyStacks;
        target.ApplyDamage(this, Potency * applyStacks, QueuedTextTriggers.OnVisualImpact);
    }

    public override void ExecutionFailed(CharacterManager target)
    {
        base.ExecutionFailed(target);

        if (stacksRemaining <= 0)
            return;

        stacksRemaining -= Mathf.FloorToInt(BattleManager.Instance.GetRandomFloat() * stacksRemaining);

        if (target == null)
            return;
        if (target.CachedCharacter.IsDead)
            return;
        BattleHUD.ShowFloatingText(target, Localization.GetString(4837), QueuedTextTriggers.OnVisualImpact);
    }
}

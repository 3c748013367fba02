/*
 * Applies one random harmful status to each target. ExecuteLogic only records the target. The next
 * visual impact event, from any ability, rolls and applies a status for each recorded target and
 * then empties the list, so the statuses land in step with the hit.
 */
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;

public class BattleAbilityEffect_ApplyRandomSENeg : BattleAbilityEffect
{
    /// <summary>
    /// Distinct targets waiting for the next visual impact; ExecuteLogic ignores duplicates.
    /// </summary>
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
        if (targets.Contains(target))
        {
            return;
        }
        targets.Add(target);
    }

    private void OnVisualImpact(BattleAbility ability, CharacterManager target)
    {
        if (targets.Count == 0)
        {
            return;
        }

        foreach (var currentTarget in targets)
        {
            // For a roll in [0, 1), the floored result is a bucket from 0 to 6. Bucket 0 falls to
            // the default case, so Disorient is a seventh outcome alongside cases 1 to 6. Each
            // target gets its own roll.
            switch (Mathf.FloorToInt(BattleManager.Instance.GetRandomFloat() * 7))
            {
                case 1:
                    // Slow strength is half the lower of current and base Power, floored: Power 10
                    // and CurrentPower 7 give 3.
                    currentTarget.ApplyEffect(this, EffectTypes.Slow, 5089, 2, Mathf.FloorToInt(System.Math.Min(currentTarget.CachedCharacter.CurrentPower, currentTarget.CachedCharacter.Power) * 0.5f), true, true, true, string.Empty, string.Empty);
                    break;
                case 2:
                    currentTarget.ApplyEffect(this, EffectTypes.Weaken, 5090, 2, 0.5f, true, true, true, string.Empty, string.Empty);
                    break;
                case 3:
                    currentTarget.ApplyEffect(this, EffectTypes.Burn, 5091, 4, Potency, true, true, true, string.Empty, string.Empty);
                    break;
                case 4:
                    currentTarget.ApplyEffect(this, EffectTypes.Exposed, 5092, 1, 0f, true, true, true, string.Empty, string.Empty);
                    break;
                case 5:
                    currentTarget.ApplyEffect(this, EffectTypes.Exhaustion, 5093, 2, 0.5f, true, true, true, string.Empty, string.Empty);
                    break;
                case 6:
                    currentTarget.ApplyEffect(this, EffectTypes.Grounded, 5094, 2, 0, true, true, true, string.Empty, string.Empty);
                    break;
                default:
                    currentTarget.ApplyEffect(this, EffectTypes.Disorient, 5095, 2, 0f, true, true, true, string.Empty, string.Empty);
                    break;
            }
        }

        // Clearing the list makes later impacts do nothing until the effect executes again.
        targets.Clear();
    }
}

/*
 * Applies one random beneficial status to each recorded target on the next visual impact from any
 * ability. ExecuteLogic only records distinct targets. The impact handler rolls once per target,
 * applies the status and then clears the list.
 */
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;

public class BattleAbilityEffect_ApplyRandomSEPos : BattleAbilityEffect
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
            // The roll is floored into buckets 0 to 6 to pick the outcome; bucket 0 goes to the
            // default case, which gives Deflect.
            switch (Mathf.FloorToInt(BattleManager.Instance.GetRandomFloat() * 7))
            {
                case 1:
                    currentTarget.ApplyEffect(this, EffectTypes.Haste, 5085, 1, 0.25f, false, true, true, string.Empty, string.Empty);
                    break;
                case 2:
                    // Restoration and Barrier scale from the caster's Power rather than the
                    // target's, so SourceCharacter must be set when the impact fires.
                    currentTarget.ApplyEffect(this, EffectTypes.Restoration, 5080, 4, Mathf.FloorToInt(SourceCharacter.CachedCharacter.Power * 0.25f), false, true, true, string.Empty, string.Empty);
                    break;
                case 3:
                    currentTarget.ApplyEffect(this, EffectTypes.Retaliate, 5081, 1, 0.5f, false, true, true, string.Empty, string.Empty);
                    break;
                case 4:
                    // For Barrier, half the caster's Power, floored, is passed as the fourth
                    // argument, where the other cases pass small fixed numbers; caster Power 9
                    // gives 4.
                    currentTarget.ApplyEffect(this, EffectTypes.Barrier, 5083, Mathf.FloorToInt(SourceCharacter.CachedCharacter.Power * 0.5f), 0f, false, true, true, string.Empty, string.Empty);
                    break;
                case 5:
                    currentTarget.ApplyEffect(this, EffectTypes.Strong, 5084, 2, 0f, false, true, true, string.Empty, string.Empty);
                    break;
                case 6:
                    currentTarget.ApplyEffect(this, EffectTypes.PyramidPower, 4799, 1, 0f, false, true, true, string.Empty, string.Empty);
                    break;
                default:
                    // Deflect uses the target's own Power, halved and floored.
                    currentTarget.ApplyEffect(this, EffectTypes.Deflect, 5086, 3, Mathf.FloorToInt(currentTarget.CachedCharacter.Power * 0.5f), false, true, true, string.Empty, string.Empty);
                    break;
            }
        }

        // Clearing the list stops later impacts from applying again until the effect executes
        // again.
        targets.Clear();
    }
}

/*
 * Works like the single random debuff effect, but gives each recorded target several different
 * harmful statuses. Targets gathered by ExecuteLogic wait for the next visual impact from any
 * ability, which applies the statuses and then clears the list.
 */
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;

public class BattleAbilityEffect_ApplyRandomSENegMin2 : BattleAbilityEffect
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
            // The number of statuses is the roll times 7, floored and raised to at least 2: a roll
            // of 0.5 gives 3.5, floored to 3 picks.
            var status_count = Mathf.Max(2, Mathf.FloorToInt(BattleManager.Instance.GetRandomFloat() * 7));
            // Picks are drawn without replacement from this pool of option values, so a target
            // never gets the same outcome twice in one impact. Value 0 falls to the default case
            // and applies Disorient.
            var status_options = new List<int>() { 0, 1, 2, 3, 4, 5 };
            for (var i = 0; i < status_count; i++)
            {
                // The index scales with the shrinking pool: with 4 options left, a roll of 0.6
                // gives 2.4, so index 2.
                var choice = Mathf.FloorToInt(BattleManager.Instance.GetRandomFloat() * status_options.Count);
                switch (status_options[choice])
                {
                    case 1:
                        // Slow strength is half the lower of the target's current and base Power,
                        // floored.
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

                // Removing the option by index after applying it keeps the next draw from
                // repeating it.
                status_options.RemoveAt(choice);
            }
        }

        targets.Clear();
    }
}

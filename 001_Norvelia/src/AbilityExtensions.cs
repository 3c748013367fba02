using System.Collections.Generic;
using System.Linq;
using TorlaNex.MightAndMayhem.Client.Data;
using UnityEngine;

/// <summary>
/// Binds an ability of the game data to its effects and describes it for tooltips.
/// </summary>
public static class AbilityExtensions
{
    /// <summary>
    /// Fills EffectList from the Effects ids, in that order; ids the game data does not hold are
    /// left out.
    /// </summary>
    public static void BindEffects(this Ability ability)
    {
        ability.EffectList = ability.Effects
            .Where(id => GameMetadata.AbilityEffects.ContainsKey(id))
            .Select(id => GameMetadata.AbilityEffects[id])
            .ToList();
    }

    /// <summary>
    /// The localized description, given one number per effect: what the effect amounts to at
    /// this potency (potency times its multiplier, floored, as the battle effects compute it).
    /// </summary>
    public static string GetDescription(this Ability ability, float potency)
    {
        List<object> values = new List<object>();
        foreach (AbilityEffect effect in ability.EffectList)
        {
            values.Add(Mathf.FloorToInt(potency * effect.Multiplier));
        }

        return Localization.GetString(ability.DescriptionId, values.ToArray());
    }
}

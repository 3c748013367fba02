using System.Collections.Generic;

/// <summary>
/// Tooltip texts built from battle state.
/// </summary>
public static class TooltipData
{
    /// <summary>
    /// One line per distinct description of the effects' source abilities, at each effect's
    /// potency; effects without a source ability add nothing.
    /// </summary>
    public static string GetStatusEffectDescription(BattleStatusEffectNode node)
    {
        List<string> lines = new List<string>();

        foreach (StatusEffect effect in node.effects)
        {
            if (effect == null || effect.SourceAbility == null || effect.SourceAbility.AbilityData == null)
            {
                continue;
            }

            string line = effect.SourceAbility.AbilityData.GetDescription(effect.Potency);

            if (!lines.Contains(line))
            {
                lines.Add(line);
            }
        }

        return string.Join("\n", lines.ToArray());
    }
}

using System.Linq;
using TorlaNex.MightAndMayhem.Client.Data;

/// <summary>
/// Binds a character of the game data to the rest of GameMetadata once it is loaded.
/// </summary>
public static class CharacterExtensions
{
    /// <summary>
    /// Fills each evolution's Abilities from its AbilityIDs, in that order; ids the game data
    /// does not hold are left out.
    /// </summary>
    public static void BindEvolutionAbilities(this Character character)
    {
        foreach (Evolution evolution in character.Evolutions.Values)
        {
            evolution.Abilities = evolution.AbilityIDs
                .Where(id => GameMetadata.Abilities.ContainsKey(id))
                .Select(id => GameMetadata.Abilities[id])
                .ToArray();
        }
    }
}

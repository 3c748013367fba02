using TorlaNex.MightAndMayhem.Client.Data;

/// <summary>
/// Reads an owned character's data through GameMetadata: its character, evolution, name,
/// abilities and stats, and its boost progress.
/// </summary>
public static class CharacterDataExtensions
{
    /// <summary>
    /// The character of the game data, or null when its id is unknown.
    /// </summary>
    public static Character GetMetadata(this CharacterData characterData)
    {
        if (!GameMetadata.Characters.ContainsKey(characterData.CharacterId))
        {
            return null;
        }

        return GameMetadata.Characters[characterData.CharacterId];
    }

    public static Evolution GetEvolution(this CharacterData characterData)
    {
        Character character = characterData.GetMetadata();

        return character == null ? null : character.GetEvolution(characterData.Evolution);
    }

    /// <summary>
    /// The localized name of the character's evolution.
    /// </summary>
    public static string GetName(this CharacterData characterData)
    {
        Character character = characterData.GetMetadata();
        if (character == null)
        {
            return string.Empty;
        }

        return Localization.GetString(character.GetName(characterData.Evolution));
    }

    public static Ability[] GetAbilities(this CharacterData characterData)
    {
        Character character = characterData.GetMetadata();

        return character == null ? null : character.GetAbilities(characterData.Evolution);
    }

    public static bool IsElite(this CharacterData characterData)
    {
        Character character = characterData.GetMetadata();

        return character != null && character.IsElite;
    }

    public static bool IsNPC(this CharacterData characterData)
    {
        Character character = characterData.GetMetadata();

        return character != null && character.IsNPC;
    }

    /// <summary>
    /// How many item slots the character's evolution opens.
    /// </summary>
    public static int ItemSlots(this CharacterData characterData)
    {
        return characterData.GetMetadata().GetItemSlots(characterData.Evolution);
    }

    public static int GetHealth(this CharacterData characterData)
    {
        return characterData.GetMetadata().GetHealth(characterData.Level, characterData.Evolution, characterData.BaseStatMultiplier, characterData.EQuippedItems);
    }

    public static int GetPower(this CharacterData characterData)
    {
        return characterData.GetMetadata().GetPower(characterData.Level, characterData.Evolution, characterData.BaseStatMultiplier, characterData.EQuippedItems);
    }

    /// <summary>
    /// The share of the current level's boost requirement already held, 0 to 1.
    /// </summary>
    public static float GetBoostRatioToNextLevel(this CharacterData characterData)
    {
        return (float)characterData.Boost / CharacterData.GetBoostRequirementForLevel(characterData.Level);
    }

    /// <summary>
    /// The level the character would reach with amount more boost, levelling up as
    /// Account.BoostCharacter_Local does.
    /// </summary>
    public static int GetProjectedLevelForBoostAdjustment(this CharacterData characterData, int amount)
    {
        int boost = characterData.Boost + amount;
        int level = characterData.Level;
        int costToLevel = CharacterData.GetBoostRequirementForLevel(level);
        while (boost >= costToLevel)
        {
            boost -= costToLevel;
            level++;
            costToLevel = CharacterData.GetBoostRequirementForLevel(level);
        }

        return level;
    }

    /// <summary>
    /// Moves this copy to its next evolution without asking the server; does nothing at the
    /// maximum.
    /// </summary>
    public static void EvolveLocally(this CharacterData characterData)
    {
        if (characterData.GetMetadata().GetNextEvolution(characterData.Evolution) != null)
        {
            characterData.Evolution++;
        }
    }
}

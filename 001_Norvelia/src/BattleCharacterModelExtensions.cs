using System;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

/// <summary>
/// Builds battle characters from the character data and reads a battle character's data back
/// through GameMetadata.
/// </summary>
public static class BattleCharacterModelExtensions
{
    public static BattleCharacterModel BuildBattleCharacter(int characterId, int level, int ascensionLevel, int maxActiveAbilities, float teamRageBounus, List<ItemData> items = null)
    {
        return GameMetadata.Characters[characterId].BuildBattleCharacter(level, ascensionLevel, maxActiveAbilities, teamRageBounus, items);
    }

    /// <summary>
    /// A fresh battle character with its own Guid, at the given level and evolution
    /// (ascensionLevel), its stats raised by the bonus and the items. maxActiveAbilities is not
    /// kept on the model: the battle reads the abilities from the evolution.
    /// </summary>
    public static BattleCharacterModel BuildBattleCharacter(this Character character, int level, int ascensionLevel, int maxActiveAbilities, float teamRageBounus, List<ItemData> items)
    {
        var model = new BattleCharacterModel();

        model.CharacterID = character.CharacterID;
        model.OriginalCharacterID = character.CharacterID;
        model.Level = level;
        model.Evolution = ascensionLevel;
        model.BattleCharacterGuid = Guid.NewGuid();
        model.BaseStatMultiplier = teamRageBounus;
        model.IsActive = true;

        if (items != null)
        {
            model.EquippedITems = new List<ItemData>(items);
        }

        model.Health = character.GetHealth(level, ascensionLevel, teamRageBounus, model.EquippedITems);
        model.Power = character.GetPower(level, ascensionLevel, teamRageBounus, model.EquippedITems);

        return model;
    }

    public static Character GetBaseCharacter(this BattleCharacterModel model)
    {
        if (!GameMetadata.Characters.ContainsKey(model.CharacterID))
        {
            return null;
        }

        return GameMetadata.Characters[model.CharacterID];
    }

    public static Evolution GetEvolutionData(this BattleCharacterModel model)
    {
        Character character = model.GetBaseCharacter();

        return character == null ? null : character.GetEvolution(model.Evolution);
    }

    public static Ability[] GetAbilities(this BattleCharacterModel model)
    {
        Character character = model.GetBaseCharacter();

        return character == null ? null : character.GetAbilities(model.Evolution);
    }

    /// <summary>
    /// The localized name of the given evolution; 0 means the character's own evolution.
    /// </summary>
    public static string GetName(this BattleCharacterModel model, int evolution = 0)
    {
        Character character = model.GetBaseCharacter();
        if (character == null)
        {
            return string.Empty;
        }

        return Localization.GetString(character.GetName(evolution > 0 ? evolution : model.Evolution));
    }

    /// <summary>
    /// The character's asset id, which names its folder of prefabs.
    /// </summary>
    public static int GetAssetBundleID(this BattleCharacterModel model)
    {
        Character character = model.GetBaseCharacter();

        return character == null ? 0 : character.AssetId;
    }

    public static bool IsElite(this BattleCharacterModel model)
    {
        Character character = model.GetBaseCharacter();

        return character != null && character.IsElite;
    }
}

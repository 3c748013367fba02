/*
 * Provides extension methods that find the local player's or an opponent's entry in battle data
 * and battle results, matching on Account.AccountID. They also compute team figures: average
 * level, level sum, evolution average, size, living count, and whether any active character has an
 * ability with a given effect type. The lookups log an error and return null when the data is null
 * or no entry matches.
 */
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using System;
using System.Linq;
using UnityEngine;

public static class BattleDataExtensions
{
    public static BattleAccountModel GetPlayerAccount(this BattleDataModel data)
    {
        if (data == null) { Debug.LogError("Data is null"); return null; }

        if (!data.Players.ContainsKey(Account.AccountID))
        {
            Debug.LogError("Unable to find Player account in Battle Data.");
            return null;
        }

        return data.Players[Account.AccountID];
    }

    public static BattleAccountModel GetOpponentAccount(this BattleDataModel data)
    {
        if (data == null) { Debug.LogError("Data is null"); return null; }

        // Returns the first player whose ID differs from the local one. With more than two
        // players, which one is returned depends on the collection's enumeration order.
        foreach (var account in data.Players.Values)
        {
            if (account.ID != Account.AccountID)
            {
                return account;
            }
        }

        Debug.LogError("Unable to find Opponent account in Battle Data.");
        return null;
    }
}

public static class BattleResultsExtensions
{
    public static BattleResultsAccountModel GetPlayerAccount(this BattleResultsModel data)
    {
        if (data == null) { Debug.LogError("Data is null"); return null; }

        foreach (var account in data.Players)
        {
            if (account == null) continue;

            if (account.Id == Account.AccountID)
            {
                return account;
            }
        }

        Debug.LogError("Unable to find Opponent account in Battle Results.");
        return null;
    }

    public static BattleResultsAccountModel GetOpponentAccount(this BattleResultsModel data)
    {
        if (data == null) { Debug.LogError("Data is null"); return null; }

        foreach (var account in data.Players)
        {
            if (account == null) continue;

            if (account.Id != Account.AccountID)
            {
                return account;
            }
        }

        Debug.LogError("Unable to find Opponent account in Battle Results.");
        return null;
    }
}

public static class BattleTeamModelExtensions
{
    public static int GetTeamLevel(this BattleTeamModel team)
    {
        // Null slots are excluded, and the mean uses integer division. Levels 10, 11, 12 and 12
        // give 45 / 4 = 11.
        var cm = team.Characters.Where(c => c != null).ToList();

        if (cm.Count == 0)
            return 0;

        if (cm.Count == 1)
            return cm[0].Level;

        int sum = 0;

        foreach(var cc in cm)
            sum += cc.Level;

        return sum / cm.Count;
    }

    public static int GetTeamSum(this BattleTeamModel team)
    {
        int sum = 0;

        foreach(var c in team.Characters.Where(c => c != null))
        {
            sum += c.Level;
        }

        return sum;
    }

    public static int GetTeamEvolutionAverage(this BattleTeamModel team)
    {
        // Returns 1 for an empty list. Elite characters add 2 to their evolution, and the
        // catalogue must contain every CharacterID. The sum is divided by the full Characters
        // count, null slots included, and rounded up. Evolutions 2 and 3 (elite) plus one null
        // slot give 7 / 3, which rounds up to 3.
        if (team.Characters.Count == 0)
            return 1;

        float sum = 0;

        foreach (var c in team.Characters.Where(c => c != null))
        {
            sum += c.Evolution;

            if (GameMetadata.Characters[c.CharacterID].IsElite)
                sum += 2;
        }

        return (int)Math.Ceiling(sum / team.Characters.Count);
    }

    public static int GetTeamSize(this BattleTeamModel team)
    {
        return team.Characters.Where(c => c != null).Count();
    }

    public static bool HasCharacterWithAbilityEffect(this BattleTeamModel team, TorlaNex.MightAndMayhem.Client.Models.EffectTypes effectType, bool mustBeAlive = false)
    {
        // Null or inactive characters never match, and with mustBeAlive dead ones are skipped as
        // well. The method returns true at the first ability effect of the requested type.
        if (team == null || team.Characters == null || team.Characters.Count == 0)
            return false;

        foreach (var character in team.Characters)
        {
            if (character == null || !character.IsActive)
                continue;

            if (mustBeAlive && character.IsDead)
                continue;

            foreach (var ability in character.GetAbilities())
            {
                foreach (var effect in ability.EffectList)
                {
                    if (effect.EffectType == effectType)
                        return true;
                }
            }
        }

        return false;
    }

    public static int GetLivingMembers(this BattleTeamModel team)
    {
        int value = 0;

        foreach (var character in team.Characters)
        {
            // Unlike HasCharacterWithAbilityEffect, this counts inactive characters too, as long
            // as they are not null or dead.
            if (character == null || character.IsDead)
                continue;

            value++;
        }

        return value;
    }
}

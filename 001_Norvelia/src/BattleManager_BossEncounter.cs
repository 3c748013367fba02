/*
 * Subscribes to battle events on init and removes the same handlers on unload. It reports two
 * things to GameOperations: defeats of characters outside the local account's team, and health
 * changes of such characters when they are persisted. It also shows the raid encounter's first
 * horde dialogue when a horde character loads. Alliance role boosts are recomputed at battle
 * start, and again whenever a connected remote account's status changes. For a status change, a
 * coroutine first waits for pending processing to finish. ProcessAccountRoles counts the local
 * player and connected allied accounts by team role, then applies or removes boost effects on the
 * local player's characters.
 */
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BattleManager_BossEncounter : BattleManager
{
    #region Main
    public BattleManager_BossEncounter() { }
    #endregion

    protected override void OnBattleStartIn()
    {
        base.OnBattleStartIn();
        ProcessAccountRoles();
    }

    protected override void OnInit()
    {
        base.OnInit();

        // Every handler added here is removed in OnUnload, and the two lists must stay matched so
        // no handler outlives this manager.
        BattleEvents.OnCharacterDefeated += BE_OnCharacterDefeated;
        BattleEvents.OnDamageApplied += BE_OnDamageApplied;
        BattleEvents.OnHealApplied += BE_OnHealApplied;
        BattleEvents.OnHordeCharacterLoaded += BE_OnHordeCharacterLoaded;
    }

    protected override void OnUnload()
    {
        base.OnUnload();

        BattleEvents.OnCharacterDefeated -= BE_OnCharacterDefeated;
        BattleEvents.OnDamageApplied -= BE_OnDamageApplied;
        BattleEvents.OnHealApplied -= BE_OnHealApplied;
        BattleEvents.OnHordeCharacterLoaded -= BE_OnHordeCharacterLoaded;
    }

    protected override void OnRemoteAccountDataUpdated(RemoteAccountStatusModel data)
    {
        // Updates about the local account itself and about disconnected accounts are ignored, so
        // only a connected remote account triggers a role recount.
        if (data.AccountData.ID == Account.AccountID)
            return;

        if (!data.IsConnected)
            return;

        // The recount is not run inline; the coroutine first waits out pending processing.
        StartCoroutine(Process_RemoteAccountDataUpdated(data));
    }

    private void BE_OnCharacterDefeated(CharacterManager character, BattleAbilityEffect source)
    {
        if (character == null) return;

        // TeamId is compared with the local account ID, so defeats of the player's own characters
        // are never reported.
        if (character.TeamId == Account.AccountID)
            return;

        GameOperations.HordeCharacterDefeated();
    }

    private void BE_OnDamageApplied(BattleAbilityEffect source, CharacterManager character, string type, float amount)
    {
        if (character == null) return;

        if (character.TeamId == Account.AccountID)
            return;

        // Only persisted characters have their health sent, and the float amount is truncated to
        // int, e.g. 12.7 damage is sent as 12.
        if (!character.CachedCharacter.IsPersisted)
            return;

        GameOperations.PersistedCharacterHelthModified(new PersistedCharacterHealthModification() { DamageAmount = (int)amount, TargetCharacterBattleId = character.BattleCharacterGuid });
    }

    private void BE_OnHealApplied(BattleAbilityEffect source, CharacterManager character, string type, float amount)
    {
        if (character == null) return;

        if (character.TeamId == Account.AccountID)
            return;

        if (!character.CachedCharacter.IsPersisted)
            return;

        // Heals go through the same DamageAmount field with the sign flipped. The cast happens
        // before the negation, so a heal of 30.9 is sent as -30.
        GameOperations.PersistedCharacterHelthModified(new PersistedCharacterHealthModification() { DamageAmount = (int)amount * -1, TargetCharacterBattleId = character.BattleCharacterGuid });
    }

    private void BE_OnHordeCharacterLoaded(CharacterManager character)
    {
        // If any link in the alliance, raid or encounter chain is missing, the dialogue is
        // skipped.
        if (Account.Alliance == null || Account.Alliance.ActiveRaid == null || Account.Alliance.ActiveRaid.ActiveEncounter == null)
            return;

        Account.ShowEncounterFirstHordeDialogue(Account.Alliance.ActiveRaid.ActiveEncounter.Id);
    }

    #region Cache
    private IEnumerator Process_RemoteAccountDataUpdated(RemoteAccountStatusModel data)
    {
        // Yields one frame before checking, then yields each frame while IsWaitingOnProcessing is
        // true, so roles are recounted only after that wait ends.
        yield return null;

        while (IsWaitingOnProcessing())
            yield return null;

        ProcessAccountRoles();
    }

    private void ProcessAccountRoles()
    {
        BattleAccountModel playerModel = BattleSystem.CurrentBattle.BattleData.GetPlayerAccount();
        int rallyMemberCount = 0;
        int moraleMemberCount = 0;
        int healthMemberCount = 0;

        // Starts at 1 for the local player. Each connected remote account with the player's
        // AllyId, other than the player, adds one.
        int totalTeammates = 1;

        foreach(RemoteAccountStatusModel remote in RemoteAccountData.Values)
        {
            if (remote.IsConnected == false)
                continue;

            if (remote.AccountData.AllyId != playerModel.AllyId)
                continue;

            if (remote.AccountData.ID == playerModel.ID)
                continue;

            totalTeammates++;

            // Roles other than these three still count toward totalTeammates.
            switch (remote.AccountData.Team.Role)
            {
                case TeamRoles.Rally:
                    rallyMemberCount++;
                    break;
                case TeamRoles.Morale:
                    moraleMemberCount++;
                    break;
                case TeamRoles.Medic:
                    healthMemberCount++;
                    break;
            }
        }

        // The player's own role is added here because the loop skips the player's ID. This is why
        // moraleMemberCount is at least 1 whenever the player holds Morale.
        switch (playerModel.Team.Role)
        {
            case TeamRoles.Rally:
                rallyMemberCount++;
                break;
            case TeamRoles.Morale:
                moraleMemberCount++;
                break;
            case TeamRoles.Medic:
                healthMemberCount++;
                break;
        }

        foreach (CharacterManager character in CharacterManagers)
        {
            // Only characters owned by the local account receive or lose boosts.
            if (character.CachedAccount.ID != Account.AccountID)
                continue;

            if(character.CachedCharacter.IsActive && character.CachedCharacter.IsDead == false)
            {
                // The max boost requires the local player to hold the Morale role. It passes
                // totalTeammates as its count, with 0.10 when an alliance Morale boost is active
                // and 0.05 otherwise. Example: the player plus two connected allies gives
                // totalTeammates 3.
                if(moraleMemberCount > 0 && playerModel.Team.Role == TeamRoles.Morale)
                {
                    if(Account.HasActiveAllianceBoost(BoostData.BoostTypes.Morale))
                    {
                        character.ApplyEffect(null, EffectTypes.AllianceBoost_Max, 5151, totalTeammates, 0.10f);
                    }
                    else
                    {
                        character.ApplyEffect(null, EffectTypes.AllianceBoost_Max, 5151, totalTeammates, 0.05f);
                    }
                    
                }
                else
                    character.RemoveAllEffectsByType(EffectTypes.AllianceBoost_Max);

                // Rally passes the Rally member count, while Medic passes totalTeammates. For
                // example, a Medic player with two Rally allies gives 2 for Rally and 3 for Medic.
                if (rallyMemberCount > 0)
                    character.ApplyEffect(null, EffectTypes.AllianceBoost_Rally, 5152, rallyMemberCount, 0.03f);
                else
                    character.RemoveAllEffectsByType(EffectTypes.AllianceBoost_Rally);

                if (healthMemberCount > 0)
                    character.ApplyEffect(null, EffectTypes.AllianceBoost_Medic, 5153, totalTeammates, 0.03f);
                else
                    character.RemoveAllEffectsByType(EffectTypes.AllianceBoost_Medic);
            }
            else if(character.HasStatusEffect(EffectTypes.AllianceBoost_Max))
            {
                character.RemoveAllEffectsByType(EffectTypes.AllianceBoost_Max);
            }
        }
    }
    #endregion
}

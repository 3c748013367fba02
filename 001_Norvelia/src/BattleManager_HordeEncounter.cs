/*
 * At battle start, asks GameOperations for remote account statuses. On init it subscribes two
 * handlers, and OnUnload removes both. One reports defeats of characters outside the local
 * account's team. The other shows the active raid encounter's first horde dialogue.
 */
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;
using UnityEngine.UI;

public class BattleManager_HordeEncounter : BattleManager
{
    #region Main
    public BattleManager_HordeEncounter() { }
    #endregion

    protected override void OnBattleStartIn()
    {
        base.OnBattleStartIn();

        GameOperations.RequestRemoteAccountStatuses();
    }

    protected override void OnInit()
    {
        base.OnInit();

        BattleEvents.OnCharacterDefeated += HE_OnCharacterDefeated;
        BattleEvents.OnHordeCharacterLoaded += HE_OnHordeCharacterLoaded;
    }

    protected override void OnUnload()
    {
        base.OnUnload();

        BattleEvents.OnCharacterDefeated -= HE_OnCharacterDefeated;
        BattleEvents.OnHordeCharacterLoaded -= HE_OnHordeCharacterLoaded;
    }

    private void HE_OnCharacterDefeated(CharacterManager character, BattleAbilityEffect source)
    {
        if (character == null) return;

        // Own-team defeats are skipped by comparing TeamId with the account ID.
        if (character.TeamId == Account.AccountID)
            return;

        GameOperations.HordeCharacterDefeated();
    }

    private void HE_OnHordeCharacterLoaded(CharacterManager character)
    {
        // Any missing alliance, raid or encounter skips the dialogue.
        if (Account.Alliance == null || Account.Alliance.ActiveRaid == null || Account.Alliance.ActiveRaid.ActiveEncounter == null)
            return;

        Account.ShowEncounterFirstHordeDialogue(Account.Alliance.ActiveRaid.ActiveEncounter.Id);
    }
}

/*
 * Runs a tutorial step: a modal first plays a two-line character dialogue, then lets the player
 * start either a campaign mission or an arena match. Buttons stay inert until the dialogue
 * completion callback sets isReady.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class ModalSelectGameMode : UI_Menu {
    public static ModalSelectGameMode ActiveInstance;

    bool isReady = false;

    public static void Show() {
        if (ActiveInstance != null)
            return;

        Display("ModalSelectGameMode", false);
    }

    protected override void Awake() {
        base.Awake();

        ActiveInstance = this;

        SoundManager.ExecuteSoundEvent("TallyMusicCompleted");

        StartCoroutine(ShowDialogue());
    }

    protected override void OnDestroy() {
        base.OnDestroy();
    }

    IEnumerator ShowDialogue() {
        // Waits for any dialogue already on screen to close, plus one more frame, before showing
        // this dialogue.
        while (ModalCharacterDialogue.ActiveInstance != null) {
            yield return null;
        }

        yield return null;

        ModalCharacterDialogue.Show(
            new CharacterDialogue[] {
                new CharacterDialogue(DialogueCharacters.Sorcerer, new string[] { Localization.GetString(5345) }, Alignment.LEFT),
                new CharacterDialogue(DialogueCharacters.Knight_Errant, new string[] { Localization.GetString(5346) }, Alignment.RIGHT)
            },
            OnDialogueCompleted,
            true
        );
    }

    void OnDialogueCompleted() {
        isReady = true;
    }

    public void CampaignButtonPressed() {
        if (!isReady)
            return;

        // Cleared so repeated presses cannot start the mission twice. The call passes the
        // account's first three characters, so the account needs at least three.
        isReady = false;

        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        Analytics.LogEvent("Tutorial", "Selected", "PvE");

        Account.StartMission(1, 1, 0, Account.account.CHaracters.GetRange(0, 3));
    }

    public void ArenaButtonPressed() {
        if (!isReady)
            return;

        // Unlike the campaign button, isReady stays true here.
        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        Analytics.LogEvent("Tutorial", "Selected", "PvP");

        List<System.Guid> Guids = new List<System.Guid>();

        // Queues the account's first three characters, by index 0 to 2, for a match, then shows
        // the waiting queue as a PvP battle.
        Guids.Add(Account.account.CHaracters[0].CharacterGuid);
        Guids.Add(Account.account.CHaracters[1].CharacterGuid);
        Guids.Add(Account.account.CHaracters[2].CharacterGuid);

        GameOperations.RequestEnqueueForMatch(Guids);
        MultiplayerQueue.Show(BattleTypes.PVP, Localization.GetString(3635));
    }
}

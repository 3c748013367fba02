/*
 * Sets up how a raid-encounter node on the alliance map looks and decides what tapping it does.
 * OnLoad compares the alliance's active raid (its completed encounters, current stage and active
 * encounter) with this encounter's ProgressionOrder, then calls one Setup method. Each Setup
 * method toggles the same six child objects, or hides the whole node. OnTap uses the same stage
 * rules to decide whether a context menu opens. The menu's confirm action, BattleReady, passes
 * this node's Id to the active AllianceMenu.
 */
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Data;

public class MSO_EncounterNode : MapSceneObject
{
    public GameObject NodeComplete;
    public GameObject NodeStandard;
    public GameObject NodeLocked;
    public GameObject Radial;
    public GameObject BossIcon;
    public GameObject HordeIcon;
    protected override void OnLoad()
    {
        base.OnLoad();

        // Any Id not listed as a raid encounter gets the starting-node look, and none of the
        // raid-state checks below run for it.
        if (!GameMetadata.AllianceRaidEncounters.ContainsKey(Id))
        {
            SetupStartingEncounterNode();
            return;
        }

        AllianceRaidEncounter Encounter = GameMetadata.AllianceRaidEncounters[Id];

        // No point configuring the Arrangement
        if (Account.Alliance.ActiveRaid == null)
        {
            return;
        }

        if (Account.Alliance.ActiveRaid != null
            && Account.Alliance.ActiveRaid.CompletedEncounters != null
            && Account.Alliance.ActiveRaid.CompletedEncounters.Contains(Encounter.Id))
        {
            // A completed encounter shows as completed whatever the stage. Because this check
            // comes first, the stage comparisons below only ever see unfinished encounters.
            SetupCompletedEncounterNode(Account.Alliance.ActiveRaid.CurrentStage == Encounter.ProgressionOrder);
        }
        else if (Account.Alliance.ActiveRaid.ActiveEncounter == null
            || Account.Alliance.ActiveRaid.ActiveEncounter.Id != Encounter.Id)
        {
            // Example with CurrentStage 2 and no active encounter: an unfinished encounter of
            // order 2 is hidden, order 1 shows completed, order 3 is selectable, and order 4 or
            // higher shows locked. While some other encounter is active, order 3 also falls
            // through to locked.
            if (Account.Alliance.ActiveRaid.CurrentStage == Encounter.ProgressionOrder)
            {
                SetupInactiveEncounterNode();
            }
            else if (Account.Alliance.ActiveRaid.CurrentStage > Encounter.ProgressionOrder)
            {
                SetupCompletedEncounterNode();
            }
            else if (Account.Alliance.ActiveRaid.CurrentStage + 1 == Encounter.ProgressionOrder
                && Account.Alliance.ActiveRaid.ActiveEncounter == null)
            {
                SetupSelectableEncounterNode();
            }
            else
            {
                SetupFutureEncounterNode();
            }
        }
        else
        {
            // Reached only when this node's encounter is the raid's active encounter.
            SetupActiveEncounterNode();
        }
    }

    private void SetupSelectableEncounterNode()
    {
        NodeComplete.SetActive(false);
        NodeStandard.SetActive(false);
        NodeLocked.SetActive(false);
        Radial.SetActive(true);
        // Exactly one of the two icons shows for Boss or CHAMPION_HORDE; any other battle type
        // shows neither.
        BossIcon.SetActive(GameMetadata.AllianceRaidEncounters[Id].BattleType == TorlaNex.MightAndMayhem.Client.Models.BattleSystem.BattleTypes.Boss);
        HordeIcon.SetActive(GameMetadata.AllianceRaidEncounters[Id].BattleType == TorlaNex.MightAndMayhem.Client.Models.BattleSystem.BattleTypes.CHAMPION_HORDE);
    }

    private void SetupActiveEncounterNode()
    {
        NodeComplete.SetActive(false);
        NodeStandard.SetActive(true);
        NodeLocked.SetActive(false);
        Radial.SetActive(false);
        BossIcon.SetActive(false);
        HordeIcon.SetActive(false);
    }

    private void SetupInactiveEncounterNode()
    {
        // Deactivates the whole node rather than toggling children, so none of its parts show.
        gameObject.SetActive(false);
    }

    private void SetupCompletedEncounterNode(bool showFlag = false)
    {
        NodeComplete.SetActive(true);
        NodeStandard.SetActive(false);
        NodeLocked.SetActive(false);
        Radial.SetActive(false);
        BossIcon.SetActive(false);
        HordeIcon.SetActive(false);
    }

    private void SetupFutureEncounterNode()
    {
        NodeComplete.SetActive(false);
        NodeStandard.SetActive(false);
        NodeLocked.SetActive(true);
        Radial.SetActive(false);
        BossIcon.SetActive(false);
        HordeIcon.SetActive(false);
    }

    private void SetupStartingEncounterNode()
    {
        NodeComplete.SetActive(true);
        // The standard marker appears beside the completed one only while the raid is at stage 0
        // with no active encounter. If any link in the chain is null, it stays hidden.
        NodeStandard.SetActive((Account.Alliance != null) && (Account.Alliance.ActiveRaid != null) && (Account.Alliance.ActiveRaid.ActiveEncounter == null) && (Account.Alliance.ActiveRaid.CurrentStage == 0));
        NodeLocked.SetActive(false);
        Radial.SetActive(false);
        BossIcon.SetActive(false);
        HordeIcon.SetActive(false);
    }

    protected override void OnTap()
    {
        base.OnTap();
        SoundManager.ExecuteSoundEvent("ModalMenuClick");

        if (!GameMetadata.AllianceRaidEncounters.ContainsKey(Id))
            return;

        LeanTween.punchScale(gameObject, 0.05f, 1f);

        AllianceRaidEncounter encounter = GameMetadata.AllianceRaidEncounters[Id];

        if (Account.Alliance.ActiveRaid == null || encounter == null)
        {
            Debug.LogFormat("ActiveRaid or encounter is null");
            return;
        }

        // This mirrors the OnLoad rules. With no active encounter, only the encounter whose order
        // is CurrentStage + 1 opens a menu; once an encounter is active, only that one does. Every
        // other tap just logs and returns.
        if (Account.Alliance.ActiveRaid.ActiveEncounter == null)
        {
            if (Account.Alliance.ActiveRaid.CurrentStage + 1 != encounter.ProgressionOrder)
            {
                Debug.LogFormat("Encounter is locked");
                return;
            }

            // Context menu
            MapObjectContextMenu.Show(MapSceneManager.ActiveSceneCamera, cachedTransform, Localization.GetString(3348), BattleReady,
                Localization.GetString(encounter.NameId), encounter.BattleType == TorlaNex.MightAndMayhem.Client.Models.BattleSystem.BattleTypes.Boss ? Localization.GetString(21) : Localization.GetString(22));
        }
        else
        {
            if (Account.Alliance.ActiveRaid.ActiveEncounter.Id != Id)
            {
                Debug.LogFormat("Encounter is not Active");
                return;
            }

            // Context menu
            MapObjectContextMenu.Show(MapSceneManager.ActiveSceneCamera, cachedTransform, Localization.GetString(79), BattleReady,
                Localization.GetString(encounter.NameId), encounter.BattleType == TorlaNex.MightAndMayhem.Client.Models.BattleSystem.BattleTypes.Boss ? Localization.GetString(21) : Localization.GetString(22));
        }
    }

    private void BattleReady()
    {
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        // Hands the Id to whichever AllianceMenu instance is currently active, and that menu
        // handles the battle from there.
        AllianceMenu.ActiveInstance.OnEncounterNodeTapped(Id);
    }
}

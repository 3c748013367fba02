/*
 * Draws one encounter node on an alliance raid map and lets the player pick it. Set compares the
 * encounter with the account's active raid (its completed ids, current stage and active encounter)
 * and chooses one of several looks. Select then shows a start button only on the node next in
 * order, or a battle button only on the running encounter. Every node joins a shared static list
 * in Start and leaves it in OnDestroy, and a static field remembers the selected node. The first
 * tap on a node selects it, and a second tap on the same node passes its id to the alliance menu.
 * Update animates the two radial rings while they are enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;

public class AllianceMenu_RaidEncounterMapNode : MonoBehaviour
{
    public Image Node;
    public Image Burst;
    public Image Radial;
    public Image Radial2;
    public Image BattleType;
    public RawImage FlagPrimary;
    public RawImage FlagSecondary;
    public RawImage FlagTertiary;

    public GameObject StartButton;
    public GameObject BattleButton;
    public GameObject Flag;

    public Transform RadialTransform;
    public Transform RadialTransform2;

    /// <summary>
    /// Walked by DeselectAll and OnTapped to hide the buttons on every live node.
    /// </summary>
    public static List<AllianceMenu_RaidEncounterMapNode> ActiveNodes = new List<AllianceMenu_RaidEncounterMapNode>();
    /// <summary>
    /// Because this is static, Deselect on any node clears it, not only on the selected node.
    /// </summary>
    private static AllianceMenu_RaidEncounterMapNode ActiveNode;

    /// <summary>
    /// Stays null for the starting node, because Set(null) returns before assigning it, so Select
    /// does nothing there.
    /// </summary>
    private AllianceRaidEncounter cachedEncounter;

    public static void DeselectAll()
    {
        foreach (AllianceMenu_RaidEncounterMapNode node in ActiveNodes)
        {
            node.Deselect();
        }
    }

    public void Deselect()
    {
        StartButton.SetActive(false);
        BattleButton.SetActive(false);
        ActiveNode = null;
    }

    public void Select()
    {
        if (Account.Alliance.ActiveRaid == null || cachedEncounter == null)
            return;

        if (Account.Alliance.ActiveRaid.ActiveEncounter == null)
        {
            // Example: with CurrentStage 2 and nothing running, only the node with
            // ProgressionOrder 3 shows a start button.
            if (Account.Alliance.ActiveRaid.CurrentStage + 1 != cachedEncounter.ProgressionOrder)
                return;
            StartButton.SetActive(true);
        }
        else
        {
            if (Account.Alliance.ActiveRaid.ActiveEncounter.Id != cachedEncounter.Id)
                return;
            BattleButton.SetActive(true);
        }

        // Reached only after a button was shown, so a node without a button is never remembered as
        // selected.
        ActiveNode = this;
    }

    public void Start()
    {
        ActiveNodes.Add(this);
        // Hides both buttons at spawn and also clears the shared selection.
        Deselect();
    }

    public void OnDestroy()
    {
        if(ActiveNodes.Contains(this))
            ActiveNodes.Remove(this);
    }

    public void Set(AllianceRaidEncounter encounter)
    {
        if(encounter == null)
        {
            SetupStartingEncounterNode();
            return;
        }

        cachedEncounter = encounter;
        
        Deselect();

        if (Account.Alliance.ActiveRaid == null)
            return;

        // Completed ids are checked first, so a finished encounter never looks active or
        // selectable; its flag shows only when its order equals CurrentStage.
        if(Account.Alliance.ActiveRaid != null && Account.Alliance.ActiveRaid.CompletedEncounters != null && Account.Alliance.ActiveRaid.CompletedEncounters.Contains(cachedEncounter.Id))
        {
            SetupCompletedEncounterNode(Account.Alliance.ActiveRaid.CurrentStage == cachedEncounter.ProgressionOrder);
        }
        else if(Account.Alliance.ActiveRaid.ActiveEncounter == null || Account.Alliance.ActiveRaid.ActiveEncounter.Id != cachedEncounter.Id)
        {
            // Example with CurrentStage 2 and nothing running: order 2, if not completed, is
            // hidden; order 1 looks completed without a flag; order 3 is selectable; order 4 is
            // future. If another encounter is running, order 3 also falls to future.
            if(Account.Alliance.ActiveRaid.CurrentStage == cachedEncounter.ProgressionOrder)
            {
                SetupInactiveEncounterNode();
            }
            else if(Account.Alliance.ActiveRaid.CurrentStage > cachedEncounter.ProgressionOrder)
            {
                SetupCompletedEncounterNode(false);
            }
            else if(Account.Alliance.ActiveRaid.CurrentStage + 1 == cachedEncounter.ProgressionOrder && Account.Alliance.ActiveRaid.ActiveEncounter == null)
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
            SetupActiveEncounterNode();
        }

        // Only the selectable look enables Burst, which then pulses between normal size and 1.1
        // times size every half second.
        if(Burst.enabled)
        {
            LeanTween.scale(Burst.gameObject, Vector3.one * 1.1f, .5f).setLoopPingPong();
        }

        if(BattleType.enabled)
        {
            // Survival battles get the horde icon, and every other type gets the boss icon.
            switch (encounter.BattleType)
            {
                case TorlaNex.MightAndMayhem.Client.Models.BattleSystem.BattleTypes.Survival:
                    BattleType.sprite = SpriteMap.GetSprite("icon_horde");
                    break;

                default:
                    BattleType.sprite = SpriteMap.GetSprite("icon_boss");
                    break;
            }
            BattleType.SetNativeSize();
        }
    }

    void SetupSelectableEncounterNode()
    {
        Node.sprite = SpriteMap.GetSprite("mapnode_complete");
        Radial.enabled = false;
        Radial2.enabled = false;
        BattleType.enabled = true;
        Burst.enabled = true;
        Flag.SetActive(false);
    }
    void SetupActiveEncounterNode()
    {
        Node.sprite = SpriteMap.GetSprite("mapnode_complete");
        Radial.enabled = true;
        Radial2.enabled = true;
        BattleType.enabled = false;
        Burst.enabled = false;

        Flag.SetActive(true);
        DisplayUtils.SetAllianceFlag(Account.Alliance.FlagData, FlagPrimary, FlagSecondary, FlagTertiary);
    }

    /// <summary>
    /// Deactivating the whole GameObject hides the node and stops its Update.
    /// </summary>
    void SetupInactiveEncounterNode()
    {
        gameObject.SetActive(false);
    }

    void SetupCompletedEncounterNode(bool showFlag = false)
    {
        Node.sprite = SpriteMap.GetSprite("mapnode_complete");
        Radial.enabled = false;
        Radial2.enabled = false;
        BattleType.enabled = false;
        Burst.enabled = false;
        Flag.SetActive(showFlag);
        if(showFlag)
            DisplayUtils.SetAllianceFlag(Account.Alliance.FlagData, FlagPrimary, FlagSecondary, FlagTertiary);
    }

    void SetupFutureEncounterNode()
    {
        Node.sprite = SpriteMap.GetSprite("mapnode_standard");
        Radial.enabled = false;
        Radial2.enabled = false;
        BattleType.enabled = true;
        Burst.enabled = false;
        Flag.SetActive(false);
    }

    void SetupStartingEncounterNode()
    {
        Node.sprite = SpriteMap.GetSprite("mapnode_complete");
        Radial.enabled = false;
        Radial2.enabled = false;
        BattleType.enabled = false;
        Burst.enabled = false;

        if (Account.Alliance.ActiveRaid == null)
            return;

        // The flag marks the start only before any encounter has begun: stage 0 with nothing
        // running.
        Flag.SetActive(Account.Alliance.ActiveRaid.ActiveEncounter == null && Account.Alliance.ActiveRaid.CurrentStage == 0);
        if(Flag.activeInHierarchy)
            DisplayUtils.SetAllianceFlag(Account.Alliance.FlagData, FlagPrimary, FlagSecondary, FlagTertiary);
    }

    public void OnTapped()
    {
        // A second tap on the already selected node opens that encounter.
        if(ActiveNode == this)
        {
            AllianceMenu.ActiveInstance.OnEncounterNodeTapped(gameObject.GetId());
        }
        else
        {
            // Select sets ActiveNode only if it shows a button, so a tap on a node that offers
            // nothing leaves no node selected.
            foreach (AllianceMenu_RaidEncounterMapNode node in ActiveNodes)
            {
                node.Deselect();
            }
            Select();
        }
    }

    void Update()
    {
        // The ring grows by (160, 70) per second from (80, 35), which keeps the same aspect ratio,
        // and snaps back once x passes 240, so one cycle lasts about a second. Alpha is (240 - x)
        // * 0.0125, clamped to 0..1: x = 160 gives 1, x = 200 gives 0.5 and x = 240 gives 0.
        if (Radial != null && Radial.enabled)
        {
            if (RadialTransform.localScale.x > 240)
                RadialTransform.localScale = new Vector3(80, 35, 1);
            else
                RadialTransform.localScale += new Vector3(160, 70, 0) * Time.deltaTime;

            DisplayUtils.SetAlpha(Radial, Mathf.Max(0, Mathf.Min(1, (240 - RadialTransform.localScale.x) * .0125f)));
        }

        if (Radial2 != null && Radial2.enabled)
        {
            // Same cycle as the first ring; how far apart the two rings are depends on the scales
            // the transforms start with.
            if (RadialTransform2.localScale.x > 240)
                RadialTransform2.localScale = new Vector3(80, 35, 1);
            else
                RadialTransform2.localScale += new Vector3(160, 70, 0) * Time.deltaTime;

            DisplayUtils.SetAlpha(Radial2, Mathf.Max(0, Mathf.Min(1, (240 - RadialTransform2.localScale.x) * .0125f)));
        }

    }
}

/*
 * Builds the map scene's contents from account state: on start it records itself and the child
 * camera as the active instances, runs a one-time load, then raises OnSceneLoaded. Loading picks a
 * raid map, a zone map or the world map from which menu is open, instantiates the map prefab under
 * MapContainer, then spawns node prefabs under NodeContainer and moves MapSceneCamera toward them.
 * Each map and node instance it creates is added to ActiveObjects so a later Reload can destroy it
 * before loading again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

public class MapSceneManager : MonoBehaviour
{
    /// <summary>
    /// These statics are set in Start, so they stay null until the manager has started;
    /// ActiveSceneCamera is the first Camera found on this object or its children.
    /// </summary>
    public static MapSceneManager ActiveInstance;
    public static Camera ActiveSceneCamera;

    public Transform MapContainer;
    public Transform NodeContainer;
    /// <summary>
    /// Raised at the end of Start, after the first load has spawned its objects, so listeners can
    /// rely on the nodes existing.
    /// </summary>
    public static event Action OnSceneLoaded;

    /// <summary>
    /// Holds each map and node instance this manager creates; Reload destroys each entry before
    /// loading a new map.
    /// </summary>
    [HideInInspector]
    public List<GameObject> ActiveObjects = new List<GameObject>();

    /// <summary>
    /// Makes Init load only once; calling Reload directly bypasses this guard.
    /// </summary>
    bool hasInitialized = false;

    void Start()
    {
        ActiveSceneCamera = GetComponentInChildren<Camera>();
        ActiveInstance = this;

        Init();

        if (OnSceneLoaded != null) OnSceneLoaded();
    }

    void OnDestroy()
    {
    }

    public void Init()
    {
        if (hasInitialized) return;
        hasInitialized = true;
        Reload();
    }

    /// <summary>
    /// Chooses what to load from which menu is open: an open alliance menu wins over the battle map
    /// menu, and with neither open nothing new is loaded. In the battle map, any mode other than
    /// ZONE is reset to WORLD, so the world map is the fallback.
    /// </summary>
    public void Reload()
    {
        // cleanup any existing objects [shouldn't be any]
        foreach (var x in ActiveObjects)
        {
            Destroy(x);
        }

        // load the "map" for our world configuration

        if (AllianceMenu.ActiveInstance != null) // ALLIANCE RAID MAP
        {
            // Without an alliance or an active raid, the alliance map stays empty.
            if (Account.Alliance != null && Account.Alliance.ActiveRaid != null)
            {
                LoadRaid(GameMetadata.AllianceRaids[Account.Alliance.ActiveRaid.Id]);
            }
        }
        else if (BattleMapMenu.ActiveInstance != null) // PVE MAP MENU
        {
            if (Account.CurrentMapMode == Account.MapModes.ZONE)
            {
                LoadZone(Account.GetZone(Account.CurrentZone));
            }
            else
            {
                Account.CurrentMapMode = Account.MapModes.WORLD;
                LoadWorld();
            }
        }
    }

    #region LOAD MAPS

    /// <summary>
    /// Loads the raid's map prefab by id, e.g. raid Id 4 loads "UI/Maps/R4", then one encounter
    /// node per id in raid.Encounters and finally the starting node. A null raid loads nothing.
    /// </summary>
    public void LoadRaid(AllianceRaid raid)
    {
        if (raid == null) return;

        var mapObj = (GameObject)Instantiate(Resources.Load(string.Format("UI/Maps/R{0}", raid.Id), typeof(GameObject)));
        if (mapObj == null)
        {
            Debug.LogError(string.Format("Failed to load Map for Raid {0}", raid.Id));
            return;
        }
        ActiveObjects.Add(mapObj);

        // The map is reparented and its local transform reset so it sits at MapContainer's origin,
        // unrotated and unscaled; the zone and world loaders do the same.
        Transform mapTf = mapObj.transform;
        mapTf.SetParent(MapContainer);
        mapTf.localPosition = Vector3.zero;
        mapTf.localEulerAngles = Vector3.zero;
        mapTf.localScale = Vector3.one;

        // Nodes
        foreach (var encounterId in raid.Encounters)
        {
            CreateRaidEncounterNode(GameMetadata.AllianceRaidEncounters[encounterId]);
        }

        // Starting Node
        CreateRaidStartingNode(raid);
    }

    /// <summary>
    /// Loads "UI/Maps/Z{ID}" and one node per mission id; missions are fetched through
    /// Account.GetMission, and CreateMissionNode drops null and hidden ones. A null zone loads
    /// nothing.
    /// </summary>
    public void LoadZone(Zone zone)
    {
        if (zone == null) return;

        var mapObj = (GameObject)Instantiate(Resources.Load(string.Format("UI/Maps/Z{0}", zone.ID), typeof(GameObject)));
        if (mapObj == null)
        {
            Debug.LogError(string.Format("Failed to load Map for Zone {0}", zone.ID));
            return;
        }
        ActiveObjects.Add(mapObj);

        Transform mapTf = mapObj.transform;
        mapTf.SetParent(MapContainer);
        mapTf.localPosition = Vector3.zero;
        mapTf.localEulerAngles = Vector3.zero;
        mapTf.localScale = Vector3.one;

        // Nodes
        foreach (var missionId in zone.MissionIDs)
        {
            CreateMissionNode(Account.GetMission(missionId));
        }
        // FlyTo keeps the camera's x/z target at (.23, -.34) and, since y is above zero, sets the
        // zoom height to 7, the same values MapSceneCamera writes as its first-run defaults.
        MapSceneCamera.FlyTo(new Vector3(.23f, 7.00f, -.34f));

        // Chest placement runs after the mission nodes, so a chest node is the last object added
        // for a zone.
        SetMapChestForZone(zone);
    }

    /// <summary>
    /// Always loads world map 1. Zone nodes are created in Account.GetAllZones order, and the last
    /// unlocked zone that is neither Arena nor TournamentWorld becomes the camera focus, e.g. with
    /// zones A (unlocked), B (unlocked), C (locked) the focus is B.
    /// </summary>
    public void LoadWorld()
    {
        var mapObj = (GameObject)Instantiate(Resources.Load(string.Format("UI/Maps/W{0}", 1), typeof(GameObject)));
        if (mapObj == null)
        {
            Debug.LogError(string.Format("Failed to load World Map {0}", 1));
            return;
        }
        ActiveObjects.Add(mapObj);

        Transform mapTf = mapObj.transform;
        mapTf.SetParent(MapContainer);
        mapTf.localPosition = Vector3.zero;
        mapTf.localEulerAngles = Vector3.zero;
        mapTf.localScale = Vector3.one;

        GameObject mostRecentUnlockZone = null;
        // Nodes
        foreach (var zone in Account.GetAllZones())
        {
            if (zone == null) continue;
            // Arena zones get no node on the world map.
            if (zone.MapType == MapTypes.Arena) continue;

            var n = CreateZoneNode(zone);
            if (zone.MapType != MapTypes.Arena && zone.MapType != MapTypes.TournamentWorld && zone.IsUnlocked())
            {
                mostRecentUnlockZone = n;
            }
        }
        // The tournament node is added once per world load, independent of the zone list.
        CreateTournamentNode();

        // An in-progress world event shows its dialogue, and its node replaces the zone as the
        // camera focus.
        if (Account.WorldEventsAccessible && GameMetadata.CurrentWorldEventActive && Account.WorldEventWaveState == WorldEventWaveStates.WorldEventInProgress)
        {
            Account.ShowWorldEventStartedDialogue();
            var wen = CreateWorldEventNode(Account.CurrentWorldEvent);
            mostRecentUnlockZone = wen;
        }

        if (mostRecentUnlockZone != null)
        {
            Vector3 pos = mostRecentUnlockZone.transform.position;
            // The camera flies to the focus node's world x/z, with zoom height 5.75.
            MapSceneCamera.FlyTo(new Vector3(pos.x, 5.75f, pos.z));

            // The first immediate child named "Glow" on the focus node is switched on to highlight
            // it; later matches are ignored.
            foreach (var n in mostRecentUnlockZone.GetImmediateChildren(true))
            {
                if (n.name == "Glow")
                {
                    n.gameObject.SetActive(true);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Determines if a chest will appear when entering a zone. Whether to use the standard or locked variant is handled by <see cref="CreateMapChestNode"/>.
    /// </summary>
    void SetMapChestForZone(Zone zone)
    {
        // No chest can appear until the ZoneMap_SearchMode contextual tutorial is complete.
        if (!Account.ContextualTutorialHasCompleted(ContextualTutorials.ZoneMap_SearchMode)) return;

        // GetRandomInt excludes its max, so sab is 0 to 99: a chest appears only once NextMapChest
        // has passed and sab < 30 (30 in 100), and it is the locked variant when sab < 3, e.g. sab
        // 2 gives a locked chest, 17 a normal one, 45 none.
        int sab = MathUtils.GetRandomInt(0, 100);
        if (Account.account.NextMapChest <= ServerTime.Now && sab < 30)
        {
            CreateMapChestNode(zone, sab < 3);
        }
    }

    #endregion

    #region CreateNodes

    /// <summary>
    /// Raid encounter nodes share one prefab that must already carry MSO_EncounterNode, since it is
    /// fetched with GetComponent rather than added.
    /// </summary>
    void CreateRaidEncounterNode(AllianceRaidEncounter encounter)
    {
        if (encounter == null) return;

        var mapObj = (GameObject)Instantiate(Resources.Load(string.Format("Prefabs/MapMenu/RaidEncounterNode", new object[] { }), typeof(GameObject)));
        if (mapObj == null)
        {
            Debug.LogError(string.Format("Failed to load EncounterNode Model", new object[] { }));
            return;
        }
        Transform nodeTf = mapObj.transform;
        nodeTf.SetParent(NodeContainer);
        // Map coordinates are 2D: LocaleX goes to local x and LocaleY to local z, with y at 0 on
        // the map plane; the other node creators place nodes the same way.
        nodeTf.localPosition = new Vector3(encounter.LocaleX, 0, encounter.LocaleY);
        nodeTf.localEulerAngles = Vector3.zero;
        nodeTf.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        var nodeScript = mapObj.GetComponent<MSO_EncounterNode>();
        nodeScript.Init(encounter.Id);
        ActiveObjects.Add(mapObj);
    }

    void CreateRaidStartingNode(AllianceRaid raid)
    {
        if (raid == null) return;

        var mapObj = (GameObject)Instantiate(Resources.Load(string.Format("Prefabs/MapMenu/RaidEncounterNode", new object[] { }), typeof(GameObject)));
        if (mapObj == null)
        {
            Debug.LogError(string.Format("Failed to load EncounterNode Model", new object[] { }));
            return;
        }
        Transform nodeTf = mapObj.transform;
        nodeTf.SetParent(NodeContainer);
        nodeTf.localPosition = new Vector3(raid.StartingLocaleX, 0, raid.StartingLocaleY);
        nodeTf.localEulerAngles = Vector3.zero;
        nodeTf.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        var nodeScript = mapObj.GetComponent<MSO_EncounterNode>();
        // The starting node uses the same prefab but passes -1 instead of an encounter id.
        nodeScript.Init(-1);
        ActiveObjects.Add(mapObj);
    }

    /// <summary>
    /// Mission nodes pick a prefab by state: a locked mission keeps difficulty -1 and loads
    /// "MissionNode_Locked", an unlocked one loads by its current difficulty, e.g. 2 gives
    /// "MissionNode_2". Null and hidden missions get no node.
    /// </summary>
    void CreateMissionNode(Mission mission)
    {
        if (mission == null) return;

        if (mission.IsHidden)
        {
            return;
        }

        var difficulty = -1;
        if (mission.IsUnlocked()) difficulty = mission.CurrentDifficulty();

        var mapObj = (GameObject)Instantiate(Resources.Load(string.Format("Prefabs/MapMenu/MissionNode_{0}", difficulty >= 0 ? difficulty.ToString() : "Locked"), typeof(GameObject)));
        if (mapObj == null)
        {
            Debug.LogError(string.Format("Failed to load MissionNode Model for type {0}", difficulty >= 0 ? difficulty.ToString() : "Locked"));
            return;
        }
        Transform nodeTf = mapObj.transform;
        nodeTf.SetParent(NodeContainer);
        nodeTf.localPosition = new Vector3(mission.LocaleX, 0, mission.LocaleY);
        nodeTf.localEulerAngles = Vector3.zero;
        nodeTf.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        // Except for HeroEvent missions, every transform named "obj" in the node, the root
        // included, is scaled by 1.35 on each axis, e.g. (1, 1, 1) becomes (1.35, 1.35, 1.35).
        if (mission.MissionType != MissionTypes.HeroEvent)
        {
            // Scale up the crystal
            foreach (var x in mapObj.GetComponentsInChildren<Transform>())
            {
                if (x.name == "obj")
                {
                    x.localScale = new Vector3(x.localScale.x * 1.35f, x.localScale.y * 1.35f, x.localScale.z * 1.35f);
                }
            }
        }

        // The node script is added at runtime here; because its Start has not run yet, Init only
        // stores the id and MapSceneObject defers OnLoad to Start.
        var nodeScript = mapObj.AddComponent<MSO_MissionNode>();
        nodeScript.Init(mission.ID);
        ActiveObjects.Add(mapObj);
    }

    /// <summary>
    /// TournamentWorld zones always use the "Preview" prefab; other zones pick "Unlocked" or
    /// "Locked". The new object is returned so LoadWorld can focus the camera on it, and null is
    /// returned for a null zone.
    /// </summary>
    GameObject CreateZoneNode(Zone zone)
    {
        if (zone == null) return null;

        string type = "Preview";
        if (zone.MapType != MapTypes.TournamentWorld)
        {
            type = zone.IsUnlocked() ? "Unlocked" : "Locked";
        }

        var mapObj = (GameObject)Instantiate(Resources.Load(string.Format("Prefabs/MapMenu/RegionNode_{0}", type), typeof(GameObject)));
        if (mapObj == null)
        {
            Debug.LogError(string.Format("Failed to load RegionNode Model for type {0}", type));
            return null;
        }
        Transform nodeTf = mapObj.transform;
        nodeTf.SetParent(NodeContainer);
        nodeTf.localPosition = new Vector3(zone.LocaleX, 0, zone.LocaleY);
        nodeTf.localEulerAngles = Vector3.zero;
        nodeTf.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        var nodeScript = mapObj.AddComponent<MSO_ZoneNode>();
        nodeScript.Init(zone.ID);
        ActiveObjects.Add(mapObj);

        return mapObj;
    }

    /// <summary>
    /// Places the event node at the event's location and returns it so LoadWorld can make it the
    /// camera focus.
    /// </summary>
    GameObject CreateWorldEventNode(WorldEvent worldEvent)
    {
        if (worldEvent == null) return null;

        var mapObj = (GameObject)Instantiate(Resources.Load(string.Format("Prefabs/MapMenu/WorldEventNode"), typeof(GameObject)));
        if (mapObj == null)
        {
            Debug.LogError(string.Format("Failed to load WorldEventNode Model"));
            return null;
        }
        Transform nodeTf = mapObj.transform;
        nodeTf.SetParent(NodeContainer);
        nodeTf.localPosition = new Vector3(worldEvent.EventLocationX, 0, worldEvent.EventLocationY);
        nodeTf.localEulerAngles = Vector3.zero;
        nodeTf.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        var nodeScript = mapObj.AddComponent<MSO_WorldEventNode>();
        nodeScript.Init(worldEvent.EventID);
        ActiveObjects.Add(mapObj);
        return mapObj;
    }

    void CreateTournamentNode()
    {
        var mapObj = (GameObject)Instantiate(Resources.Load(string.Format("Prefabs/MapMenu/TournamentNode"), typeof(GameObject)));
        if (mapObj == null)
        {
            Debug.LogError(string.Format("Failed to load TournamentNode Model"));
            return;
        }
        Transform nodeTf = mapObj.transform;
        nodeTf.SetParent(NodeContainer);
        // The tournament node has a fixed spot on the map rather than one read from data.
        nodeTf.localPosition = new Vector3(93.00f, 0.00f, -65.00f);
        nodeTf.localEulerAngles = Vector3.zero;
        nodeTf.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        var nodeScript = mapObj.AddComponent<MSO_TournamentNode>();
        nodeScript.Init(0);
        ActiveObjects.Add(mapObj);
    }

    /// <summary>
    /// Picks the "Locked" or "Normal" chest prefab, places it at the zone's chest coordinates and
    /// passes 1 or 0 to Init to match the variant.
    /// </summary>
    void CreateMapChestNode(Zone zone, bool isLocked = false)
    {
        var mapObj = (GameObject)Instantiate(Resources.Load(string.Format("Prefabs/MapMenu/MapChestNode_{0}", isLocked ? "Locked" : "Normal"), typeof(GameObject)));
        if (mapObj == null)
        {
            Debug.LogError(string.Format("Failed to load TournamentNode Model"));
            return;
        }
        Transform nodeTf = mapObj.transform;
        nodeTf.SetParent(NodeContainer);
        nodeTf.localPosition = new Vector3(zone.ChestPositionX, 0.00f, zone.ChestPositionY);
        nodeTf.localEulerAngles = Vector3.zero;
        nodeTf.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        var nodeScript = mapObj.AddComponent<MSO_MapChestNode>();
        nodeScript.Init(isLocked ? 1 : 0);
        ActiveObjects.Add(mapObj);
    }
    #endregion
}

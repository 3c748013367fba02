/*
 * Builds the world map: one node per zone in a fixed order and one node for the current or next
 * world event. Each node is placed from its map coordinates and scaled by its height on the map.
 * Unlocked zones show as complete and locked ones as locked. An unlocked zone that directly
 * precedes a locked one in build order is switched to current and gets a Scaler. The event node
 * also runs the world event tutorial dialogue until it is completed, and afterwards the started
 * dialogue. Tapping a node reads the id stored on it to open the battle map or the world event
 * menu.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WorldMapMenu : UI_Menu
{
    public GameObject Content;
    public GameObject ZoneNodeTemplate;
    public GameObject EventNodeTemplate;
    public Transform NodeContainer;

    public static WorldMapMenu ActiveInstance;

    /// <summary>
    /// Holds the latest unlocked zone node until a locked zone follows it. That locked zone marks
    /// the held node as current and clears this field. If every zone is unlocked, no node is
    /// marked.
    /// </summary>
    private GameObject lastZoneUnlocked;

    /// <summary>
    /// Set only by NextSequence. HandleCustomEvents waits on it.
    /// </summary>
    private bool sequenceReady;

    //----------------------------------
    public static void Show()
    {
        if (ActiveInstance != null)
            return;

        Display("WorldMapMenu", true);
    }

    //----------------------------------
    protected override void Awake()
    {
        base.Awake();
        ActiveInstance = this;

        // The templates are hidden so that only the clones made from them show.
        ZoneNodeTemplate.SetActive(false);
        EventNodeTemplate.SetActive(false);

        MenuBarTopMain.Set(MenuBarTopMain.State.Return);
        MenuBarBottomMain.Set(MenuBarBottomMain.State.Wallet, false);
        ModalQuickTab.Create();

        RebuildMap();
        StartCoroutine(HandleCustomEvents());

        SoundManager.ExecuteSoundEvent("TallyMusicCompleted");
    }

    //----------------------------------
    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Unloads the assets no longer referenced once the map is gone.
        Resources.UnloadUnusedAssets();
    }

    //----------------------------------
    private IEnumerator HandleCustomEvents()
    {
        // Waits one frame, then checks once per frame until NextSequence sets the flag.
        yield return null;
        while (!sequenceReady)
            yield return null;
    }

    //----------------------------------
    private void NextSequence()
    {
        sequenceReady = true;
    }

    //----------------------------------
    public void RebuildMap()
    {
        // Zones are created in this order, not by id. The order decides which unlocked zone counts
        // as directly before a locked one. Each of these ids must exist in Zones.
        int[] zoneOrder = {
            1, 2, 3, 5, 4, 6
        };

        foreach(int z in zoneOrder)
        {
            CreateZoneNode(GameMetadata.Zones[z]);
        }

        Debug.LogFormat("WorldEventState [{0}]", Account.WorldEventWaveState.ToString());
        // While an event runs, the node shows the current event; otherwise it shows the next one.
        // CreateEventNode makes no node for null.
        if (Account.WorldEventWaveState == WorldEventWaveStates.WorldEventInProgress)
        {
            CreateEventNode(Account.CurrentWorldEvent);
        }
        else
        {
            CreateEventNode(Account.NextWorldEvent);
        }
    }

    //----------------------------------
    private void CreateZoneNode(Zone zone)
    {
        if (zone == null)
            return;

        GameObject zoneNode = Instantiate(ZoneNodeTemplate);
        zoneNode.SetActive(true);

        Transform node = zoneNode.transform;
        node.SetParent(NodeContainer);
        // Map coordinates become local positions by scaling by -0.6 and adding an offset: a zone
        // at (100, 100) lands at (-91, -11).
        node.localPosition = new Vector3(zone.LocaleX * -0.6f - 31f, zone.LocaleY * -0.6f + 49f, 0f);
        node.localEulerAngles = Vector3.zero;

        // The scale grows with LocaleY and is clamped. LocaleY 132 gives 0.5 * 0.4 = 0.2 and a
        // node scale of 1.0. LocaleY -68 or lower gives 0.8, and 332 or higher gives 1.2.
        float scale = Mathf.Clamp01((((zone.LocaleY - 132f) / 200f) + 1f) / 2f) * 0.4f;

        node.localScale = new Vector3(0.8f + scale, 0.8f + scale, 1f);

        if (zone.IsUnlocked())
        {
            lastZoneUnlocked = zoneNode;

            Image[] components = zoneNode.GetComponentsInChildren<Image>(true);
            foreach(Image image in components)
            {
                // An unlocked zone keeps only the child images named Complete and Hitbox active;
                // every other child image is turned off.
                image.gameObject.SetActive(image.name == "Complete" || image.name == "Hitbox");
            }
        }
        else
        {
            Image[] components = zoneNode.GetComponentsInChildren<Image>(true);
            foreach (Image image in components)
            {
                // A locked zone keeps only its Locked image active.
                image.gameObject.SetActive(image.name == "Locked");
            }

            if (lastZoneUnlocked != null)
            {
                // The held unlocked node switches from Complete to Current while keeping Hitbox,
                // and gets a Scaler.
                lastZoneUnlocked.AddComponent<Scaler>();

                components = lastZoneUnlocked.GetComponentsInChildren<Image>(true);
                foreach (Image image in components)
                {
                    image.gameObject.SetActive(image.name == "Current" || image.name == "Hitbox");
                }

                lastZoneUnlocked = null;
            }
        }

        // OnZoneNodeTapped and ShowMapInfo read back the id stored here.
        zoneNode.SetId(zone.ID);
    }

    //----------------------------------
    private void CreateEventNode(WorldEvent worldEvent)
    {
        if (worldEvent == null)
            return;

        GameObject eventNode = Instantiate(EventNodeTemplate);
        eventNode.SetActive(true);

        Transform node = eventNode.transform;
        node.SetParent(NodeContainer);
        node.localPosition = new Vector3(worldEvent.EventLocationX * -0.6f - 31f, worldEvent.EventLocationY * -0.6f + 49f, 0f);
        node.localEulerAngles = Vector3.zero;

        float scale = Mathf.Clamp01((((worldEvent.EventLocationY - 132f) / 200f) + 1f) / 2f) * 0.4f;

        node.localScale = new Vector3(0.8f + scale, 0.8f + scale, 1f);

        if (Account.WorldEventWaveState == WorldEventWaveStates.WorldEventInProgress)
        {
            // The Scaler is added only while the event is in progress.
            eventNode.AddComponent<Scaler>();
        }

        // Once the tutorial dialogue has been completed, each build during a running event shows
        // the started dialogue at once. Before that, the tutorial dialogue is shown, and its
        // completion callback records it.
        if (Account.ContextualTutorialHasCompleted(ContextualTutorials.WorldEventStarted))
        {
            if (Account.WorldEventWaveState == WorldEventWaveStates.WorldEventInProgress)
            {
                Account.ShowWorldEventStartedDialogue();
            }
        }
        else
        {
            ModalCharacterDialogue.Show(new CharacterDialogue[] {
                new CharacterDialogue(DialogueCharacters.QuestBot, new string[] {
                    Localization.GetString(3567),
                    Localization.GetString(4427),
                    Localization.GetString(4197),
                    Localization.GetString(4267),
                    Localization.GetString(274),
                    Localization.GetString(2568)
                }, Alignment.RIGHT)
            }, () => {
                Account.ContextualTutorialCompleted(ContextualTutorials.WorldEventStarted);
                // The callback may run after the map has closed, hence the instance check. The
                // started dialogue is deferred through a coroutine on the map.
                if (Account.WorldEventWaveState == WorldEventWaveStates.WorldEventInProgress && ActiveInstance != null)
                    ActiveInstance.StartCoroutine(ActiveInstance.ShowWorldEventStartedDialogue_Delayed());
            }, false);
        }

        eventNode.SetId(worldEvent.EventID);
    }

    //----------------------------------
    public IEnumerator ShowWorldEventStartedDialogue_Delayed()
    {
        // Waits a frame, then polls every 0.1 s until no character dialogue is open, then waits
        // one more frame. This way the started dialogue opens only after the tutorial dialogue is
        // gone.
        yield return null;
        while (ModalCharacterDialogue.ActiveInstance != null)
            yield return new WaitForSeconds(0.1f);
        yield return null;
        Account.ShowWorldEventStartedDialogue();
    }

    //----------------------------------
    public void OnZoneNodeTapped(GameObject node)
    {
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        // The zone id is stored on the account before the battle map opens, so the battle map can
        // read which zone was chosen.
        Account.CurrentZone = node.GetId();
        BattleMapMenu.Show();
    }

    //----------------------------------
    public void OnEventNodeTapped(GameObject node)
    {
        Debug.LogFormat("Event node tapped");
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        WorldEventMenu.Show();
    }

    //----------------------------------
    public void ShowMapInfo(GameObject map)
    {
        // Opens the zone info modal for the id stored on the tapped node.
        ModalNewZone.Show(map.GetId(), null, true);
    }
}

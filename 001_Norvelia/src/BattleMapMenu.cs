/*
 * Builds the campaign map as one cloned map per zone, six zones in a fixed order, placing cloned
 * mission, boss and chest nodes from hidden templates. RebuildMap destroys the earlier clones and
 * clears lastUnlocked before building. For each zone, BuildZoneMap sets the texture, label and
 * colours, places the mission nodes and may add a random map chest. CreateMissionNode carries
 * lastUnlocked across calls, so the last unlocked node before a locked one gets the "Current"
 * marker. The tap handlers read back IDs stored on the nodes with SetId. A coroutine steps through
 * two one-time tutorials and waits on sequenceReady, which NextSequence sets.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;
using UnityEngine.UI;

public class BattleMapMenu : UI_Menu
{
	public GameObject Content;
	public GameObject MapContainer;
	public GameObject MapTemplate;
	public GameObject MissionNodeTemplate;
	public GameObject MissionNodeLockedTemplate;
	public GameObject BossNodeTemplate;
	public GameObject BossNodeLockedTemplate;
	public GameObject ChestNormalTemplate;
	public GameObject ChestLockedTemplate;
	public GameObject CampaignChestTemplate;
	public GameObject CampaignChestDesatTemplate;
	public GameObject MapArrows;

	public HorizontalScrollSnap Scroller;

	GameObject lastUnlocked;
	RawImage chestSparkle;
	List<GameObject> builtMaps = new List<GameObject>();

	public static BattleMapMenu ActiveInstance;

	bool sequenceReady = false;
	/// <summary>
	/// This is never reset, so only the first map chest tapped in this menu instance opens.
	/// </summary>
	bool opened = false;
	/// <summary>
	/// This is set while a campaign chest opens and cleared two seconds later, which blocks
	/// overlapping opens.
	/// </summary>
	bool campaignChestOpening = false;

	public static void Show()
	{
		if (ActiveInstance != null)
			return;

		Display("BattleMapMenu", true);
	}
	protected override void Awake()
	{
		base.Awake();
		ActiveInstance = this;

		// The templates stay hidden so that only their clones show on the map.
		MapTemplate.SetActive(false);
		MissionNodeTemplate.SetActive(false);
		MissionNodeLockedTemplate.SetActive(false);
		BossNodeTemplate.SetActive(false);
		BossNodeLockedTemplate.SetActive(false);
		ChestNormalTemplate.SetActive(false);
		ChestLockedTemplate.SetActive(false);
		CampaignChestTemplate.SetActive(false);
		CampaignChestDesatTemplate.SetActive(false);

		MenuBarTopMain.Set(MenuBarTopMain.State.World);
		MenuBarBottomMain.Set(MenuBarBottomMain.State.Wallet, false);
		ModalQuickTab.Create();

		MapArrows.SetActive(false);

		RebuildMap();
		StartCoroutine(HandleCustomEvents());
        SoundManager.ExecuteSoundEvent("TallyMusicCompleted");
    }

    IEnumerator HandleCustomEvents()
	{
		// The two waits add up to one second before any tutorial appears.
		yield return new WaitForSeconds( 0.5f);
		yield return new WaitForSeconds( 0.5f);
		while (!Account.ContextualTutorialHasCompleted(ContextualTutorials.X50_PVP_PRIZES))
		{
			Account.ContextualTutorialCompleted(ContextualTutorials.X50_PVP_PRIZES);
			ModalAlert.ShowAlert(Localization.GetString(100091), Localization.GetString(100094), new Dictionary<string, System.Action> { { Localization.GetString(100070), NextSequence }, { Localization.GetString(100334), null } });
			// If the player picks the alert button mapped to null, NextSequence is never called
			// and the coroutine keeps waiting here.
			while (!sequenceReady)
			{
				yield return null;
			}
		}
		while (!Account.ContextualTutorialHasCompleted(ContextualTutorials.CAMPAIGN_HARD))
		{
			Account.ContextualTutorialCompleted(ContextualTutorials.CAMPAIGN_HARD);
			ModalCampaignDifficultySelect.Show(1, new System.Action(NextSequence));
			while (!sequenceReady)
			{
				yield return null;
			}
		}
	}
	void ShowBattlePackOfferModal()
	{
		// A missing key is created as 0. While it stays 0 the bundle offer is shown with
		// NextSequence as its callback; any other value continues at once.
		if (!PlayerPrefs.HasKey("mbos"))
			PlayerPrefs.SetInt("mbos", 0);

		if (PlayerPrefs.GetInt("mbos") == 0)
			ModalBundleOffer.Show(NextSequence);
		else
			NextSequence();
	}
	void NextSequence()
	{
		sequenceReady = true;
	}
	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Each zone map loads its texture through Resources.Load, so unused assets are released
		// when the menu goes away.
		Resources.UnloadUnusedAssets();
	}
	public void RebuildMap()
	{
        // This array sets the order in which the zone maps are built.
        int[] zones = new int[]{1,2,3,5,4,6};
        // Only the zone whose ID equals this value can get a map chest (see SetMapChestForZone).
        int chestZone = MathUtils.GetRandomInt(1, 7);
        foreach (GameObject oldMap in builtMaps)
        {
            if (oldMap != null)
                Destroy(oldMap);
        }
        builtMaps.Clear();
        // lastUnlocked is cleared so the "Current" marker logic starts fresh for the new set of
        // nodes.
        lastUnlocked = null;
        foreach(int zoneId in zones) {
            BuildZoneMap(GameMetadata.Zones[zoneId], chestZone);
        }
	}

	private void BuildZoneMap(Zone zone, int chest)
	{
		GameObject mapObj = Instantiate(MapTemplate);
		builtMaps.Add(mapObj);
		mapObj.SetActive(true);

		RectTransform rt = mapObj.GetComponent<RectTransform>();
		RectTransform sourceRt = MapTemplate.GetComponent<RectTransform>();
		// Each clone sits beside the template, with the template's position and scale.
		rt.SetParent(sourceRt.parent);
		rt.localPosition = sourceRt.localPosition;
		rt.localScale = sourceRt.localScale;

		RawImage myImage = mapObj.GetComponent<RawImage>();
		// The texture path comes from the zone ID; for example, zone 3 loads "UI/2DMaps/Z3".
		myImage.texture = Resources.Load<Texture2D>(string.Format("UI/2DMaps/Z{0}", zone.ID));
		mapObj.SetId(zone.ID);

		// Difficulties 2 and 3 add a localized suffix to the zone name; any other value shows the
		// plain name.
		switch (Account.account.CampaignDifficulty)
        {
			case 2:
				mapObj.GetComponentInChildren<LocalizedText>().SetText($"{Localization.GetString(zone.NameId)} - {Localization.GetString(299)}");
				break;
			case 3:
				mapObj.GetComponentInChildren<LocalizedText>().SetText($"{Localization.GetString(zone.NameId)} - {Localization.GetString(300)}");
				break;
			default:
				mapObj.GetComponentInChildren<LocalizedText>().SetText(zone.NameId);
				break;
		}		

		// This finds the child named "Nodes", which holds this zone's mission and chest nodes; it
		// is null if no child has that name.
		RectTransform nodeContainer = mapObj.GetComponentsInChildren<RectTransform>().Where(r => r.name == "Nodes").FirstOrDefault();
		switch (zone.ID)
		{
			case 3:
				mapObj.GetComponentInChildren<Text>().color = new Color(1f, 1f, 1f, .85f);
				mapObj.GetComponentInChildren<Outline>().effectColor = new Color(0f, 0.28f, 0.3f, 1f);
				break;

			case 4:
			case 5:
				mapObj.GetComponentInChildren<Text>().color = new Color(0.9f, 1f, 1f, .85f);
				mapObj.GetComponentInChildren<Outline>().effectColor = new Color(0f, 0.28f, 0.3f, 1f);
				break;

			case 6:
				mapObj.GetComponentInChildren<Text>().color = new Color(1f, 0.6f, 0f, 1f);
				mapObj.GetComponentInChildren<Outline>().effectColor = new Color(0f, 0f, 0f, 1f);
				break;

			default:
				mapObj.GetComponentInChildren<Text>().color = new Color(0f, 0f, 0f, .7f);
				mapObj.GetComponentInChildren<Outline>().effectColor = new Color(1f, 1f, 1f, 1f);
				break;
		}

		foreach (int missionId in zone.MissionIDs)
		{
			CreateMissionNode(zone, Account.GetMission(missionId), nodeContainer);
		}

		SetMapChestForZone(zone, nodeContainer, chest);
	}

	private void CreateMissionNode(Zone zone, Mission mission, RectTransform container)
	{
		if (mission == null)
			return;

		if (mission.IsHidden)
			return;

		bool locked = !mission.IsUnlocked();
		GameObject nodeTemplate = MissionNodeTemplate;

		if (mission.MissionType == MissionTypes.Battle)
		{
			nodeTemplate = locked ? MissionNodeLockedTemplate : MissionNodeTemplate;
		}
		else
		{
			nodeTemplate = locked ? BossNodeLockedTemplate : BossNodeTemplate;
		}

		GameObject nodeObj = Instantiate(nodeTemplate);
		nodeObj.SetActive(true);
		Transform nodeTransform = nodeObj.transform;

		nodeTransform.SetParent(container);
		nodeTransform.localPosition = new Vector3(mission.LocaleX, mission.LocaleY, 0f);
		nodeTransform.localEulerAngles = Vector3.zero;

		// Higher nodes are drawn smaller. LocaleY -172 or lower gives 1.4, LocaleY -72 gives
		// (0+1)*0.5 = 0.5, so -0.2 and a scale of 1.2, and LocaleY 28 or higher gives -0.4, so a
		// scale of 1.0.
		float scale_adjust = Mathf.Clamp01(((mission.LocaleY + 72f) / 100f + 1f) * 0.5f) * -0.4f;

		nodeTransform.localScale = new Vector3(1.4f + scale_adjust, 1.4f + scale_adjust, 1f);

		nodeObj.SetId(mission.ID);

		// Each unlocked node is first marked Complete. If the next mission is locked, the branch
		// below changes it to Current.
		if (!locked)
		{
			lastUnlocked = nodeObj;
			foreach (RectTransform rt in lastUnlocked.GetComponentsInChildren<RectTransform>(true))
			{
				if (rt.name == "Complete")
				{
					rt.gameObject.SetActive(true);
				}
				else if (rt.name == "Current")
				{
					rt.gameObject.SetActive(false);
				}
			}
		}
		else if (lastUnlocked != null)
		{
			// This is the first locked node after an unlocked one. The previous node becomes
			// Current, and lastUnlocked is cleared below so that later locked nodes leave it
			// alone.
			foreach (RectTransform rt in lastUnlocked.GetComponentsInChildren<RectTransform>(true))
			{
				if (rt.name == "Complete")
				{
					rt.gameObject.SetActive(false);
				}
				else if (rt.name == "Current")
				{
					rt.gameObject.SetActive(true);
				}
			}

			//have to start here
			if (Account.ContextualTutorialHasCompleted((ContextualTutorials)2050) == false)
			{
				// The overlay puts a hitbox 60 units and an arrow 120 units above the current
				// node. Finishing it marks the tutorial done and opens the mission as if the node
				// had been tapped.
				Transform lut = lastUnlocked.transform;
				ModalTutorialOverlay.Show(new ModalTutorialOverlay.TutorialOverlayInput
				{
					Hitboxes = new[]
					{
						new ModalTutorialOverlay.TutorialHitbox
						{
							Anchor = Anchor.Center,
							Position = new Vector2(lut.localPosition.x, lut.localPosition.y + 60),
							Size = new Vector2(150,150),
							Name = "node"
						}
					},
					Arrows = new[]
					{
						new ModalTutorialOverlay.TutorialArrow
						{
							Anchor = Anchor.Center,
							Position = new Vector2(lut.localPosition.x, lut.localPosition.y + 120)
						}
					},
					OnCompletedCallback = (v) =>
					{
						Account.ContextualTutorialCompleted((ContextualTutorials)2050);
						OnMissionNodeTapped(lut.gameObject);
					}
				});
			}

			lastUnlocked = null;
		}

		// A campaign chest that is not yet unlocked shows desaturated. An unlocked one shows only
		// while available, so a chest that is unlocked but not available gets no node.
		if (Account.ContextualTutorialHasCompleted((ContextualTutorials)2050) && mission.HasCampaignChest)
		{
			if (Account.account.CampaignChestUnlocked(mission.ID))
			{
				if(Account.account.CampaignChestAvailable(mission.ID))
					CreateCampaignChestNode(zone, mission, container, false);
			}
			else
			{
				CreateCampaignChestNode(zone, mission, container, true);
			}
		}
	}

	private void SetMapChestForZone(Zone zone, RectTransform container, int chest)
    {
		// Map chests appear only after the tutorial checked here is completed.
		if (!Account.ContextualTutorialHasCompleted((ContextualTutorials)513))
			return;

		if (chest == zone.ID)
        {
			
			Debug.LogFormat("Chest [{0}] Zone [{1}]", chest, zone.ID);

			var rYay = MathUtils.GetRandomInt(0, 100);
			// The roll must be under 30 and the chest timer must have passed. A roll under 3 is a
			// subset of that, so a locked chest comes from the same roll.
			if (Account.account.NextMapChest <= ServerTime.Now && rYay < 30)
            {
				CreateMapChestNode(zone, container, rYay < 3);
			}
		}
	}

	private void CreateMapChestNode(Zone zone, RectTransform container, bool isLocked = false)
	{
		GameObject chestTemplate = isLocked ? ChestLockedTemplate : ChestNormalTemplate;
		GameObject chestObj = Instantiate(chestTemplate);
		chestObj.SetActive(true);
		Transform chestTransform = chestObj.transform;

		chestTransform.SetParent(container);
		chestTransform.localPosition = new Vector3(zone.ChestPositionX, zone.ChestPositionY, 0f);
		chestTransform.localEulerAngles = Vector3.zero;
		chestTransform.localScale = new Vector3(1f, 1f, 1f);

		// This uses the same height-based shrink as mission nodes, on a base of 1.8.
		float scale_adjust = Mathf.Clamp01(((zone.ChestPositionY + 72) / 100 + 1) * 0.5f) * -0.4f;

		chestTransform.localScale = new Vector3(1.8f + scale_adjust, 1.8f + scale_adjust, 1f);

        // The ID records the chest type, 1 for locked and 0 for normal; OpenMapChest passes
        // GetId() == 1 to the account.
        chestObj.SetId(isLocked ? 1 : 0);
	}

	private void CreateCampaignChestNode(Zone zone, Mission mission, RectTransform container, bool isLocked = true)
	{
		// The chest goes between this mission and the one whose ID is one higher in the same zone.
		// If no such mission is found, no chest is made.
		var beyond = Account.GetMission(zone.MissionIDs.FirstOrDefault(m => mission.ID + 1 == m));

		if(beyond != null)
        {
			GameObject chestTemplate = isLocked ? CampaignChestDesatTemplate : CampaignChestTemplate;
			GameObject chestObj = Instantiate(chestTemplate);
			chestObj.SetActive(true);
			Transform chestTransform = chestObj.transform;

			chestTransform.SetParent(container);
            Vector3 mPos = new Vector3(mission.LocaleX, mission.LocaleY, 0f);
			// This is the midpoint of the two nodes; for example, (0,0) and (100,40) give (50,20).
			Vector3 chestPos = mPos + (new Vector3(beyond.LocaleX, beyond.LocaleY, 0f) - mPos) / 2;
			chestTransform.localPosition = chestPos;
			chestTransform.localEulerAngles = Vector3.zero;
			chestTransform.localScale = new Vector3(1f, 1f, 1f);

			float scale_adjust = Mathf.Clamp01(((mission.LocaleY + 72f) / 100f + 1f) * 0.5f) * -0.4f;

			chestTransform.localScale = new Vector3(1.8f + scale_adjust, 1.8f + scale_adjust, 1f);

			// Only unlocked chests get the mission ID, and the tap handler ignores an ID of 0.
			if(!isLocked)
				chestObj.SetId(mission.ID);
		}
	}

	void OnNewZoneModalDismissed()
	{
		StartCoroutine(UnlockNewMissionNodes_Sequence());
	}
	IEnumerator UnlockNewMissionNodes_Sequence()
	{
		yield return new WaitForSeconds(0.5f);
	}

	IEnumerator UnlockNewZoneNodes_Sequence()
	{
		yield return new WaitForSeconds(0.5f);
	}

	public void OnMissionNodeTapped(GameObject node)
	{
		// The node's ID is the mission ID set in CreateMissionNode.
		Account.CurrentMission = node.GetId();
		Account.CurrentZone = Account.GetMission(Account.CurrentMission).ZoneID;
		SoundManager.ExecuteSoundEvent("ModalMenuClick");
		CampaignMenu.Show(Account.CurrentMission);
	}

	public void ShowMapInfo(GameObject map)
	{
		ModalNewZone.Show(map.GetId(), null, true);
	}

	public void ShowWorldMap()
	{
		// Picking the world map again while it is already shown does nothing, so the map is not
		// rebuilt.
		if (Account.CurrentMapMode == Account.MapModes.WORLD)
			return;
		SoundManager.ExecuteSoundEvent("MenuClick");
		Account.CurrentMapMode = Account.MapModes.WORLD;
		RebuildMap();
	}
	public void ShowBattleMenu()
	{
		SoundManager.ExecuteSoundEvent("MenuClick");
		BattleMenu.Show();
	}
	public void ShowChatMenu()
	{
		SoundManager.ExecuteSoundEvent("MenuClick");
		ChatMenu.Show();
	}
	public void ShowMainMenu()
	{
		SoundManager.ExecuteSoundEvent("MenuClick");
		MainMenu.Show();
	}

	#region Map Chest Code
	public void OnMapChestTapped(GameObject obj)
    {
		if (opened)
			return;
		opened = true;

		StartCoroutine(OpenMapChest(obj));
	}

	IEnumerator OpenMapChest(GameObject obj)
    {
		DisplayUtils.LoadUIParticle("ChestPoof", obj.transform.parent, obj.transform.localPosition, 0.35f, 0.5f);
		LeanTween.scale(obj, Vector3.zero, 0.1f).setEase(LeanTweenType.easeInBack);

		// The chest shrinks right away, the account open runs, and the object is destroyed after
		// two seconds.
		Account.OpenMapChest(obj.GetId() == 1);
		yield return new WaitForSeconds(2f);

		Destroy(obj);
	}
    #endregion

    #region Campaign Chest Code
	public void OnCampaignChestTapped(GameObject obj)
	{
		// A tap is refused while another chest is opening, for an ID of 0 (a locked chest), or
		// when the account says the chest cannot open.
		if (campaignChestOpening) return;
		var missionId = obj.GetId();
		if (missionId == 0) return;
		if (!Account.CanOpenCampaignChest(missionId)) return;
		StartCoroutine(OpenCampaignChest(obj));
	}

	IEnumerator OpenCampaignChest(GameObject obj)
	{
		// The flag covers the whole two-second sequence and is cleared only after the object is
		// destroyed.
		campaignChestOpening = true;
		DisplayUtils.LoadUIParticle("ChestPoof", obj.transform.parent, obj.transform.localPosition, 0.35f, 0.5f);
		LeanTween.scale(obj, Vector3.zero, 0.1f).setEase(LeanTweenType.easeInBack);

		Account.OpenCampaignChest(obj.GetId());
		yield return new WaitForSeconds(2f);

		Destroy(obj);
		campaignChestOpening = false;
	}
    #endregion
}

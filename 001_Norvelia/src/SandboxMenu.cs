/*
 * Lets the player set up a local practice battle and edit it. The battle-wide settings are AP and
 * round limits and an environment picked through a zone dropdown and a stage dropdown. Each player
 * in the list has a name, bot flag, AI type, boost, flag, team characters, horde characters and
 * equipment. Every edit goes straight into Account.account.SandboxData; Awake creates that data
 * with defaults when it is absent, and Hide saves it on exit. Each Show method switches to one
 * panel and records the player, character or item slot being edited in the target fields, which
 * the tap handlers read when a choice is confirmed or cancelled. Selector grids are filled by
 * cloning disabled templates, and each clone carries an id or guid that the handlers read back.
 * StartBattle turns a two-player setup into a battle request with fresh ids and recomputed stats.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

/// <summary>
/// Unity menu behaviour whose public fields are wired in the scene; the private target fields are
/// the shared state that ties each selector panel to the account, character or slot it edits.
/// </summary>
public class SandboxMenu : UI_Menu
{
	public LocalizedText Subtitle;

	/// <summary>
	/// Panel roots: each Show method turns on exactly one of these seven and turns the other six
	/// off.
	/// </summary>
	public GameObject BattleSettings;
	public GameObject AccountSettings;
	public GameObject HordeCharacterSettingsPanel;
	public GameObject SelectBattleBoostPanel;
	public GameObject SelectBattleFlagPanel;
	public GameObject SelectFighterPanel;
	public GameObject SelectItemPanel;
	public GameObject SelectItemInfoPanel;

	/// <summary>
	/// Text fields for the battle limits; their handlers parse, clamp and write the kept value back
	/// into the field.
	/// </summary>
	public InputField StartingAP;
	public InputField APPerRound;
	public InputField APLimit;
	public InputField RoundLimit;
	public Image HideDebugs;
	public Dropdown ZoneList;
	public Dropdown EnvironmentList;
	public GameObject StartBattleButton;
	public GameObject PlayerReq;

	public GameObject TeamGrid;
	public GameObject TeamTemplate;
	public Transform AddPlayerButton;

	public InputField PlayerName;
	public InputField PlayerMaxActiveCharacters;
	public InputField PlayerHordeSize;
	public Image PlayerIsBot;
	public RawImage PlayerFlagIcon;
	public RawImage PlayerBoostIcon;
	public Dropdown PlayerAIType;
	public GameObject PlayerInactiveCharacterInfo;

	public GameObject TeamCharacterGrid;
	public GameObject TeamCharacterTemplate;
	public GameObject HordeCharacterGrid;
	public GameObject HordeCharacterTemplate;
	public Transform AddTeamCharacterButton;
	public Transform AddHordeCharacterButton;
	public SandboxCharacter HordeCharacterSettings;

	public Transform BattleBoostGrid;
	public GameObject BattleBoostTemplate;

	public Transform BattleFlagGrid;
	public GameObject BattleFlagTemplate;

	public GameObject CharacterTemplate;
	public GameObject AbilityTemplate;
	public GameObject EvolutionTemplate;
	public GameObject SelectCharacter_Anchor;

	public Transform CharacterGrid;
	public Transform AbilityGrid;
	public Transform EvolutionGrid;

	public LocalizedText SelectCharacter_Name;
	public LocalizedText SelectCharacter_Health;
	public LocalizedText SelectCharacter_Power;
	public RawImage SelectCharacter_Race;
	public RawImage SelectCharacter_Image;

	public Transform ItemGrid;
	public GameObject ItemTemplate;

	public LocalizedText SelectItem_Name;
	public LocalizedText SelectItem_Keyword;
	public LocalizedText SelectItem_EffectDescription;
	public InputField SelectItem_Level;
	public Image SelectItem_Rarity;

	/// <summary>
	/// Set in Awake; Show and Hide check it to tell whether the menu is already open.
	/// </summary>
	public static SandboxMenu ActiveInstance;
	/// <summary>
	/// Player whose settings panel is open; the team, horde, boost, flag, AI, bot and name handlers
	/// all write to it.
	/// </summary>
	private BattleAccountModel targetAccount;
	private BattleCharacterModel targetCharacter;
	/// <summary>
	/// Index into the target character's EquippedITems that OnSelectItemTapped fills.
	/// </summary>
	private int targetItemSlot;
	/// <summary>
	/// Level shown for the selected item; the level buttons keep it within 0 to 10, and
	/// OnSelectItemTapped copies it into the ItemData it equips.
	/// </summary>
	private int targetItemLevel;
	private GameObject targetBoostNode;
	private GameObject targetFlagNode;
	private GameObject targetItemNode;
	private GameObject targetCharacterNode;
	/// <summary>
	/// First node made when the character grid is built; every opening of a character selector
	/// preselects it.
	/// </summary>
	private GameObject defaultCharacterSelection;
	/// <summary>
	/// 3D preview spawned by SetSelectedCharacter; it is destroyed before the next one loads, so
	/// only one preview exists at a time.
	/// </summary>
	private Transform activeCharacterModel;
	/// <summary>
	/// Evolution shown in the preview after SetSelectedCharacter applies its legendary and fallback
	/// rules; OnSelectCharacterTapped copies it to the character when that character has it.
	/// </summary>
	private int targetEvolution = 1;

	/// <summary>
	/// Tells the shared character and item selectors to return to the horde editor instead of the
	/// player settings; confirming a choice clears it.
	/// </summary>
	[HideInInspector]public bool selectingHordeCharacter;
	/// <summary>
	/// Maps each stage's display label to its prefab name, which is the value kept in
	/// SandboxData.PrefabName; the text before the first hyphen of a label groups stages into
	/// zones.
	/// </summary>
	private Dictionary<string, string> environmentCache;

	public static void Show()
	{
		// Opening is refused while an instance is live or a battle manager exists.
		if (SandboxMenu.ActiveInstance != null) { return; }
		if (BattleManager.Instance != null) { return; }

		UI_Menu.Display("SandboxMenu", true);
	}
	public static void Hide()
	{
		if (SandboxMenu.ActiveInstance == null){ return; }

		// Stores the sandbox data before the menu closes and the main menu returns.
		GameOperations.SaveSandboxData();

		SandboxMenu.ActiveInstance.Close();
		MainMenu.Show();
	}

    protected override void Awake()
    {
        base.Awake();

        SandboxMenu.ActiveInstance = this;

		//store environment ids and paths
		this.environmentCache = new Dictionary<string, string>();
		// Labels follow the pattern zone, hyphen, stage. Keys must be unique or Add throws, but
		// values may repeat. Both "Event - 7 Halloween" and "Raid - Fright Night 1" map to e27_1,
		// so when that prefab is stored, the zone search in Awake ends on the later Raid zone and
		// OnZoneSelected then picks "Raid - Fright Night 1".
		this.environmentCache.Add("Watchtower - 1", "e1_1");
		this.environmentCache.Add("Watchtower - 2", "e1_2");
		this.environmentCache.Add("Watchtower - 3", "e1_3");
		this.environmentCache.Add("Watchtower - 4", "e1_4");
		this.environmentCache.Add("Watchtower - 5", "e1_5");
		this.environmentCache.Add("Goblin Gulch - 1", "e2_1");
		this.environmentCache.Add("Goblin Gulch - 2", "e2_2");
		this.environmentCache.Add("Goblin Gulch - 3", "e2_3");
		this.environmentCache.Add("Goblin Gulch - 4", "e2_4");
		this.environmentCache.Add("Goblin Gulch - 5", "e2_5");
		this.environmentCache.Add("Crumbling Gate - 1", "e3_1");
		this.environmentCache.Add("Crumbling Gate - 2", "e3_2");
		this.environmentCache.Add("Crumbling Gate - 3", "e3_3");
		this.environmentCache.Add("Crumbling Gate - 4", "e3_4");
		this.environmentCache.Add("Crumbling Gate - 5", "e3_5");
		this.environmentCache.Add("Crossroads - 1", "e4_1");
		this.environmentCache.Add("Crossroads - 2", "e4_2");
		this.environmentCache.Add("Crossroads - 3", "e4_3");
		this.environmentCache.Add("Crossroads - 4", "e4_4");
		this.environmentCache.Add("Crossroads - 5", "e4_5");
		this.environmentCache.Add("Crossroads - 6", "e4_6");
		this.environmentCache.Add("Banditwood - 1", "e5_1");
		this.environmentCache.Add("Banditwood - 2", "e5_2");
		this.environmentCache.Add("Banditwood - 3", "e5_3");
		this.environmentCache.Add("Banditwood - 4", "e5_4");
		this.environmentCache.Add("Banditwood - 5", "e5_5");
		this.environmentCache.Add("Castle Ruin - 1", "e6_1");
		this.environmentCache.Add("Castle Ruin - 2", "e6_2");
		this.environmentCache.Add("Castle Ruin - 3", "e6_3");
		this.environmentCache.Add("Castle Ruin - 4", "e6_4");
		this.environmentCache.Add("Castle Ruin - 5", "e6_5");
		this.environmentCache.Add("Arena - 1 Lord Bot", "e7_1");
		this.environmentCache.Add("Arena - 2 Big Chief", "e8_1");
		this.environmentCache.Add("Arena - 3 Urmuk", "e9_1");
		this.environmentCache.Add("Arena - 4 Faceless Knight", "e10_1");
		this.environmentCache.Add("Arena - 5 Banditron", "e11_1");
		this.environmentCache.Add("Arena - 6 King Dragon", "e12_1");
		this.environmentCache.Add("Arena - 7 Night Town", "e13_1");
		this.environmentCache.Add("Arena - 8 Winter Holiday", "e25_1");
		this.environmentCache.Add("Event - 1 Wolf", "e14_1");
		this.environmentCache.Add("Event - 2 Orc", "e15_1");
		this.environmentCache.Add("Event - 3 Wasteland", "e16_1");
		this.environmentCache.Add("Event - 4 Dragons", "e17_1");
		this.environmentCache.Add("Event - 5 Beastmaster", "e18_1");
		this.environmentCache.Add("Event - 6 Robots", "e19_1");
		this.environmentCache.Add("Event - 7 Halloween", "e27_1");
		this.environmentCache.Add("Event - 8 Pirates", "e24_1");
		this.environmentCache.Add("Draft - Colisseum 1", "e21_1");
		this.environmentCache.Add("Draft - Colisseum 2", "e21_2");
		this.environmentCache.Add("Draft - Colisseum 3", "e21_3");
		this.environmentCache.Add("Raid - Sinking Temple 1", "e22_1");
		this.environmentCache.Add("Raid - Sinking Temple 2", "e22_2");
		this.environmentCache.Add("Raid - Sinking Temple 3", "e22_3");
		this.environmentCache.Add("Raid - Sinking Temple 4", "e22_4");
		this.environmentCache.Add("Raid - War Machine 1", "e23_1");
		this.environmentCache.Add("Raid - War Machine 2", "e23_2");
		this.environmentCache.Add("Raid - War Machine 3", "e23_3");
		this.environmentCache.Add("Raid - Fright Night 1", "e27_1");
		this.environmentCache.Add("Raid - Fright Night 2", "e27_2");
		this.environmentCache.Add("Raid - Fright Night 3", "e20_1");
		this.environmentCache.Add("Tutorial - Ruined Castle", "e26_1");
		this.environmentCache.Add("Test - test01", "e28_1");
		this.environmentCache.Add("Test - test02", "e28_2");
		this.environmentCache.Add("Test - test03", "e28_3");

		//create starter sandbox data
		if (Account.account.SandboxData == null)
		{
			// Must run after the cache is filled, because the default prefab name is read from it.
			this.CreateDefaultSandboxData();
		}

		//set default settings
		this.BattleSettings.SetActive(false);
		this.AccountSettings.SetActive(false);
		this.HordeCharacterSettingsPanel.SetActive(false);
		this.SelectBattleBoostPanel.SetActive(false);
		this.SelectBattleFlagPanel.SetActive(false);
		this.SelectFighterPanel.SetActive(false);
		this.SelectItemPanel.SetActive(false);
		this.TeamTemplate.SetActive(false);
		this.TeamCharacterTemplate.SetActive(false);
		this.HordeCharacterTemplate.SetActive(false);
		this.BattleBoostTemplate.SetActive(false);
		this.BattleFlagTemplate.SetActive(false);
		this.CharacterTemplate.SetActive(false);
		this.AbilityTemplate.SetActive(false);
		this.EvolutionTemplate.SetActive(false);
		this.ItemTemplate.SetActive(false);

		//hide the selected character
		this.SelectCharacter_Image.SetAlpha(0f);

		//find our battlefield and stage
		int i = 0;
		this.ZoneList.options = new List<Dropdown.OptionData>();
		foreach (string zone in this.environmentCache.Keys)
		{
			// Split('-')[0] keeps the trailing space, so "Goblin Gulch - 3" yields "Goblin Gulch
			// ". OnZoneSelected splits the same way, so the comparison still matches. Each zone is
			// added once, in the order it is first seen.
			string zonename = zone.Split('-')[0];
			if (!this.ZoneList.options.Any(d => d.text == zonename))
			{
				this.ZoneList.options.Add(new Dropdown.OptionData(zonename));
			}
			// i records the zone index of the stored prefab. If no label matches, zone 0 stays
			// selected, and OnZoneSelected then overwrites PrefabName with a stage from that zone.
			if (this.environmentCache[zone] == Account.account.SandboxData.PrefabName)
			{
				i = this.ZoneList.options.Count - 1;
			}
		}
		this.ZoneList.value = i;
		this.ZoneList.RefreshShownValue();
		// Fills the stage list for the chosen zone and writes the chosen stage back to PrefabName
		// through OnEnvironmentSelected.
		this.OnZoneSelected();

		this.APLimit.text = Account.account.SandboxData.APLimit.ToString();
		this.APPerRound.text = Account.account.SandboxData.APPerRound.ToString();
		this.StartingAP.text = Account.account.SandboxData.StartingAP.ToString();
		this.RoundLimit.text = Account.account.SandboxData.RoundLimit.ToString();

		//reset the item info panel
		this.SetSelectedItem(0);

		// Opening the battle panel also builds the player grid, which decides whether the start
		// button shows.
		this.ShowBattleSettings();
	}

	/// <summary>
	/// Opens the battle settings panel and rebuilds the player list from SandboxData.
	/// </summary>
	public void ShowBattleSettings()
	{
		this.AccountSettings.SetActive(false);
		this.BattleSettings.SetActive(true);
		this.SelectFighterPanel.SetActive(false);
		this.SelectBattleBoostPanel.SetActive(false);
		this.SelectBattleFlagPanel.SetActive(false);
		this.SelectItemPanel.SetActive(false);
		this.HordeCharacterSettingsPanel.SetActive(false);

		this.Subtitle.SetText("- Battle Settings");

		// Turned on here, but the UpdatePlayerGrid call right after sets its final state from the
		// player count.
		this.StartBattleButton.SetActive(true);

		this.UpdatePlayerGrid();
	}
	/// <summary>
	/// Opens the player editor for account and makes it the target of later edits; the team and
	/// horde grids are rebuilt from its lists on every call.
	/// </summary>
	public void ShowAccountSettings(BattleAccountModel account)
	{
		this.AccountSettings.SetActive(true);
		this.BattleSettings.SetActive(false);
		this.SelectFighterPanel.SetActive(false);
		this.SelectBattleBoostPanel.SetActive(false);
		this.SelectBattleFlagPanel.SetActive(false);
		this.SelectItemPanel.SetActive(false);
		this.HordeCharacterSettingsPanel.SetActive(false);

		this.targetAccount = account;

		this.Subtitle.SetText("- Player Settings");

		// A null horde list is replaced so the horde grid and OnAddHordeCharacterTapped can
		// iterate and add to it.
		if (this.targetAccount.Team.HordeCharacters == null)
		{
			this.targetAccount.Team.HordeCharacters = new List<BattleCharacterModel>();
		}

		//settings
		this.PlayerName.text = account.Name;
		this.PlayerIsBot.enabled = account.IsBot;
		this.PlayerMaxActiveCharacters.text = account.Team.MaximumActiveCharacters.ToString(); 
		this.PlayerHordeSize.text = account.Team.HordeCounter.ToString();

		//ai
		int i = 0;
		// Options are rebuilt from the AITypes enum names each time, in declaration order.
		this.PlayerAIType.options = new List<Dropdown.OptionData>();
		foreach (string aiType in Enum.GetNames(typeof(AITypes)).ToList())
		{
			if (aiType == account.AIType.ToString())
			{
				// The index is read before the Add, so it is the position of the matching name: if
				// the account's type is the third name, i is 2. With no match the first name stays
				// selected.
				i = this.PlayerAIType.options.Count;
			}
			this.PlayerAIType.options.Add(new Dropdown.OptionData(aiType));
		}
		this.PlayerAIType.value = i;
		this.PlayerAIType.RefreshShownValue();

		//boost and flag
		DisplayUtils.SetBattleBoostIcon(account.BattleBoostID, this.PlayerBoostIcon);
		DisplayUtils.SetBattleFlagIcon(account.BattleFlagID, this.PlayerFlagIcon);

		//lists
		this.UpdateTeamGrid();
		this.UpdateHordeGrid();
	}
	/// <summary>
	/// Opens the character picker for character, which the caller has already added to the team;
	/// OnSelectCharacterTapped later writes the chosen id and evolution into it.
	/// </summary>
	public void ShowCharacterSelector(BattleCharacterModel character)
	{
		this.AccountSettings.SetActive(false);
		this.BattleSettings.SetActive(false);
		this.SelectFighterPanel.SetActive(true);
		this.SelectBattleBoostPanel.SetActive(false);
		this.SelectBattleFlagPanel.SetActive(false);
		this.SelectItemPanel.SetActive(false);
		this.HordeCharacterSettingsPanel.SetActive(false);

		this.targetCharacter = character;
		this.targetCharacterNode = null;

		this.Subtitle.SetText("- Character Selector");

		// The grid is built only while it holds at most one child, so later visits reuse its
		// nodes. Only characters whose LinkedFighterId is 0 are listed.
		if (this.CharacterGrid.childCount <= 1)
		{
			IEnumerable<int> ids = GameMetadata.Characters.Values.Where(c => c.LinkedFighterId == 0).Select(c => c.CharacterID);
			foreach (int id in ids)
			{
				Transform characterNode = this.CreateCharacterNode(id);
				if (this.defaultCharacterSelection == null)
				{
					this.defaultCharacterSelection = characterNode.gameObject;
				}
			}
		}

		// targetCharacterNode was just cleared, so this tap always selects the default node and
		// loads its preview rather than returning early.
		if (this.defaultCharacterSelection != null)
		{
			this.OnCharacterNodeTapped(this.defaultCharacterSelection);
		}
	}
	/// <summary>
	/// Same as ShowCharacterSelector, except that it sets the horde flag so confirming or
	/// cancelling returns to the horde editor.
	/// </summary>
	public void ShowHordeCharacterSelector(BattleCharacterModel character)
	{
		this.AccountSettings.SetActive(false);
		this.BattleSettings.SetActive(false);
		this.SelectFighterPanel.SetActive(true);
		this.SelectBattleBoostPanel.SetActive(false);
		this.SelectBattleFlagPanel.SetActive(false);
		this.SelectItemPanel.SetActive(false);
		this.HordeCharacterSettingsPanel.SetActive(false);

		this.selectingHordeCharacter = true;
		this.targetCharacter = character;
		this.targetCharacterNode = null;

		this.Subtitle.SetText("- Character Selector");

		if (this.CharacterGrid.childCount <= 1)
		{
			IEnumerable<int> ids = GameMetadata.Characters.Values.Where(c => c.LinkedFighterId == 0).Select(c => c.CharacterID);
			foreach (int id in ids)
			{
				Transform characterNode = this.CreateCharacterNode(id);
				if (this.defaultCharacterSelection == null)
				{
					this.defaultCharacterSelection = characterNode.gameObject;
				}
			}
		}

		if (this.defaultCharacterSelection != null)
		{
			this.OnCharacterNodeTapped(this.defaultCharacterSelection);
		}
	}
	/// <summary>
	/// Opens the boost picker; OnSelectBattleBoostTapped writes the chosen id to targetAccount.
	/// </summary>
	public void ShowBattleBoostSelector()
	{
		this.AccountSettings.SetActive(false);
		this.BattleSettings.SetActive(false);
		this.SelectFighterPanel.SetActive(false);
		this.SelectBattleBoostPanel.SetActive(true);
		this.SelectBattleFlagPanel.SetActive(false);
		this.SelectItemPanel.SetActive(false);
		this.HordeCharacterSettingsPanel.SetActive(false);

		this.Subtitle.SetText("- Battle Boost Selector");

		this.targetBoostNode = null;

		if (this.BattleBoostGrid.childCount <= 1)
		{
			// Node id 0 is added before the metadata ids; it matches the BattleBoostID of 0 that
			// CreateDefaultPlayerData gives new players.
			this.CreateBattleBoostNode(0);
			foreach (int id in GameMetadata.BattleBoosts.Keys)
			{
				this.CreateBattleBoostNode(id);
			}
		}
	}
	/// <summary>
	/// Unlike the boost picker, this adds no id 0 node: only flags present in metadata are offered.
	/// </summary>
	public void ShowBattleFlagSelector()
	{
		this.AccountSettings.SetActive(false);
		this.BattleSettings.SetActive(false);
		this.SelectFighterPanel.SetActive(false);
		this.SelectBattleBoostPanel.SetActive(false);
		this.SelectBattleFlagPanel.SetActive(true);
		this.SelectItemPanel.SetActive(false);
		this.HordeCharacterSettingsPanel.SetActive(false);

		this.Subtitle.SetText("- Battle Flag Selector");

		this.targetFlagNode = null;

		if (this.BattleFlagGrid.childCount <= 1)
		{
			foreach (int id in GameMetadata.BattleFlags.Keys)
			{
				this.CreateBattleFlagNode(id);
			}
		}
	}
	/// <summary>
	/// Opens the item picker for one equipment slot of character, remembering the slot for
	/// OnSelectItemTapped.
	/// </summary>
	public void ShowItemSelector(BattleCharacterModel character, int slot)
	{
		this.AccountSettings.SetActive(false);
		this.BattleSettings.SetActive(false);
		this.SelectFighterPanel.SetActive(false);
		this.SelectBattleBoostPanel.SetActive(false);
		this.SelectBattleFlagPanel.SetActive(false);
		this.SelectItemPanel.SetActive(true);
		this.HordeCharacterSettingsPanel.SetActive(false);

		this.targetCharacter = character;
		this.targetItemSlot = slot;
		this.targetItemNode = null;

		this.Subtitle.SetText("- Equipment Selector");

		if (this.ItemGrid.childCount <= 1)
		{
			// Node 0 comes first; tapping it calls SetSelectedItem(0), which hides the info panel
			// unless 0 is an item id.
			this.CreateItemNode(0);

			List<Item> items = GameMetadata.Items.Values.ToList();
			// Sorted by Quality from highest to lowest, because y is compared with x.
			items.Sort((Item x, Item y) => y.Quality.CompareTo(x.Quality));

			foreach (Item item in items)
			{
				if (item == null)
				{
					continue;
				}

				this.CreateItemNode(item.ID);
			}
		}
	}
	/// <summary>
	/// Shows the horde character panel; HordeCharacterSettings is given character itself to edit.
	/// </summary>
	public void ShowHordeCharacterEditor(BattleCharacterModel character)
	{
		this.AccountSettings.SetActive(false);
		this.BattleSettings.SetActive(false);
		this.SelectFighterPanel.SetActive(false);
		this.SelectBattleBoostPanel.SetActive(false);
		this.SelectBattleFlagPanel.SetActive(false);
		this.SelectItemPanel.SetActive(false);
		this.HordeCharacterSettingsPanel.SetActive(true);

		this.HordeCharacterSettings.Set(character, true);
	}

	/// <summary>
	/// Rebuilds the player cards and gates the start button. One player shows the minimum notice,
	/// three or more show the limit notice, and exactly two hide the notice and show the button.
	/// </summary>
	private void UpdatePlayerGrid()
	{
		// Every child but the add button is removed; the button is then moved last so it follows
		// the new cards.
		this.DestroyImmediateChildren(this.TeamGrid, new List<GameObject>() { AddPlayerButton.gameObject });
		foreach (var player in Account.account.SandboxData.Players.Values)
		{
			this.CreatePlayerNode(player);
		}
		this.AddPlayerButton.SetAsLastSibling();

		if(Account.account.SandboxData.Players.Count < 2)
		{
			this.PlayerReq.SetActive(true);
			this.PlayerReq.GetComponent<LocalizedText>().SetText("* Minimum 2 Players required to begin a battle.");
			this.StartBattleButton.SetActive(false);
		}
		else if(Account.account.SandboxData.Players.Count > 2)
		{
			this.PlayerReq.SetActive(true);
			this.PlayerReq.GetComponent<LocalizedText>().SetText("* Sandbox currently only supports 2 player battles.");
			this.StartBattleButton.SetActive(false);
		}
		else
		{
			this.PlayerReq.SetActive(false);
			this.StartBattleButton.SetActive(true);
		}
	}
	/// <summary>
	/// Rebuilds the team list, marking characters active until their running size total exceeds
	/// MaximumActiveCharacters.
	/// </summary>
	private void UpdateTeamGrid()
	{
		this.DestroyImmediateChildren(this.TeamCharacterGrid, new List<GameObject>() { AddTeamCharacterButton.gameObject });

		int activeSize = 0;
		bool anyInactive = false;
		foreach (var member in this.targetAccount.Team.Characters)
		{
			// With a maximum of 3 and sizes 1, 2, 1, the totals are 1 and 3 (active) and then 4
			// (inactive). As long as no size is negative, every character after the first inactive
			// one is inactive too.
			activeSize += GameMetadata.Characters[member.CharacterID].Size;
			if (activeSize <= this.targetAccount.Team.MaximumActiveCharacters)
			{
				this.CreateTeamCharacterNode(member, true);
			}
			else
			{
				anyInactive = true;
				this.CreateTeamCharacterNode(member, false);
			}
		}
		this.AddTeamCharacterButton.SetAsLastSibling();

		// The inactive notice shows only when at least one character went over the limit.
		this.PlayerInactiveCharacterInfo.SetActive(anyInactive);
	}
	private void UpdateHordeGrid()
	{
		this.DestroyImmediateChildren(this.HordeCharacterGrid, new List<GameObject>() { AddHordeCharacterButton.gameObject });
		foreach (var member in this.targetAccount.Team.HordeCharacters)
		{
			this.CreateHordeCharacterNode(member);
		}
		this.AddHordeCharacterButton.SetAsLastSibling();
	}
	/// <summary>
	/// Loads the preview, stats, ability icons and evolution buttons for one character at one
	/// evolution.
	/// </summary>
	private void SetSelectedCharacter(int characterId, int evolution = 1)
	{
		if (this.activeCharacterModel != null)
		{
			GameObject.Destroy(this.activeCharacterModel.gameObject);
		}
		// Ability icons are cleared except SelectCharacter_Anchor, and all evolution buttons are
		// cleared before new ones are made.
		this.DestroyImmediateChildren(this.AbilityGrid.gameObject, new List<GameObject>() { this.SelectCharacter_Anchor });
		this.DestroyImmediateChildren(this.EvolutionGrid.gameObject);

		Character character = GameMetadata.Characters[characterId];
		// Legendary characters never show evolution 1, so asking for 1 gives 2. A missing
		// evolution falls back to 2 for legendaries and 1 for others, so a non-legendary asked for
		// an evolution 4 it lacks shows 1.
		if (character.GetEvolution(evolution) == null || (character.Rarity == CharacterRarity.Legendary && evolution == 1))
		{
			evolution = character.Rarity == CharacterRarity.Legendary ? 2 : 1;
		}

		this.targetEvolution = evolution;

		//display character info
		this.SelectCharacter_Name.SetText(character.GetName(evolution));
		// Stats are shown at level 1 with multiplier 0 and no items, so they ignore the target
		// character's level and gear.
		this.SelectCharacter_Health.SetText(character.GetHealth(1, evolution, 0f, null).ToString());
		this.SelectCharacter_Power.SetText(character.GetPower(1, evolution, 0f, null).ToString());
		DisplayUtils.SetCharacterRaceIcon(characterId, this.SelectCharacter_Race);
		// The preview is made visible after loading; Awake sets its alpha to 0 until the first
		// character is chosen.
		this.activeCharacterModel = DisplayUtils.LoadUICharacter(this.SelectCharacter_Image, characterId, evolution, 1, 1f, false, "unlock", null);
		this.SelectCharacter_Image.SetAlpha(1f);

		//create ability buttons
		foreach (Ability ability in character.GetAbilities(evolution))
		{
			this.CreateAbilityNode(ability.ID);
		}

		//create evolution buttons
		foreach (int et in character.Evolutions.Keys)
		{
			// The evolution 1 button is left out for legendaries, matching the fallback above.
			if (character.Rarity == CharacterRarity.Legendary && et == 1)
			{
				continue;
			}

			this.CreateEvolutionButton(et, evolution == et);
		}
	}
	/// <summary>
	/// Shows item info for itemId at level. An id not in metadata, such as the 0 node, hides the
	/// panel and leaves targetItemLevel as it was.
	/// </summary>
	private void SetSelectedItem(int itemId, int level = 0)
	{
		if (!GameMetadata.Items.ContainsKey(itemId))
		{
			this.SelectItemInfoPanel.SetActive(false);
			return;
		}

		this.SelectItemInfoPanel.SetActive(true);

		Item item = GameMetadata.Items[itemId];
		ItemData data = new ItemData(itemId, level);

		this.targetItemLevel = level;

		this.SelectItem_Name.SetText(data.GetLocalizedName());
		this.SelectItem_Keyword.SetText(Localization.GetString(item.KeywordId));
		this.SelectItem_EffectDescription.SetText(data.GetLocalizedDescription());
		this.SelectItem_Level.text = level.ToString();
		DisplayUtils.SetItemQualityIcon(itemId, this.SelectItem_Rarity);
	}

	/// <summary>
	/// Clones the player card template and binds it to player. All the create methods below follow
	/// this pattern: clone, enable, parent to the template's parent, copy local position and scale,
	/// then bind data.
	/// </summary>
	private Transform CreatePlayerNode(BattleAccountModel player)
	{
		GameObject obj = GameObject.Instantiate(this.TeamTemplate);
		obj.SetActive(true);

		Transform target = obj.transform;
		Transform anchor = this.TeamTemplate.transform;

		target.transform.SetParent(anchor.parent);
		target.transform.localPosition = anchor.localPosition;
		target.transform.localScale = anchor.localScale;

		obj.GetComponent<SandboxAccount>().Set(player);

		return target;
	}
	private Transform CreateTeamCharacterNode(BattleCharacterModel character, bool isActive)
	{
		GameObject obj = GameObject.Instantiate(this.TeamCharacterTemplate);
		obj.SetActive(true);

		Transform target = obj.transform;
		Transform anchor = this.TeamCharacterTemplate.transform;

		target.transform.SetParent(anchor.parent);
		target.transform.localPosition = anchor.localPosition;
		target.transform.localScale = anchor.localScale;

		obj.GetComponent<SandboxCharacter>().Set(character, false, isActive);

		return target;
	}
	private Transform CreateHordeCharacterNode(BattleCharacterModel character)
	{
		GameObject obj = GameObject.Instantiate(this.HordeCharacterTemplate);
		obj.SetActive(true);

		Transform target = obj.transform;
		Transform anchor = this.HordeCharacterTemplate.transform;

		target.transform.SetParent(anchor.parent);
		target.transform.localPosition = anchor.localPosition;
		target.transform.localScale = anchor.localScale;

		obj.GetComponentInChildren<SandboxAccountTeamCharacter>().Set(character);
		// The guid tag lets OnEditHordeCharacterTapped find the model behind the tapped node.
		obj.SetGuid(character.BattleCharacterGuid);

		return target;
	}
	private Transform CreateCharacterNode(int id)
	{
		GameObject obj = GameObject.Instantiate(this.CharacterTemplate);
		obj.SetActive(true);

		Transform target = obj.transform;
		Transform anchor = this.CharacterTemplate.transform;

		target.SetParent(anchor.parent);
		target.localPosition = anchor.localPosition;
		target.localScale = anchor.localScale;

		// SetId stores the value that GetId reads back in the tap handlers.
		obj.SetId(id);
		// The icon uses evolution 2 for legendaries and 1 otherwise, matching
		// SetSelectedCharacter's rule.
		DisplayUtils.SetCharacterIcon(id, GameMetadata.Characters[id].Rarity == CharacterRarity.Legendary ? 2 : 1, target.GetComponentInChildren<RawImage>());

		return target;
	}
	private Transform CreateBattleBoostNode(int id)
	{
		GameObject obj = GameObject.Instantiate(this.BattleBoostTemplate);
		obj.SetActive(true);

		Transform target = obj.transform;
		Transform anchor = this.BattleBoostTemplate.transform;

		target.SetParent(anchor.parent);
		target.localPosition = anchor.localPosition;
		target.localScale = anchor.localScale;

		obj.SetId(id);
		DisplayUtils.SetBattleBoostIcon(id, target.GetComponentInChildren<RawImage>());

		return target;
	}
	private Transform CreateBattleFlagNode(int id)
	{
		GameObject obj = GameObject.Instantiate(this.BattleFlagTemplate);
		obj.SetActive(true);

		Transform target = obj.transform;
		Transform anchor = this.BattleFlagTemplate.transform;

		target.SetParent(anchor.parent);
		target.localPosition = anchor.localPosition;
		target.localScale = anchor.localScale;

		obj.SetId(id);
		DisplayUtils.SetBattleFlagIcon(id, target.GetComponentInChildren<RawImage>());

		return target;
	}
	private Transform CreateItemNode(int id)
	{
		GameObject obj = GameObject.Instantiate(this.ItemTemplate);
		obj.SetActive(true);

		Transform target = obj.transform;
		Transform anchor = this.ItemTemplate.transform;

		target.transform.SetParent(anchor.parent);
		target.transform.localPosition = anchor.localPosition;
		target.transform.localScale = anchor.localScale;

		obj.SetId(id);
		DisplayUtils.SetItemIcon(id, target.GetComponentInChildren<RawImage>());

		return target;
	}
	private Transform CreateAbilityNode(int id)
	{
		GameObject obj = GameObject.Instantiate(this.AbilityTemplate);
		obj.SetActive(true);

		Transform target = obj.transform;
		Transform anchor = this.AbilityTemplate.transform;

		target.transform.SetParent(anchor.parent);
		target.transform.localPosition = anchor.localPosition;
		target.transform.localScale = anchor.localScale;

		obj.SetId(id);
		DisplayUtils.SetAbilityIcon(id, target.GetComponentInChildren<RawImage>());

		return target;
	}
	private Transform CreateEvolutionButton(int id, bool selected = false)
	{
		GameObject obj = GameObject.Instantiate(this.EvolutionTemplate);
		obj.SetActive(true);

		Transform target = obj.transform;
		Transform anchor = this.EvolutionTemplate.transform;

		target.transform.SetParent(anchor.parent);
		target.transform.localPosition = anchor.localPosition;
		target.transform.localScale = anchor.localScale;

		obj.SetId(id);
		obj.GetComponentInChildren<LocalizedText>().SetText(id.ToString());
		// The selected evolution shows fully opaque and the others at half alpha.
		obj.GetComponent<Image>().SetAlpha(selected ? 1f : 0.5f);

		return target;
	}

	/// <summary>
	/// Removes the player by ID and rebuilds the list, which re-checks the two-player rule.
	/// </summary>
	public void RemovePlayer(BattleAccountModel player)
	{
		Account.account.SandboxData.Players.Remove(player.ID);
		this.UpdatePlayerGrid();
	}
	public void RemoveCharacterFromTeam(BattleCharacterModel character)
	{
		this.targetAccount.Team.Characters.Remove(character);
		this.UpdateTeamGrid();
	}
	public void RemoveHordeCharacter(BattleCharacterModel character)
	{
		this.targetAccount.Team.HordeCharacters.Remove(character);
		this.UpdateHordeGrid();
	}
	/// <summary>
	/// Builds a first sandbox: AP limit 10, 1 AP per round, 0 starting AP, 100 rounds and two
	/// default players. Only the first player is human, so the start button shows at once.
	/// </summary>
	private void CreateDefaultSandboxData()
	{
		BattleDataModel data = new BattleDataModel();
		data.APLimit = 10;
		data.APPerRound = 1;
		data.Players = new Dictionary<int, BattleAccountModel>();
		// Uses the first key the cache enumerates, so the cache must be filled before this runs,
		// hence the order in Awake.
		data.PrefabName = this.environmentCache[this.environmentCache.Keys.First()];
		data.RoundLimit = 100;
		data.StartingAP = 0;

		BattleAccountModel p1 = this.CreateDefaultPlayerData();
		BattleAccountModel p2 = this.CreateDefaultPlayerData();
		p1.IsBot = false;
		data.Players.Add(p1.ID, p1);
		data.Players.Add(p2.ID, p2);

		Account.account.SandboxData = data;
	}
	/// <summary>
	/// Default player: a bot with Basic AI, flag 1, boost 0, one default character, up to 3 active
	/// characters and an empty horde.
	/// </summary>
	private BattleAccountModel CreateDefaultPlayerData()
	{
		BattleAccountModel player = new BattleAccountModel();
		player.AccountLevel = 1;
		player.AIType = AITypes.Basic;
		player.AllyId = 0;
		player.BattleBoostConsumed = false;
		player.BattleBoostsConsumed = new List<int>();
		player.BattleBoostID = 0;
		player.BattleFlagID = 1;
		// The random id becomes the Players key; a repeated id would make Dictionary.Add throw.
		player.ID = MathUtils.GetRandomInt(1, 99999999);
		player.IsBot = true;
		player.Name = Localization.GetString(5157);
		player.NameLanguageId = Localization.CurrentLanguage;
		player.Rating = 0;
		player.StoredAP = 0;
		player.Team = new BattleTeamModel();
		player.Team.Characters = new List<BattleCharacterModel>();
		player.Team.Characters.Add(this.CreateDefaultCharacterData());
		player.Team.HordeCharacters = new List<BattleCharacterModel>();
		player.Team.HordeCounter = 0;
		player.Team.MaximumActiveCharacters = 3;
		player.Team.Owner = -1;
		player.Team.Transforms = new List<BattleCharacterModel>();
		player.Trophies = 0;

		return player;
	}
	/// <summary>
	/// Each character gets a new guid so horde nodes can be matched back to it; it starts as
	/// character 1 at evolution 1 and level 1.
	/// </summary>
	private BattleCharacterModel CreateDefaultCharacterData()
	{
		return new BattleCharacterModel()
		{
			ActiveSkinPackage = 1,
			BattleCharacterGuid = Guid.NewGuid(),
			CharacterID = 1,
			OriginalCharacterID = 1,
			Evolution = 1,
			Level = 1,
			StatusEffects = new List<BattleStatusEffectModel>(),
			EquippedITems = new List<ItemData>()
		};
	}

	/// <summary>
	/// Turns the sandbox setup into a battle request; any player count other than two returns
	/// without feedback.
	/// </summary>
	private void StartBattle()
	{
		BattleDataModel battle = Account.account.SandboxData.Duplicate();
		if (battle.Players.Count != 2)
		{
			return;
		}

		// The first pass only finds out whether any human player exists.
		bool hasMainPlayer = false;
		foreach (var player in battle.Players.Values)
		{
			if (!player.IsBot)
			{
				hasMainPlayer = true;
			}
		}

		Dictionary<int, BattleAccountModel> players = new Dictionary<int, BattleAccountModel>();
		bool assignedMainPlayer = false;
		foreach (var player in battle.Players.Values)
		{
			// The first human player, or the first player when all are bots, takes the local
			// account id and the active team. Any further human player plays as a bot.
			if (!assignedMainPlayer && (!player.IsBot || !hasMainPlayer))
			{
				assignedMainPlayer = true;
				hasMainPlayer = true;
				player.ID = Account.AccountID;
				battle.ActiveTeamId = Account.AccountID;
			}
			else
			{
				// Players other than the main one get a negative random id and are forced to be
				// bots.
				player.ID = MathUtils.GetRandomInt(1, 999999) * -1;
				player.IsBot = true;
			}
			players.Add(player.ID, player);
		}
		// A new dictionary is needed because the keys must follow the rewritten IDs. With two
		// humans, the first gets Account.AccountID and the active team, and the second becomes a
		// bot with a negative id. With two bots, the first still takes AccountID but stays a bot.
		battle.Players = players;

		foreach (var player in battle.Players.Values)
		{
			foreach (var character in player.Team.Characters)
			{
				character.OriginalCharacterID = character.CharacterID;
				// Drops the null padding left by OnSelectItemTapped and any item id missing from
				// metadata, before stats are computed from the remaining items.
				character.EquippedITems = character.EquippedITems.Where(e => e != null && GameMetadata.Items.ContainsKey(
					e.ItemId)).ToList();

				// Health and Power are recomputed from level, evolution, multiplier and gear so
				// they reflect the edits made in this menu.
				character.Health = GameMetadata.Characters[character.CharacterID].GetHealth(character.Level, character.Evolution, character.
					BaseStatMultiplier, character.EquippedITems);
				character.Power = GameMetadata.Characters[character.CharacterID].GetPower(character.Level, character.Evolution, character.BaseStatMultiplier, character.EquippedITems);
			}
			// Horde characters get the same preparation as team characters.
			foreach (var character in player.Team.HordeCharacters)
			{
				character.OriginalCharacterID = character.CharacterID;
				character.EquippedITems = character.EquippedITems.Where(e => e != null && GameMetadata.Items.ContainsKey(
					e.ItemId)).ToList();

				character.Health = GameMetadata.Characters[character.CharacterID].GetHealth(character.Level, character.Evolution, character.
					BaseStatMultiplier, character.EquippedITems);
				character.Power = GameMetadata.Characters[character.CharacterID].GetPower(character.Level, character.Evolution, character.BaseStatMultiplier, character.EquippedITems);
			}
		}

		// Battle state starts at AP, round and turn zero, with no shot clock, mission -1, a fresh
		// guid and a random seed.
		battle.BattleGuid = Guid.NewGuid();
		battle.BattleType = BattleTypes.Sandbox;
		battle.CurrentAP = 0;
		battle.CurrentRoundNumber = 0;
		battle.CurrentTurnNumber = 0;
		battle.Difficulty = 0;
		battle.HasShotClock = false;
		battle.MissionID = -1;
		battle.RNGCounter = 0;
		battle.Seed = MathUtils.GetRandomInt(0, 1000000);

		// The wait screen opens before the request; this method does not close it.
		ModalWaitScreen.Show(Localization.GetString(130), true);

		//save shortly before starting the battle
		GameOperations.SaveSandboxData();
		GameOperations.RequestSandboxBattle(battle);
	}

	/// <summary>
	/// Turns every child Image named "Border" on or off; a null obj does nothing.
	/// </summary>
	private void SetButtonSelected(GameObject obj, bool isSelected)
	{
		if (obj == null)
		{
			return;
		}

		foreach (var image in obj.GetComponentsInChildren<Image>())
		{
			if (image.name == "Border")
			{
				image.enabled = isSelected;
			}
		}
	}
	/// <summary>
	/// Rebuilds the stage list for the zone shown in ZoneList. It preselects the stored prefab's
	/// stage, or the first stage when none matches, then writes the result back through
	/// OnEnvironmentSelected.
	/// </summary>
	public void OnZoneSelected()
	{
		//find target stage
		this.EnvironmentList.options = new List<Dropdown.OptionData>();
		string option = this.ZoneList.options[this.ZoneList.value].text;
		int i = 0;
		foreach (string zone in this.environmentCache.Keys.ToList())
		{
			if (zone.Split('-')[0] == option)
			{
				this.EnvironmentList.options.Add(new Dropdown.OptionData(zone));
				if (this.environmentCache[zone] == Account.account.SandboxData.PrefabName)
				{
					i = this.EnvironmentList.options.Count - 1;
				}
			}
		}
		this.EnvironmentList.value = i;
		this.EnvironmentList.RefreshShownValue();
		this.OnEnvironmentSelected();
	}
	public void OnEnvironmentSelected()
	{
		// The selected label is looked up in the cache to get its prefab name.
		Account.account.SandboxData.PrefabName = this.environmentCache[this.EnvironmentList.options[this.EnvironmentList.value].text];
	}
	/// <summary>
	/// Parses the field, clamps to 1 to 999 and writes the kept value back: 0 becomes 1 and 5000
	/// becomes 999. Convert.ToInt32 throws FormatException on non-numeric text, leaving the stored
	/// value unchanged.
	/// </summary>
	public void OnSetAPLimit()
	{
		int value = Convert.ToInt32(this.APLimit.text);
		Account.account.SandboxData.APLimit = Math.Min(999, Math.Max(1, value));

		this.APLimit.text = Account.account.SandboxData.APLimit.ToString();
	}
	/// <summary>
	/// Step buttons add adjustment and clamp in the same way, so 999 plus 1 stays 999.
	/// </summary>
	public void OnModifyAPLimit(int adjustment)
	{
		Account.account.SandboxData.APLimit = Math.Min(999, Math.Max(1, Account.account.SandboxData.APLimit + adjustment));

		this.APLimit.text = Account.account.SandboxData.APLimit.ToString();
	}
	/// <summary>
	/// AP per round may be 0, so its lower bound is 0 rather than 1.
	/// </summary>
	public void OnSetAPPerRound()
	{
		int value = Convert.ToInt32(this.APPerRound.text);
		Account.account.SandboxData.APPerRound = Math.Min(999, Math.Max(0, value));

		this.APPerRound.text = Account.account.SandboxData.APPerRound.ToString();
	}
	public void OnModifyAPPerRound(int adjustment)
	{
		Account.account.SandboxData.APPerRound = Math.Min(999, Math.Max(0, Account.account.SandboxData.APPerRound + adjustment));

		this.APPerRound.text = Account.account.SandboxData.APPerRound.ToString();
	}
	/// <summary>
	/// The round limit keeps a minimum of 1.
	/// </summary>
	public void OnSetRoundLimit()
	{
		int value = Convert.ToInt32(this.RoundLimit.text);
		Account.account.SandboxData.RoundLimit = Math.Min(999, Math.Max(1, value));

		this.RoundLimit.text = Account.account.SandboxData.RoundLimit.ToString();
	}
	public void OnModifyRoundLimit(int adjustment)
	{
		Account.account.SandboxData.RoundLimit = Math.Min(999, Math.Max(1, Account.account.SandboxData.RoundLimit + adjustment));

		this.RoundLimit.text = Account.account.SandboxData.RoundLimit.ToString();
	}
	/// <summary>
	/// Starting AP may be 0 and is capped at 999.
	/// </summary>
	public void OnSetStartingAP()
	{
		int value = Convert.ToInt32(this.StartingAP.text);
		Account.account.SandboxData.StartingAP = Math.Min(999, Math.Max(0, value));

		this.StartingAP.text = Account.account.SandboxData.StartingAP.ToString();
	}
	public void OnModifyStartingAP(int adjustment)
	{
		Account.account.SandboxData.StartingAP = Math.Min(999, Math.Max(0, Account.account.SandboxData.StartingAP + adjustment));

		this.StartingAP.text = Account.account.SandboxData.StartingAP.ToString();
	}
	/// <summary>
	/// Needs a player open. The team grid is rebuilt because its active and inactive split depends
	/// on this limit.
	/// </summary>
	public void OnSetMaxActiveCharacters()
	{
		if (this.targetAccount == null)
		{
			return;
		}

		int value = Convert.ToInt32(this.PlayerMaxActiveCharacters.text);
		this.targetAccount.Team.MaximumActiveCharacters = Math.Min(999, Math.Max(1, value));

		this.PlayerMaxActiveCharacters.text = this.targetAccount.Team.MaximumActiveCharacters.ToString();
		this.UpdateTeamGrid();
	}
	public void OnModifyMaxActiveCharacters(int adjustment)
	{
		if (this.targetAccount == null)
		{
			return;
		}

		this.targetAccount.Team.MaximumActiveCharacters = Math.Min(999, Math.Max(1, this.targetAccount.Team.MaximumActiveCharacters + adjustment));

		this.PlayerMaxActiveCharacters.text = this.targetAccount.Team.MaximumActiveCharacters.ToString();
		this.UpdateTeamGrid();
	}
	/// <summary>
	/// The horde counter is clamped to 0 to 999 and written back to the field.
	/// </summary>
	public void OnSetHordeCounter()
	{
		int value = Convert.ToInt32(this.PlayerHordeSize.text);
		this.targetAccount.Team.HordeCounter = Math.Min(999, Math.Max(0, value));

		this.PlayerHordeSize.text = this.targetAccount.Team.HordeCounter.ToString();
	}
	public void OnModifyHordeCounter(int adjustment)
	{
		this.targetAccount.Team.HordeCounter = Math.Min(999, Math.Max(0, this.targetAccount.Team.HordeCounter + adjustment));

		this.PlayerHordeSize.text = this.targetAccount.Team.HordeCounter.ToString();
	}
	/// <summary>
	/// The dropdown text is parsed back into the enum; the options were built from the same enum
	/// names.
	/// </summary>
	public void OnPlayerAITypeSelected()
	{
		this.targetAccount.AIType = (AITypes)Enum.Parse(typeof(AITypes), this.PlayerAIType.options[this.PlayerAIType.value].text);
	}
	/// <summary>
	/// Empty input restores the localized default name given to new players; either way the current
	/// language is recorded.
	/// </summary>
	public void OnPlayerNameSubmitted()
	{
		string input = this.PlayerName.text;
		if (input.Length == 0)
		{
			this.targetAccount.Name = Localization.GetString(5157);
			this.targetAccount.NameLanguageId = Localization.CurrentLanguage;
			return;
		}

		this.targetAccount.Name = input;
		this.targetAccount.NameLanguageId = Localization.CurrentLanguage;
	}
	/// <summary>
	/// Empty text counts as level 0. Only the level buttons clamp to 0 to 10, so a typed value is
	/// passed on as entered.
	/// </summary>
	public void OnSelectItemLevelSubmitted()
	{
		if (this.targetItemNode == null)
		{
			return;
		}

		string input = this.SelectItem_Level.text;
		if (input.Length == 0)
		{
			this.targetItemLevel = 0;
			input = "0";
		}

		this.SetSelectedItem(this.targetItemNode.GetId(), Convert.ToInt32(input));
	}
	public void OnCancelSelectBattleBoostTapped()
	{
		this.ShowAccountSettings(this.targetAccount);
	}
	public void OnCancelSelectBattleFlagTapped()
	{
		this.ShowAccountSettings(this.targetAccount);
	}
	/// <summary>
	/// Returns to the screen the selector was opened from, chosen by selectingHordeCharacter.
	/// </summary>
	public void OnCancelSelectItemTapped()
	{
		if (this.selectingHordeCharacter)
		{
			this.ShowHordeCharacterEditor(this.targetCharacter);
		}
		else
		{
			this.ShowAccountSettings(this.targetAccount);
		}
	}
	public void OnCancelSelectCharacterTapped()
	{
		if (this.selectingHordeCharacter)
		{
			this.ShowHordeCharacterEditor(this.targetCharacter);
		}
		else
		{
			this.ShowAccountSettings(this.targetAccount);
		}
	}
	public void OnHideDebugsTapped()
	{
		this.HideDebugs.enabled = !this.HideDebugs.enabled;
	}
	public void OnStartBattleTapped()
	{
		this.StartBattle();
	}
	public void OnReturnToSettingsTapped()
	{
		this.ShowBattleSettings();
	}
	public void OnPlayerBattleBoostTapped()
	{
		this.ShowBattleBoostSelector();
	}
	public void OnPlayerBattleFlagTapped()
	{
		this.ShowBattleFlagSelector();
	}
	/// <summary>
	/// Flips the bot flag and mirrors it in the checkbox image.
	/// </summary>
	public void OnPlayerIsBotTapped()
	{
		this.targetAccount.IsBot = !this.targetAccount.IsBot;
		this.PlayerIsBot.enabled = this.targetAccount.IsBot;
	}
	/// <summary>
	/// The new default player is stored in SandboxData at once, and then its editor opens.
	/// </summary>
	public void OnAddPlayerTapped()
	{
		BattleAccountModel player = this.CreateDefaultPlayerData();

		Account.account.SandboxData.Players.Add(player.ID, player);

		this.ShowAccountSettings(player);
	}
	/// <summary>
	/// The character joins the team before the picker opens, so cancelling keeps the default
	/// character in the team.
	/// </summary>
	public void OnAddCharacterTapped()
	{
		BattleCharacterModel character = this.CreateDefaultCharacterData();
		this.targetAccount.Team.Characters.Add(character);

		this.ShowCharacterSelector(character);
	}
	/// <summary>
	/// As with team characters, the horde character is added before the picker opens.
	/// </summary>
	public void OnAddHordeCharacterTapped()
	{
		BattleCharacterModel character = this.CreateDefaultCharacterData();
		this.targetAccount.Team.HordeCharacters.Add(character);

		this.ShowHordeCharacterSelector(character);
	}
	/// <summary>
	/// Finds the horde model whose guid matches the node's tag; with no match, nothing happens.
	/// </summary>
	public void OnEditHordeCharacterTapped(GameObject source)
	{
		foreach (var character in this.targetAccount.Team.HordeCharacters)
		{
			if (character.BattleCharacterGuid == source.GetGuid())
			{
				this.targetCharacter = character;
				this.ShowHordeCharacterEditor(this.targetCharacter);
				break;
			}
		}
	}
	public void OnRemoveHordeCharacterTapped()
	{
		this.RemoveHordeCharacter(this.targetCharacter);
		this.ShowAccountSettings(this.targetAccount);
	}
	public void OnConfirmHordeCharacterTapped()
	{
		this.ShowAccountSettings(this.targetAccount);
	}
	/// <summary>
	/// The first tap selects and borders a node, a second tap on the same node shows its tooltip,
	/// and tapping another node moves the border.
	/// </summary>
	public void OnBattleBoostNodeTapped(GameObject source)
	{
		if (this.targetBoostNode != null)
		{
			if (this.targetBoostNode == source)
			{
				Tooltip.ShowBattleBoostTooltip(source.GetId(), source.transform.position);
			}
			else
			{
				this.SetButtonSelected(this.targetBoostNode, false);
			}
		}

		this.targetBoostNode = source;
		this.SetButtonSelected(this.targetBoostNode, true);
	}
	public void OnBattleFlagNodeTapped(GameObject source)
	{
		if (this.targetFlagNode != null)
		{
			if (this.targetFlagNode == source)
			{
				Tooltip.Show(source.transform.position, Localization.GetString(GameMetadata.BattleFlags[source.GetId()].NameId), " ", " ", " ");
			}
			else
			{
				this.SetButtonSelected(this.targetFlagNode, false);
			}
		}

		this.targetFlagNode = source;
		this.SetButtonSelected(this.targetFlagNode, true);
	}
	/// <summary>
	/// Re-tapping the selected node returns early, so the preview is not reloaded. A new node
	/// resets the preview to SetSelectedCharacter's default evolution.
	/// </summary>
	public void OnCharacterNodeTapped(GameObject source)
	{
		if (this.targetCharacterNode != null)
		{
			if (this.targetCharacterNode == source)
			{
				return;
			}

			this.SetButtonSelected(this.targetCharacterNode, false);
		}

		this.targetCharacterNode = source;
		this.SetButtonSelected(this.targetCharacterNode, true);

		this.SetSelectedCharacter(source.GetId());
	}
	/// <summary>
	/// Same tap pattern as boosts; every tap also resets the shown level to 0 through
	/// SetSelectedItem's default.
	/// </summary>
	public void OnItemNodeTapped(GameObject source)
	{
		if (this.targetItemNode != null)
		{
			if (this.targetItemNode == source)
			{
				Tooltip.ShowItemTooltip(source.GetId(), source.transform.position);
			}
			else
			{
				this.SetButtonSelected(this.targetItemNode, false);
			}
		}

		this.targetItemNode = source;
		this.SetButtonSelected(this.targetItemNode, true);

		this.SetSelectedItem(source.GetId());
	}
	/// <summary>
	/// Raises the level by one, capped at 10.
	/// </summary>
	public void OnLevelUpSelectedItemTapped()
	{
		if (this.targetItemNode == null)
		{
			return;
		}

		this.SetSelectedItem(this.targetItemNode.GetId(), Math.Min(10, this.targetItemLevel + 1));
	}
	/// <summary>
	/// Lowers the level by one, with a floor of 0.
	/// </summary>
	public void OnLevelDownSelectedItemTapped()
	{
		if (this.targetItemNode == null)
		{
			return;
		}

		this.SetSelectedItem(this.targetItemNode.GetId(), Math.Max(0, this.targetItemLevel - 1));
	}
	/// <summary>
	/// Tooltip power comes from a CharacterData built for the selected node with the values 1 and
	/// 1.
	/// </summary>
	public void OnAbilityNodeTapped(GameObject source)
	{
		CharacterData characterData = new CharacterData(this.targetCharacterNode.GetId(), 1, 1);
		Tooltip.ShowAbilityTooltip(source.GetId(), characterData.GetPower(), source.transform.position);
	}
	/// <summary>
	/// Evolution button ids are evolution numbers, so the preview reloads at that evolution.
	/// </summary>
	public void OnEvolutionNodeTapped(GameObject source)
	{
		if (this.targetCharacterNode == null)
		{
			return;
		}
		
		this.SetSelectedCharacter(this.targetCharacterNode.GetId(), source.GetId());
	}
	/// <summary>
	/// Writes the bordered node's id to the player and returns to the player editor.
	/// </summary>
	public void OnSelectBattleBoostTapped()
	{
		this.SetButtonSelected(this.targetBoostNode, false);
		this.targetAccount.BattleBoostID = this.targetBoostNode.GetId();

		this.ShowAccountSettings(this.targetAccount);
	}
	public void OnSelectBattleFlagTapped()
	{
		this.SetButtonSelected(this.targetFlagNode, false);
		this.targetAccount.BattleFlagID = this.targetFlagNode.GetId();

		this.ShowAccountSettings(this.targetAccount);
	}
	/// <summary>
	/// Copies the selected id and targetEvolution into targetCharacter. If the character lacks that
	/// evolution, its first evolution key is used, or 0 if it has none.
	/// </summary>
	public void OnSelectCharacterTapped()
	{
		this.SetButtonSelected(this.targetCharacterNode, false);

		if (this.targetCharacter != null)
		{
			this.targetCharacter.CharacterID = this.targetCharacterNode.GetId();

			Character character = GameMetadata.Characters[this.targetCharacter.CharacterID];
			if (!character.Evolutions.ContainsKey(this.targetEvolution))
			{
				this.targetCharacter.Evolution = character.Evolutions.Keys.FirstOrDefault();
			}
			else
			{
				this.targetCharacter.Evolution = this.targetEvolution;
			}
		}

		if (this.selectingHordeCharacter)
		{
			this.selectingHordeCharacter = false;
			this.ShowHordeCharacterEditor(this.targetCharacter);
		}
		else
		{
			this.ShowAccountSettings(this.targetAccount);
		}
	}
	/// <summary>
	/// Pads EquippedITems with nulls so the slot index exists: an empty list with slot 2 gets three
	/// nulls before index 2 is set. StartBattle later strips the nulls.
	/// </summary>
	public void OnSelectItemTapped()
	{
		this.SetButtonSelected(this.targetItemNode, false);

		while(this.targetCharacter.EquippedITems.Count <= this.targetItemSlot)
		{
			this.targetCharacter.EquippedITems.Add(null);
		}

		this.targetCharacter.EquippedITems[this.targetItemSlot] = new ItemData(this.targetItemNode.GetId(), this.targetItemLevel);

		if (this.selectingHordeCharacter)
		{
			this.selectingHordeCharacter = false;
			this.ShowHordeCharacterEditor(this.targetCharacter);
		}
		else
		{
			this.ShowAccountSettings(this.targetAccount);
		}
	}

	/// <summary>
	/// Closes through Hide, which saves the sandbox data first.
	/// </summary>
	public void OnCloseTapped()
	{
		SandboxMenu.Hide();
	}
}

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;

public class AllianceMenu : UI_Menu
{
	/** The object that is to be displayed when the users intends to raid with an alliance. */
	public GameObject Panel_Base_Battle = null;
	/** The object that contains all of the controls needed for the user to select a raid difficulty for a given raid. */
	public GameObject Panel_Base_Battle_RaidDetails = null;
	/** The object that contains all of the controls needed to allow the user to select which raid they wish to participate in. */
	public GameObject Panel_Base_Battle_RaidSelection = null;
	/** The object that contains all of the meta controls for interfacing with a raid. */
	public GameObject Panel_Base_Battle_RaidMap = null;
	/** The object that is to be displayed when the user wants to see social/community meta information about their alliance. */
	public GameObject Panel_Base_Home = null;
	/** The object that represents the raid logs tabs. */
	public GameObject Panel_Base_Home_RaidTabs = null;
	/** The object that represents the vault logs tabs. */
	public GameObject Panel_Base_Home_VaultTabs = null;
	/** The object that is to be displayed when the user wants to select an alliance boost. */
	public GameObject Panel_Base_Shop = null;
	/** The object that is to be displayed when the user wants to deposit or spend alliance vault instances. */
	public GameObject Panel_Base_Shop_Boosts = null;
	/** Represents the icon for the social button, which must be changed if an alert is to be shown. */
	public Image SocialButtonIcon = null;
    /** Represents the icon for the shop button, which must be changed if an alert is to be shown. */
    public Image ShopButtonIcon = null;
	/** Represents the primary control grid of the menu. */
	public GameObject Content = null;
	/** The container where the background of the menu is placed. */
	public Transform BackgroundContainer = null;
	/** The transform that represents the background object that has been loaded. */
	private Transform LoadedBackground = null;
	/** The transform for the top bar. */
	public Transform TopBarContainer = null;
	/** The transform for the bottom bar. */
	public Transform BottomBarContainer = null;
	/** The display text where the alliance name is placed. */
	public LocalizedText AllianceName = null;
	/** The display text where the alliance member count is placed. */
	public LocalizedText AllianceMembers = null;
	/** The display text where the alliance trophies are placed. */
	public LocalizedText AllianceTrophies = null;
	/** The alliance stored gems animated text. */
	public AnimatedText AllianceGemStorage = null;
	/** The alliance stored gold animated text. */
	public AnimatedText AllianceGoldStorage = null;
	/** The raw control where this alliance's primary flag color is displayed. */
	public RawImage FlagPrimary1 = null;
	/** The raw control where this alliance's secondary flag color is displayed. */
	public RawImage FlagSecondary1 = null;
	/** The raw control where this alliance's tertiary flag color is displayed. */
	public RawImage FlagTertiary1 = null;
	/** The raw control where this alliance's primary flag color is displayed. */
	public RawImage FlagPrimary2 = null;
	/** The raw control where this alliance's secondary flag color is displayed. */
	public RawImage FlagSecondary2 = null;
	/** The raw control where this alliance's tertiary flag color is displayed. */
	public RawImage FlagTertiary2 = null;
	/** The raw control where this alliance's primary flag color is displayed. */
	public RawImage FlagPrimary3 = null;
	/** The raw control where this alliance's secondary flag color is displayed. */
	public RawImage FlagSecondary3 = null;
	/** The raw control where this alliance's tertiary flag color is displayed. */
	public RawImage FlagTertiary3 = null;
    /** The game object that represents the header region of the home menu. */
    public GameObject Header = null;
    /** The object that is displayed when active boosts are available. */
    public GameObject BoostNotification = null;
    /** The text object that is displayed when active boosts are available. */
    public LocalizedText BoostNotificationLabel = null;
    /** The grid where the mini boost nodes are placed. */
    public GameObject ActiveBoostGrid = null;
    /** The template that is to be used when creating an active boost node for the menu. */
    public GameObject ActiveBoostTemplate = null;
    /** The display text where the alliance announcement is to be placed. */
    public LocalizedText AnnouncementMessage = null;
    /** The display text where the name of the active raid is to be placed. */
    public LocalizedText ActiveRaidName = null;
    /** The display text where the information about the active raid is to be placed. */
    public LocalizedText ActiveRaidInfo = null;
    /** The display text where the button prompt text is to be placed. */
    public LocalizedText ActiveRaidButton = null;
    /** The image where the banner of the active raid is displayed. */
    public RawImage ActiveRaidBanner = null;
    /** The display text where the log base information is placed. */
    public LocalizedText LogBaseInfo = null;
	/** The grid where the alliance logs will be placed. */
	public GameObject AllianceLogGrid = null;
    /** The template that is to be used for an encounter log node. */
    public GameObject AllianceEncounterLogTemplate = null;
    /** The template that is to be used when displaying a transaction item for an alliance log. */
    public GameObject AllianceDonationTemplate = null;
    /** The object to be hidden for non-leaders. */
    public GameObject EditAnnouncementButton = null;
	/** The grid where the alliance boost node templates are to be placed by the menu. */
	public GameObject AllianceBoostGrid = null;
	/** The node that is to be used as the template for an alliance boost node in the menu. */
	public GameObject AllianceBoostTemplate = null;
    /** The grid where the raid node templates are to be placed by the menu. */
    public GameObject RaidGrid = null;
    /** The node that is to be used as a template for a raid node in the menu. */
    public GameObject RaidTemplate = null;
    /** The object to be displayed when no raids are available. */
    public Transform RaidComingSoon = null;
    /** The display text where the raid name on the raid map is to be placed. */
    public LocalizedText RaidMapRaidName = null;
    /** The display text where the selected raid's description is placed. */
    public LocalizedText SelectedRaidDescription = null;
    /** The display text where the selected raid's name is placed. */
    public LocalizedText SelectedRaidName = null;
    /** The display text where the selected raid's level is placed. */
    public LocalizedText SelectedRaidLevel = null;
    /** The display text where the selected raid's cost is placed. */
    public LocalizedText SelectedRaidCost = null;
    /** The image where the selected raid's banner is to be displayed. */
    public RawImage SelectedRaidBanner = null;
    /** The grid where the selected raid's potential loot items are to be placed. */
    public GameObject RaidLootGrid = null;
    /** The template that is to be used as a raid loot item node. */
    public GameObject RaidLootItemTemplate = null;
	/** The node that represents the normal difficulty for the active raid. */
	public AllianceMenu_RaidDifficultyNode RaidDifficulty_Normal = null;
	/** The node that represents the heroic difficulty for the active raid. */
	public AllianceMenu_RaidDifficultyNode RaidDifficulty_Heroic = null;
	/** The node that represents the champion difficulty for the active raid. */
	public AllianceMenu_RaidDifficultyNode RaidDifficulty_Champion = null;
	/** The display object that indicates the selected raid is on cooldown. */
	public GameObject OnCooldown = null;
	/** The display object that indicates the selected raid's difficulty is locked. */
	public GameObject DifficultyLocked = null;
	/** The display object that prompts the user to lead a raid. */
	public GameObject BeginRaidButton = null;
	/** The text object that displays the cooldown timer for a raid. */
	public LocalizedText RaidCooldownTimer = null;

    /** Instance reference. */
    public static AllianceMenu ActiveInstance = null;

    /** The raid identifier that the user has currently selected to view/lead. */
    private int SelectedRaid = 0;
    /** The difficulty that the user has currently selected for the selected raid. */
    private int SelectedRaidDifficulty = (int)AllianceRaidDifficulties.NORMAL;
    /** Whether or not this menu is ready to transition out. */
    private bool IsReady = true;
    /** The raid identifier of the active raid that is being represented by the map control. */
    private int activeRaidMap = 0;
    /** Whether or not this menu is currently waiting for a response from the server. */
    private bool AwaitingResponse = false;
    /** Whether or not this menu is currently granting alliance rewards. */
    private bool GrantingRewards = false;
    /** Whether or not this menu is currently waiting for the server to categorize a reward. */
    private bool WaitingForReward = false;
    /** Whether or not the reward polling loop is already running for this menu. */
    private bool RewardLoopRunning = false;
    /** Whether or not this menu is currently updating the raid timer. */
    private bool UpdatingRaidTimer = false;
    /** Whether or not this menu should default to showing the raid map when the map has been loaded. */
    private static bool DefaultToMap = false;
    /** The identifier of the alliance boost that the menu has requested a purchase confirmation on. */
    private int purchaseAllianceBoostConfirmationId = 0;

    /**
     * Shows this navigational menu.
     * 
     * @param defaultToMap Whether or not the menu should display the raid map when complete.
     * @return True if the panel is to be displayed, false otherwise.
     */
    public static bool Show(bool defaultToMap = false)
    {
        // The flag is static because the menu instance does not exist yet. OnMapSceneLoaded reads
        // it and then resets it.
        DefaultToMap = defaultToMap;

        // Without loaded alliance data, the menu either fetches the data and reopens itself
        // through ShowDelayed, or sends a player with no alliance to alliance selection. In both
        // cases this call returns false.
        if ( Account.Alliance == null )
        {
            if ( Account.account.AllianceGuid != Guid.Empty )
            {
                ModalWaitScreen.Show(Localization.GetString(LocalizationKeys.Menu_Alliance_Loading));

                // The event fires ShowDelayed once AllianceDataLoaded returns true, which reopens
                // the menu with the remembered DefaultToMap value.
                AlertManager.RegisterConditionalEvent(AllianceDataLoaded, ShowDelayed);
                GameOperations.RequestAllianceData();
                // The wait screen is closed after 5s if the data never comes, as the loading screen stops waiting.
                AlertManager.RegisterEvent(5f, o => { if (!AllianceDataLoaded()) ModalWaitScreen.Hide(); });
            }
            else
            {
                AllianceSelectionMenu.Show();
            }

            return false;
        }

        // Only one alliance menu is allowed; a second Show while one is open does nothing.
        if ( ActiveInstance != null )
        {
            return false;
        }

        UI_Menu.Display("AllianceMenu", true);
        return true;
    }

    /** Determines whether or not the alliance data has been loaded. */
    public static bool AllianceDataLoaded()
    {
        return Account.Alliance != null;
    }

    /**
     * Shows this navigational menu after a delay.
     */
    public static void ShowDelayed(object obj)
    {
        ModalWaitScreen.Hide();
        Show(DefaultToMap);
    }

    /**
     * Hides this navigational menu.
     */
    public static void Hide()
    {
        if ( ActiveInstance == null )
        {
            return;
        }

        ActiveInstance.Close();
    }

    /// <summary>
    /// Sets up the menu instance: subscribes to alliance events, hides the bars off screen, hides
    /// the templates and loads the map scene additively. The rest of the startup continues in
    /// OnMapSceneLoaded.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        ActiveInstance = this;

        MenuBarTopMain.Set(MenuBarTopMain.State.Alliance);
        MenuBarBottomMain.Set(MenuBarBottomMain.State.Alliance);

        GameOperations.OnAllianceGemStorageModified += OnAllianceGemStorageModified;
        GameOperations.OnAllianceGoldStorageModified += OnAllianceGoldStorageModified;
        GameOperations.OnAllianceTransactionLogModified += OnAllianceTransactionLogModified;
        GameOperations.OnAllianceLevelModified += OnAllianceLevelModified;
        GameOperations.OnAllianceBoostActivated += OnAllianceBoostActivated;
        GameOperations.OnAllianceMemberLoggedIn += OnAllianceMemberLoggedIn;
        GameOperations.OnAllianceMemberLoggedOff += OnAllianceMemberLoggedOff;
        GameOperations.OnAllianceMemberAdded += OnAllianceMemberAdded;
        GameOperations.OnAllianceMembershipRequested += OnAllianceMembershipRequested;
        GameOperations.OnAllianceMembershipRequestAccepted += OnAllianceMembershipRequestAccepted;
        GameOperations.OnAllianceMembershipRequestRejected += OnAllianceMembershipRequestRejected;
        GameOperations.OnAllianceMemberLeftAlliance += OnAllianceMemberLeftAlliance;
        GameOperations.OnAllianceMemberPromoted += OnAllianceMemberPromoted;
        GameOperations.OnAllianceMemberDemoted += OnAllianceMemberDemoted;
        GameOperations.OnAllianceAnnouncementReceived += OnAllianceAnnouncementReceived;
        GameOperations.OnAllianceRaidStarted += OnAllianceRaidStarted;
        GameOperations.OnAllianceRaidCompleted += OnAllianceRaidCompleted;
        GameOperations.OnAllianceRaidEncounterStarted += OnAllianceRaidEncounterStarted;
        GameOperations.OnAllianceRaidEncounterCompleted += OnAllianceRaidEncounterCompleted;
        GameOperations.OnAllianceRewardAvailable += OnAllianceRewardAvailable;
        GameOperations.OnAllianceRewardReceived += OnAllianceRewardReceived;

        // The bars start off screen by these offsets; OnMapSceneLoaded tweens them back to zero
        // and ExitRoutine tweens them out to the same offsets.
        TopBarContainer.localPosition += new Vector3(0, 125);
        BottomBarContainer.localPosition += new Vector3(0, -100);

        Content.SetActive(true);
        SetDefaultBackground();

        // The templates are hidden but kept under their grids as sources for clones. Instances
        // copy their parent, position and scale.
        AllianceBoostTemplate.SetActive(false);
        RaidTemplate.SetActive(false);
        RaidLootItemTemplate.SetActive(false);
        AllianceDonationTemplate.SetActive(false);
        AllianceEncounterLogTemplate.SetActive(false);
        ActiveBoostTemplate.SetActive(false);

        // The chosen difficulty persists across sessions in player preferences, defaulting to
        // normal on first use.
        if ( !PlayerPrefs.HasKey("AMSRD") )
        {
            PlayerPrefs.SetInt("AMSRD", (int)AllianceRaidDifficulties.NORMAL);
        }
        SelectedRaidDifficulty = PlayerPrefs.GetInt("AMSRD");

        if ( Account.Alliance.ActiveRaid != null )
        {
            SelectedRaid = Account.Alliance.ActiveRaid.Id;
        }
        AllianceGemStorage.SetValue(Account.Alliance.StoredGems);
        AllianceGoldStorage.SetValue(Account.Alliance.StoredGold);

        UpdateAllianceFlags();
        UpdateAllianceInfo();
        UpdateVaultCurrencies();
        RebuildActiveBoosts();

        // The subscription is made before the scene load so the loaded callback is not missed.
        // OnDestroy removes it and unloads the same scene.
        MapSceneManager.OnSceneLoaded += OnMapSceneLoaded;
        SceneManager.LoadScene("e0_2", LoadSceneMode.Additive);
    }

    /// <summary>
    /// Every handler added in Awake must be removed here. Otherwise the static GameOperations
    /// events would keep calling into a destroyed menu.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        GameOperations.OnAllianceGemStorageModified -= OnAllianceGemStorageModified;
        GameOperations.OnAllianceGoldStorageModified -= OnAllianceGoldStorageModified;
        GameOperations.OnAllianceTransactionLogModified -= OnAllianceTransactionLogModified;
        GameOperations.OnAllianceLevelModified -= OnAllianceLevelModified;
        GameOperations.OnAllianceBoostActivated -= OnAllianceBoostActivated;
        GameOperations.OnAllianceMemberLoggedIn -= OnAllianceMemberLoggedIn;
        GameOperations.OnAllianceMemberLoggedOff -= OnAllianceMemberLoggedOff;
        GameOperations.OnAllianceMemberAdded -= OnAllianceMemberAdded;
        GameOperations.OnAllianceMembershipRequested -= OnAllianceMembershipRequested;
        GameOperations.OnAllianceMembershipRequestAccepted -= OnAllianceMembershipRequestAccepted;
        GameOperations.OnAllianceMembershipRequestRejected -= OnAllianceMembershipRequestRejected;
        GameOperations.OnAllianceMemberLeftAlliance -= OnAllianceMemberLeftAlliance;
        GameOperations.OnAllianceMemberPromoted -= OnAllianceMemberPromoted;
        GameOperations.OnAllianceMemberDemoted -= OnAllianceMemberDemoted;
        GameOperations.OnAllianceAnnouncementReceived -= OnAllianceAnnouncementReceived;
        GameOperations.OnAllianceRaidStarted -= OnAllianceRaidStarted;
        GameOperations.OnAllianceRaidCompleted -= OnAllianceRaidCompleted;
        GameOperations.OnAllianceRaidEncounterStarted -= OnAllianceRaidEncounterStarted;
        GameOperations.OnAllianceRaidEncounterCompleted -= OnAllianceRaidEncounterCompleted;
        GameOperations.OnAllianceRewardAvailable -= OnAllianceRewardAvailable;
        GameOperations.OnAllianceRewardReceived -= OnAllianceRewardReceived;

        MapSceneManager.OnSceneLoaded -= OnMapSceneLoaded;
        SceneManager.UnloadSceneAsync("e0_2");
    }

    /**
     * Method that is called when the user taps the alliance raid button.
     */
    public void ShowBattleMenu()
    {
        Panel_Base_Battle.SetActive(true);
        Panel_Base_Home.SetActive(false);
        Panel_Base_Shop.SetActive(false);

        // The icon of an unselected tab is dimmed to translucent black; the selected tab's icon is
        // drawn in full white.
        SocialButtonIcon.color = new Color(0, 0, 0, 0.65f);
        ShopButtonIcon.color = new Color(0, 0, 0, 0.65f);
    }

    /** Method to display the raid details section of the menu. */
    public void ShowBattleMenu_RaidDetails()
    {
        ShowBattleMenu();

        UnloadRaidMap();
        Panel_Base_Battle_RaidDetails.SetActive(true);
        Panel_Base_Battle_RaidSelection.SetActive(false);

        // SelectedRaid must be a key in GameMetadata.AllianceRaids; the indexer throws otherwise.
        AllianceRaid raid = GameMetadata.AllianceRaids[SelectedRaid];
        SelectedRaidDescription.SetText(raid.DescriptionId);
        SelectedRaidName.SetText(raid.NameId);
        DisplayUtils.SetRegionBanner(raid.BannerId, SelectedRaidBanner, false);
        SetRaidDifficulty(SelectedRaidDifficulty);

        RebuildRaidLootDrops();

        if ( !Account.ContextualTutorialHasCompleted(ContextualTutorials.Alliance_FirstRaid) )
        {
            Tutorial_FirstRaid();
        }
    }

    /** Method to display the raid selection section of the menu. */
    public void ShowBattleMenu_RaidSelection()
    {
        ShowBattleMenu();

        UnloadRaidMap();
        Panel_Base_Battle_RaidDetails.SetActive(false);
        Panel_Base_Battle_RaidSelection.SetActive(true);

        RebuildRaids();
    }

    /** Method to display the raid map section of the menu. */
    public void ShowBattleMenu_RaidMap()
    {
        ShowBattleMenu();

        Panel_Base_Battle_RaidDetails.SetActive(false);
        Panel_Base_Battle_RaidSelection.SetActive(false);
        LoadRaidMap();

        if ( !Account.ContextualTutorialHasCompleted(ContextualTutorials.Alliance_FirstEncounter) )
        {
            Tutorial_FirstEncounter();
        }
    }

    /** Method to display the character selection menu for the current raid. */
    public void ShowBattleMenu_CharacterSelection()
    {
        ShowBattleMenu();
        LoadRaidMap();

        AllianceMenu_RaidEncounterMapNode.DeselectAll();
        Panel_Base_Battle_RaidDetails.SetActive(false);
        Panel_Base_Battle_RaidSelection.SetActive(false);
        AllianceEncounterBattleMenu.Show();
    }

    /**
     * Method to display the encounter details menu for the current raid.
     * 
     * @param encounterId The identifier of the encounter whose details are to be viewed.
     */
    public void ShowBattleMenu_EncounterDetails(int encounterId)
    {
        ShowBattleMenu();
        LoadRaidMap();

        AllianceMenu_RaidEncounterMapNode.DeselectAll();
        Panel_Base_Battle_RaidDetails.SetActive(false);
        Panel_Base_Battle_RaidSelection.SetActive(false);
        AllianceEncounterDetailMenu.Show(encounterId);
    }

    /**
     * Method that is called when the user taps the alliance home button.
     */
    public void ShowHomeMenu()
    {
        Panel_Base_Battle.SetActive(false);
        Panel_Base_Home.SetActive(true);
        Panel_Base_Shop.SetActive(false);

        SocialButtonIcon.color = new Color(1, 1, 1, 1);
        ShopButtonIcon.color = new Color(0, 0, 0, 0.65f);

        UnloadRaidMap();

        if ( Account.Alliance.ActiveRaid != null )
        {
            AllianceRaid raid = GameMetadata.AllianceRaids[Account.Alliance.ActiveRaid.Id];
            ActiveRaidName.SetText(raid.NameId);
            ActiveRaidInfo.SetText(LocalizationKeys.Menu_Alliance_ActiveRaidInfo_Participate);
            ActiveRaidButton.SetText(LocalizationKeys.Menu_Alliance_ActiveRaidButton_Continue);
            DisplayUtils.SetRegionBanner(raid.BannerId, ActiveRaidBanner);
        }
        else
        {
            ActiveRaidName.SetText(LocalizationKeys.Menu_Alliance_ActiveRaidInfo_NoActive_Title);
            ActiveRaidInfo.SetText(LocalizationKeys.Menu_Alliance_ActiveRaidInfo_NoActive);
            ActiveRaidButton.SetText(LocalizationKeys.Menu_Alliance_ActiveRaidButton_NoActive);
            // This fixed banner id is used whenever there is no active raid.
            DisplayUtils.SetRegionBanner(11, ActiveRaidBanner);
        }

        SetAllianceAnnouncement();
    }

    /**
     * Method that is called by the menu when the user taps the button indicating they wish to view the raid log.
     */
    public void ShowHomeMenu_RaidLog()
    {
        ShowHomeMenu();
        Panel_Base_Home_RaidTabs.SetActive(true);
        Panel_Base_Home_VaultTabs.SetActive(false);
        LogBaseInfo.SetText(LocalizationKeys.Alliance_AllianceVaultAllScores);
        RebuildRaidLog();
    }

    /**
     * Method that is called by the menu when the user taps the button indicating they wish to view the alliance vault log.
     */
    public void ShowHomeMenu_VaultLog()
    {
        ShowHomeMenu();
        Panel_Base_Home_RaidTabs.SetActive(false);
        Panel_Base_Home_VaultTabs.SetActive(true);
        LogBaseInfo.SetText(LocalizationKeys.Alliance_DonationsHeader);
        RebuildDonationLog();
    }

    /**
     * Method that is called when the user taps the alliance shop button.
     */
    public void ShowShopMenu()
    {
        Panel_Base_Battle.SetActive(false);
        Panel_Base_Home.SetActive(false);
        Panel_Base_Shop.SetActive(true);

        SocialButtonIcon.color = new Color(0, 0, 0, 0.65f);
        ShopButtonIcon.color = new Color(1, 1, 1, 1);

        UnloadRaidMap();
    }

    /**
     * Method to display the alliance boosts section of the menu.
     */
    public void ShowShopMenu_Boosts()
    {
        ShowShopMenu();
        Panel_Base_Shop_Boosts.SetActive(true);
        RebuildAllianceBoosts();

        if ( !Account.ContextualTutorialHasCompleted(ContextualTutorials.Alliance_Boosts) )
        {
            Tutorial_AllianceBoosts();
        }
    }

    /**
     * Method to set the alliance flags based on the flag data of the current alliance.
     */
    private void UpdateAllianceFlags()
    {
        DisplayUtils.SetAllianceFlag(Account.Alliance.FlagData, FlagPrimary1, FlagSecondary1, FlagTertiary1);
        DisplayUtils.SetAllianceFlag(Account.Alliance.FlagData, FlagPrimary2, FlagSecondary2, FlagTertiary2);
        DisplayUtils.SetAllianceFlag(Account.Alliance.FlagData, FlagPrimary3, FlagSecondary3, FlagTertiary3);
    }

    /**
     * Method to update the display with the name, members, and trophies of this alliance.
     */
    private void UpdateAllianceInfo()
    {
        AllianceName.SetText(Account.Alliance.Name, Account.Alliance.NameLanguageId);
        AllianceMembers.SetText(Account.Alliance.Members.Count.ToString());
        AllianceTrophies.SetText(Account.Alliance.AllianceTrophies.ToString());
    }

    /**
     * Method to update the animated texts of the gem and gold vault balances.
     */
    private void UpdateVaultCurrencies()
    {
        AllianceGemStorage.AnimateValue(Account.Alliance.StoredGems);
        AllianceGoldStorage.AnimateValue(Account.Alliance.StoredGold);
    }

    /**
     * Method to rebuild the active boost nodes in the menu that are always displayed on the home menu screen.
     */
    public void RebuildActiveBoosts()
    {
        // Only the count of active boosts is shown; the badge is hidden when the count is zero.
        int count = 0;
        foreach ( AllianceBoost boost in GameMetadata.AllianceBoosts.Values )
        {
            if ( !Account.HasActiveAllianceBoost(boost.Id) )
            {
                continue;
            }
            ++count;
        }
        if ( count == 0 )
        {
            BoostNotification.SetActive(false);
        }
        else
        {
            BoostNotification.SetActive(true);
            BoostNotificationLabel.SetText(count.ToString());
        }
    }

    /**
     * Method to create an instance of an active boost node control and place it in the grid.
     * 
     * @param boost The boost whose active boost node is to be created.
     * @return The transform that represents the control that was instantiated and added to the menu.
     */
    private Transform CreateActiveBoostNode(AllianceBoost boost)
    {
        GameObject instance = Instantiate(ActiveBoostTemplate);
        instance.SetActive(true);
        Transform activeBoostNode = instance.transform;
        activeBoostNode.SetParent(ActiveBoostTemplate.transform.parent);
        activeBoostNode.localPosition = ActiveBoostTemplate.transform.localPosition;
        activeBoostNode.localScale = ActiveBoostTemplate.transform.localScale;

        AllianceMenu_ActiveBoostNode script = instance.GetComponent<AllianceMenu_ActiveBoostNode>();
        script.Set(boost.Id);
        return activeBoostNode;
    }

    /**
     * Method to set the announcement message made by the leader of this alliance. Additionally, determines whether or not the current account would like to modify the message.
     */
    private void SetAllianceAnnouncement()
    {
        if ( Account.Alliance.AnnouncementMessage.Length > 0 )
        {
            AnnouncementMessage.SetText(Account.Alliance.AnnouncementMessage, Account.Alliance.AnnouncementMessageLanguageId);
        }
        else
        {
            AnnouncementMessage.SetText(LocalizationKeys.Alliance_NoHeadline);
        }
        // The edit button is shown only to the leader, and only if the local account is still
        // listed as a member.
        EditAnnouncementButton.SetActive(Account.Alliance.Members.ContainsKey(Account.AccountID) && Account.Alliance.Members[Account.AccountID].Rank == AllianceRanks.Leader);
    }

    /**
     * Method to rebuild the raid log for the currently active alliance.
     */
    private void RebuildRaidLog()
    {
        // Passing false to the destroy helper is assumed to leave the templates in place, because
        // they are cloned again below.
        DestroyImmediateChildren(AllianceLogGrid, false);
        
        if ( Account.Alliance.CompletedEncounters == null )
        {
            return;
        }

        List<AllianceRaidEncounterLogData> logs = Account.Alliance.CompletedEncounters.ToList();
        // The log is sorted newest first by encounter end time.
        logs.Sort(delegate ( AllianceRaidEncounterLogData x, AllianceRaidEncounterLogData y )
        {
            return y.EndTime.CompareTo(x.EndTime);
        });
        foreach ( AllianceRaidEncounterLogData log in logs)
        {
            CreateEncounterLogNode(log);
        }
    }

    /**
     * Method to create an instance of an encounter log node control and place it in the grid.
     * 
     * @param data The log whose log node is to be created.
     * @return The transform that represents the control that was instantiated and added to the menu.
     */
    private Transform CreateEncounterLogNode(AllianceRaidEncounterLogData data)
    {
        GameObject instance = Instantiate(AllianceEncounterLogTemplate);
        instance.SetActive(true);
        Transform logNode = instance.transform;
        logNode.SetParent(AllianceEncounterLogTemplate.transform.parent);
        logNode.localPosition = AllianceEncounterLogTemplate.transform.localPosition;
        logNode.localScale = AllianceEncounterLogTemplate.transform.localScale;

        instance.SetGuid(data.InstanceId);
        instance.GetComponent<AllianceMenu_RaidEncounterLogNode>().Set(data);
        return logNode;
    }

    /**
     * Method to rebuild the list of donations for the currently active alliance.
     */
    private void RebuildDonationLog()
    {
        DestroyImmediateChildren(AllianceLogGrid, false);

        // Transaction totals are now stored on the alliance members, this is all done locally.
        // Get each transaction for each member amassed together
        Dictionary<int, AllianceMemberTransactionTotal> logs = new Dictionary<int, AllianceMemberTransactionTotal>();
        // Donation totals are built from each member's stored contributions; no server log is
        // requested. The dictionary keeps one entry per account.
        foreach ( AllianceMemberData member in Account.Alliance.Members.Values )
        {
            if ( logs.ContainsKey(member.AccountId) )
            {
                continue;
            }

            AllianceMemberTransactionTotal log = new AllianceMemberTransactionTotal();
            log.AccountId = member.AccountId;
            log.Gems = member.GemContributions;
            log.Gold = member.GoldContributions;
            log.Rank = 0;
            log.TransactionType = AllianceTransactionTypes.Donation;
            logs.Add(member.AccountId, log);
        }

        // Sort by gem/gold equivalent
        List<AllianceMemberTransactionTotal> sortedLogList = logs.Values.ToList();
        sortedLogList.Sort(delegate ( AllianceMemberTransactionTotal x, AllianceMemberTransactionTotal y )
        {
            // Members are ranked by total value in gems, descending. Gold is first converted to
            // gems and added to the gem total.
            return (DataUtils.ConvertGoldToGems(y.Gold) + y.Gems).CompareTo(DataUtils.ConvertGoldToGems(x.Gold) + x.Gems);
        });

        // Create transaction log nodes 
        for ( int i = 0; i < sortedLogList.Count; ++i)
        {
            // Ranks start at 1, and every second row is highlighted.
            sortedLogList[i].Rank = i + 1;
            CreateDonationNode(sortedLogList[i], i % 2 == 1);
        }
    }

    /**
     * Method to create an instance of a transaction item node control and place it in the grid.
     * 
     * @param log The log whose log node is to be created.
     * @param highlight Whether or not the node is to be highlighted.
     * @return The transform that represents the control that was instantiated and added to the menu.
     */
    private Transform CreateDonationNode(AllianceMemberTransactionTotal log, bool highlight = false)
    {
        GameObject instance = Instantiate(AllianceDonationTemplate);
        instance.SetActive(true);
        Transform logNode = instance.transform;
        logNode.SetParent(AllianceDonationTemplate.transform.parent);
        logNode.localPosition = AllianceDonationTemplate.transform.localPosition;
        logNode.localScale = AllianceDonationTemplate.transform.localScale;

        instance.SetId(log.AccountId);
        instance.GetComponent<AllianceMenu_AllianceTransactionItemNode>().Set(log, highlight);
        return logNode;
    }

    /**
     * Method to rebuild the alliance boost nodes in the menu with the boosts contained in the meta information.
     */
    private void RebuildAllianceBoosts()
    {
        DestroyImmediateChildren(AllianceBoostGrid, false);
        List<AllianceBoost> listBoosts = new List<AllianceBoost>(GameMetadata.AllianceBoosts.Values);
        listBoosts.Sort(delegate(AllianceBoost x, AllianceBoost y)
        {
            return x.SortingId.CompareTo(y.SortingId);
        });
        foreach ( AllianceBoost boost in listBoosts)
        {
            CreateAllianceBoostNode(boost);
        }
    }

    /**
     * Method to create an instance of an alliance boost node control and place it in the grid.
     * 
     * @param node The boost whose node is to be created.
     * @return The transform that represents the control that was instantiated and added to the menu.
     */
    private Transform CreateAllianceBoostNode(AllianceBoost node)
    {
        GameObject instance = Instantiate(AllianceBoostTemplate);
        instance.SetActive(true);
        Transform boostNode = instance.transform;
        boostNode.SetParent(AllianceBoostTemplate.transform.parent);
        boostNode.localPosition = AllianceBoostTemplate.transform.localPosition;
        boostNode.localScale = AllianceBoostTemplate.transform.localScale;

        instance.SetId(node.Id);
        instance.GetComponent<AllianceMenu_AllianceBoostNode>().Set(node.Id);
        return boostNode;
    }

    /**
     * Method to rebuild the raid nodes in the menu with the raids contained in the meta information.
     */
    private void RebuildRaids()
    {
        // The placeholder for upcoming raids is kept during the clear and then hidden after the
        // real raid nodes are added.
        DestroyImmediateChildren(RaidGrid, new List<GameObject> { RaidComingSoon.gameObject }, false);
        foreach ( AllianceRaid node in GameMetadata.AllianceRaids.Values)
        {
            CreateRaidNode(node);
        }
        RaidComingSoon.gameObject.SetActive(false);
    }

    /**
     * Method to create an instance of a raid node control and place it in the grid.
     * 
     * @param node The raid whose node is to be created.
     * @return The transform that represents the control that was instantiated and added to the menu.
     */
    private Transform CreateRaidNode(AllianceRaid node)
    {
        GameObject instance = Instantiate(RaidTemplate);
        instance.SetActive(true);
        Transform boostNode = instance.transform;
        boostNode.SetParent(RaidTemplate.transform.parent);
        boostNode.localPosition = RaidTemplate.transform.localPosition;
        boostNode.localScale = RaidTemplate.transform.localScale;

        instance.SetId(node.Id);
        instance.GetComponent<AllianceMenu_RaidSelectionNode>().Set(node);
        return boostNode;
    }

    /**
     * Method that is invoked when the user taps on a raid selection node denoting that they intend to participate in that raid.
     * 
     * @param id The identifier of the raid the user has entered.
     */
    private void SelectRaidNode(int id)
    {
        SelectedRaid = id;
        ShowBattleMenu_RaidDetails();
    }

    /** Method to rebuild the loot items for the raid the user has currently selected. */
    private void RebuildRaidLootDrops()
    {
        DestroyImmediateChildren(RaidLootGrid, false);
        List<Transform> createdNodes = new List<Transform>();

        AllianceRaid raid = GameMetadata.AllianceRaids[SelectedRaid];
        List<int> commonLoot = new List<int>();
        List<int> uncommonLoot = new List<int>();
        List<int> rareLoot = new List<int>();
        List<int> epicLoot = new List<int>();
        List<int> legendaryLoot = new List<int>();
        // Loot is gathered from every encounter in the raid, and only for the currently selected
        // difficulty.
        foreach ( AllianceRaidEncounter encounter in raid.Encounters.Select(delegate(int e) { return GameMetadata.AllianceRaidEncounters[e]; }) )
        {
            foreach ( AllianceLootTableData lootDrop in encounter.ItemLootTable.Where(delegate(AllianceLootTableData l) { return l.Difficulty == SelectedRaidDifficulty; }) )
            {
                // There is a rare case where an item may no longer exist, due to updates made long after the client has been made available
                if ( !GameMetadata.Items.ContainsKey(lootDrop.Id) )
                {
                    continue;
                }

                Item item = GameMetadata.Items[lootDrop.Id];
                // Only display items NOT already obtainable in chests, these are ones that should be unknown to the player
                if ( item.IsAvailableInChests )
                {
                    continue;
                }

                // Items are grouped by quality with no duplicates. Qualities not listed in this
                // switch are dropped.
                switch ( item.Quality )
                {
                    case ItemQualities.COMMON:
                        if ( !commonLoot.Contains(item.ID) )
                        {
                            commonLoot.Add(item.ID);
                        }
                        break;
                    case ItemQualities.UNCOMMON:
                        if ( !uncommonLoot.Contains(item.ID) )
                        {
                            uncommonLoot.Add(item.ID);
                        }
                        break;
                    case ItemQualities.RARE:
                        if ( !rareLoot.Contains(item.ID) )
                        {
                            rareLoot.Add(item.ID);
                        }
                        break;
                    case ItemQualities.EPIC:
                        if ( !epicLoot.Contains(item.ID) )
                        {
                            epicLoot.Add(item.ID);
                        }
                        break;
                    case ItemQualities.LEGENDARY:
                        if ( !legendaryLoot.Contains(item.ID) )
                        {
                            legendaryLoot.Add(item.ID);
                        }
                        break;
                }
            }
        }

        // Display three highest quality items
        if ( legendaryLoot.Count > 0 && createdNodes.Count < 3 )
        {
            // The upper bound here is assumed to be exclusive, so that the index stays within the
            // list.
            createdNodes.Add(CreateRaidItemLootNode(legendaryLoot[MathUtils.GetRandomInt(0, legendaryLoot.Count)]));
        }
        if ( epicLoot.Count > 0 && createdNodes.Count < 3 )
        {
            createdNodes.Add(CreateRaidItemLootNode(epicLoot[MathUtils.GetRandomInt(0, epicLoot.Count)]));
        }
        if ( rareLoot.Count > 0 && createdNodes.Count < 3 )
        {
            createdNodes.Add(CreateRaidItemLootNode(rareLoot[MathUtils.GetRandomInt(0, rareLoot.Count)]));
        }
        if ( uncommonLoot.Count > 0 && createdNodes.Count < 3 )
        {
            createdNodes.Add(CreateRaidItemLootNode(uncommonLoot[MathUtils.GetRandomInt(0, uncommonLoot.Count)]));
        }
        if ( commonLoot.Count > 0 && createdNodes.Count < 3 )
        {
            createdNodes.Add(CreateRaidItemLootNode(commonLoot[MathUtils.GetRandomInt(0, commonLoot.Count)]));
        }
    }

    /**
     * Method to create an instance of a raid loot item node control and place it in the grid.
     * 
     * @param itemId The identifier of the item that is to be represented by this raid loot item node.
     * @return The transform that represents the control that was instantiated and added to the menu.
     */
    private Transform CreateRaidItemLootNode(int itemId)
    {
        GameObject instance = Instantiate(RaidLootItemTemplate);
        instance.SetActive(true);
        // Despite its name, this variable is the template's transform and is used only as the
        // source of the clone's parent, position and scale.
        Transform lootNode = RaidLootItemTemplate.transform;
        Transform logNode = instance.transform;
        logNode.SetParent(lootNode.parent);
        logNode.localPosition = lootNode.localPosition;
        logNode.localScale = lootNode.localScale;

        RawImage image = instance.GetComponentInChildren<RawImage>();
        DisplayUtils.SetItemIcon(itemId, image, false);

        // The sid tag tells OnRaidLootNodeTapped which tooltip to show for the stored id.
        instance.SetSid("raidlootitem");
        instance.SetId(itemId);
        return logNode;
    }

    /**
     * Method to create an instance of a raid loot item node control, but for boost identifiers, and place it in the grid.
     * 
     * @param boostId The identifier of the boost that is to be represented by this raid loot item node.
     * @return The transform that represents the control that was instantiated and added to the menu.
     */
    private Transform CreateRaidBoostLootNode(int boostId)
    {
        GameObject instance = Instantiate(RaidLootItemTemplate);
        instance.SetActive(true);
        Transform lootNode = RaidLootItemTemplate.transform;
        Transform logNode = instance.transform;
        logNode.SetParent(lootNode.parent);
        logNode.localPosition = lootNode.localPosition;
        logNode.localScale = lootNode.localScale;

        RawImage image = instance.GetComponentInChildren<RawImage>();
        DisplayUtils.SetBattleBoostIcon(GameMetadata.BattleBoosts[boostId], image, false);

        instance.SetSid("raidlootboost");
        instance.SetId(boostId);
        return logNode;
    }

    /** Method to begin the map procedural generation and display the raid map. */
    private void LoadRaidMap()
    {
        if ( Account.Alliance.ActiveRaid == null )
        {
            Debug.LogError("Attempted to load a raid map with no active raid.");
            return;
        }

        Header.SetActive(false);
        Panel_Base_Battle_RaidMap.SetActive(true);

        // The map is rebuilt only when the active raid changes. UnloadRaidMap resets the id to -1,
        // and an encounter start resets it to 0, to force the next call to reload.
        if ( activeRaidMap == Account.Alliance.ActiveRaid.Id )
        {
            return;
        }
        // The id is recorded before the metadata check, so an unknown raid id is not retried on
        // the next call.
        activeRaidMap = Account.Alliance.ActiveRaid.Id;
        if ( GameMetadata.AllianceRaids.ContainsKey(activeRaidMap) == false )
        {
            return;
        }

        AllianceRaid raid = GameMetadata.AllianceRaids[activeRaidMap];
        RaidMapRaidName.SetText(raid.NameId);

        // If we have a map scene manager we need to reload it in order to get the new procedural generation to apply
        if ( MapSceneManager.ActiveInstance != null )
        {
            MapSceneManager.ActiveInstance.Reload();
            BackgroundContainer.gameObject.SetActive(false);
        }
    }

    /** Method to release the map procedural generation and stop display of the raid map. */
    private void UnloadRaidMap()
    {
        Header.SetActive(true);
        SetDefaultBackground();
        // The id -1 is assumed never to match a real raid, so the next LoadRaidMap rebuilds the
        // map.
        activeRaidMap = -1;

        Panel_Base_Battle_RaidMap.SetActive(false);
    }

    /** Method to determine which sub-menu of the battle-> main menu that the user would like to view. */
    private void SelectRaidMenu()
    {
        UpdateRaidStatus();

        if ( Account.Alliance.ActiveRaid == null )
        {
            // The raid selection panel is rebuilt only if it is not already showing, so a raid
            // list that is already visible is not rebuilt.
            if ( !Panel_Base_Battle_RaidSelection.activeInHierarchy )
            {
                ShowBattleMenu_RaidSelection();
            }
        }
        else
        {
            ShowBattleMenu_RaidMap();
        }
    }

    /** Method to update the status of the current raid. */
    private void UpdateRaidStatus()
    {
        if ( Account.Alliance.ActiveRaid == null )
        {
            return;
        }

        // Locally check the duration of the ongoing encounter to be certain the encounter is over, not just the battle.
        if ( Account.Alliance.ActiveRaid.ActiveEncounter == null )
        {
            return;
        }
        AllianceRaidEncounter meta = GameMetadata.AllianceRaidEncounters[Account.Alliance.ActiveRaid.ActiveEncounter.Id];
        // The encounter stays active until its full metadata duration has passed since it started.
        // For example, with a duration of 600 and a start 400 seconds ago, the raid is kept. The
        // check is made locally so the encounter is treated as over only once its time has run
        // out, not merely when the battle ends.
        if ( ServerTime.Now - Account.Alliance.ActiveRaid.ActiveEncounter.StartTime < TimeSpan.FromSeconds(meta.Duration) )
        {
            return;
        }

        // Clearing the active raid here is a local change only. Callers such as SelectRaidMenu
        // then take the raid selection path.
        Account.Alliance.ActiveRaid = null;
    }

    /**
     * Method to apply the difficulty chosen by the user to the current raid.
     * 
     * @param difficulty The difficulty that the currently selected raid is to be set to.
     */
    private void SetRaidDifficulty(int difficulty)
    {
        SelectedRaidDifficulty = difficulty;

        RaidDifficulty_Normal.Set(SelectedRaid, difficulty == (int)AllianceRaidDifficulties.NORMAL);
        RaidDifficulty_Heroic.Set(SelectedRaid, difficulty == (int)AllianceRaidDifficulties.HEROIC);
        RaidDifficulty_Champion.Set(SelectedRaid, difficulty == (int)AllianceRaidDifficulties.CHAMPION);

        // Exactly one of the three states is shown: locked difficulty, cooldown, or ready to
        // begin. The three objects are always set together so that no earlier state stays visible.
        if ( Account.Alliance.IsRaidDifficultyUnlocked(SelectedRaid, SelectedRaidDifficulty) )
        {
            if ( Account.Alliance.RaidOnCooldown(SelectedRaid) )
            {
                // Trigger the cooldown state
                OnCooldown.SetActive(true);
                BeginRaidButton.SetActive(false);
                DifficultyLocked.SetActive(false);

                // Start the cooldown countdown
                if ( !UpdatingRaidTimer )
                {
                    StartCoroutine(UpdateRaidCooldown());
                }
            }
            else
            {
                // Trigger the start state
                OnCooldown.SetActive(false);
                BeginRaidButton.SetActive(true);
                DifficultyLocked.SetActive(false);
            }
        }
        else
        {
            // Trigger the unavailable state
            OnCooldown.SetActive(false);
            BeginRaidButton.SetActive(false);
            DifficultyLocked.SetActive(true);
        }
        SelectedRaidLevel.SetText(GameMetadata.AllianceRaids[SelectedRaid].GetRaidLevel(difficulty).ToString());
        // The label shows the sale-adjusted gold cost of the raid at the chosen difficulty.
        // BeginRaid checks the vault gold against this same figure.
        int gems = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.ALLIANCE_RAID_COST, GameMetadata.AllianceRaids[SelectedRaid].GetGoldCost(difficulty));
        SelectedRaidCost.SetText(gems.ToString());
    }

    /** Method to request that the server begin the currently raid with the selected difficultly. */
    private void BeginRaid()
    {
        if ( !Account.Alliance.Members.ContainsKey(Account.AccountID) )
        {
            return;
        }

        if ( !Account.Alliance.IsRaidDifficultyUnlocked(SelectedRaid, SelectedRaidDifficulty) )
        {
            return;
        }

        AllianceMemberData member = Account.Alliance.Members[Account.AccountID];
        // Only officers and higher ranks may start a raid. Ranks are compared by their ordering,
        // so any rank at or above the officer rank passes.
        if ( member.Rank < AllianceRanks.Captain )
        {
            ModalPushAlert.ShowAlert(Localization.GetString(LocalizationKeys.Alliance_NeedRankToRaid, LogColors.WrapTitle(Localization.GetString(AllianceMemberData.GetLocalizationKeyForRank(AllianceRanks.Captain)))));
            return;
        }

        int cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.ALLIANCE_RAID_COST, GameMetadata.AllianceRaids[SelectedRaid].GetGoldCost(SelectedRaidDifficulty));
        if ( Account.Alliance.StoredGold < cost )
        {
            ModalPushAlert.ShowAlert(Localization.GetString(LocalizationKeys.Alliance_NotEnoughResource, LogCharacters.Gold));
            return;
        }

        // This flag blocks further begin taps until OnAllianceRaidStarted clears it. Only that
        // event resets it.
        AwaitingResponse = true;
        GameOperations.RequestBeginAllianceRaid(SelectedRaid, SelectedRaidDifficulty);
    }

    /**
     * Method to set the background image for this menu.
     * 
     * @param id The identifier of the background to load and display.
     */
    private void SetBackground(string id)
    {
        if ( BackgroundContainer != null )
        {
            // Prepare the container
            BackgroundContainer.gameObject.SetActive(true);
            if ( LoadedBackground != null )
            {
                // The background object is named after its resource id when it is loaded, so a
                // request for the background already shown does nothing.
                if ( LoadedBackground.gameObject.name == id )
                {
                    return;
                }
                Destroy(LoadedBackground.gameObject);
            }

            // Load the background and apply transforms
            GameObject obj = Instantiate(Resources.Load(string.Format("UI/Maps/{0}", id))) as GameObject;
            LoadedBackground = obj.transform;
            LoadedBackground.SetParent(BackgroundContainer);
            LoadedBackground.localPosition = Vector3.zero;
            LoadedBackground.localScale = Vector3.one;
            LoadedBackground.localRotation = Quaternion.identity;
            obj.name = id;
        }
    }

    /** Method to set the background image to the default alliance background. */
    private void SetDefaultBackground()
    {
        // With no active raid the base alliance background is used; otherwise the raid's
        // background id is used with the same prefix.
        SetBackground((Account.Alliance.ActiveRaid == null) ? "A0" : string.Format("A{0}", GameMetadata.AllianceRaids[Account.Alliance.ActiveRaid.Id].BackgroundId));
    }

    /** Method reserved for collecting an alliance achievement reward. */
    private void CollectAllianceAchievementReward()
    {
    }

    /**
     * Method to trigger a request on the server to purchase access to the boost with the specified identifier.
     * 
     * @param boostId The identifier of the boost whose access is to be purchased.
     */
    private void PurchaseAllianceBoost(int boostId)
    {
        if ( !Account.Alliance.Members.ContainsKey(Account.AccountID) )
        {
            return;
        }
        AllianceMemberData member = Account.Alliance.Members[Account.AccountID];
        if ( member.Rank < AllianceRanks.Captain )
        {
            ModalAlert.ShowAlert(Localization.GetString(LocalizationKeys.NEEDS_PERMISSION), Localization.GetString(LocalizationKeys.Alliance_NeedRankToPurchase, LogColors.WrapTitle(Localization.GetString(AllianceMemberData.GetLocalizationKeyForRank(AllianceRanks.Captain)))));
            return;
        }

        if ( !GameMetadata.AllianceBoosts.ContainsKey(boostId) )
        {
            return;
        }
        AllianceBoost boost = GameMetadata.AllianceBoosts[boostId];

        // Two sale adjustments are applied in sequence: first the per-boost sale for alliance
        // boosts, then the vault deal adjustment on the result.
        int gemCost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.ALLIANCE_BOOST_ID, boost.Cost, boost.Id);
        gemCost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.AllianceVaultDeal, gemCost);

        if ( Account.Alliance.StoredGems < gemCost )
        {
            ModalAlert.ShowAlert(Localization.GetString(LocalizationKeys.Alliance_NotEnoughVault), Localization.GetString(LocalizationKeys.Alliance_VaultPurchaseMore, LogCharacters.Gem));
            return;
        }

        // We already know we have enough resources from alliance gems, just confirm the purchase here
        purchaseAllianceBoostConfirmationId = boostId;
        string title = Localization.GetString(LocalizationKeys.Alliance_SpendVault);
        string msg = Localization.GetString(LocalizationKeys.Alliance_SpendVault_Details, Localization.GetString(boost.NameId), LogCharacters.Gem, gemCost);
        Dictionary<string, Action> options = new Dictionary<string, Action>();
        options.Add(Localization.GetString(Localization.CommonStrings.Yes), PurchaseAllianceBoostConfirmed);
        options.Add(Localization.GetString(Localization.CommonStrings.No), null);
        ModalAlert.ShowAlert(title, msg, options);
    }

    /**
     * Method to trigger a request on the server to purchase access to the boost with the specified identifier when a confirmation has been made.
     */
    private void PurchaseAllianceBoostConfirmed()
    {
        // Rank, existence and balance are checked again at confirmation time, because the alliance
        // state may have changed while the dialog was open.
        if ( !Account.Alliance.Members.ContainsKey(Account.AccountID) )
        {
            return;
        }
        AllianceMemberData member = Account.Alliance.Members[Account.AccountID];
        if ( member.Rank < AllianceRanks.Captain )
        {
            ModalAlert.ShowAlert(Localization.GetString(LocalizationKeys.NEEDS_PERMISSION), Localization.GetString(LocalizationKeys.Alliance_NeedRankToPurchase, LogColors.WrapTitle(Localization.GetString(AllianceMemberData.GetLocalizationKeyForRank(AllianceRanks.Captain)))));
            return;
        }

        if ( !GameMetadata.AllianceBoosts.ContainsKey(purchaseAllianceBoostConfirmationId) )
        {
            return;
        }
        AllianceBoost boost = GameMetadata.AllianceBoosts[purchaseAllianceBoostConfirmationId];

        int gemCost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.ALLIANCE_BOOST_ID, boost.Cost, boost.Id);
        gemCost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.AllianceVaultDeal, gemCost);

        if ( Account.Alliance.StoredGems < gemCost )
        {
            ModalAlert.ShowAlert(Localization.GetString(LocalizationKeys.Alliance_NotEnoughVault), Localization.GetString(LocalizationKeys.Alliance_VaultPurchaseMore, LogCharacters.Gem));
            return;
        }

        // Skip confirmation and just make the request here, the confirmation was obtained above :)
        GameOperations.RequestPurchaseAllianceBoost(purchaseAllianceBoostConfirmationId);
    }

    /**
     * Method to trigger a request on the server to increase the level of the alliance.
     */
    private void PurchaseAllianceUpgrade()
    {
        if ( !Account.Alliance.Members.ContainsKey(Account.AccountID) )
        {
            return;
        }
        AllianceMemberData member = Account.Alliance.Members[Account.AccountID];
        if ( member.Rank < AllianceRanks.Captain )
        {
            ModalPushAlert.ShowAlert(Localization.GetString(LocalizationKeys.Alliance_NeedRankToUpgrade, LogColors.WrapTitle(Localization.GetString(AllianceMemberData.GetLocalizationKeyForRank(AllianceRanks.Captain)))));
            return;
        }

        if ( Account.Alliance.StoredGold < Account.Alliance.UpgradeCost )
        {
            ModalPushAlert.ShowAlert(Localization.GetString(LocalizationKeys.Alliance_NotEnoughResource, LogCharacters.Gold));
            return;
        }

        GameOperations.RequestPurchaseAllianceUpgrade();
    }

    /**
     * Method to launch the alliance announcement edit panel.
     */
    private void EditAnnouncement()
    {
        ModalEditAllianceAnnouncement.Show();
    }

    /**
     * Method that is called when a member of the alliance has logged in.
     * 
     * @param data The alliance member that has logged in.
     */
    private void OnAllianceMemberLoggedIn(AllianceMemberData data)
    {
        UpdateAllianceInfo();
    }

    /**
     * Method that is called when a member of the alliance has logged off.
     * 
     * @param data The alliance member that has logged off.
     */
    private void OnAllianceMemberLoggedOff(AllianceMemberData data)
    {
        UpdateAllianceInfo();
    }

    /**
     * Method that is invoked when a new member has been added to the alliance.
     * 
     * @param data Model containing information about the new member that was accepted.
     */
    private void OnAllianceMemberAdded(AllianceMemberData data)
    {
        UpdateAllianceInfo();
    }

    /**
     * Method that is invoked when another account has indicated they want to join this alliance.
     * 
     * @param data The account information of the account requesting to join.
     */
    private void OnAllianceMembershipRequested(AlliancePendingMemberData data)
    {
    }

    /**
     * Method that is invoked when the leader or an officer has accepted a pending member.
     * 
     * @param data Model containing information about the pending member and the acceptance.
     */
    private void OnAllianceMembershipRequestAccepted(AllianceMembershipAcceptanceModel data)
    {
    }

    /**
     * Method that is invoked when the leader or an officer rejects a pending member.
     * 
     * @param accountId The identifier of the account that has been removed from the alliance.
     */
    private void OnAllianceMembershipRequestRejected(int accountId)
    {
    }

    /**
     * Method that is invoked when a member has left the alliance.
     * 
     * @param accountId The account identifier of the pending member who has left the alliance.
     */
    private void OnAllianceMemberLeftAlliance(int accountId)
    {
        if ( Account.AccountID == accountId )
        {
            MainMenu.Show();
        }
    }

    /**
     * Method that is invoked when an officer has been promoted to leader.
     * 
     * @param accountId The identifier of the account that has been promoted to leader.
     */
    private void OnAllianceMemberPromoted(int accountId)
    {
        SetAllianceAnnouncement();
    }

    /**
     * Method that is invoked when a leader has been demoted to officer.
     * 
     * @param accountId The identifier of the account that has been demoted to officer.
     */
    private void OnAllianceMemberDemoted(int accountId)
    {
        SetAllianceAnnouncement();
    }

    /** Method that is invoked when another alliance member changes the announcement message of this alliance. */
    private void OnAllianceAnnouncementReceived()
    {
        SetAllianceAnnouncement();
    }

    /** Method that is invoked when the gem storage in this alliance has been updated. */
    private void OnAllianceGemStorageModified()
    {
        UpdateVaultCurrencies();
    }

    /** Method that is invoked when the gold storage in this alliance has been updated. */
    private void OnAllianceGoldStorageModified()
    {
        UpdateVaultCurrencies();
    }

    /**
     * Method that is invoked when a member deposits  or spends a gold or gem amount and the transaction is to be logged.
     * 
     * @param model The model containing the transaction information.
     */
    private void OnAllianceTransactionLogModified( AllianceMemberTransactionModel model )
    {
        if ( Panel_Base_Home_VaultTabs.activeInHierarchy )
        {
            RebuildDonationLog();
        }
    }

    /** Method that is invoked when a member has leveled the alliance. */
    private void OnAllianceLevelModified()
    {
        ShowHomeMenu_RaidLog();
    }

    /**
     * Method that is invoked when a member has activated a boost for this alliance.
     * 
     * @param data The boost that has been activated for a period of time.
     */
    private void OnAllianceBoostActivated( AllianceBoostData data )
    {
        if ( Panel_Base_Shop_Boosts.activeInHierarchy )
        {
            ShowShopMenu_Boosts();
        }
        RebuildActiveBoosts();
    }

    /** Method invoked when ever the map scene has been loaded. */
    private void OnMapSceneLoaded()
    {
        // The map opens on first load only when requested and a raid is active; otherwise the raid
        // log home screen is shown.
        if ( Account.Alliance.ActiveRaid != null && DefaultToMap )
        {
            SelectRaidMenu();
        }
        else
        {
            ShowHomeMenu_RaidLog();
        }
        DefaultToMap = false;

        if ( !Account.ContextualTutorialHasCompleted(ContextualTutorials.Alliance_FirstTime) )
        {
            Tutorial_FirstTime();
        }
        ModalQuickTab.Create();
        LeanTween.moveLocalY(TopBarContainer.gameObject, 0, 0.25f).setEase(LeanTweenType.easeInQuad);
        LeanTween.moveLocalY(BottomBarContainer.gameObject, 0, 0.25f).setEase(LeanTweenType.easeInQuad);

        // Reward granting starts here once the scene has loaded; the flag prevents a second loop
        // from starting.
        if ( !GrantingRewards )
        {
            StartCoroutine(GrantAllianceRewards());
        }
    }

    /** Method invoked whenever an alliance raid has been started by another member. */
    private void OnAllianceRaidStarted()
    {
        AwaitingResponse = false;
        if ( Panel_Base_Battle.activeInHierarchy )
        {
            // The started raid becomes the selection, and its difficulty is saved as the player's
            // default.
            SelectedRaid = Account.Alliance.ActiveRaid.Id;
            PlayerPrefs.SetInt("AMSRD", Account.Alliance.ActiveRaid.Difficulty);
            SelectRaidMenu();
        }
    }

    /** Method invoked whenever an alliance raid has been completed. */
    private void OnAllianceRaidCompleted()
    {
        if ( Panel_Base_Battle.activeInHierarchy )
        {
            SelectRaidMenu();
        }
    }

    /** Method invoked whenever an alliance raid encounter has been started by another member. */
    private void OnAllianceRaidEncounterStarted()
    {
        if ( Panel_Base_Battle.activeInHierarchy )
        {
            // Resetting the map id forces LoadRaidMap to rebuild the map for the new encounter.
            activeRaidMap = 0;
            SelectRaidMenu();
            // The battle menu opens automatically only if neither encounter sub-menu is already
            // open.
            if ( AllianceEncounterDetailMenu.ActiveInstance == null && AllianceEncounterBattleMenu.ActiveInstance == null )
            {
                AllianceEncounterBattleMenu.Show();
            }
        }
    }

    /** Method invoked whenever an alliance raid encounter has been completed. */
    private void OnAllianceRaidEncounterCompleted()
    {
        if ( Panel_Base_Battle.activeInHierarchy )
        {
            SelectRaidMenu();
        }
    }

    /**
     * Method invoked whenever the server sends a new reward to the account.
     * 
     * @param reward The reward that the account is being given.
     */
    private void OnAllianceRewardReceived( AllianceRewardDataModel reward )
    {
        AllianceRewardModal.Show(reward, OnAllianceRewardCompleted);
    }

    /** Method invoked whenever the server indicates the account has an unclaimed reward. */
    private void OnAllianceRewardAvailable()
    {
        // This guard only checks the flag. The polling loop itself exits at once if another loop
        // is already running, so only one loop polls at a time.
        if ( !GrantingRewards )
        {
            StartCoroutine(GrantAllianceRewards());
        }
    }

    /** Method invoked whenever the player has finished viewing the details of their reward. */
    private void OnAllianceRewardCompleted()
    {
        // The claim is sent before the wait flag is cleared, so the granting loop sends its next
        // request only after this reward has been claimed.
        GameOperations.ClaimAllianceReward();
        WaitingForReward = false;
    }

    /** Method used to request rewards for the user and deliver the results via modals. */
    private IEnumerator GrantAllianceRewards()
    {
        if ( RewardLoopRunning )
        {
            yield break;
        }
        RewardLoopRunning = true;
        // This loop polls once a second for the life of the menu. A batch starts only when the
        // local account has a non-empty unclaimed list in the alliance data.
        while ( true )
        {
            if ( Account.Alliance != null && Account.Alliance.UnclaimedRewards != null && Account.Alliance.UnclaimedRewards.ContainsKey(Account.AccountID) )
            {
                List<AllianceRewardDataModel> rewards = Account.Alliance.UnclaimedRewards[Account.AccountID];
                if ( rewards != null && rewards.Count > 0 )
                {
                    // While this flag is set, every tap handler below returns early, which locks
                    // navigation until the batch of rewards is finished.
                    GrantingRewards = true;

                    // Rewards are requested one at a time. The next request waits until
                    // OnAllianceRewardCompleted clears WaitingForReward after the player dismisses
                    // the reward modal, so at most one reward is in flight.
                    while ( Account.Alliance.UnclaimedRewards[Account.AccountID].Count > 0 )
                    {
                        WaitingForReward = true;
                        GameOperations.RequestAllianceReward();
                        while ( WaitingForReward )
                        {
                            yield return new WaitForSeconds(1);
                        }
                    }

                    GrantingRewards = false;
                }
            }

            yield return new WaitForSeconds(1);
        }
    }

    /** Method to update the timer that determines how long until the user can raid again. */
    private IEnumerator UpdateRaidCooldown()
    {
        if ( !GameMetadata.AllianceRaids.ContainsKey(SelectedRaid) )
        {
            yield break;
        }

        AllianceRaid raid = GameMetadata.AllianceRaids[SelectedRaid];
        if ( raid == null || UpdatingRaidTimer )
        {
            yield break;
        }

        UpdatingRaidTimer = true;
        // The countdown ends when the cooldown indicator is hidden, for example by switching raid
        // or difficulty, or when the time has elapsed.
        while ( OnCooldown.activeInHierarchy )
        {
            TimeSpan elapsed = ServerTime.Now - Account.Alliance.RaidCooldowns[raid.Id];
            // The cooldown length is sale-adjusted in the same way as a cost. For example, an
            // adjusted value of 3600 with 3000 seconds elapsed shows 10 minutes remaining.
            int cooldownTime = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.ALLIANCE_RAID_COOLDOWN, raid.CooldownTime);
            if ( elapsed.TotalSeconds > cooldownTime )
            {
                // Once the cooldown is over, the difficulty is reapplied so the begin button
                // replaces the cooldown display. That call does not start a new countdown because
                // the flag is still set.
                SetRaidDifficulty(SelectedRaidDifficulty);
                break;
            }

            RaidCooldownTimer.SetText(DisplayUtils.TimespanToLocalizedString(TimeSpan.FromSeconds(cooldownTime) - elapsed));
            yield return new WaitForSeconds(1);
        }

        // The flag is cleared one frame later, after the SetRaidDifficulty call above has run with
        // the flag still set.
        yield return null;
        UpdatingRaidTimer = false;
    }

    /**
     * Method that is invoked is called when the user taps the alliance raid button.
     */
    public void OnBattleTapped()
    {
        if ( GrantingRewards )
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("MenuClick");
        SelectRaidMenu();
    }

    /**
     * Method that is invoked is called when the user taps the alliance home button.
     */
    public void OnSocialTapped()
    {
        if ( GrantingRewards )
        {
            return;
        }

        MapObjectContextMenu.Hide();
        SoundManager.ExecuteSoundEvent("MenuClick");
        ShowHomeMenu_RaidLog();
    }

    /**
    * Method that is invoked is called when the user taps the alliance shop button.
    */
    public void OnShopTapped()
    {
        if ( GrantingRewards )
        {
            return;
        }

        MapObjectContextMenu.Hide();
        SoundManager.ExecuteSoundEvent("MenuClick");
        ShowShopMenu_Boosts();
    }

    /**
     * Method that is invoked when the user taps on a button that indicates they want to view the alliance chat.
     */
    public void OnChatTapped()
    {
        if ( GrantingRewards )
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("MenuClick");
        ChatMenu.Show();
    }

    /**
     * Method that is called when the user taps on the home button and indicates that they want to exit the alliance menu and return to the main menu.
     */
    public void OnHomeTapped()
    {
        // IsReady is cleared for good when leaving, so repeated home taps during the exit tween do
        // nothing.
        if ( !IsReady )
        {
            return;
        }

        if ( GrantingRewards )
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("MenuClick");
        IsReady = false;
        StartCoroutine(ExitRoutine());
    }

    /** Method that transitions the menu out to the main menu. */
    private IEnumerator ExitRoutine()
    {
        LeanTween.moveLocalY(TopBarContainer.gameObject, 125, 0.25f).setEase(LeanTweenType.easeInQuad);
        LeanTween.moveLocalY(BottomBarContainer.gameObject, -100, 0.25f).setEase(LeanTweenType.easeInQuad);
        // The wait matches the 0.25 second tween, so the main menu opens after the bars have moved
        // out.
        yield return new WaitForSeconds(0.25f);
        MainMenu.Show();
    }

    /**
     * Method to set the difficulty for the currently selected raid.
     * 
     * @param difficulty The raid difficulty identifier that the selected raid is to be configured to.
     */
    public void OnSetDifficultyTapped(int difficulty)
    {
        if ( GrantingRewards )
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("MenuClick");
        if ( SelectedRaidDifficulty != difficulty )
        {
            SetRaidDifficulty(difficulty);
        }
    }

    /**
     * Method to display a tooltip of the loot node that was tapped.
     * 
     * @param source The loot node that was tapped.
     */
    public void OnRaidLootNodeTapped( GameObject source )
    {
        if ( GrantingRewards )
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("MenuClick");
        switch ( source.GetSid() )
        {
            case "raidlootitem":
                Tooltip.ShowItemTooltip(source.GetId(), source.transform.position);
                break;
            case "raidlootboost":
                Tooltip.ShowBattleBoostTooltip(source.GetId(), source.transform.position);
                break;
        }
    }

    /**
     * Method that is called when the user taps the button indicating they would like to begin the selected raid.
     */
    public void OnBeginRaidTapped()
    {
        if ( GrantingRewards )
        {
            return;
        }

        if ( AwaitingResponse )
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("MenuClick");
        BeginRaid();
    }

    /**
     * Method  called when the user taps on the button that indicates they no longer wish to continue viewing their given node.
     */
    public void OnDeselectNodesTapped()
    {
        if ( GrantingRewards )
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("MenuClick");
        AllianceMenu_RaidEncounterMapNode.DeselectAll();
    }

    /**
    * Method that is called when the user taps on an encounter node.
    * 
    * @param id The identifier of the encounter node that the user tapped.
    */
    public void OnEncounterNodeTapped( int id )
    {
        if ( GrantingRewards )
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("MenuClick");
        // With no encounter in progress, a tapped node opens that encounter's details. During an
        // encounter, any node opens character selection for the current one.
        if ( Account.Alliance.ActiveRaid.ActiveEncounter == null )
        {
            ShowBattleMenu_EncounterDetails(id);
        }
        else
        {
            ShowBattleMenu_CharacterSelection();
        }
    }

    /**
    * Method that is invoked when the user taps the button that indicates they want to view information about the ongoing raid.
    */
    public void OnEncounterInfoTapped()
    {
        if ( GrantingRewards )
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("MenuClick");
        // This assumes there is an active raid with an active encounter; otherwise the call throws
        // a null reference.
        ShowBattleMenu_EncounterDetails(Account.Alliance.ActiveRaid.ActiveEncounter.Id);
    }

    /**
    * Method that is called when the user taps on a raid node.
    * 
    * @param source The raid node that the user tapped.
    */
    public void OnSelectRaidTapped( GameObject source )
    {
        if ( GrantingRewards )
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("MenuClick");
        SelectRaidNode(source.GetId());
    }

    /**
     * Method that is invoked when the user taps on a raid that is still locked.
     */
    public void OnRaidLockedTapped()
    {
        if ( GrantingRewards )
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("MenuClick");
        ModalPushAlert.ShowAlert(Localization.GetString(LocalizationKeys.MEMBERS_ONLY_INSTRUCTIONS));
    }

    /** Method that is invoked when the user taps the button that wants to view the raid log. */
    public void OnRaidLogTapped()
    {
        if ( GrantingRewards )
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("MenuClick");
        ShowHomeMenu_RaidLog();
    }

    /** Method that is invoked when the user taps the button indicating they would like to view the vault donations. */
    public void OnVaultLogTapped()
    {
        if ( GrantingRewards )
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("MenuClick");
        ShowHomeMenu_VaultLog();
    }

    /** Method that is invoked when the user taps on the button that indicates they would like to edit their public announcement message. */
    public void OnEditAnnouncementTapped()
    {
        if ( GrantingRewards )
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("MenuClick");
        EditAnnouncement();
    }

    /** Method that is called when the user taps on an encounter log node. */
    public void OnEncounterLogTapped( GameObject source )
    {
        // Log nodes store the encounter instance Guid when created, and it is matched here against
        // the completed encounters.
        Guid instanceId = source.GetGuid();
        foreach ( AllianceRaidEncounterLogData data in Account.Alliance.CompletedEncounters )
        {
            if ( data.InstanceId == instanceId)
            {
                ModalEncounterLog.Show(data);
                break;
            }
        }
    }

    /**
     * Method that is called when the user taps on purchase button for the alliance boost.
     * 
     * @param source The touched boost node.
     */
    public void OnPurchaseAllianceBoostTapped( GameObject source )
    {
        if ( GrantingRewards )
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("MenuClick");
        PurchaseAllianceBoost(source.GetId());
    }

    /**
    * Method that is called when the user taps on the active boost node display.
    */
    public void OnActiveBoostTapped()
    {
        if ( GrantingRewards )
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("MenuClick");
        ShowShopMenu_Boosts();
    }

    /**
     * Method that is called when the user taps on the deep gold button and indicates they want to invest in their alliance's vault.
     */
    public void OnDepositGoldTapped()
    {
        if ( GrantingRewards )
        {
            return;
        }
        
        SoundManager.ExecuteSoundEvent("MenuClick");
        ModalAllianceDepositGold.Show();
    }

    /**
     * Method that is called when the user taps on the deep gems button and indicates they want to invest in their alliance's vault.
     */
    public void OnDepositGemsTapped()
    {
        if ( GrantingRewards )
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("MenuClick");
        ModalAllianceDepositGems.Show();
    }

    /**
     * Method that is called when the user taps on another alliance members deposits to view totals and history.
     * 
     * @param source The game object node that represents a members total donations.
     */
    public void OnMemberDonationsTapped( GameObject source )
    {
        if ( GrantingRewards )
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("MenuClick");
        ModalMemberTransactions.Show(source.GetId());
    }

    /**
     * Method to display the tutorial before the user has seen this menu for the first time.
     */
    private void Tutorial_FirstTime()
    {
        CharacterDialogue[] dialogues = new CharacterDialogue[]
        {
            new CharacterDialogue(DialogueCharacters.Priestess, new string[] { Localization.GetString(LocalizationKeys.Tutorial_Alliance_Intro1), Localization.GetString(LocalizationKeys.Tutorial_Alliance_Intro2), Localization.GetString(LocalizationKeys.Tutorial_Alliance_Intro3) }, Alignment.RIGHT),
        };
        ModalCharacterDialogue.Show(dialogues, Tutorial_FirstTime_2);
    }

    /// <summary>
    /// Marks the intro tutorial as completed only after the dialogue finishes, so closing the game
    /// partway shows it again.
    /// </summary>
    private void Tutorial_FirstTime_2()
    {
        Account.ContextualTutorialCompleted(ContextualTutorials.Alliance_FirstTime);
    }

    private void Tutorial_FirstRaid()
    {
        CharacterDialogue[] dialogues = new CharacterDialogue[]
        {
            new CharacterDialogue(DialogueCharacters.Priestess, new string[] { Localization.GetString(LocalizationKeys.Tutorial_AllianceRaid_1_1), Localization.GetString(LocalizationKeys.Tutorial_AllianceRaid_1_2, LogCharacters.Gold), Localization.GetString(LocalizationKeys.Tutorial_AllianceRaid_1_3), Localization.GetString(LocalizationKeys.Tutorial_AllianceRaid_1_4) }, Alignment.RIGHT),
        };
        ModalCharacterDialogue.Show(dialogues, Tutorial_FirstRaid_2);
    }

    private void Tutorial_FirstRaid_2()
    {
        Account.ContextualTutorialCompleted(ContextualTutorials.Alliance_FirstRaid);
    }

    private void Tutorial_FirstEncounter()
    {
        CharacterDialogue[] dialogues = new CharacterDialogue[]
        {
            new CharacterDialogue(DialogueCharacters.Priestess, new string[] { Localization.GetString(LocalizationKeys.Tutorial_AllianceEncounter_1_1), Localization.GetString(LocalizationKeys.Tutorial_AllianceEncounter_1_2), Localization.GetString(LocalizationKeys.Tutorial_AllianceEncounter_1_3) }, Alignment.RIGHT),
        };
        ModalCharacterDialogue.Show(dialogues, Tutorial_FirstEncounter_2);
    }

    private void Tutorial_FirstEncounter_2()
    {
        Account.ContextualTutorialCompleted(ContextualTutorials.Alliance_FirstEncounter);
    }

    private void Tutorial_Leaderboards()
    {
        CharacterDialogue[] dialogues = new CharacterDialogue[]
        {
            new CharacterDialogue(DialogueCharacters.Priestess, new string[] { Localization.GetString(LocalizationKeys.Tutorial_AllianceLeaderboard_1_1), Localization.GetString(LocalizationKeys.Tutorial_AllianceLeaderboard_1_2) }, Alignment.RIGHT),
        };
        ModalCharacterDialogue.Show(dialogues, Tutorial_Leaderboards_2);
    }

    private void Tutorial_Leaderboards_2()
    {
        Account.ContextualTutorialCompleted(ContextualTutorials.Alliance_Leaderboards);
    }

    private void Tutorial_AllianceBoosts()
    {
        CharacterDialogue[] dialogues = new CharacterDialogue[]
        {
            new CharacterDialogue(DialogueCharacters.Priestess, new string[] { Localization.GetString(LocalizationKeys.Tutorial_AllianceBoosts_1), Localization.GetString(LocalizationKeys.Tutorial_AllianceBoosts_2), Localization.GetString(LocalizationKeys.Tutorial_AllianceBoosts_3) }, Alignment.RIGHT),
        };
        ModalCharacterDialogue.Show(dialogues, Tutorial_AllianceBoosts_2);
    }

    private void Tutorial_AllianceBoosts_2()
    {
        Account.ContextualTutorialCompleted(ContextualTutorials.Alliance_Boosts);
    }
}

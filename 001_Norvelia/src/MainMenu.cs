using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.Social.Models;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SimpleJSON;

/// <summary>
/// Main hub shown after login. It loads the "e0_1" scene additively, reveals Content once that
/// scene reports it has loaded, and then runs the sale, reward and counter updates.
/// </summary>
public class MainMenu : UI_Menu
{
    public GameObject Content;

    // Labels
    public LocalizedText AchievementsLabel;  // Achievements button. Display ready-to-claim count.
    public LocalizedText SocialLabel;        // Friend Count

    // Counters
    public Text FPS;

    // UI
    public GameObject AchievementsTag;
    /// <summary>
    /// Shown only while the pending friend-request count is above zero. SocialLabel is updated only
    /// in that case.
    /// </summary>
    public GameObject SocialTag;
    
    public GameObject SalesGrid;            // The grid that holds all of the sale templates.
    public GameObject SaleTemplate;         // The template that will be duplicated for each sale.

    public GameObject WatchAdButton;        // The button that will appear when ads are available, allowing the player to watch an ad to claim a reward.
    public GameObject TwitchLiveStreamButton;      // The button that will appear when the Twitch stream is live.

    // Object Properties
    [HideInInspector]
    public GameObject SelectedObject;

    #region [Private Variables]
    private bool showingAccountRewards;
    private bool retriveingTwitchData;
    /// <summary>
    /// Filled from the JSON "url" node through ToString, so it can keep its quotes;
    /// TwitchLiveStreamTapped removes them.
    /// </summary>
    private string twitchLiveStreamURL = String.Empty;
    /// <summary>
    /// Queue of rewards waiting to be shown. It is created on first use, duplicates are skipped on
    /// add, and ShowAccountRewards takes items from the front.
    /// </summary>
    private List<AccountReward> accountRewards;

    private float fpsDelta;

    // State Management
    private bool isReady;
    #endregion

    #region [Private Static]
    /// <summary>
    /// Static, so the tutorial check in OnSceneLoaded runs at most once per app session, even if
    /// this menu is rebuilt.
    /// </summary>
    private static bool hasShownRegistrationTutorial;
    #endregion

    #region [Public Static]
    public static MainMenu ActiveInstance;
    #endregion

    /// <summary>
    /// Shows the battle menu.
    /// </summary>
    public static void Show()
    {
        // Shows the battle menu, not this hub.
        BattleMenu.Show();
    }

    /// <summary>
    /// Set to true while a reward modal is open. The display loop waits until something outside
    /// this class sets it back to false, for example when a reward is claimed.
    /// </summary>
    public static bool WaitingForReward = false;

    #region [Unity Calls]
    /// <summary>
    /// Called when the object is created. Configures the menu.
    /// </summary>
	protected override void Awake ()
    {
        base.Awake();
        MainMenu.ActiveInstance = this;
        this.SelectedObject = null;

        // The template stays hidden. Each sale node is a clone that CreateSaleNode activates.
        this.SaleTemplate.SetActive(false);

        this.TwitchLiveStreamButton.SetActive(false);
        this.UpdateTwitchStream();

        // Configure counters.
        UpdateSocialInfo();
        UpdateAchievementsInfo();

        // The ad button is shown only when the last watched ad time is already in the past by
        // server time.
        this.WatchAdButton.SetActive(Account.account.LastAdWatched < ServerTime.Now);

        // Register events.
        Account.FriendsListModified += this.OnFriendsListModified;
        GameOperations.OnAccountRewardsReceived += this.OnAccountRewardsReceived;
        GameOperations.OnAccountRewardNotification += this.OnAccountRewardNotification;
        HomeSceneManager.OnSceneLoaded += this.OnSceneLoaded;

        // Load Scene
        SceneManager.LoadScene("e0_1", LoadSceneMode.Additive);
        // Content stays hidden until HomeSceneManager raises OnSceneLoaded. Touch handlers stay
        // disabled until then because isReady is still false.
        SoundManager.ExecuteSoundEvent("TallyMusicCompleted");

        // The FPS coroutines start only on the development server, so the FPS text is not updated
        // on other servers.
        if(ManagerInit.SelectedServerOption == ServerTypes.Development)
        {
            this.StartCoroutine(this.FPSValue_Update());
            this.StartCoroutine(this.FPSText_Update());
        }
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        MainMenu.ActiveInstance = null;

        HomeSceneManager.OnSceneLoaded -= this.OnSceneLoaded;
        // The additive scene and unused assets are unloaded here because they stay loaded after
        // this menu is destroyed.
        SceneManager.UnloadSceneAsync("e0_1");
        Resources.UnloadUnusedAssets();

        Account.FriendsListModified -= this.OnFriendsListModified;
        GameOperations.OnAccountRewardsReceived -= this.OnAccountRewardsReceived;
        GameOperations.OnAccountRewardNotification -= this.OnAccountRewardNotification;
    }

    /// <summary>
    /// Runs the first applicable prompt in priority order: castle dialogue, then registration
    /// tutorial for unregistered accounts, then temporary password or name, then daily reward, then
    /// pending account rewards. Sales and the counter loop start in every case.
    /// </summary>
    private void OnSceneLoaded()
    {
        this.Content.SetActive(true);

        // Check for castle dialogue
        if(this.CheckForCastleDialogue())
        {
            // Castle dialogue
        }

        // Otherwise, check for registration status
        else if(!AuthManager.IsRegistered)
        {
            // If has made progress in the tutorial, run the registration tutorial
            if (Account.TutorialProgress > 0 && !Account.ContextualTutorialHasCompleted(ContextualTutorials.MainMenu_Registration) && !hasShownRegistrationTutorial)
            {
                // Runs only for unregistered players who have made tutorial progress, have not
                // completed this contextual tutorial, and have not seen it this session.
                this.Tutorial_Registration();
            }
        }

        // Otherwise, check for temp pass
        else if(!this.CheckForTempPassword())
        {
            // Otherwise, check for pending login reward.
            if(Account.account.DailyRewardOptions != null && Account.account.DailyRewardOptions.Count > 0)
            {
                DailyRewardModal.Show();
            }
            else
            {
                // Check for normal rewards.
                GameOperations.RequestPendingAccountRewards();
            }
        }

        // Build Sales
        this.RebuildSales();

        // Update UI Lables
        this.StartCoroutine(this.UpdateInfoLoop());

        // Ready
        this.isReady = true;
    }

    /// <summary>
    /// Merges a batch into the pending queue, skipping rewards already queued. If a display loop is
    /// already running, it picks up the new items; otherwise a new loop starts.
    /// </summary>
    private void OnAccountRewardsReceived(List<AccountReward> rewards)
    {
        // Ensure list is initialized.
        if (accountRewards == null)
        {
            accountRewards = new List<AccountReward>();
        }

        // Add rewards to the list, skipping duplicates
        foreach (AccountReward reward in rewards)
        {
            if (!accountRewards.Contains(reward))
            {
                accountRewards.Add(reward);
            }
        }

        // Check for a display operation
        if (showingAccountRewards)
        {
            return;
        }

        this.StartCoroutine(this.ShowAccountRewards());
    }

    /// <summary>
    /// Single-reward version of OnAccountRewardsReceived, with the same duplicate check and the
    /// same guard against starting a second display loop.
    /// </summary>
    private void OnAccountRewardNotification(AccountReward reward)
    {
        // Ensure list is initialized.
        if (accountRewards == null)
        {
            accountRewards = new List<AccountReward>();
        }

        // Skip duplicates
        if(accountRewards.Contains(reward))
        {
            return;
        }

        // Add reward to the pending list.
        accountRewards.Add(reward);

        // Check for a display operation
        if (showingAccountRewards)
        {
            return;
        }

        this.StartCoroutine(ShowAccountRewards());
    }

    private bool CheckForCastleDialogue()
    {
        // Always returns false, so OnSceneLoaded never takes the castle branch.
        return false;
    }

    private void RunCastleUpgradeGuide()
    {
        // Sweep to castle & focus
        HomeSceneCamera_Orbit orbitCamera = HomeSceneManager.ActiveSceneCamera.GetComponent<HomeSceneCamera_Orbit>();
        // Fixed camera pose that frames the castle so it matches the hitbox and arrow positions
        // below.
        orbitCamera.Distance = 700f;
        orbitCamera.Yaw = 192f;
        orbitCamera.Pitch = 10f;

        ModalTutorialOverlay.TutorialHitbox castleHitbox = new ModalTutorialOverlay.TutorialHitbox();
        castleHitbox.Anchor = Anchor.Center;
        castleHitbox.Position = new Vector2(-15f, -15f);
        castleHitbox.Size = new Vector2(300f, 300f);
        castleHitbox.Name = "castle";

        ModalTutorialOverlay.TutorialArrow castleArrow = new ModalTutorialOverlay.TutorialArrow();
        castleArrow.Anchor = Anchor.Center;
        castleArrow.Position = new Vector2(-25f, 40f);

        ModalTutorialOverlay.Show(new ModalTutorialOverlay.TutorialOverlayInput()
        {
            Hitboxes = new ModalTutorialOverlay.TutorialHitbox[] { castleHitbox },
            Arrows = new ModalTutorialOverlay.TutorialArrow[] { castleArrow },
            OnCompletedCallback = UpgradeCastleTapped
        });
    }

    private void UpgradeCastleTapped(ModalTutorialOverlay.TutorialOverlayOutput output)
    {
        // Show modal upgrade panel.
        ModalUpgradeCastle.Show();
    }

    /// <summary>
    /// Returns true when a password or display-name prompt has been shown, which skips the reward
    /// checks in OnSceneLoaded. After a password change, the name check runs again through the
    /// callback.
    /// </summary>
    private bool CheckForTempPassword()
    {
        if (AuthManager.AuthConfig.IsTempPassword)
        {
            ModalChangePassword.Show(new Action(this.CheckForTempDisplayName));
            return true;
        }

        // The name check is case-insensitive, so "Player" or "PLAYER" also counts as a
        // placeholder.
        if (Account.account.RequiresNameUpdate || Account.DisplayName.ToLower() == "player")
        {
            CheckForTempDisplayName();
            return true;
        }

        return false;
    }

    private void CheckForTempDisplayName()
    {
        if (Account.account.RequiresNameUpdate || Account.DisplayName.ToLower() == "player")
        {
            ModalSetDisplayName.Show(null);
        }
    }

    // Event Handler
    private void OnFriendsListModified()
    {
        UpdateSocialInfo();
    }


    /// <summary>
    /// Counts only friendships of type Requested. With zero requests the tag is hidden and the label
    /// keeps its old value.
    /// </summary>
    private void UpdateSocialInfo()
    {
        int friendCount = 0;
        foreach (Friendship friend in Account.FriendList.Values)
        {
            if (friend.FriendshipType == FriendshipTypes.Requested)
            {
                friendCount++;
            }
        }

        if (friendCount <= 0)
        {
            this.SocialTag.SetActive(false);
        }
        else
        {
            this.SocialTag.SetActive(true);
            this.SocialLabel.SetText(friendCount.ToString());
        }
    }

    /// <summary>
    /// Counts claimable items: enabled achievements whose rewarded rank is below the reached rank,
    /// plus daily quests whose progress reaches the target. Example: Rank 3 with Rewarded 1 counts
    /// once, not twice.
    /// </summary>
    private void UpdateAchievementsInfo()
    {
        int achievementCount = 0;
        foreach (AchievementData data in Account.account.Achievements.Values)
        {
            if (data == null)
            {
                continue;
            }

            if (!GameMetadata.Achievements.ContainsKey(data.AcheivementID))
            {
                continue;
            }

            // Do not count if disabled.
            if (!GameMetadata.Achievements[data.AcheivementID].Enabled)
            {
                continue;
            }

            if (data.Rewarded < data.Rank)
            {
                achievementCount++;
            }
        }

        // Daily
        foreach (DailyQuestData data in Account.account.DailyQuests)
        {
            if (data == null)
            {
                continue;
            }

            // Skip quests that are missing from the metadata, like the achievement loop above.
            if (!GameMetadata.DailyQuests.ContainsKey(data.ID))
            {
                continue;
            }

            DailyQuest quest = GameMetadata.DailyQuests[data.ID];

            //do not count if not complete
            if (data.Progress < quest.TargetValue)
            {
                continue;
            }

            //then add
            achievementCount++;
        }

        if (achievementCount <= 0)
        {
            this.AchievementsTag.SetActive(false);
        }
        else
        {
            this.AchievementsTag.SetActive(true);
            this.AchievementsLabel.SetText(achievementCount.ToString());
        }
    }
    #endregion
    /// <summary>
    /// Runs the one-time inbox and quick-tab steps 0.1 s apart, then refreshes the two counters
    /// about every 0.2 s for as long as this component runs.
    /// </summary>
    private IEnumerator UpdateInfoLoop()
    {
        StartupScreen.Hide();

        yield return new WaitForSeconds(0.1f);

        // Query the player's inbox
        if(!Account.HasReceivedGiftChests)
        {
            GameOperations.RequestPendingGiftChests();
        }

        yield return new WaitForSeconds(0.1f);

        // Show the quick tab.
        if (ActiveInstance != null)
        {
            // Checked because the menu may be destroyed during the waits above.
            ModalQuickTab.Create();
        }

        // Begin a never-ending loop of data updates.
        while (true)
        {
            yield return new WaitForSeconds(0.1f);

            this.UpdateSocialInfo();

            yield return new WaitForSeconds(0.1f);

            this.UpdateAchievementsInfo();
        }
    }

    /// <summary>
    /// Attempts to retrieve if the player's Twitch stream is live.
    /// </summary>
    private void UpdateTwitchStream()
    {
        if (this.retriveingTwitchData)
        {
            return;
        }

        this.StartCoroutine(this.UpdateTwitchStream_Routine());
    }

    /// <summary>
    /// Reads one stream status. The button is only ever turned on here; a stream that later goes
    /// offline leaves it visible.
    /// </summary>
    private IEnumerator UpdateTwitchStream_Routine()
    {
        this.retriveingTwitchData = true;

        WWW requester = new WWW("https://api.twitch.tv/kraken/streams/torlanex?client_id=YOUR_TWITCH_CLIENT_ID");

        yield return requester;

        if (requester.error != null)
        {
            Debug.Log("Failed to retrieve Twitch status.");
        }
        else if (requester.text != null)
        {
            JSONNode data = JSON.Parse(requester.text);
            if (data["stream"] != null &&
                data["stream"]["channel"] != null &&
                data["stream"]["channel"]["url"] != null)
            {
                Debug.Log("Twitch stream is Live!");

                this.TwitchLiveStreamButton.SetActive(true);
                this.twitchLiveStreamURL = data["stream"]["channel"]["url"].ToString();
            }
        }

        // Cleared on both success and failure, so later calls to UpdateTwitchStream can start a
        // new request.
        this.retriveingTwitchData = false;
    }

    /// <summary>
    /// Shows queued rewards one at a time, waiting for each to be claimed. showingAccountRewards
    /// keeps other callers from starting a second loop.
    /// </summary>
    private IEnumerator ShowAccountRewards()
    {
        if (accountRewards == null || accountRewards.Count == 0)
        {
            yield break;
        }

        // Lock
        showingAccountRewards = true;
        WaitingForReward = false;

        // Display until complete
        while (ActiveInstance != null && accountRewards.Count > 0)
        {
            // Get the reward data.
            AccountReward ar = accountRewards[0];
            // The reward is removed before its modal is shown. If the menu is destroyed while
            // waiting, that reward is not put back in the queue.
            accountRewards.Remove(ar);

            // Configure the modal then display
            ModalClaimAccountReward.Show(ar);

            // Wait for the reward to be claimed.
            WaitingForReward = true;
            // Waits one frame at a time. Destroying the menu ends both loops.
            while (ActiveInstance != null && WaitingForReward)
            {
                yield return null;
            }
        }

        // Unlock
        showingAccountRewards = false;
    }

    /// <summary>
    /// A wrapper method to update sales.
    /// </summary>
    private void RebuildSales()
    {
        // Clear existing generated buttons
        DestroyImmediateChildren(this.SalesGrid);

        // Generate and show a maximum of five sales
        List<Transform> templates = new List<Transform>();

        // Order sales by how quickly they expire; add the most recent expiration to the main menu.
        List<Sale> sales = GameMetadata.Sales.ToList();
        // Sorted by earliest end date, so with more than five active sales the ones ending soonest
        // are shown.
        sales.Sort((x, y) => x.EndDate.CompareTo(y.EndDate));
        foreach (Sale data in sales)
        {
            // Check if viable
            if (data.StartDate < ServerTime.Now && data.EndDate > ServerTime.Now)
            {
                // Create node
                templates.Add(this.CreateSaleNode(data));
            }

            // Escape if the limit has been met.
            if (templates.Count >= 5)
            {
                // The limit is checked after every sale, including ones skipped as inactive, so at
                // most five nodes are created.
                break;
            }
        }
    }

    /// <summary>
    /// Creates a sale buys on the main menu. Main menu displays a maximum of five sales.
    /// </summary>
    private Transform CreateSaleNode(Sale data)
    {
        // Create node
        GameObject n = GameObject.Instantiate<GameObject>(this.SaleTemplate);
        // Activated because the template it is copied from is inactive.
        n.SetActive(true);

        // Configure node
        Transform t = n.transform;
        // Clones are parented next to the template, not under SalesGrid, which is the object that
        // RebuildSales clears.
        t.SetParent(this.SaleTemplate.transform.parent);
        t.localPosition = this.SaleTemplate.transform.localPosition;
        t.localScale = this.SaleTemplate.transform.localScale;

        // Attach data
        MainMenuSaleNotification msn = n.GetComponent<MainMenuSaleNotification>();
        if (msn != null)
        {
            msn.Set(data);
        }

        return t;
    }

    /// <summary>
    /// Calculates delta time for each frame.
    /// </summary>
    private IEnumerator FPSValue_Update()
    {
        while (true)
        {
            // Exponential moving average with weight 0.1. Example: average 0.02 s and a frame of
            // 0.03 s give 0.021 s.
            this.fpsDelta += (Time.deltaTime - this.fpsDelta) * 0.1f;
            
            yield return null;
        }
    }
    /// <summary>
    /// Updates the FPS text object every second, if FPS was calculated.
    /// </summary>
    private IEnumerator FPSText_Update()
    {
        while (true)
        {
            // Only calculate if a delta was determined.
            if (fpsDelta > 0)
            {
                // Example: a smoothed delta of 0.016 s displays as "fps 63".
                this.FPS.text = string.Format("fps {0:0.}", 1f / this.fpsDelta);
            }

            yield return new WaitForSeconds(1f);
        }
    }


    #region [UI Items]
    /// <summary>
    /// Called when a user taps on the chat button.
    /// </summary>
    public void ChatButtonPressed()
    {
        // Reject touches while loading the scene.
        if (!this.isReady) return;

        // Show the chat menu
        ChatMenu.Show();
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
    }

    /// <summary>
    /// Called when a user taps on the leaderboards button.
    /// </summary>
    public void LeaderboardsButtonPressed()
    {
        // Reject touches while loading the scene.
        if (!this.isReady) return;

        // Show the leaderboards menu
        LeaderboardsMenu.Show();

        // Play tap sound
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
    }

    /// <summary>
    /// Called when a user taps on the social button.
    /// </summary>
    public void SocialButtonPressed()
    {
        // Reject touches while loading the scene.
        if (!this.isReady) return;

        // Show the social menu
        SocialMenu.Show();

        // Play tap sound
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
    }

    /// <summary>
    /// Called when a user taps on the achievements button.
    /// </summary>
    public void AchievementsButtonPressed()
    {
        // Reject touches while loading the scene.
        if (!this.isReady) return;

        // Show the achievements menu
        AchievementsMenu.Show();

        // Play tap sound
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
    }

    /// <summary>
    /// Called when a user taps the shop button. Generic store.
    /// </summary>
    public void ShopButtonPressed()
    {
        // Reject touches while loading the scene.
        if (!this.isReady) return;
        // Input stays locked after leaving. Nothing in this class sets isReady back to true except
        // OnSceneLoaded.
        this.isReady = false;

        // Show the shop menu
        ShopMenu.Show();

        // Play tap sound
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
    }

    /// <summary>
    /// Called when a user taps the battle button
    /// </summary>
    public void BattleButtonPressed()
    {
        // Reject touches while loading the scene.
        if (!this.isReady) return;
        // Locks input the same way as the shop button.
        this.isReady = false;

        // Go to battle menu
        BattleMenu.Show();

        // Play tap sound
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
    }

    /// <summary>
    /// Called when a user taps the Twitch Live stream button.
    /// </summary>
    public void TwitchLiveStreamTapped()
    {
        // Open the live stream.
        DisplayUtils.OpenURL(this.twitchLiveStreamURL.Replace("https", "http").Replace("\"", String.Empty));
    }

    /// <summary>
    /// Called when a user taps the Watch Ad button.
    /// </summary>
    public void WatchAdButtonTapped()
    {
        // Reject touches while loading the scene.
        if (!this.isReady) return;
        // Locks input the same way as the shop button.
        this.isReady = false;

        // Go to shop menu [treasure tab]
        ShopMenu_Treasure.Show();

        // Play tap sound
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
    }
    #endregion

    #region [Tutorial]
    /// <summary>
    /// Shows the registration tutorial.
    /// </summary>
    private void Tutorial_Registration()
    {
        // Set before the counter check, so even a skipped run counts as shown for this session.
        MainMenu.hasShownRegistrationTutorial = true;

        // Check proper order of registration tutorial.
        if (!PlayerPrefs.HasKey("LRR"))
        {
            // Counter starts at 0, so the first run shows the dialogue.
            PlayerPrefs.SetInt("LRR", 0);
        }

        // The registration tutorial works on a loop, showing a nag once per three times that the tutorial is loaded.
        int timesPlayed = PlayerPrefs.GetInt("LRR");

        // Play loop:
        if (timesPlayed == 0)
        {
            // Show dialogue window
            List<CharacterDialogue> seed = new List<CharacterDialogue>();
            seed.Add(new CharacterDialogue(DialogueCharacters.Shield_Keeper, new string[]
            {
                Localization.GetString(3816),
                Localization.GetString(3817),
                Localization.GetString(3818)
            }, Alignment.RIGHT));

            // The registration modal opens only after this dialogue finishes.
            ModalCharacterDialogue.Show(seed.ToArray(), new Action(this.Tutorial_Registration_2), true);
        }
        else
        {
            // The counter cycles 0, 1, 2, so dialogue is shown on the 1st, 4th and 7th runs, and
            // so on.
            UnityEngine.Debug.Log(string.Format("Ignoring Registration Tutorial for now [{0}].", timesPlayed));
        }

        // Increment registration index.
        PlayerPrefs.SetInt("LRR", (timesPlayed + 1)%3);
    }

    /// <summary>
    /// Opens the registration modal. Its success and failure callbacks each show a closing
    /// dialogue.
    /// </summary>
    private void Tutorial_Registration_2()
    {
        ModalRegisterAccount.Show(new Action(this.Tutorial_RegistrationSuccess), new Action(this.Tutorial_RegistrationFailed));
    }

    private void Tutorial_RegistrationSuccess()
    {
        // Show dialogue window
        List<CharacterDialogue> seed = new List<CharacterDialogue>();
        seed.Add(new CharacterDialogue(DialogueCharacters.Shield_Keeper, new string[]
        {
            Localization.GetString(3819)
        }, Alignment.RIGHT));

        ModalCharacterDialogue.Show(seed.ToArray(), null, true);
    }

    private void Tutorial_RegistrationFailed()
    {
        // Show dialogue window
        List<CharacterDialogue> seed = new List<CharacterDialogue>();
        seed.Add(new CharacterDialogue(DialogueCharacters.Shield_Keeper, new string[]
        {
            Localization.GetString(3822),
            Localization.GetString(3823),
            Localization.GetString(3824)
        }, Alignment.RIGHT));

        ModalCharacterDialogue.Show(seed.ToArray(), null, true);
    }
    #endregion
}

/*
 * Presents the arena tournament leaderboard menu: a row of tabs, a scrolling grid filled with
 * player rows, alliance rows or reward rows, and a season countdown. Tab buttons carry a short
 * code as their sid. OnTabTapped stores that code in currentActiveTab, and RebuildTabs redraws the
 * tabs and sends control to LoadLeaderboard or to the reward list. LoadLeaderboard is also
 * subscribed to Account.OnLeaderboardUpdated, so data that arrives later still rebuilds the grid
 * while hasLoaded is false. Every row is a clone of a hidden template, placed under that
 * template's parent with its position and scale. Taps are ignored while the loading overlay is
 * shown or a claim animation runs.
 */
using System.Collections;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;
using UnityEngine.UI;
using System;
using TorlaNex.Authentication.Client.Models;

public class LeaderboardsMenu : UI_Menu
{
    /// <summary>
    /// Set for the length of ClaimReward_Routine; the tap handlers return early while it is true.
    /// </summary>
    private bool isAnimating;
    /// <summary>
    /// True once a leaderboard grid was built or given up on. LoadLeaderboard skips repeat requests
    /// for the same type while it holds, and the reward tab clears it.
    /// </summary>
    private bool hasLoaded;
    /// <summary>
    /// Static, so the last shown type outlives a menu instance. Because hasLoaded starts false on
    /// each new instance, the first load still rebuilds.
    /// </summary>
    private static LeaderboardTypes leaderboardType = LeaderboardTypes.RankedRegional;
    
    public GameObject Background;
    public LocalizedText PlayerTrophies;
    public LocalizedText SeasonTimer;

    public ScrollRect DragPanel;
    public GameObject TabsGrid;
    public GameObject LeaderboardGrid;
    public GameObject ActiveTabTemplate;
    public GameObject InactiveTabTemplate;
    public GameObject PlayerTemplate;
    public GameObject AllianceTemplate;

    public GameObject TrophyRewardTemplate;
    public GameObject SeasonRewardTemplate;
    public GameObject TrophyRewards;
    public GameObject SeasonRewards;
    public GameObject Loading;

    /// <summary>
    /// Set in Awake; Show and Hide use it so the menu is not opened twice or closed when absent.
    /// </summary>
    public static LeaderboardsMenu ActiveInstance;
    /// <summary>
    /// Starts empty so the first RebuildTabs never matches currentActiveTab, which defaults to the
    /// ranked regional code.
    /// </summary>
    private string lastActiveTab = string.Empty;
    private string currentActiveTab = "rr";

    public static void Show()
    {
        if (ActiveInstance != null) return;

        // Once the tournament season is over, the menu is not opened and an alert is shown
        // instead.
        if (Account.HasArenaTournamentSeasonEnded())
        {
            ModalAlert.ShowAlert(Localization.GetString(3780), Localization.GetString(2613), Localization.GetString(Localization.CommonStrings.Okay), null);
            return;
        }

        Display("LeaderboardsMenu", false);
    }

    public static void Hide()
    {
        if (ActiveInstance == null) return;
        ActiveInstance.Close();
    }

    protected override void Awake()
    {
        base.Awake();

        ActiveInstance = this;
        PlayerTrophies.SetText(Account.Trophies.ToString());
        // Unsubscribed in OnDestroy so later leaderboard updates do not reach a destroyed menu.
        Account.OnLeaderboardUpdated += LoadLeaderboard;

        // Templates stay hidden so that only their active clones show; the two reward headers are
        // cloned the same way when the reward tab opens.
        ActiveTabTemplate.SetActive(false);
        InactiveTabTemplate.SetActive(false);
        PlayerTemplate.SetActive(false);
        AllianceTemplate.SetActive(false);
        TrophyRewardTemplate.SetActive(false);
        SeasonRewardTemplate.SetActive(false);
        TrophyRewards.SetActive(false);
        SeasonRewards.SetActive(false);

        // Requests the season reward claim on every open; the result is not checked here.
        Account.ClaimArenaTournamentSeasonReward();

        StartCoroutine(UpdateTimestamp_Routine());
        RebuildTabs();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Account.OnLeaderboardUpdated -= LoadLeaderboard;
    }

    private void RebuildTabs()
    {
        
        // Tapping the tab that is already shown does nothing.
        if (lastActiveTab == currentActiveTab)
        {
            Debug.Log($"Ignoring Rebuild - Tab [{currentActiveTab}] already loaded");
            return;
        }

        // All tabs are recreated each time so the active style moves to the tapped tab.
        DestroyImmediateChildren(TabsGrid);
        CreateTabNode(Localization.GetString(286), Localization.GetString(3786), "rr");
        CreateTabNode(Localization.GetString(286), Localization.GetString(3787), "ra");
        CreateTabNode(Localization.GetString(295), Localization.GetString(3786), "lr");
        CreateTabNode(Localization.GetString(295), Localization.GetString(3787), "la");

        // Counts trophy ranks whose reward is not NONE, is unclaimed and is already reached by
        // Account.Trophies. For example, with rewards at ranks 1 to 3, rank 1 claimed and enough
        // trophies for ranks 1 and 2, the badge shows 1.
        var counter = 0;
        for (var i = 1; i <= ArenaTournament.MaxTrophyRank; ++i)
        {
            if (ArenaTournament.GetTrophyRankReward(i) == ArenaTournamentRewardTypes.NONE) continue;
            if (Account.account.ArenaTournamentRewardsClaimed.Contains(i)) continue;
            if (Account.Trophies < ArenaTournament.GetTrophyRankRequirement(i)) continue;
            counter++;
        }
        CreateTabNode(Localization.GetString(3788), Localization.GetString(338), "tr", counter);

        // Codes map to types as rr ranked regional, ra ranked alliance, lr ladder regional, la
        // ladder alliance; tr opens the reward list.
        switch (currentActiveTab)
        {
            case "rr":
                LoadLeaderboard(LeaderboardTypes.RankedRegional);
                break;
            case "ra":
                LoadLeaderboard(LeaderboardTypes.RankedAlliance);
                break;
            case "lr":
                LoadLeaderboard(LeaderboardTypes.LadderRegional);
                break;
            case "la":
                LoadLeaderboard(LeaderboardTypes.LadderAlliance);
                break;
            case "tr":
                RebuildArenaTournamentRewards();
                break;
            default:
                Debug.Log($"Unable to load leaderboard for unrecognized type [{currentActiveTab}]");
                break;
        }

        // Recorded only after dispatch, so the guard above matches on the next tap of the same
        // tab.
        lastActiveTab = currentActiveTab;
    }

    /// <summary>
    /// Clones the active or inactive template depending on whether type is the current tab. Only
    /// inactive tabs get type as their sid, which OnTabTapped reads back.
    /// </summary>
    private Transform CreateTabNode(string title, string subTitle, string type, int counter = 0)
    {
        var container = Instantiate(currentActiveTab == type ? ActiveTabTemplate : InactiveTabTemplate);
        container.SetActive(true);

        var t = container.transform;
        var template = currentActiveTab == type ? ActiveTabTemplate.transform : InactiveTabTemplate.transform;
        t.SetParent(template.parent);
        t.localPosition = template.localPosition;
        t.localScale = template.localScale;
        if (currentActiveTab != type) container.SetSid(type);

        foreach (var image in container.GetComponentsInChildren<Image>())
        {
            if (image == null) continue;
            // The notification dot shows only for a positive counter.
            if (image.name == "Notification")
            {
                image.gameObject.SetActive(counter > 0);
            }
        }

        foreach (var text in container.GetComponentsInChildren<LocalizedText>())
        {
            if (text == null) continue;
            switch (text.name)
            {
                case "Title":
                    text.SetText(title);
                    break;
                case "Subtitle":
                    text.SetText(subTitle);
                    break;
                case "Counter":
                    // A zero count shows a single space, so no number appears.
                    text.SetText(counter > 0 ? counter.ToString() : " ");
                    break;
            }
        }

        return t;
    }

    /// <summary>
    /// Called both by RebuildTabs and by Account.OnLeaderboardUpdated.
    /// </summary>
    private void LoadLeaderboard(LeaderboardTypes type)
    {
        // Skips work when the requested type is already on screen. A false hasLoaded, caused by
        // missing data or by the reward tab, forces a rebuild.
        if (leaderboardType == type && hasLoaded) return;
        // Set before the builders run because they read leaderboardType to fetch their data.
        leaderboardType = type;
        
        // Both ranked types build player rows, and both ladder types build alliance rows.
        switch (type)
        {
            case LeaderboardTypes.RankedRegional:
                hasLoaded = RebuildPlayerLeaderboard();
                break;
            case LeaderboardTypes.RankedAlliance:
                hasLoaded = RebuildPlayerLeaderboard();
                break;
            case LeaderboardTypes.LadderRegional:
                hasLoaded = RebuildAllianceLeaderboard();
                break;
            case LeaderboardTypes.LadderAlliance:
                hasLoaded = RebuildAllianceLeaderboard();
                break;
            // An unknown type is logged and leaves hasLoaded unchanged.
            default:
                Debug.LogError("Loading Invalid Leaderboard Type: " + type);
                return;
        }
    }

    /// <summary>
    /// Its return value becomes hasLoaded. False means no entries were available yet and the
    /// loading overlay was left on.
    /// </summary>
    private bool RebuildPlayerLeaderboard()
    {
        var count = 0;
        DestroyImmediateChildren(LeaderboardGrid);

        var entries = Account.GetAccountLeaderboardData(leaderboardType);
        // On the first pass count becomes 1, so null or empty data shows the overlay and returns
        // false; the grid has already been cleared by then.
        while (count++ < 1 && (entries == null || entries.Count == 0))
        {
            if (count > 1)
            {
                ModalAlert.ShowAlert(Localization.GetString(3790), Localization.GetString(3791), (Action)null);
                count = 0;
                Loading.SetActive(false);
                return true;
            }
            Loading.SetActive(true);
            return false;
        }

        count = 0;
        Loading.SetActive(false);

        // Sorted by Rank ascending, so rank 1 is the first row.
        entries.Sort(
            delegate(LeaderboardAccountDataModel x, LeaderboardAccountDataModel y)
            {
                return x.Rank.CompareTo(y.Rank);
            });

        foreach (var entry in entries)
        {
            // Entries named "player" in any letter case, and entries with a DenseRank of 0, get no
            // row.
            if (entry.DisplayName.ToLower() == "player") continue;
            if (entry.DenseRank == 0) continue;
            CreateAccountLeaderboardNode(entry);
        }

        // Scrolls the grid back to the top.
        DragPanel.verticalNormalizedPosition = 1f;
        return true;
    }

    /// <summary>
    /// Follows the same flow as the player builder but uses alliance data and has no name filter.
    /// </summary>
    private bool RebuildAllianceLeaderboard()
    {
        var count = 0;
        DestroyImmediateChildren(LeaderboardGrid);
        
        var entries = Account.GetAllianceLeaderboardData(leaderboardType);
        while (count++ < 1 && (entries == null || entries.Count == 0))
        {
            if (count > 1)
            {
                ModalAlert.ShowAlert(Localization.GetString(3790), Localization.GetString(3791), (Action)null);
                count = 0;
                Loading.SetActive(false);
                return true;
            }

            Loading.SetActive(true);
            return false;
        }

        Loading.SetActive(false);

        entries.Sort(
            delegate(AllianceListData x, AllianceListData y)
            {
                return x.Rank.CompareTo(y.Rank);
            });

        foreach (var entry in entries)
        {
            if (entry.DenseRank == 0) continue;
            CreateAllianceLeaderboardNode(entry);
        }

        DragPanel.verticalNormalizedPosition = 1f;
        return true;
    }

    private void RebuildArenaTournamentRewards()
    {
        // Clearing hasLoaded makes the next LoadLeaderboard rebuild even for the type shown
        // before, since this list replaced its rows.
        hasLoaded = false;
        DestroyImmediateChildren(LeaderboardGrid);

        Loading.SetActive(false);

        CreateArenaTournamentTrophyRewardHeader();
        for (var i = 1; i <= ArenaTournament.MaxTrophyRank; i++)
        {
            // Odd ranks are highlighted, for example 1 and 3 but not 2, which gives alternating
            // rows.
            CreateArenaTournamentTrophyRewardNode(i, i % 2 == 1);
        }

        CreateArenaTournamentSeasonRewardHeader();
        // Season rewards are listed from the highest rank down to 1.
        for (var i = ArenaTournament.MaxSeasonRank; i > 0; i--)
        {
            CreateArenaTournamentSeasonRewardNode(i);
        }

        DragPanel.verticalNormalizedPosition = 1f;
    }

    private Transform CreateAccountLeaderboardNode(LeaderboardAccountDataModel m)
    {
        var container = Instantiate(PlayerTemplate);
        container.SetActive(true);

        var t = container.transform;
        var template = PlayerTemplate.transform;
        t.transform.SetParent(template.parent);
        t.transform.localPosition = template.localPosition;
        t.transform.localScale = template.localScale;
        // Tags the row with the account ID before the row component is filled from the model.
        container.SetId(m.AccountID);
        
        container.GetComponent<LeaderboardsMenu_PlayerNode>().Set(m);
        
        return t;
    }

    private Transform CreateAllianceLeaderboardNode(AllianceListData a)
    {
        var container = Instantiate(AllianceTemplate);
        container.SetActive(true);

        var t = container.transform;
        var template = AllianceTemplate.transform;
        t.SetParent(template.parent);
        t.localPosition = template.localPosition;
        t.localScale = template.localScale;
        // Tags the row with the alliance ID before the row component is filled.
        container.SetId(a.AllianceId);

        container.GetComponent<LeaderboardsMenu_AllianceNode>().Set(a);
        
        return t;
    }

    /// <summary>
    /// highlight is passed straight to the row component.
    /// </summary>
    private Transform CreateArenaTournamentTrophyRewardNode(int rank, bool highlight = false)
    {
        var container = Instantiate(TrophyRewardTemplate);
        container.SetActive(true);

        var t = container.transform;
        var template = TrophyRewardTemplate.transform;
        t.SetParent(template.parent);
        t.localPosition = template.localPosition;
        t.localScale = template.localScale;

        container.GetComponent<LeaderboardsMenu_TrophyReward>().Set(rank, highlight);

        return t;
    }

    private Transform CreateArenaTournamentSeasonRewardNode(int rank)
    {
        var container = Instantiate(SeasonRewardTemplate);
        container.SetActive(true);

        var t = container.transform;
        var template = SeasonRewardTemplate.transform;
        t.SetParent(template.parent);
        t.localPosition = template.localPosition;
        t.localScale = template.localScale;

        container.GetComponent<LeaderboardsMenu_SeasonReward>().Set(rank);

        return t;
    }

    /// <summary>
    /// The header clone is placed before its rows, since the rows are created after it.
    /// </summary>
    private Transform CreateArenaTournamentTrophyRewardHeader()
    {
        var container = Instantiate(TrophyRewards);
        container.SetActive(true);

        var t = container.transform;
        var template = TrophyRewards.transform;
        t.SetParent(template.parent);
        t.localPosition = template.localPosition;
        t.localScale = template.localScale;

        return t;
    }

    private Transform CreateArenaTournamentSeasonRewardHeader()
    {
        var container = Instantiate(SeasonRewards);
        container.SetActive(true);

        var t = container.transform;
        var template = SeasonRewards.transform;
        t.SetParent(template.parent);
        t.localPosition = template.localPosition;
        t.localScale = template.localScale;

        return t;
    }

    /// <summary>
    /// Squashes the row to 1% of its height over 0.12 s, refreshes the trophy row from the rank
    /// stored as its id while it is flat, then restores the height over another 0.12 s. isAnimating
    /// blocks taps for the whole 0.24 s.
    /// </summary>
    private IEnumerator ClaimReward_Routine(GameObject obj)
    {
        isAnimating = true;

        var t = obj.transform;
        // The scale is copied before tweening so it can be restored exactly.
        var originScale = new Vector3(t.localScale.x, t.localScale.y, t.localScale.z);
        var targetScale = new Vector3(t.localScale.x, t.localScale.y * 0.01f, t.localScale.z);

        LeanTween.scale(obj, targetScale, 0.12f);
        SoundManager.ExecuteSoundEvent("CollectAchievement");

        yield return new WaitForSeconds(0.12f);

        var trophyRewardController = obj.GetComponent<LeaderboardsMenu_TrophyReward>();
        if (trophyRewardController != null)
        {
            trophyRewardController.Set(obj.GetId());
        }
        
        LeanTween.scale(obj, originScale, 0.12f);
        yield return new WaitForSeconds(0.12f);

        isAnimating = false;
    }
    
    /// <summary>
    /// Refreshes the countdown once a second. When the season ends, it shows an alert whose
    /// confirmation closes the menu, and the loop stops so the alert appears once.
    /// </summary>
    private IEnumerator UpdateTimestamp_Routine()
    {
        while (true)
        {
            if (!Account.HasArenaTournamentSeasonEnded())
            {
                SeasonTimer.SetText(DisplayUtils.TimespanToLocalizedString(AccountData.ArenaTournamentSeasonEndDate - ServerTime.Now));
            }
            else
            {
                ModalAlert.ShowAlert(Localization.GetString(3780), Localization.GetString(2613), Localization.GetString(Localization.CommonStrings.Okay), SeasonEndConfirmed);
                break;
            }

            yield return new WaitForSeconds(1f);
        }
    }

    private void SeasonEndConfirmed()
    {
        Close();
    }

    private void OnRegisterNowPressed()
    {
        // Opens account registration and passes Show as its first callback.
        ModalRegisterAccount.Show(Show, null);
    }

    //Button Delegates
    public void OnTabTapped(GameObject source)
    {
        // delay enabled events until loading overlay is hidden
        if (Loading.activeInHierarchy) return;

        if (isAnimating) return;
        // The tapped tab's sid selects the new tab; RebuildTabs ignores it if it is unchanged.
        currentActiveTab = source.GetSid();
        RebuildTabs();
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
    }

    public void OnClaimRewardTapped(GameObject source)
    {
        // delay enabled events until loading overlay is hidden
        if (Loading.activeInHierarchy) return;

        if (isAnimating) return;

        // The animation starts only when the claim for the rank stored as the button's id
        // succeeds.
        if (!Account.ClaimArenaTournamentReward(source.GetId()))
        {
            return;
        }

        StartCoroutine(ClaimReward_Routine(source));
    }

    public void OnCloseTapped()
    {
        // delay enabled events until loading overlay is hidden
        if (Loading.activeInHierarchy) return;

        if (isAnimating) return;
        
        Close();
        SoundManager.ExecuteSoundEvent("CloseClick");
    }
}

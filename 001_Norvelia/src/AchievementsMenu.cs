/*
 * Runs a two-tab menu of daily quests and achievements, built by cloning hidden template rows.
 * Awake stores the instance in ActiveInstance, subscribes to Account's daily-quest events and
 * opens a tab chosen from the "lato" PlayerPrefs key. Every tab switch or quest event clears Grid
 * and rebuilds the rows from Account data and GameMetadata. The isAnimating flag is set by the
 * reward coroutine, and every tap handler checks it so input is ignored while an animation runs.
 * OnDestroy removes the event handlers that Awake added.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;

public class AchievementsMenu : UI_Menu
{
	public GameObject Background;
	public GameObject Content;
    public GameObject DailyTab;
    public GameObject AchievementsTab;

    public GameObject DailyNotification;
    public GameObject AchievementNotification;
    public GameObject AchievementTemplate;
    public GameObject QuestTemplate;
    public GameObject LockedTemplate;
    public GameObject CooldownTemplate;
    public ScrollRect DragPanel;
    public GameObject Grid;

	public LocalizedText TabInfo;
	public LocalizedText DailyCounter;
	public LocalizedText AchievementCounter;
    
    public static AchievementsMenu ActiveInstance;

    private bool isAnimating;
    private float indexCounter;

    #region Implementation
    
    /// <summary>
    /// Does nothing while an instance exists, because Awake sets ActiveInstance, so a second call
    /// cannot open a second copy.
    /// </summary>
    public static void Show()
    {
        if (ActiveInstance != null)
        {
            return;
        }

        UI_Menu.Display("AchievementsMenu", false);
    }

    public static void Hide()
    {
        if (ActiveInstance == null)
        {
            return;
        }

        ActiveInstance.Close();
    }

    #endregion

    #region Unity

    /// <summary>
    /// Handlers must be added here and removed in OnDestroy in matching pairs, or Account would
    /// keep calling into a destroyed menu.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        ActiveInstance = this;

        Account.OnDailyQuestsUpdated += DailyQuestsUpdated;
        Account.OnDailyQuestCompleted += DailyQuestUpdated;
        Account.OnDailyQuestRewarded += DailyQuestUpdated;
        Account.OnDailyQuestUpdated += DailyQuestUpdated;

        // Templates stay inactive so they never appear as rows; AddNode and CreateAchievementNode
        // activate only the clones.
        QuestTemplate.SetActive(false);
        LockedTemplate.SetActive(false);
        CooldownTemplate.SetActive(false);
        AchievementTemplate.SetActive(false);

        // Determine primary tab
        if (GetAchievementsCompleted() > 0)
        {
            // Unclaimed achievement ranks win over completed dailies. With neither, the stored
            // choice is kept, and on first use it defaults to "d". For example, 1 unclaimed
            // achievement and 2 finished quests opens the achievements tab.
            PlayerPrefs.SetString("lato", "a");
        }
        else if (GetDailyQuestsCompleted() > 0)
        {
            PlayerPrefs.SetString("lato", "d");
        }

        if (!PlayerPrefs.HasKey("lato"))
        {
            PlayerPrefs.SetString("lato", "d");
        }

        if(PlayerPrefs.GetString("lato") == "d")
            ShowDailyQuests();
        else
            ShowAchievements();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        
        Account.OnDailyQuestsUpdated -= DailyQuestsUpdated;
        Account.OnDailyQuestCompleted -= DailyQuestUpdated;
        Account.OnDailyQuestRewarded -= DailyQuestUpdated;
        Account.OnDailyQuestUpdated -= DailyQuestUpdated;
    }
    
    #endregion

    #region Semantics

    private void ShowDailyQuests()
    {
        // A normalized position of 1 is the top of a ScrollRect, so each tab opens scrolled to its
        // first row.
        DragPanel.verticalNormalizedPosition = 1;

        DailyTab.SetActive(true);
        AchievementsTab.SetActive(false);

        // The hidden tab's count feeds the badge, so the player sees pending achievements while
        // viewing dailies.
        int completed = GetAchievementsCompleted();

        AchievementNotification.SetActive(completed > 0);
        AchievementCounter.SetText(completed.ToString(), 0);

        PlayerPrefs.SetString("lato", "d");

        RebuildQuests();
    }
    
    private void ShowAchievements()
    {
        DragPanel.verticalNormalizedPosition = 1;

        DailyTab.SetActive(false);
        AchievementsTab.SetActive(true);

        int completed = GetDailyQuestsCompleted();

        DailyNotification.SetActive(completed > 0);
        DailyCounter.SetText(completed.ToString(), 0);
        
        PlayerPrefs.SetString("lato", "a");

        RebuildAchievements();
    }

    /// <summary>
    /// A quest counts once its progress reaches its target; for example, progress 5 with target 5
    /// counts, and 4 does not. Null slots and IDs unknown to the metadata are ignored.
    /// </summary>
    private int GetDailyQuestsCompleted()
    {
        int completed = 0;
        foreach (var data in Account.account.DailyQuests)
        {
            if (data == null)
                continue;

            // Quests missing from the metadata are skipped, as achievements are.
            if (!GameMetadata.DailyQuests.ContainsKey(data.ID))
                continue;
            var quest = GameMetadata.DailyQuests[data.ID];
            if (data.Progress < quest.TargetValue)
                continue;
            completed++;
        }
        return completed;
    }
    
    /// <summary>
    /// Counts achievements, not ranks, that hold an unclaimed rank. Rank 3 with Rewarded 1 adds 1,
    /// not 2. Disabled or unknown achievements are skipped.
    /// </summary>
    private int GetAchievementsCompleted()
    {
        int completed = 0;
        foreach (var entry in Account.account.Achievements.Values)
        {
            if (entry == null)
                continue;

            if (!GameMetadata.Achievements.ContainsKey(entry.AcheivementID))
                continue;
            if (!GameMetadata.Achievements[entry.AcheivementID].Enabled)
                continue;
            if (entry.Rewarded < entry.Rank)
                completed++;
        }
        return completed;
    }
    
    /// <summary>
    /// points sums the ranks reached and total sums the ranks available over enabled achievements.
    /// Two achievements with 3 and 5 ranks at ranks 1 and 5 give 6 of 8. Rows with an unclaimed
    /// rank are placed before the others.
    /// </summary>
    private void RebuildAchievements()
    {
        DestroyImmediateChildren(Grid, false);

        var incompleteAchievements = new List<TorlaNex.MightAndMayhem.Client.Data.Achievement>();
        var completeAchievements = new List<TorlaNex.MightAndMayhem.Client.Data.Achievement>();

        int points = 0;
        int total = 0;
        foreach (var entry in GameMetadata.Achievements.Values)
        {
            if (entry == null)
                continue;
            if (!entry.Enabled)
                continue;

            var data = Account.GetAchievementData(entry.AchievementID);

            total += entry.Ranks.Length;
            points += data.Rank;

            if (data.Rank > data.Rewarded)
                incompleteAchievements.Add(entry);
            else
                completeAchievements.Add(entry);
        }

        foreach (var entry in incompleteAchievements)
        {
            CreateAchievementNode(entry);
        }
        foreach (var entry in completeAchievements)
        {
            CreateAchievementNode(entry);
        }

        TabInfo.SetText(15, 0, points, total);
    }
    
    /// <summary>
    /// Each frame moves the scroll position a fraction (5 × deltaTime) of the remaining distance,
    /// and holds isAnimating until the loop ends.
    /// </summary>
    private IEnumerator ScrollToPosition(float val)
    {
        isAnimating = true;


        while (Mathf.Abs(DragPanel.verticalNormalizedPosition - val) > 0.001f)
        {

            DragPanel.verticalNormalizedPosition = Mathf.Lerp(DragPanel.verticalNormalizedPosition, 1f - (indexCounter / GameMetadata.Achievements.Count), Time.deltaTime * 5f);

            yield return null;
        }

        isAnimating = false;
    }

    private Transform CreateAchievementNode(TorlaNex.MightAndMayhem.Client.Data.Achievement a)
    {
        var tObj = GameObject.Instantiate(AchievementTemplate);
        tObj.SetActive(true);

        var t = tObj.transform;

        // SetParent keeps world position by default, so the template's local position and scale
        // are copied afterwards to match it in the parent's space.
        t.SetParent(AchievementTemplate.transform.parent);
        t.localPosition = AchievementTemplate.transform.localPosition;
        t.localScale = AchievementTemplate.transform.localScale;

        var comp = tObj.GetComponent<AchievementsMenu_Achievement>();
        if (comp != null)
        {
            comp.Set(a.AchievementID);
        }

        return t;
    }

    private void RebuildQuests()
    {
        DestroyImmediateChildren(Grid, false);

        // Inactive quests are shown as cooldown entries so each quest slot the account holds keeps
        // a visible row; active quests missing from the metadata are skipped.
        foreach (var entry in Account.account.DailyQuests)
        {
            if (!entry.IsActive)
            {
                var t = AddNode(CooldownTemplate);
                var comp = t.GetComponent<AchievementsMenu_DailyQuestItemCooldown>();
                comp.Set(entry.ID);
            }
            else if (GameMetadata.DailyQuests.ContainsKey(entry.ID))
            {
                var t = AddNode(QuestTemplate);
                var comp = t.GetComponent<AchievementsMenu_DailyQuestItem>();
                comp.Set(entry.ID);
            }
        }

        // Only one locked row is added however many slots are missing. For example, 2 held quests
        // under a maximum of 3 give one locked row, and 1 held quest gives one as well.
        if (Account.account.DailyQuests.Count < TorlaNex.MightAndMayhem.Client.Data.DailyQuest.MaximumDailyQuests)
        {
            var t = AddNode(LockedTemplate);
            var comp = t.GetComponent<AchievementsMenu_DailyQuestItemLocked>();
            comp.Set();
        }

        TabInfo.SetText(16, 0);
        
    }

    /// <summary>
    /// Same cloning as CreateAchievementNode but without setup; callers fetch the row component and
    /// call Set themselves.
    /// </summary>
    private Transform AddNode(GameObject template)
    {
        var tObj = GameObject.Instantiate(template);
        tObj.SetActive(true);

        var t = tObj.transform;

        t.SetParent(template.transform.parent);
        t.localPosition = template.transform.localPosition;
        t.localScale = template.transform.localScale;

        return t;
    }

    private void DailyQuestsUpdated()
    {
        RebuildQuests();
    }

    /// <summary>
    /// The quest id is ignored; any single-quest change rebuilds the whole list.
    /// </summary>
    private void DailyQuestUpdated(int id)
    {
        RebuildQuests();
    }

    /// <summary>
    /// Lets code outside the menu request a quest rebuild; it does nothing when the menu is not
    /// open.
    /// </summary>
    public static void RegisterRebuild()
    {
        if (ActiveInstance != null)
            ActiveInstance.RebuildQuests();
    }

    /// <summary>
    /// Squashes the row to 1% height over 0.12 s, refreshes its content while it is flat, then
    /// restores the saved scale. isAnimating blocks taps for roughly 0.24 s.
    /// </summary>
    private IEnumerator AwardAchievement(GameObject obj)
    {
        isAnimating = true;

        Transform t = obj.transform;
        // The original scale is copied before tweening, because the transform's scale changes
        // while the tween runs.
        Vector3 originScale = new Vector3(t.localScale.x, t.localScale.y, t.localScale.z);
        Vector3 targetScale = new Vector3(t.localScale.x, t.localScale.y * .01f, t.localScale.z);
        LeanTween.scale(obj, targetScale, .12f);

        SoundManager.ExecuteSoundEvent("CollectAchievement");

        yield return new WaitForSeconds(.12f);

        var comp = obj.GetComponent<AchievementsMenu_Achievement>();
        if(comp != null)
        {
            comp.Set(obj.GetId());
        }

        LeanTween.scale(obj, originScale, .12f);

        yield return new WaitForSeconds(.12f);

        isAnimating = false;
    }

    #endregion

    #region Events
    
    public void OnDailyTabTapped()
    {
        if (isAnimating)
            return;

        ShowDailyQuests();

        SoundManager.ExecuteSoundEvent("ModalMenuClick");
    }
    
    public void OnAchievementsTabTapped()
    {
        if (isAnimating)
            return;

        ShowAchievements();

        SoundManager.ExecuteSoundEvent("ModalMenuClick");
    }

    public void OnUnlockSlotTapped(AchievementsMenu_DailyQuestItemLocked source)
    {
        if (isAnimating)
            return;
        // The row is marked only when Account accepts the unlock request.
        if (!Account.RequestUnlockDailyQuestSlot())
            return;

        source.SetTapped();
    }

    public void OnCollectDailyRewardTapped(AchievementsMenu_DailyQuestItem source)
    {
        if (isAnimating)
            return;

        // Here the row is marked before the request is sent, whatever the request returns.
        source.SetTapped();
        Account.RequestDailyQuestReward(source.gameObject.GetId());
    }

    public void OnRefreshQuestTapped(AchievementsMenu_DailyQuestItem source)
    {
        if (isAnimating)
            return;
        
        source.SetTapped();

        Account.RequestCycleDailyQuest(source.gameObject.GetId());
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
    }

    public void OnAchievementTapped(GameObject obj)
    {
        if (isAnimating)
            return;
        // The animation runs only after Account accepts the claim, so a refused claim leaves the
        // row unchanged.
        if (!Account.RequestAchievementReward(obj.GetId()))
            return;

        StartCoroutine(AwardAchievement(obj));
    }
    
    /// <summary>
    /// Closing is also blocked during an animation, so the coroutine always finishes on a live
    /// object.
    /// </summary>
    public void OnCloseTapped()
    {
        if (isAnimating)
            return;

        Close();

        SoundManager.ExecuteSoundEvent("CloseClick");
    }

	#endregion
}

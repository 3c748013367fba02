/*
 * Drives the bottom menu bar: slides its container to a height chosen by the current State, keeps
 * the orb, gold and gem counters in step with Account events, and badges crates and pending
 * achievement and daily-quest items. State lives in static fields, so Set can run before the bar
 * exists and the next instance applies it in Awake. The buttons open other menus and share the
 * isReady flag, which blocks input during the slide and for one second after a press.
 */
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.AppUtilities;
using TorlaNex.MightAndMayhem.Client;

public class MenuBarBottomMain : UI_Menu
{
    public enum State
    {
        Hidden,
        Menu,
        Wallet,
        Barracks,
        Workshop,
        Tally,
        Alliance
    }
    
    private static State currentState;
    public static MenuBarBottomMain instance = null;
    /// <summary>
    /// Cleared by UpdateState until its slide tween completes and by each button for one second;
    /// every button handler returns early while it is false.
    /// </summary>
    private bool isReady = true;
    /// <summary>
    /// One-shot request from Set; UpdateState clears it before calling BringToFront so later state
    /// updates do not repeat it.
    /// </summary>
    private static bool _bringToFront = false;
    
    public RectTransform Container;
    
    public GameObject Currencies;
    public GameObject GemPurchaseButton;
    public GameObject Notification_Barracks;
    public GameObject Notification_Workshop;
    public GameObject Notification_Achievements;
    public GameObject LeftAnchorBar;
    
    public GameObject OrbsIcon;
    public GameObject GoldIcon;
    public GameObject GemsIcon;
    public AnimatedText OrbsText;
    public AnimatedText GoldText;
    public AnimatedText GemsText;
    public LocalizedText AchievementsLabel;

    /// <summary>
    /// With a live instance the state is applied at once; otherwise Display is called with the
    /// bar's name and the stored values wait for an instance's Awake.
    /// </summary>
    public static void Set(State state, bool bringToFront = false)
    {
        currentState = state;
        _bringToFront = bringToFront;
        
        if(instance != null)
        {
            instance.UpdateState();
            return;
        }
        Display("MenuBarBottomMain", false);
    }
    
    protected override void Awake()
    {
        base.Awake();
        instance = this;
        
        // Each handler added here is removed in OnDestroy; the two lists must match or the static
        // Account events keep references to a destroyed bar.
        Account.OrbsModified += UpdateOrbsCounter;        
        Account.GoldModified += UpdateGoldCounter;
        Account.GemsModified += UpdateGemsCounter;
        Account.AchievementRewarded += Account_AchievementRewarded;
        Account.AchievementCompleted += Account_AchievementCompleted;
        Account.OnDailyQuestCompleted += Account_OnDailyQuestCompleted;
        Account.OnDailyQuestRewarded += Account_OnDailyQuestRewarded;

        OrbsText.SetValue(Account.Orbs);
        GoldText.SetValue(Account.Gold);
        GemsText.SetValue(Account.Gems);

        // Starts at the hidden height of -150, so the first UpdateState slides the bar in from
        // there.
        Container.localPosition = Vector3.up * -150f;

        UpdateState();
        UpdateAchievementsInfo();
    }
    
    protected override void OnDestroy()
    {
        base.OnDestroy();
        
        Account.OrbsModified -= UpdateOrbsCounter;        
        Account.GoldModified -= UpdateGoldCounter;
        Account.GemsModified -= UpdateGemsCounter;
        Account.AchievementRewarded -= Account_AchievementRewarded;
        Account.AchievementCompleted -= Account_AchievementCompleted;
        Account.OnDailyQuestCompleted -= Account_OnDailyQuestCompleted;
        Account.OnDailyQuestRewarded -= Account_OnDailyQuestRewarded;
    }
    
    private void UpdateState()
    {
        isReady = false;
        switch(currentState)
        {
        // Heights: Hidden -150, Menu 0, and -75 for the Wallet, Barracks, Workshop, Tally and
        // Alliance states; each tween sets isReady back to true on completion.
        case State.Hidden:
            Currencies.SetActive(true);
            LeanTween.moveLocalY(Container.gameObject, -150f, 0.25f).setEase(LeanTweenType.easeInQuad).setOnComplete(() => 
            {
                isReady = true;
            });
            break;
        case State.Menu: 
            Currencies.SetActive(true);
            LeanTween.moveLocalY(Container.gameObject, 0f, 0.25f).setEase(LeanTweenType.easeInQuad).setOnComplete(() => 
            {
                isReady = true;
            });
            // Crate badges refresh only on entering Menu: Barracks shows with any standard,
            // premium or elite character crate, Workshop with any standard or premium item crate
            // or while the workshop first-visit tutorial is unfinished.
            Notification_Barracks.SetActive(Account.account.StandardCharacterCrates > 0 || Account.account.PremiumCharacterCrates > 0 || Account.account.EliteCharacterCrates > 0);
            Notification_Workshop.SetActive(Account.account.StandardItemCrates > 0 || Account.account.PremiumItemCrates > 0 || !Account.ContextualTutorialHasCompleted(ContextualTutorials.MainMenu_Workshop_FirstVisit));
            break;
        case State.Wallet:
        case State.Barracks:
        case State.Workshop:
        case State.Tally:
            Currencies.SetActive(true);
            LeanTween.moveLocalY(Container.gameObject, -75f, 0.25f).setEase(LeanTweenType.easeInQuad).setOnComplete(() => 
            {
                isReady = true;
            });
            break;
        case State.Alliance:
            Currencies.SetActive(false);
            LeanTween.moveLocalY(Container.gameObject, -75f, 0.25f).setEase(LeanTweenType.easeInQuad).setOnComplete(() => 
            {
                isReady = true;
            });
            break;
        }

        // The left bar is hidden only for Barracks and Workshop; the gem button is hidden in Tally
        // and whenever a BattleManager instance exists.
        LeftAnchorBar.SetActive(currentState != State.Barracks && currentState != State.Workshop);
        GemPurchaseButton.SetActive(currentState != State.Tally && BattleManager.Instance == null);
        if(_bringToFront)
        {
            _bringToFront = false;
            BringToFront();
        }
    }
    
    /// <summary>
    /// Each counter handler animates its text to the account's new value and gives its icon a 0.05
    /// scale punch over 1 s from unit scale; the null checks skip unassigned fields.
    /// </summary>
    void UpdateOrbsCounter()
    {
        if(OrbsText != null)
        {
            OrbsText.AnimateValue(Account.Orbs);
        }
        if(OrbsIcon != null)
        {
            LeanTween.punchScale(OrbsIcon.gameObject, 0.05f, 1f).setFrom(Vector3.one);
        }
    }
    
    void UpdateGoldCounter()
    {
        if(GoldText != null)
        {
            GoldText.AnimateValue(Account.Gold);
        }
        if(GoldIcon != null)
        {
            LeanTween.punchScale(GoldIcon.gameObject, 0.05f, 1f).setFrom(Vector3.one);
        }
    }

    void UpdateGemsCounter()
    {
        if(GemsText != null)
        {
            GemsText.AnimateValue(Account.Gems);
        }
        if(GemsIcon != null)
        {
            LeanTween.punchScale(GemsIcon.gameObject, 0.05f, 1f).setFrom(Vector3.one);
        }
    }

    /// <summary>
    /// Counts pending items for the badge, skipping null entries and ids absent from the metadata.
    /// An enabled achievement counts once when Rewarded is below Rank, so rank 3 with 1 rewarded
    /// adds 1, not 2.
    /// </summary>
    void UpdateAchievementsInfo()
    {
        int achievements = 0;
        foreach(var a in Account.account.Achievements.Values)
        {
            if(a == null) continue;
            if(!GameMetadata.Achievements.ContainsKey(a.AcheivementID)) continue;
            if(!GameMetadata.Achievements[a.AcheivementID].Enabled) continue;
            if(a.Rewarded < a.Rank)
            {
                achievements++;
            }
        }
        foreach(var d in Account.account.DailyQuests)
        {
            if(d == null) continue;
            // Quests missing from the metadata are skipped, as achievements are.
            if(!GameMetadata.DailyQuests.ContainsKey(d.ID)) continue;
            var q = GameMetadata.DailyQuests[d.ID];
            // A daily quest counts once its Progress reaches the metadata TargetValue: progress 5
            // of target 5 counts, 4 of 5 does not.
            if(d.Progress < q.TargetValue) continue;
            achievements++;
        }
        // With no pending items the badge is hidden and its label left as it was.
        if(achievements <= 0)
        {
            Notification_Achievements.SetActive(false);
        }
        else
        {
            Notification_Achievements.SetActive(true);
            AchievementsLabel.SetText(achievements.ToString());
        }
    }

    /// <summary>
    /// All four handlers ignore the id and recount everything, so any of these events refreshes the
    /// badge total.
    /// </summary>
    void Account_AchievementRewarded(int obj)
    {
        UpdateAchievementsInfo();
    }

    void Account_AchievementCompleted(int obj)
    {
        UpdateAchievementsInfo();
    }
    void Account_OnDailyQuestRewarded (int obj)
    {
        UpdateAchievementsInfo();
    }

    void Account_OnDailyQuestCompleted (int obj)
    {
        UpdateAchievementsInfo();
    }
    
    /// <summary>
    /// Each button handler ignores the press while isReady is false, plays the toggle sound, opens
    /// its menu, then blocks presses for 1 s; the delayed callback's if(this) check skips the reset
    /// once the component has been destroyed.
    /// </summary>
    public void AchievementsPressed()
    {
        if(!isReady)return;
        SoundManager.ExecuteSoundEvent("OnMenuToggled");
        AchievementsMenu.Show();
        isReady = false;
        ThreadedDelegate.ExecuteDelayed(1f, () => { if(this) isReady = true; });
    }

    public void BarracksPressed()
    {
        if(!isReady)return;
        SoundManager.ExecuteSoundEvent("OnMenuToggled");
        BarracksMenu.Show();
        isReady = false;
        ThreadedDelegate.ExecuteDelayed(1f, () => { if(this) isReady = true; });
    }
    
    public void WorkshopPressed()
    {
        if(!isReady)return;
        SoundManager.ExecuteSoundEvent("OnMenuToggled");
        WorkshopMenu.Show();
        isReady = false;
        ThreadedDelegate.ExecuteDelayed(1f, () => { if(this) isReady = true; });
    }
    
    public void ShopPressed()
    {
        if(!isReady)return;
        SoundManager.ExecuteSoundEvent("OnMenuToggled");
        ShopMenu.Show();
        isReady = false;
        ThreadedDelegate.ExecuteDelayed(1f, () => { if(this) isReady = true; });
    }
    
    public void LeaderboardsPressed()
    {
        if(!isReady)return;
        SoundManager.ExecuteSoundEvent("OnMenuToggled");
        LeaderboardsMenu.Show();
        isReady = false;
        ThreadedDelegate.ExecuteDelayed(1f, () => { if(this) isReady = true; });
    }
    
    public void GemPurchaseButtonPressed()
    {
        if(!isReady) return;
        SoundManager.ExecuteSoundEvent("OnMenuToggled");
        ShopMenu_Treasure.Show();
        isReady = false;
        ThreadedDelegate.ExecuteDelayed(1f, () => { if (this) isReady = true; });
    }
}

/*
 * Shows the player's profile: castle icon, name, level, progress toward the next level, the next
 * level's reward, the active battle flag, and a grid of stat rows cloned from templates. Awake
 * subscribes to Account's flag-activation and level-change events so the flag icon and progress
 * bar refresh while the modal is open. OnDestroy removes those subscriptions. Tapping the flag
 * opens ModalBattleFlagSelector over this modal and blocks further taps here for one second.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client.Data;

public class ModalCastleInfo : UI_Menu
{
    #region Properties
    public GameObject Background;
    public GameObject Content;
    public ScrollRect ScrollView;

    public GameObject Grid;
    public GameObject Template_AnalyticBar;
    public GameObject Template_AnalyticLabel;

    public GameObject PlayerLevelProgressBar;

    public GameObject FlagInfo;
    public Transform RewardContainer;
    public LocalizedText RewardTitle;

    public LocalizedText PlayerName;
    public LocalizedText PlayerLevel;
    public RawImage CastleIcon;
    public RawImage FlagIcon;
    #endregion

    #region Fields
    bool isReady;
    /// <summary>
    /// Show returns early while it is set, so only one profile modal is opened at a time.
    /// </summary>
    public static ModalCastleInfo ActiveInstance;
    #endregion

    #region Methods
    /// <summary>
    /// Shows this modal
    /// </summary>
    public static void Show()
    {
        if (ActiveInstance != null)
        {
            return;
        }
        Display("ModalCastleInfo");
    }

    /// <summary>
    /// Hides this modal
    /// </summary>
    public static void Hide()
    {
        if (ActiveInstance == null)
        {
            return;
        }
        ActiveInstance.Close();
    }

    protected override void Awake()
    {
        base.Awake();
        ActiveInstance = this;
        // Each subscription is matched by a removal in OnDestroy; without it the static events
        // would keep calling into a destroyed modal.
        Account.BattleFlagActivated += UpdateFlag;
        Account.PlayerLevelModified += UpdatePlayerLevelProgress;

        // Templates stay hidden as sources for clones; AddAnalyticLabel and AddAnalyticBar
        // activate each copy.
        Template_AnalyticLabel.SetActive(false);
        Template_AnalyticBar.SetActive(false);

        DisplayUtils.SetCastleIcon(Account.account.PlayerLevel, CastleIcon);
        // The reward shown is for the next level, so a level 4 player sees the level 5 reward;
        // OnRewardTapped uses the same PlayerLevel + 1.
        DisplayUtils.SetLevelUpRewardIcon(Account.account.PlayerLevel + 1, RewardContainer, RewardTitle);

        PlayerLevel.SetText(3896, 0, Account.account.PlayerLevel);
        PlayerName.SetText(Account.DisplayName, Account.DisplayNameLanguageId);
        UpdateFlag();

        UpdatePlayerLevelProgress();
        RebuildAnalytics();

        Background.SetUIObjectOpacity(0f);
        Content.transform.localPosition = Vector3.up * (Screen.height * 2);
        StartCoroutine(OpenSequence());
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Account.BattleFlagActivated -= UpdateFlag;
        Account.PlayerLevelModified -= UpdatePlayerLevelProgress;
    }

    IEnumerator OpenSequence()
    {
        isReady = false;
        LeanTween.alpha(Background.gameObject, 0.75f, 0.25f);
        yield return new WaitForSeconds(0.2f);
        // Resets the scroll view to the top, since 1 is the top in ScrollRect's vertical
        // normalized position, before the content slides in.
        ScrollView.verticalNormalizedPosition = 1f;
        LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutSine);
        yield return new WaitForSeconds(0.3f);
        isReady = true;
    }

    IEnumerator CloseSequence()
    {
        isReady = false;
        LeanTween.moveLocal(Content, Vector3.up * (Screen.height * -2), 0.3f).setEase(LeanTweenType.easeInSine);
        yield return new WaitForSeconds(0.2f);
        LeanTween.alpha(Background.gameObject, 0f, 0.25f);
        yield return new WaitForSeconds(0.3f);
        Close();
    }    

    void RebuildAnalytics()
    {
        FlagInfo.SetActive(false);

        DestroyImmediateChildren(Grid);

        Int32 favoriteCharacter = Account.Analytic_FavoriteFighter;
        // If the favourite fighter ID has no character metadata, the row shows "---" instead of a
        // name.
        AddAnalyticLabel(Localization.GetString(3897), (GameMetadata.Characters.ContainsKey(favoriteCharacter)) ? Localization.GetString(GameMetadata.Characters[favoriteCharacter].GetName(1)) : "---");
        AddAnalyticLabel(Localization.GetString(3898), Account.Analytic_HighestTrophyCount.ToString());
        AddAnalyticLabel(Localization.GetString(3899), Account.Analytic_FlawlessPvpVictories.ToString());
        AddAnalyticLabel(Localization.GetString(3900), Account.Analytic_TotalPvpWins.ToString());
        AddAnalyticLabel(Localization.GetString(3901), Account.Analytic_TotalPvpKnockouts.ToString());
        // The bar rows pass the counts as floats, current against total, to
        // ModalCastleInfo_AnalyticBar.Set.
        AddAnalyticBar(Localization.GetString(3907), Account.Analytic_TroopsUnlocked, Account.Analytic_TotalUniqueTroops);
        AddAnalyticBar(Localization.GetString(3908), Account.Analytic_ElitesAcquired, Account.Analytic_TotalElites);

        FlagInfo.SetActive(true);
    }

    Transform AddAnalyticLabel(string title, string value)
    {
        // Each clone goes under the template's parent with its local position and scale, then gets
        // its title and value.
        GameObject option = Instantiate(Template_AnalyticLabel);
        option.SetActive(true);
        var panel = option.transform;
        panel.SetParent(Template_AnalyticLabel.transform.parent);
        panel.localPosition = Template_AnalyticLabel.transform.localPosition;
        panel.localScale = Template_AnalyticLabel.transform.localScale;
        option.GetComponent<ModalCastleInfo_AnalyticLabel>().Set(title, value);
        return panel;
    }

    Transform AddAnalyticBar(string title, float current, float max)
    {
        GameObject option = Instantiate(Template_AnalyticBar);
        option.SetActive(true);
        var panel = option.transform;
        panel.SetParent(Template_AnalyticBar.transform.parent);
        panel.localPosition = Template_AnalyticBar.transform.localPosition;
        panel.localScale = Template_AnalyticBar.transform.localScale;
        option.GetComponent<ModalCastleInfo_AnalyticBar>().Set(title, current, max);
        return panel;
    }

    
    #endregion

    #region Callbacks
    public void FlagIconPressed()
    {
        if (isReady == false) { return; }
        ModalBattleFlagSelector.Show();
        SoundManager.ExecuteSoundEvent("ModalMenuClick");
        isReady = false;

        // Restores isReady after one second. this != null uses Unity's null check for destroyed
        // objects, so the delayed call does nothing if this modal was destroyed first.
        ThreadedDelegate.ExecuteDelayed(1f, 
        () => 
        {
            if (this != null)
            {
                isReady = true;
            }
        });
    }

    /// <summary>
    /// Updates the flag (when applicable)
    /// </summary>
    void UpdateFlag()
    {
        if (FlagIcon != null)
        {
            // With no active flag, -1 is passed as the flag ID.
            DisplayUtils.SetBattleFlagIcon(Account.ActiveBattleFlag == null ? -1 : Account.ActiveBattleFlag.BattleFlagID, FlagIcon);
        }
    }

    /// <summary>
    /// Updates the account's level when applicable
    /// </summary>
    void UpdatePlayerLevelProgress()
    {
        // Reuses the analytic bar with an empty title: current XP against the requirement for the
        // current level.
        PlayerLevelProgressBar.GetComponent<ModalCastleInfo_AnalyticBar>().Set(string.Empty, Account.account.PlayerXP, CharacterData.GetBoostRequirementForLevel(Account.account.PlayerLevel));
    }
    
    /// <summary>
    /// Shows details about the next levelup reward (when applicable)
    /// </summary>
    public void OnRewardTapped(Transform t)
    {
        DisplayUtils.ShowLevelUpRewardTooltip(Account.account.PlayerLevel + 1, t);
    }


    public void OnCloseTapped()
    {
        if (isReady == false) { return; }
        SoundManager.ExecuteSoundEvent("CloseClick");
        StartCoroutine(CloseSequence());
    }
    #endregion
}

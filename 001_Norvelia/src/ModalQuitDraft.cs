/*
 * Confirms leaving a draft and previews the crates the player would get for the current victory
 * count. Show loads the prefab once; Awake builds one reward node per non-zero crate type from the
 * draft rank rewards, fades in the background and drops the content from above. Resign requests
 * the tournament reward and Close plays a sound; both run the close sequence, which slides the
 * content down, fades out, sets DraftBattleMenu.isReady and closes.
 */
using System.Collections;

using UnityEngine;

using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;

using UnityEngine.UI;

public class ModalQuitDraft : UI_Menu
{
    #region Unity UI Objects
    public GameObject Background;
    public GameObject Content;
    public GameObject RewardTemplate;
    #endregion

    #region Constructor / Destructor
    public static ModalQuitDraft ActiveInstance;
    /// <summary>
    /// Gates the buttons: false during the open and close sequences, true only between them.
    /// </summary>
    bool isReady = false;

    /// <summary>
    /// Does nothing while an instance is registered, so repeated taps do not stack dialogs.
    /// </summary>
    public static void Show()
    {
        if (ActiveInstance != null)
        {
            return;
        }

        Display("ModalQuitDraft");
    }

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

        // The template stays hidden and serves only as the source for the clones made in
        // AddRewardNode.
        RewardTemplate.SetActive(false);
        UpdateDraftRankInfo();

        DisplayUtils.SetUIObjectOpacity(Background, 0.0f);
        // Starts the content two screen heights above centre; OpenSequence tweens it down to zero.
        Content.transform.localPosition = Vector3.up * (Screen.height * 2.0f);
        StartCoroutine(OpenSequence());
    }

    void UpdateDraftRankInfo()
    {
        // Only crate types with a positive count get a node; with all four at zero no node is
        // added.
        CrateRewardModel rewards = EliteTournament.GetDraftRankRewards(Account.CurrentDraftVictories);

        if (rewards.StandardCharacterCrates > 0)
        {
            AddRewardNode("charactercrate", rewards.StandardCharacterCrates);
        }

        if (rewards.PremiumCharacterCrates > 0)
        {
            AddRewardNode("premiumcharactercrate", rewards.PremiumCharacterCrates);
        }

        if (rewards.StandardItemCrates > 0)
        {
            AddRewardNode("craftingcrate", rewards.StandardItemCrates);
        }

        if (rewards.PremiumItemCrates > 0)
        {
            AddRewardNode("premiumcrate", rewards.PremiumItemCrates);
        }

    }

    /// <summary>
    /// Clones the template, copies its parent, local position and scale, sets the sprite for the
    /// type key and writes the amount with the "^{0}" format, even when it is 1.
    /// </summary>
    void AddRewardNode(string type, int amount)
    {
        GameObject instance = Instantiate(RewardTemplate);
        instance.SetActive(true);

        RectTransform rect = instance.GetComponent<RectTransform>();
        RectTransform rt = RewardTemplate.GetComponent<RectTransform>();
        rect.SetParent(rt.parent);
        rect.localPosition = rt.localPosition;
        rect.localScale = rt.localScale;

        Image img = instance.GetComponent<Image>();
        img.sprite = SpriteMap.GetSprite(type);
        // Resizes the image to the sprite's own pixel size.
        img.SetNativeSize();

        instance.GetComponentInChildren<LocalizedText>().SetText("^{0}", 0, amount);
    }

    IEnumerator OpenSequence()
    {
        isReady = false;

        LeanTween.alpha(Background.gameObject, 0.75f, 0.25f);

        // The content starts moving 0.2 s in, while the 0.25 s fade is still running; buttons
        // respond after 0.5 s in total.
        yield return new WaitForSeconds(0.2f);

        LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutQuad);

        yield return new WaitForSeconds(0.3f);

        isReady = true;

    }

    IEnumerator CloseSequence()
    {
        isReady = false;

        // Leaves downward, the opposite side from where it entered.
        LeanTween.moveLocal(Content, Vector3.up * (Screen.height * -2.0f), 0.3f).setEase(LeanTweenType.easeInQuad);

        yield return new WaitForSeconds(0.2f);

        LeanTween.alpha(Background.gameObject, 0.0f, 0.25f);

        yield return new WaitForSeconds(0.3f);

        // Set just before Close on both the resign and the plain close path.
        DraftBattleMenu.isReady = true;
        Close();
    }
    #endregion

    #region Actions
    public void OnResignTapped()
    {
        if (!isReady)
        {
            return;
        }

        // Request the cached reward.
        GameOperations.RequestEliteTournamentReward();

        // Close dialog.
        StartCoroutine(CloseSequence());
    }

    public void OnCloseTapped()
    {
        if (!isReady)
        {
            return;
        }

        SoundManager.ExecuteSoundEvent("CloseClick");
        StartCoroutine(CloseSequence());
    }
    #endregion
}

using TorlaNex.MightAndMayhem.Client.Data;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Handles the Draft Completed Modal Box
/// </summary>
public class ModalDraftCompleted : UI_Menu 
{
    // ----- Members -----------------------------------------------------------------------
    // object references
    public GameObject Background;       // Background Object
    public GameObject Content;          // Content Object
    public GameObject RewardTemplate;   // The template
    public RawImage RankIcon;           // The rank icon
    public LocalizedText RankTitle;          // The rank name

    // static data
    static private Action CompletionCallback;

    // static instance
    public static ModalDraftCompleted ActiveInstance = null;
   
    // state    
    bool isReady = false;

    // ----- Utility/Management Methods ----------------------------------------------------
    /// <summary>
    /// Open Modal
    /// </summary>
    static public void Show(Action completionCallback)
    {
        if (ActiveInstance != null)
            return;

        CompletionCallback = completionCallback;

        Display("ModalDraftCompleted", guarded: false);
    }

    /// <summary>
    /// Manually Hide the Modal
    /// </summary>
    static public void Hide()
    {
        if (ActiveInstance == null)
            return;

        ActiveInstance.Close();
    }

    /// <summary>
    /// Awake event
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        ActiveInstance = this;

        // initialize state
        RewardTemplate.SetActive(false);
        Background.SetUIObjectOpacity(0.0f);
        Content.transform.localPosition = (Vector3.up * Screen.height * 2);

        // get rewards
        CrateRewardModel rewards = EliteTournament.GetDraftRankRewards(Account.CurrentDraftVictories);

        // create reward nodes
        if(rewards.StandardCharacterCrates > 0)
            AddRewardNode("charactercrate", rewards.StandardCharacterCrates);
        if (rewards.PremiumCharacterCrates > 0)
            AddRewardNode("premiumcharactercrate", rewards.PremiumCharacterCrates);
        if (rewards.StandardItemCrates > 0)
            AddRewardNode("craftingcrate", rewards.StandardItemCrates);
        if (rewards.PremiumItemCrates > 0)
            AddRewardNode("premiumcrate", rewards.PremiumItemCrates);

        // display draft rank
        DisplayUtils.SetDraftRankIcon_ByVictories(Account.CurrentDraftVictories, RankIcon, true);
        RankTitle.SetText(EliteTournament.GetDraftRank(Account.CurrentDraftVictories));

        // start animating
        StartCoroutine(OpenSequence());
    }

    /// <summary>
    /// Create a reward node
    /// </summary>
    private void AddRewardNode(string type, int amount)
    {
        // create a new node from template
        GameObject obj = Instantiate(RewardTemplate);
        obj.SetActive(true);
        RectTransform node = obj.GetComponent<RectTransform>();
        RectTransform template = RewardTemplate.GetComponent<RectTransform>();
        // Clones go under the template's parent in the template's spot; any layout comes from that
        // parent.
        node.SetParent(template.parent);
        node.localPosition = template.localPosition;
        node.localScale = template.localScale;

        // display information
        Image image = obj.GetComponent<Image>();
        image.sprite = SpriteMap.GetSprite(type);
        // Passes the amount as argument 0 into a localized format string.
        obj.GetComponentInChildren<LocalizedText>().SetText("^{0}", 0, amount);
    }

    // ----- Animation Methods - Opening and Closing ---------------------------------------
    /// <summary>
    /// Open modal sequence
    /// </summary>
    IEnumerator OpenSequence()
    {
        isReady = false;

        // fade in
        LeanTween.alpha(Background.gameObject, 0.25f, 0.75f);
        yield return new WaitForSeconds(0.2f);

        // open
        LeanTween.moveLocal(Content, Vector3.zero, 0.3f).setEase(LeanTweenType.easeOutQuad);
        yield return new WaitForSeconds(0.3f);

        isReady = true;
    }

    /// <summary>
    /// Close the modal sequence
    /// </summary>
    IEnumerator CloseSequence()
    {
        isReady = false;

        // move down
        LeanTween.moveLocal(Content, Vector3.up * Screen.height * -2, 0.3f).setEase(LeanTweenType.easeInQuad);
        yield return new WaitForSeconds(0.2f);

        // fade
        LeanTween.alpha(Background.gameObject, 0.0f, 0.25f);
        yield return new WaitForSeconds(0.3f);

        // reset draft state
        Account.DraftStarted = false;
        // Draft state is reset only after the close animation, just before the callback runs.
        Account.DraftCompleted = false;

        // invoke callback if set
        if (CompletionCallback != null)
        {
            CompletionCallback();
        }

        // remove
        Close();
    }

    // ----- Button Events -----------------------------------------------------------------

    /// <summary>
    /// Close the modal
    /// </summary>
    public void OnCloseTapped()
    {
        if (!isReady)
            return;
        
        StartCoroutine(CloseSequence());
    }

    /// <summary>
    /// Open the reward crates now
    /// </summary>
    public void OnOpenNowTapped()
    {
        if (!isReady)
            return;

        // reset draft state
        Account.DraftStarted = false;
        // Going straight to the crates resets draft state here, because CloseSequence and its
        // callback do not run on this path.
        Account.DraftCompleted = false;

        CrateRewardModel rewards = EliteTournament.GetDraftRankRewards(Account.CurrentDraftVictories);
        // Character crates take priority: any of them opens the barracks. Otherwise the workshop
        // opens on premium crates if any were earned, else standard.
        if (rewards.PremiumCharacterCrates > 0 || rewards.StandardCharacterCrates > 0)
        {
            BarracksMenu.DefaultToCrateSelection = true;
            BarracksMenu.Show();
        }
        else
        {
            WorkshopMenu.DefaultCrateSelection = (rewards.PremiumItemCrates > 0) ? ItemCrateTypes.Premium : ItemCrateTypes.Standard;
            WorkshopMenu.Show();
        }
    }
}

/*
 * Shows a dialog for claiming an account reward. Show keeps the reward in a static field and
 * displays the menu. Awake picks the title, subtitle and icon-or-banner from the reward condition,
 * then starts a slide-in. Once the slide-in ends, OnClaimTapped redeems the reward by its id,
 * slides the content out, sets DraftBattleMenu.isReady and closes.
 */
using System.Collections;
using UnityEngine;

public class ModalClaimAccountReward : UI_Menu
{
    public GameObject Background;
    public GameObject Content;
    public UnityEngine.UI.Image RewardIcon;
    public UnityEngine.UI.RawImage RewardBanner;
    public LocalizedText Title;
    public LocalizedText Subtitle;
    public LocalizedText RewardInfo;

    /// <summary>
    /// Static, because Show runs before the instance exists. Awake reads its RewardCondition, so it
    /// must be non-null.
    /// </summary>
    static TorlaNex.MightAndMayhem.Client.Models.AccountReward cachedReward;
    
    public static ModalClaimAccountReward ActiveInstance;
    /// <summary>
    /// True only between the end of the slide-in and the start of the slide-out. It blocks claims
    /// during either animation and repeat claims.
    /// </summary>
    bool isReady;
    
    public static void Show(TorlaNex.MightAndMayhem.Client.Models.AccountReward reward)
    {
        cachedReward = reward;

        Display("ModalClaimAccountReward", false);
    }
    
    public static void Hide()
    {
        if (ActiveInstance == null)
            return;

        ActiveInstance.Close();
    }

    protected override void Awake()
    {
        base.Awake();

        ActiveInstance = this;
        
        // Every case uses the sender name as the title and text 3934 with a different last
        // argument: 3, 5, 7 or 9. OverallLeaderboardRank shows the icon with "^1" only if the
        // account has character 1110; otherwise it shows the banner with text 3941. Any other
        // condition leaves the prefab's texts unchanged.
        switch(cachedReward.RewardCondition)
        {
            case TorlaNex.MightAndMayhem.Client.Models.AccountRewardConditions.OverallLeaderboardRank:
                if(Account.HasCharacter(1110))
                {
                    RewardBanner.gameObject.SetActive(false);
                    RewardIcon.gameObject.SetActive(true);
                    RewardInfo.SetText("^1");
                }
                else
                {
                    RewardBanner.gameObject.SetActive(true);
                    RewardIcon.gameObject.SetActive(false);
                    RewardInfo.SetText(3941);
                }
                
                Title.SetText(cachedReward.SenderName, cachedReward.SenderNameLanguageId);
                Subtitle.SetText(3934, 0, 3);
                break;
            
            case TorlaNex.MightAndMayhem.Client.Models.AccountRewardConditions.BrutalLeaderboardRank:
                Title.SetText(cachedReward.SenderName, cachedReward.SenderNameLanguageId);
                Subtitle.SetText(3934, 0, 5);
                RewardBanner.gameObject.SetActive(false);
                RewardIcon.gameObject.SetActive(true);
                RewardInfo.SetText("^1");
                break;
            
            case TorlaNex.MightAndMayhem.Client.Models.AccountRewardConditions.LegendaryLeaderboardRank:
                Title.SetText(cachedReward.SenderName, cachedReward.SenderNameLanguageId);
                Subtitle.SetText(3934, 0, 7);
                RewardBanner.gameObject.SetActive(false);
                RewardIcon.gameObject.SetActive(true);
                RewardInfo.SetText("^1");
                break;

            case TorlaNex.MightAndMayhem.Client.Models.AccountRewardConditions.MythicLeaderboardRank:
                Title.SetText(cachedReward.SenderName, cachedReward.SenderNameLanguageId);
                Subtitle.SetText(3934, 0, 9);
                RewardBanner.gameObject.SetActive(false);
                RewardIcon.gameObject.SetActive(true);
                RewardInfo.SetText("^1");
                break;
        }
        
        DisplayUtils.SetUIObjectOpacity(Background, 0);
        // Starts the content two screen heights above centre, for example y = 2160 on a 1080-pixel
        // screen. OpenSequence then slides it to zero.
        Content.transform.localPosition = Vector3.up * (Screen.height * 2.0F);
        
        StartCoroutine(OpenSequence());
    }

    IEnumerator OpenSequence()
    {
        isReady = false;
        
        LeanTween.alpha(Background.gameObject, 0.75F, 0.25F);
        // The slide starts after 0.2 s, overlapping the last 0.05 s of the 0.25 s background fade.
        yield return new WaitForSeconds(0.2F);
        
        LeanTween.moveLocal(Content, Vector3.zero, 0.3F).setEase(LeanTweenType.easeOutQuad);
        yield return new WaitForSeconds(0.3F);
        
        isReady = true;
    }

    IEnumerator CloseSequence()
    {
        isReady = false;
        
        // Slides the content two screen heights below centre before the background fades out.
        LeanTween.moveLocal(Content, Vector3.up * (Screen.height * -2.0F), 0.3F).setEase(LeanTweenType.easeInQuad);
        yield return new WaitForSeconds(0.2F);

        LeanTween.alpha(Background.gameObject, 0.0F, 0.25F);
        yield return new WaitForSeconds(0.3F);
        
        DraftBattleMenu.isReady = true;
        Close();
    }
    
    public void OnClaimTapped()
    {
        if (!isReady) return;
        
        // Redemption is requested before the close animation; the shown code does not wait for any
        // result.
        GameOperations.RedeemAccountReward(cachedReward.RewardID);

        StartCoroutine(CloseSequence());
    }
}

/*
 * Fills one daily quest row from the player's quest record and its metadata: the title, a
 * description with progress against the target, and either a reward to collect or a pending reward
 * with an optional refresh button. The refresh and collect buttons are tagged with the quest id so
 * their tap handlers know which quest they act on. SetTapped hides both buttons once one of them
 * has been tapped.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using UnityEngine;
using UnityEngine.UI;

public class AchievementsMenu_DailyQuestItem : MonoBehaviour
{
    public LocalizedText Title;
    public LocalizedText Description;
    public LocalizedText Reward;
    public LocalizedText CollectReward;
    public Image Completed;
    public GameObject RewardContainer;
    public GameObject CollectContainer;
    public GameObject RefreshButton;
    public GameObject CollectButton;

    //----------------------------------
    public void Set(int questId)
    {
        DailyQuestData quest = Account.account.DailyQuests.Find(i => i.ID == questId);
        DailyQuest questMeta = GameMetadata.DailyQuests[quest.ID];

        this.gameObject.SetId(questId);

        Title.SetText(questMeta.TitleId);
        Description.SetText("{0} <color=#aaddffff>({1}/{2})</color>",
            Localization.GetString(questMeta.DescriptionId),
            quest.Progress, questMeta.TargetValue);

        // Progress at or above the target counts as complete. The collect container then replaces
        // the reward and the refresh button is hidden.
        if (quest.Progress >= questMeta.TargetValue)
        {
            Completed.enabled = true;
            RewardContainer.SetActive(false);
            CollectContainer.SetActive(true);
            RefreshButton.gameObject.SetActive(false);
            CollectButton.SetId(questId);
            CollectReward.SetText("+{0}", 0, questMeta.RewardValue);
        }
        else
        {
            Completed.enabled = false;
            CollectContainer.SetActive(false);
            RewardContainer.SetActive(true);
            Reward.SetText("+{0}", 0, questMeta.RewardValue);

            // Refresh is offered only when more hours have passed since activation than the
            // recycle cooldown. Exactly at the cooldown it stays hidden.
            if ((ServerTime.Now - quest.ActivationTime).TotalHours > DailyQuest.RecycleCooldown.TotalHours)
            {
                RefreshButton.gameObject.SetActive(true);
                RefreshButton.SetId(questId);
            }
            else
            {
                RefreshButton.gameObject.SetActive(false);
            }
        }
    }

    //----------------------------------
    public void SetTapped()
    {
        RefreshButton.gameObject.SetActive(false);
        CollectButton.gameObject.SetActive(false);
    }
}

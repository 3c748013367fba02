/*
 * Fills one achievement row from its metadata template and the player's achievement record, and
 * shows it in one of three states: every reward collected, a reward waiting to be collected, or
 * still in progress. The number of rewards already collected decides which description is shown,
 * how many stars light up and which state is used. Progress toward the current rank fills the bar
 * only in the in-progress state. Set leaves the row untouched when the id is unknown or either
 * record is null.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using UnityEngine;
using UnityEngine.UI;

public class AchievementsMenu_Achievement : MonoBehaviour
{
    public LocalizedText Name;
    public LocalizedText Description;
    public LocalizedText Reward_Collect;
    public LocalizedText Reward_Incomplete;
    public LocalizedText ProgressInfo;
    public Image Star1;
    public Image Star2;
    public Image Star3;
    public Slider ProgressBar;
    public GameObject Status_Collect;
    public GameObject Status_Complete;
    public GameObject Status_Incomplete;

    //----------------------------------
    public void Set(int id)
    {
        if (!GameMetadata.Achievements.ContainsKey(id))
            return;

        Achievement template = GameMetadata.Achievements[id];
        AchievementData achievement = Account.GetAchievementData(id);

        if (template == null || achievement == null)
            return;

        this.gameObject.SetId(id);
        Name.SetText(template.NameId);

        // Rewarded counts the rewards already collected and also picks the rank description. It is
        // clamped to the last rank so a fully rewarded achievement stays inside Ranks: with three
        // ranks and Rewarded 3, index 2 is used.
        int descriptionIndex = achievement.Rewarded;
        if (achievement.Rewarded >= template.Ranks.Length)
            descriptionIndex = template.Ranks.Length - 1;

        Description.SetText(template.Descriptions[descriptionIndex]);

        // A star lights once Rewarded passes its position, so Rewarded 2 lights stars one and two
        // and leaves the third gray.
        Star1.sprite = SpriteMap.GetSprite(achievement.Rewarded > 0 ? "star_centerBLUE" : "star_centerGRAY");
        Star2.sprite = SpriteMap.GetSprite(achievement.Rewarded > 1 ? "star_centerBLUE" : "star_centerGRAY");
        Star3.sprite = SpriteMap.GetSprite(achievement.Rewarded > 2 ? "star_centerBLUE" : "star_centerGRAY");

        // When Rewarded has reached the length of Rewards there is nothing left to collect, so the
        // bar is shown full.
        if (achievement.Rewarded >= template.Rewards.Length)
        {
            Status_Complete.SetActive(true);
            Status_Collect.SetActive(false);
            Status_Incomplete.SetActive(false);
            ProgressInfo.SetText(9);
            ProgressBar.value = 1f;
        }
        else
        if (achievement.Rank > achievement.Rewarded)
        {
            // A Rank ahead of Rewarded means a rank was reached but its reward was not collected.
            // The amount shown is the next uncollected reward, Rewards[Rewarded].
            Status_Complete.SetActive(false);
            Status_Collect.SetActive(true);
            Status_Incomplete.SetActive(false);
            Reward_Collect.SetText("+{0}", 0, template.Rewards[achievement.Rewarded]);
            ProgressInfo.SetText(9);
            ProgressBar.value = 1f;

            this.gameObject.SetId(id);
        }
        else
        {
            Status_Complete.SetActive(false);
            Status_Collect.SetActive(false);
            Status_Incomplete.SetActive(true);
            Reward_Incomplete.SetText("+{0}", 0, template.Rewards[achievement.Rewarded]);
            ProgressInfo.SetText("{0}/{1}", 0, achievement.Progress, template.Ranks[descriptionIndex]);
            // Progress is cast to float before dividing so the bar gets a fraction: 30 of 50 gives
            // 0.6, where integer division would give 0.
            ProgressBar.value = (float)achievement.Progress / template.Ranks[descriptionIndex];
        }
    }
}
